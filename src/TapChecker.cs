/*
 * Turns mouse presses into swipes while activated. A press opens a session, each frame records the
 * pointer and whether it entered the top band, and the release judges the whole move. An accepted
 * swipe queues its main direction and raises OnNthSwipe; Activate and Deactivate drop any press in
 * progress.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// A swipe moves at least MinSwipePart of the screen width; one made mostly in the TopPart is dropped while canTooTop is off.
public class TapChecker : MonoBehaviour
{
	public enum SwipeMainDirection
	{
		LEFT = 0,
		RIGHT = 1,
		DOWN = 2,
		TOP = 3,
		UP = TOP
	}

	public event Action<InputSession> OnNthSwipe;

	public Queue<SwipeMainDirection> swipeDirs = new Queue<SwipeMainDirection>();
	public bool canTooTop = true;
	public float MinSwipePart = 0.05f;
	public float TopPart = 0.2f;

	bool activated;
	InputSession session;

	public bool isActivated
	{
		get { return activated; }
	}

	public void Activate()
	{
		activated = true;
		session = null;
	}

	public void Deactivate()
	{
		activated = false;
		session = null;
	}

	bool isTooTop(Vector2 pos)
	{
		return pos.y > Screen.height * (1f - TopPart);
	}

	void Update()
	{
		if (!activated)
			return;
		Vector2 pos = Input.mousePosition;
		if (Input.GetMouseButtonDown(0))
			session = new InputSession(pos, isTooTop(pos));
		if (session == null)
			return;
		session.lastPosition = pos;
		session.tooTopDuring |= isTooTop(pos);
		if (Input.GetMouseButtonUp(0))
		{
			session.tooTopRelease = isTooTop(pos);
			InputSession done = session;
			session = null;
			swipeEnded(done);
		}
	}

	void swipeEnded(InputSession swipe)
	{
		Vector2 delta = swipe.lastPosition - swipe.startPosition;
		// With the default 0.05 on a screen 1000 px wide, a move under 50 px counts as a tap and
		// is dropped.
		if (delta.magnitude < Screen.width * MinSwipePart)
			return;
		if (!canTooTop && swipe.TooTopCount >= 2)
			return;
		// A tie goes horizontal; a move of (-80, 30) queues LEFT.
		if (Mathf.Abs(delta.x) >= Mathf.Abs(delta.y))
			swipeDirs.Enqueue(delta.x < 0 ? SwipeMainDirection.LEFT : SwipeMainDirection.RIGHT);
		else
			swipeDirs.Enqueue(delta.y < 0 ? SwipeMainDirection.DOWN : SwipeMainDirection.TOP);
		if (OnNthSwipe != null)
			OnNthSwipe(swipe);
	}

	/// <summary>
	/// The direction is ignored and nothing is queued; listeners get an empty session at the
	/// origin.
	/// </summary>
	public void OnMotionButtonPress(SwipeMainDirection dir)
	{
		if (OnNthSwipe != null)
			OnNthSwipe(new InputSession(Vector2.zero, false));
	}
}
