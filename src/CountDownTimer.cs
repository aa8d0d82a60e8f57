/*
 * Shows the seconds left until endTime, rounded up and stopping at zero, and rewrites the label
 * only when that number changes. setTime forces an immediate redraw.
 */
using System;
using UnityEngine;

// endTime is in UTC.
public class CountDownTimer : MonoBehaviour
{
	public UILabel label;

	private DateTime endTime;
	private int shownSeconds = -1;

	public void setTime(DateTime end)
	{
		endTime = end;
		shownSeconds = -1;
		Update();
	}

	private void Update()
	{
		int seconds = Mathf.Max(0, (int)Math.Ceiling((endTime - DateTime.UtcNow).TotalSeconds));
		if (seconds == shownSeconds)
		{
			return;
		}
		shownSeconds = seconds;
		if (label == null)
		{
			label = GetComponent<UILabel>();
		}
		label.text = UILabelTime.Format(seconds);
	}
}
