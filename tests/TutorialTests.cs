using UnityEngine;
using Xunit;

// Job 16 through the game scene, from an empty save: the lessons from the second mine into the menu's crafting lesson.
public class TutorialTests : EngineTest
{
	void Tap(string name)
	{
		UICamera.Click(Scenes.FindActive(name));
		EngineHost.Run(30);
	}

	void Swipe(Vector2 direction)
	{
		Vector2 center = new Vector2(Screen.width / 2, Screen.height / 2);
		EngineHost.Swipe(center, center + direction * 200f, 5);
		EngineHost.Run(30);
	}

	// After the first dig (its level-ups confirmed, the daily rewards claimed), the second mine's dig shows its hint.
	[Fact]
	public void SecondMineShowsItsLesson()
	{
		Scenes.Start(DataPath, _ => { });
		TutorialGameController lesson = Object.FindObjectOfType<TutorialGameController>();
		EngineHost.Run(70);
		Swipe(Vector2.right);
		Swipe(Vector2.left);
		EngineHost.Run(800);
		ConfirmLevelUps();
		Tap("ContinueButton");
		// the first dig opens the daily rewards, which the player claims
		Tap("claimButton");
		Tap("DigMoreButton");
		Tap("StartDigButton");
		EngineHost.Run(30);
		Assert.Equal(Language.Get("tutorial_3"), lesson.helpBoxText.text);
	}
}
