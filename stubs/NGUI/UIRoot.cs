// Stand-in for NGUI 2.x UIRoot with the game's additions (static scale, getDimensions): the virtual screen height the
// interface is laid out for.
using System.Collections.Generic;
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	public enum Scaling { PixelPerfect, FixedSize }

	public static List<UIRoot> list = new List<UIRoot>();

	public Scaling scalingStyle = Scaling.PixelPerfect;
	public int manualHeight = 720;
	public int minimumHeight = 320;
	public int maximumHeight = 1536;

	public int activeHeight
	{
		get
		{
			int h = Mathf.Max(2, Screen.height);
			if (scalingStyle == Scaling.FixedSize) return manualHeight;
			return Mathf.Clamp(h, minimumHeight, maximumHeight);
		}
	}

	// Interface units per screen pixel of the first root.
	public static float scale { get { return list.Count > 0 ? list[0].pixelSizeAdjustment : 1f; } }

	public float pixelSizeAdjustment { get { return activeHeight / (float)Mathf.Max(1, Screen.height); } }

	// Width and height of the screen in interface units.
	public Vector2 getDimensions()
	{
		float h = activeHeight;
		return new Vector2(h * Screen.width / Mathf.Max(1, Screen.height), h);
	}

	void Awake() { list.Add(this); }
	void OnDestroy() { list.Remove(this); }

	void Update()
	{
		float s = 2f / activeHeight;
		transform.localScale = new Vector3(s, s, s);
	}
}
