using UnityEngine;
using Xunit;

// Through the game scene: the settings screen's switches and the miner choice, kept for the next start.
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
}
