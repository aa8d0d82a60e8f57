using UnityEngine;
using Xunit;

// Job 16 through the game scene, from an empty save: the first (tutorial) dig as the player digs it.
public class FirstDigTests : EngineTest
{
	// The lesson asks for a swipe right, then left; swiped so, the miner picks up coins on the way to the finish line; the
	// results count the dig's score up, going on opens the menu with the first mine done.
	[Fact]
	public void FreshStartDigsTutorialMineToFinishThenMenu()
	{
		Scenes.Start(DataPath, _ => { });
		Vector2 center = new Vector2(Screen.width / 2, Screen.height / 2);
		TutorialGameController lesson = Object.FindObjectOfType<TutorialGameController>();
		EngineHost.Run(70);
		Assert.True(lesson.rightTip.activeSelf);
		EngineHost.Swipe(center, center + Vector2.right * 200f, 5);
		EngineHost.Run(10);
		Assert.True(lesson.leftTip.activeSelf);
		EngineHost.Swipe(center, center + Vector2.left * 200f, 5);
		EngineHost.Run(1300);
		ScreenGuiContainer screens = ScreenGuiContainer.Instance;
		Assert.Same(screens.StatsScreenInstance, screens.CurrentDisplayedInstance);
		Assert.True(ScoreManager.Instance.digScore > 0);
		// the dig's score and coins fill the first level (or more): each level-up shows in turn, then the results count on
		Assert.True(screens.StatsScreenInstance.levelUpScreen.isShowed);
		ConfirmLevelUps();
		Assert.Equal(ScoreManager.Instance.digScore.ToString("N0", Language.usedCultureInfo), screens.StatsScreenInstance.ScoreThisDig.text);
		UICamera.Click(screens.StatsScreenInstance.ContinueButton.gameObject);
		EngineHost.Run(30);
		Assert.Same(screens.MainScreenInstance, screens.CurrentDisplayedInstance);
		Assert.Equal(1, TutorialProgressManager.Instance.getFinishedMine);
		Assert.Equal(0, EngineHost.ErrorCount);
	}
}
