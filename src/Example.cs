/*
 * Umeng analytics demo that starts the SDK with logging on, then draws two buttons that send level
 * start and finish events for the same level name.
 */
using UnityEngine;

public class Example : MonoBehaviour
{
	private void Start()
	{
		Umeng.Analytics.StartWithAppKeyAndChannelId("app key", "App Store");
		Umeng.Analytics.SetLogEnabled(true);
	}

	private void OnGUI()
	{
		if (GUI.Button(new Rect(150f, 100f, 500f, 100f), "StartLevel"))
		{
			Umeng.GA.StartLevel("your level name");
		}
		if (GUI.Button(new Rect(150f, 300f, 500f, 100f), "FinishLevel"))
		{
			Umeng.GA.FinishLevel("your level name");
		}
	}
}
