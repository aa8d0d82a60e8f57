using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

// Job 17, through the game scene: the settings screen's switches and the miner choice, kept for the next
// start, and the local notifications scheduled as the player leaves, handed back on a start after their time.
public class SettingsTests : EngineTest
{
	Settings Settings { get { return InGameSerializedSingleton<Settings>.Instance; } }

	// the player leaves the game: Unity pauses it
	static void Leave()
	{
		UnityEngine.Object.FindObjectOfType<GameController>().SendMessage("OnApplicationPause", true);
	}

	[Fact]
	public void SwitchesAndCharacterAreKeptForTheNextStart()
	{
		StartPastTutorial();
		foreach (string button in new[] { "mainButton", "soundButton", "musicButton", "notificationButton", "minerButton", "AlienButton", "okButton" })
		{
			Tap(button);
		}
		// the push registration answered with a token
		Assert.Equal(2, Settings.pushAllowedProgres);
		Leave();
		StartPastTutorial();
		Assert.False(Settings.allowedSound);
		Assert.False(Settings.allowedMusic);
		Assert.True(Settings.socialNotification);
		Assert.Equal(Settings.CharakterType.Alien, Settings.minerChoosen);
	}

	[Fact]
	public void ExperimentFinishNotificationComesBackOnAStartAfterItsTime()
	{
		StartPastTutorial();
		InventoryItemRecipe helmet = ResourcesManager.Instance.getRecipeByName("Basic helmet");
		InventoryOfItems.Instance.Add("plastic", 3, true);
		InventoryOfItems.Instance.Add("wood", 2, true);
		Assert.True(ExperimentProgressManager.Instance.startExperiment(helmet, 0));
		Leave();
		EtceteraAndroid.Scheduled finish = EtceteraAndroid.Kept().Single(n => n.extraData == "experiment,1");
		Assert.Contains(finish.id.ToString(), PlayerPrefs.GetString("sentLocalNotificationIds").Split(','));

		// the time passes: the player opens the game by that notification; the others are cancelled
		var kept = EtceteraAndroid.Kept();
		kept.Single(n => n.id == finish.id).time = DateTime.UtcNow.AddMinutes(-1);
		File.WriteAllText(Path.Combine(DataPath, "notifications.json"), JsonConvert.SerializeObject(kept));
		TextWriter console = Console.Out;
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		try
		{
			StartPastTutorial();
		}
		finally
		{
			Console.SetOut(console);
		}
		Assert.Matches("Notification opened: .* \\(experiment,1\\)", log.ToString());
		Assert.Empty(EtceteraAndroid.Kept());
	}
}
