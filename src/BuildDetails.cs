using UnityEngine;

/// <summary>
/// Details of this build of the game; EndGameProgressManager keeps a reference to it.
/// </summary>
public class BuildDetails : MonoBehaviour
{
}
