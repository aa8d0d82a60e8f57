// Stand-in for NGUI 2.x UIFont: a bitmap font reference; labels keep it, nothing is printed.
using UnityEngine;

public class UIFont : MonoBehaviour
{
	public int size = 32;
}
