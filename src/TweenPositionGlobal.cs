/*
 * Moves the object's world position in a straight line from from to to as the tweener's factor
 * runs; Begin takes the current position as the start, and its three-argument form uses no delay.
 */
using UnityEngine;

// World position (TweenPosition works on the local one).
public class TweenPositionGlobal : UITweener
{
	public Vector3 from;
	public Vector3 to;

	public Vector3 position
	{
		get
		{
			return transform.position;
		}
		set
		{
			transform.position = value;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		// Unlike Vector3.Lerp this doesn't clamp, so a tween curve that overshoots 1 carries the
		// object past to.
		position = from * (1f - factor) + to * factor;
	}

	public static TweenPositionGlobal Begin(GameObject go, float duration, Vector3 pos)
	{
		return Begin(go, duration, pos, 0f);
	}

	public static TweenPositionGlobal Begin(GameObject go, float duration, Vector3 pos, float delay)
	{
		TweenPositionGlobal comp = UITweener.Begin<TweenPositionGlobal>(go, duration);
		comp.from = comp.position;
		comp.to = pos;
		comp.delay = delay;
		comp.FinishIfInstant();
		return comp;
	}
}
