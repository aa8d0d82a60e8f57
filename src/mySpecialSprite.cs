/*
 * An empty marker component with no data or behaviour.
 */
using UnityEngine;

public class mySpecialSprite : MonoBehaviour
{
}
