/*
 * Each character button sets the chosen miner in Settings and refreshes the marks, so only the
 * chosen one is active. OK hides the screen, and hideEvent runs once after the hide finishes.
 */
using System;
using UnityEngine;

public class MinerChooseScreen : Gui
{
	public Action hideEvent;

	// Indexed by Settings.CharakterType.
	public GameObject[] characterButtons;
	public GameObject[] selectedMarks;
	public GameObject okButton;

	protected override void Awake()
	{
		base.Awake();
		if (characterButtons != null)
		{
			for (int i = 0; i < characterButtons.Length; i++)
			{
				// Declared inside the loop, so each click handler keeps its own type: button 2
				// sets type 2.
				Settings.CharakterType type = (Settings.CharakterType)i;
				UIEventListener.Get(characterButtons[i]).onClick += delegate(GameObject go)
				{
					InGameSerializedSingleton<Settings>.Instance.minerChoosen = type;
					UpdateContent();
				};
			}
		}
		if (okButton != null)
		{
			UIEventListener.Get(okButton).onClick += delegate(GameObject go)
			{
				Hide();
			};
		}
	}

	public override void UpdateContent()
	{
		base.UpdateContent();
		if (selectedMarks == null)
		{
			return;
		}
		int chosen = (int)InGameSerializedSingleton<Settings>.Instance.minerChoosen;
		for (int i = 0; i < selectedMarks.Length; i++)
		{
			selectedMarks[i].SetActive(i == chosen);
		}
	}

	public override void HideFinished()
	{
		base.HideFinished();
		// Cleared before it runs, so a callback that sets a new hideEvent keeps it for the next
		// hide.
		Action toRun = hideEvent;
		hideEvent = null;
		if (toRun != null)
		{
			toRun();
		}
	}
}
