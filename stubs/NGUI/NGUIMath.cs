// Stand-in for the parts of NGUI 2.x NGUIMath the panels use: widget bounds, rectangle constraint and spring lerp.
using UnityEngine;

public static class NGUIMath
{
	// Corners of the active widgets under `content`, in the space of `relativeTo`; false when there are none.
	public static bool CalculateRelativeWidgetBounds(Transform relativeTo, Transform content, out Vector3 min, out Vector3 max)
	{
		min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
		max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
		bool any = false;
		foreach (UIWidget w in content.GetComponentsInChildren<UIWidget>())
		{
			if (!w.gameObject.activeInHierarchy) continue;
			Vector2 size = w.relativeSize, po = w.pivotOffset;
			Vector3 a = new Vector3(-po.x * size.x, -po.y * size.y, 0f);
			Vector3 b = new Vector3((1f - po.x) * size.x, (1f - po.y) * size.y, 0f);
			Vector3 pa = relativeTo.InverseTransformPoint(w.cachedTransform.TransformPoint(a));
			Vector3 pb = relativeTo.InverseTransformPoint(w.cachedTransform.TransformPoint(b));
			min = Vector3.Min(min, Vector3.Min(pa, pb));
			max = Vector3.Max(max, Vector3.Max(pa, pb));
			any = true;
		}
		if (!any) { min = Vector3.zero; max = Vector3.zero; }
		return any;
	}

	// Offset that moves the rectangle min..max inside the area (or the area inside it, when it is larger).
	public static Vector2 ConstrainRect(Vector2 minRect, Vector2 maxRect, Vector2 minArea, Vector2 maxArea)
	{
		Vector2 offset = Vector2.zero;
		float contentX = maxRect.x - minRect.x, contentY = maxRect.y - minRect.y;
		float areaX = maxArea.x - minArea.x, areaY = maxArea.y - minArea.y;
		if (contentX > areaX) { float diff = contentX - areaX; minArea.x -= diff; maxArea.x += diff; }
		if (contentY > areaY) { float diff = contentY - areaY; minArea.y -= diff; maxArea.y += diff; }
		if (minRect.x < minArea.x) offset.x += minArea.x - minRect.x;
		if (maxRect.x > maxArea.x) offset.x -= maxRect.x - maxArea.x;
		if (minRect.y < minArea.y) offset.y += minArea.y - minRect.y;
		if (maxRect.y > maxArea.y) offset.y -= maxRect.y - maxArea.y;
		return offset;
	}

	// Frame-rate independent approach of `from` to `to`.
	public static Vector3 SpringLerp(Vector3 from, Vector3 to, float strength, float deltaTime)
	{
		int ms = Mathf.RoundToInt(Mathf.Min(deltaTime, 1f) * 1000f);
		float t = 1f - Mathf.Pow(1f - Mathf.Clamp01(0.001f * strength), ms);
		return Vector3.Lerp(from, to, t);
	}
}
