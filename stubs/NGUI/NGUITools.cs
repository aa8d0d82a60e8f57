// Stand-in for NGUI 2.x NGUITools: the helpers the game calls.
using UnityEngine;

public static class NGUITools
{
	// Colour as the RRGGBB code used inside label text.
	public static string EncodeColor(Color c)
	{
		int i = 0xFFFFFF & (Mathf.RoundToInt(Mathf.Clamp01(c.r) * 255f) << 16 | Mathf.RoundToInt(Mathf.Clamp01(c.g) * 255f) << 8 | Mathf.RoundToInt(Mathf.Clamp01(c.b) * 255f));
		return i.ToString("X6");
	}

	public static T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null) return null;
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			T comp = t.GetComponent<T>();
			if (comp != null) return comp;
		}
		return null;
	}
}
