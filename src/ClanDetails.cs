using UnityEngine;

/// <summary>
/// The panel of the clan screen that holds the clan's details; ClanManager keeps a reference to it.
/// </summary>
public class ClanDetails : MonoBehaviour
{
}
