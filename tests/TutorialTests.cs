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

	// After the first dig, the second mine's hint; its finish opens crafting (saved) and its gate, the menu asks to
	// tap on, then leads into crafting, whose experiment table asks for the two ingredients.
	[Fact]
	public void SecondMineLeadsIntoTheCraftingLessons()
	{
		Scenes.Start(DataPath, _ => { });
		TutorialGameController lesson = Object.FindObjectOfType<TutorialGameController>();
		EngineHost.Run(70);
		Swipe(Vector2.right);
		Swipe(Vector2.left);
		EngineHost.Run(800);
		// the first dig's level-ups, each confirmed
		for (int i = 0; i < 3 && ScreenGuiContainer.Instance.StatsScreenInstance.levelUpScreen.isShowed; i++)
		{
			Tap("doneButton");
		}
		Tap("ContinueButton");
		Tap("DigMoreButton");
		Tap("StartDigButton");
		EngineHost.Run(30);
		Assert.Equal(Language.Get("tutorial_3"), lesson.helpBoxText.text);
		Swipe(Vector2.left);
		EngineHost.Run(1200);
		Tap("ContinueButton");
		EngineHost.Run(60);
		Assert.Equal(Language.Get("tutorial_4"), lesson.helpBoxText.text);
		Assert.Contains("<craftingState>alreadyStarted<", PlayerPrefs.GetString("TutorialProgressManager"));
		Assert.Equal(1f, TutorialProgressManager.Instance.crafting.GetComponent<UISprite>().alpha);
		Swipe(Vector2.up);
		EngineHost.Run(60);
		Assert.Equal(Language.Get("tutorial_5"), lesson.helpBoxText.text);
		Tap("CraftingButtonCollider");
		EngineHost.Run(30);
		Assert.Equal(Language.Get("tutorial_6"), lesson.helpBoxText.text);
	}
}
