/*
 * Counts a number of seconds down each frame and writes it to a label, changing the text only when
 * the rounded-up second changes. SetTimeInSeconds restarts the count and clamps a negative value
 * to 0.
 */
using UnityEngine;

public class UILabelTime : MonoBehaviour
{
	public UILabel label;

	private float secondsLeft;
	private int shownSeconds = -1;

	public void SetTimeInSeconds(float seconds)
	{
		secondsLeft = Mathf.Max(0f, seconds);
		shownSeconds = -1;
		Show();
	}

	private void Update()
	{
		if (secondsLeft > 0f)
		{
			secondsLeft = Mathf.Max(0f, secondsLeft - Time.deltaTime);
			Show();
		}
	}

	private void Show()
	{
		int seconds = Mathf.CeilToInt(secondsLeft);
		if (seconds == shownSeconds)
		{
			return;
		}
		shownSeconds = seconds;
		if (label == null)
		{
			label = GetComponent<UILabel>();
		}
		label.text = Format(seconds);
	}

	public static string Format(int seconds)
	{
		// For example, 90061 gives "1d 01h" and 3725 gives "01:02:05".
		int days = seconds / 86400;
		int hours = seconds / 3600 % 24;
		int minutes = seconds / 60 % 60;
		if (days > 0)
		{
			return string.Format("{0}d {1:00}h", days, hours);
		}
		return string.Format("{0:00}:{1:00}:{2:00}", hours, minutes, seconds % 60);
	}
}
