// The settings screen's and the miner choice's parts; the trophy dialog's share button.
using System;
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
	static partial void SetSettings(Component[] all)
	{
		foreach (MinerChooseScreen m in all.OfType<MinerChooseScreen>().Where(m => m.characterButtons.Length == 0))
		{
			// a button per character, in the order of Settings.CharakterType, each with its mark of the chosen one
			string[] types = Enum.GetNames(typeof(Settings.CharakterType));
			UISprite[] buttons = types.Select(n => Part<UISprite>(m, n + "Button")).ToArray();
			m.characterButtons = buttons.Select(b => b.gameObject).ToArray();
			UISprite[] marks = buttons.Select(b => Part<UISprite>(b, b.name + "Selected")).ToArray();
			m.selectedMarks = marks.Select(s => s.gameObject).ToArray();
			for (int i = 0; i < types.Length; i++)
			{
				buttons[i].spriteName = buttons[i].name;
				marks[i].spriteName = "selected";
			}
			// the choice waits hidden until the settings or a new look opens it
			m.gameObject.SetActive(false);
		}
		foreach (AchievmentDialog a in all.OfType<AchievmentDialog>().Where(a => a.downButtonSprite.transform.parent.name != "downButton"))
		{
			// the trophy dialog's share button holds its sprite, icon and label; its button message calls the dialog's buttonClicked
			BoxCollider button = Part<BoxCollider>(a, "downButton");
			a.downButtonSprite.transform.parent = a.downButtonIco.transform.parent = a.downButtonLabel.transform.parent = button.transform;
			UIEventListener.Get(button.gameObject).onClick += go => a.SendMessage("buttonClicked", go);
		}
	}
}
