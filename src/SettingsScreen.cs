/*
 * The sound, music and notification buttons flip their flags in Settings and redraw the screen.
 * The miner button opens the miner choice screen, and close hides this screen. UpdateContent
 * writes ON or OFF into each label, translated through Language. Any unassigned button or label is
 * skipped.
 */
using UnityEngine;

public class SettingsScreen : Gui
{
	public GameObject soundButton;
	public GameObject musicButton;
	public GameObject notificationButton;
	public GameObject minerButton;
	public GameObject closeButton;

	public UILabel soundLabel;
	public UILabel musicLabel;
	public UILabel notificationLabel;

	protected override void Awake()
	{
		base.Awake();
		if (soundButton != null)
		{
			UIEventListener.Get(soundButton).onClick += delegate(GameObject go)
			{
				Settings settings = InGameSerializedSingleton<Settings>.Instance;
				// The setting changes at once, and the label follows through UpdateContent.
				settings.allowedSound = !settings.allowedSound;
				UpdateContent();
			};
		}
		if (musicButton != null)
		{
			UIEventListener.Get(musicButton).onClick += delegate(GameObject go)
			{
				Settings settings = InGameSerializedSingleton<Settings>.Instance;
				settings.allowedMusic = !settings.allowedMusic;
				UpdateContent();
			};
		}
		if (notificationButton != null)
		{
			UIEventListener.Get(notificationButton).onClick += delegate(GameObject go)
			{
				Settings settings = InGameSerializedSingleton<Settings>.Instance;
				settings.socialNotification = !settings.socialNotification;
				UpdateContent();
			};
		}
		if (minerButton != null)
		{
			UIEventListener.Get(minerButton).onClick += delegate(GameObject go)
			{
				// The chooser is reached through EndGameProgressManager, not held by this screen.
				InGameSerializedSingleton<EndGameProgressManager>.Instance.chooseScreen.Show();
			};
		}
		if (closeButton != null)
		{
			UIEventListener.Get(closeButton).onClick += delegate(GameObject go)
			{
				Hide();
			};
		}
	}

	private static string OnOff(bool on)
	{
		// ON and OFF come back unchanged when the table lacks them or their cells are empty.
		return Language.Get(on ? "ON" : "OFF");
	}

	public override void UpdateContent()
	{
		base.UpdateContent();
		Settings settings = InGameSerializedSingleton<Settings>.Instance;
		if (soundLabel != null)
		{
			soundLabel.text = OnOff(settings.allowedSound);
		}
		if (musicLabel != null)
		{
			musicLabel.text = OnOff(settings.allowedMusic);
		}
		if (notificationLabel != null)
		{
			notificationLabel.text = OnOff(settings.socialNotification);
		}
	}
}
