/*
 * Each LateUpdate sets the x and y scale of the Gui's AreaScaledObjects to the GuiArea's size and
 * keeps z. Both components are taken from this object in Awake, and the transform is written only
 * when the size differs.
 */
using UnityEngine;

public class ScaleObjectsByGuiArea : MonoBehaviour
{
	public UIPanel myPanel;

	private GuiArea area;
	private Gui gui;

	private void Awake()
	{
		gui = GetComponent<Gui>();
		area = GetComponent<GuiArea>();
	}

	private void LateUpdate()
	{
		if (gui == null || area == null || gui.AreaScaledObjects == null)
		{
			return;
		}
		Vector2 size = area.Size;
		Transform scaled = gui.AreaScaledObjects.transform;
		Vector3 scale = scaled.localScale;
		if (scale.x != size.x || scale.y != size.y)
		{
			scale.x = size.x;
			scale.y = size.y;
			scaled.localScale = scale;
		}
	}
}
