/*
 * Holds where a touch began and where it last was, and whether it was near the top at start,
 * during and at release. A touch that starts near the top also counts as near the top during, so
 * TooTopCount runs from 0 to 3.
 */
using UnityEngine;

// One touch from press to release, in screen pixels.
public class InputSession
{
	public Vector2 startPosition;
	public Vector2 lastPosition;
	public bool tooTopStart;
	public bool tooTopDuring;
	public bool tooTopRelease;

	public InputSession(Vector2 start, bool tooTop)
	{
		startPosition = lastPosition = start;
		tooTopStart = tooTopDuring = tooTop;
	}

	public int TooTopCount
	{
		get { return (tooTopStart ? 1 : 0) + (tooTopDuring ? 1 : 0) + (tooTopRelease ? 1 : 0); }
	}
}
