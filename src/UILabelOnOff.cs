using UnityEngine;

// TabContainer doesn't recolour a tab that has it.
public class UILabelOnOff : MonoBehaviour
{
}
