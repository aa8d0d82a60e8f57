/*
 * Flashes a widget toward blickColor blickCount times, each flash lasting blickDuration and
 * following a sine curve up and back. Afterwards it restores the starting colour and raises
 * blickingComplete. Calling startBlick during a flash restarts the timing but keeps the colour
 * saved at the first start.
 */
using System;
using UnityEngine;

public class ColorBlick : MonoBehaviour
{
	public event Action blickingComplete;

	public UIWidget widget;
	public Color blickColor = Color.white;
	public int blickCount = 3;
	public float blickDuration = 0.3f;

	private Color baseColor;
	private bool blicking;
	private float time;

	private UIWidget Widget
	{
		get
		{
			if (widget == null)
			{
				widget = GetComponent<UIWidget>();
			}
			return widget;
		}
	}

	public void startBlick()
	{
		if (!blicking)
		{
			baseColor = Widget.color;
		}
		blicking = true;
		time = 0f;
	}

	public void reset()
	{
		if (blicking)
		{
			Widget.color = baseColor;
		}
		blicking = false;
		time = 0f;
	}

	private void Update()
	{
		if (!blicking)
		{
			return;
		}
		time += Time.deltaTime;
		float total = blickCount * blickDuration;
		if (time >= total)
		{
			reset();
			if (blickingComplete != null)
			{
				blickingComplete();
			}
			return;
		}
		// Example: with a 0.3-second flash, 0.15 seconds in gives phase 0.5, and sin(π/2) = 1
		// makes the colour fully blickColor.
		float phase = (time % blickDuration) / blickDuration;
		Widget.color = Color.Lerp(baseColor, blickColor, Mathf.Sin(phase * Mathf.PI));
	}
}
