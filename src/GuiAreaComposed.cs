/*
 * Sizes itself to the box around its GuiRoot's static and instantiated sub-GUIs. Each active
 * sub-GUI with an area adds a rectangle of its extends around its center, and the size spans the
 * lowest corner to the highest.
 */
using System.Collections.Generic;
using UnityEngine;

public class GuiAreaComposed : GuiArea
{
	public override void InitialiseObject()
	{
		base.InitialiseObject();
		RecalculateCachedSize();
	}

	public override void RecalculateCachedSize()
	{
		GuiRoot root = GetComponent<GuiRoot>();
		if (root == null)
		{
			return;
		}
		bool any = false;
		Vector2 min = Vector2.zero;
		Vector2 max = Vector2.zero;
		List<Gui> subGuis = new List<Gui>(root.StaticSubGuis);
		subGuis.AddRange(root.SubGuisInstantiated);
		foreach (Gui gui in subGuis)
		{
			if (gui == null || !gui.gameObject.activeSelf || !gui.HasArea)
			{
				continue;
			}
			Vector2 center = gui.CenterPosition;
			Vector2 extends = gui.Area.Extends;
			Vector2 low = center - extends;
			Vector2 high = center + extends;
			if (!any)
			{
				min = low;
				max = high;
				any = true;
			}
			else
			{
				min = Vector2.Min(min, low);
				max = Vector2.Max(max, high);
			}
		}
		// When no sub-GUI qualifies, the size becomes zero.
		Size = max - min;
	}
}
