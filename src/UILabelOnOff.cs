using UnityEngine;

/// <summary>
/// Marks a tab background that keeps its own colours: TabContainer does not recolour a tab that has it.
/// </summary>
public class UILabelOnOff : MonoBehaviour
{
}
