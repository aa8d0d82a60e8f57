using UnityEngine;

/// <summary>
/// The sprite of the magic-gain animation; the animation shows and hides its object.
/// </summary>
public class mySpecialSprite : MonoBehaviour
{
}
