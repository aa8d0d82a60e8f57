using UnityEngine;
using Xunit;

// Jobs 16 and 26 through the game scene, from an empty save: the lessons from the second mine through the menu's
// crafting and equipping lessons to the third mine's drill lesson.
public class TutorialTests : EngineTest
{
	TutorialGameController lesson;

	new void Tap(string name)
	{
		Tap(Scenes.FindActive(name));
	}

	// a tap is a touch too: the mouse is pressed for that frame
	new void Tap(GameObject target)
	{
		UICamera.Click(target);
		Press(Vector2.zero);
	}

	void Press(Vector2 direction)
	{
		Vector2 center = new Vector2(Screen.width / 2, Screen.height / 2);
		EngineHost.Swipe(center, center + direction * 200f, 5);
		EngineHost.Run(30);
	}

	void Shows(string key, params object[] args)
	{
		Assert.Equal(string.Format(Language.Get(key), args), lesson.helpBoxText.text);
	}

	// After the first dig, the second mine's dig shows its hint and runs to its results; then the menu leads the
	// crafting lessons one by one (the ingredients, the first experiment, its speed-up and its recipe), each saved.
	[Fact]
	public void SecondMineAndTheMenuLessonsFollowInTurn()
	{
		Scenes.Start(DataPath, _ => { });
		lesson = Object.FindObjectOfType<TutorialGameController>();
		EngineHost.Run(70);
		Press(Vector2.right);
		Press(Vector2.left);
		EngineHost.Run(800);
		ConfirmLevelUps();
		Tap("ContinueButton");
		// the first dig opens the daily rewards, which the player claims
		Tap("claimButton");
		Tap("DigMoreButton");
		Tap("StartDigButton");
		Shows("tutorial_3");
		Press(Vector2.down);
		Press(Vector2.left);
		EngineHost.Run(465);
		Press(Vector2.right);
		EngineHost.Run(195);
		Press(Vector2.left);
		Press(Vector2.right);
		EngineHost.Run(220);
		for (int i = 0; i < 4; i++)
			Press(Vector2.left);
		EngineHost.Run(10);
		Press(Vector2.right);
		EngineHost.Run(400);
		Assert.Same(ScreenGuiContainer.Instance.StatsScreenInstance, ScreenGuiContainer.Instance.CurrentDisplayedInstance);
		ConfirmLevelUps();
		Tap("ContinueButton");
		// the second mine was dug to its finish
		Assert.Equal(2, TutorialProgressManager.Instance.getFinishedMine);
		EngineHost.Run(120);
		Shows("tutorial_4");
		// the map opens the next mine's boosters, which the player closes
		Tap("BoosterScreen/hideButton");
		Shows("tutorial_5");
		Tap("CraftingButtonCollider");
		EngineHost.Run(30);
		Shows("tutorial_6");
		ExperimentScreen crafting = ScreenGuiContainer.Instance.MainScreenInstance.MainScreenSwitchableContainer.GuiSubscreen_Crafting;
		Tap(crafting.GuiContainer_ExperimentTablesInstance.getItemForName("plastic").ButtonCollider.gameObject);
		Tap(crafting.GuiContainer_ExperimentTablesInstance.getItemForName("wood").ButtonCollider.gameObject);
		Tap(crafting.TryItButtonCollider.gameObject);
		EngineHost.Run(60);
		Shows("tutorial_7");
		Tap("collectButton");
		Shows("tutorial_8");
		Tap("collectButton");
		EngineHost.Run(200);
		Assert.StartsWith(Language.Get("tutorial_9").Split('{')[0], lesson.helpBoxText.text);
		Tap("foundScreen/UIButtom_OK");
		EngineHost.Run(200);
		Shows("tutorial_10");
		// the recipe is crafted, opened in its slot, sped up and collected
		Tap("CraftingContainerPrefab0/ButtonCollider");
		EngineHost.Run(60);
		Shows("tutorial_11");
		Tap("slot0");
		Shows("tutorial_12");
		Tap("collectButton");
		Shows("tutorial_13");
		Tap("collectButton");
		EngineHost.Run(30);
		// then the crafted helmet is equipped from the inventory's highlighted slot
		Shows("tutorial_14");
		Tap("InventoryButtonCollider");
		Shows("tutorial_15");
		Tap("Slot_HELMET/ButtonCollider");
		string helmet = Language.Get(EquipmentSelectionScreen.GetNameSmall(EquipmentInventory.CATEGORIES.HELMET));
		Shows("tutorial_16", helmet);
		Tap("SelectionPanel/ElementPrefab0");
		Shows("tutorial_17", helmet);
		Tap("EquipButton");
		// and the next mine is dug: the tutorial is finished
		Tap("DigMoreButton");
		Tap("DigMoreButton");
		Tap("StartDigButton");
		Assert.Equal(TutorialProgressManager.CraftingTutorialState.finished, InGameSerializedSingleton<TutorialProgressManager>.Instance.craftTutorialState);
		// where the drill lesson stops the miner over a line of stones until it swipes down through them
		EngineHost.Run(400);
		Shows("tutorial_23");
		Press(Vector2.down);
		EngineHost.Run(1600);
		ConfirmLevelUps();
		Tap("ContinueButton");
		Assert.Equal(3, TutorialProgressManager.Instance.getFinishedMine);
		Assert.True(TutorialProgressManager.Instance.drillTutorialShowed);
		Assert.Contains("<craftingState>finished</craftingState>", PlayerPrefs.GetString("TutorialProgressManager"));
		Assert.Equal(0, EngineHost.ErrorCount);
	}
}
