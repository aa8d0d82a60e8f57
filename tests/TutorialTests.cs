using UnityEngine;
using Xunit;

// The tutorial through the game scene, from an empty save: the lessons from the first dig and the second mine
// through the menu's crafting and equipping lessons to the third mine's drill lesson.
public class TutorialTests : EngineTest
{
	TutorialGameController lesson;

	void Shows(string key, params object[] args)
	{
		Assert.Equal(string.Format(Language.Get(key), args), lesson.helpBoxText.text);
	}

	// The first dig asks for a swipe right, then left; after it, the second mine's dig shows its hint and runs to its
	// results; then the menu leads the crafting lessons one by one (the ingredients, the first experiment, its speed-up
	// and its recipe), each saved.
	[Fact]
	public void SecondMineAndTheMenuLessonsFollowInTurn()
	{
		Scenes.Start(DataPath, _ => { });
		lesson = Object.FindObjectOfType<TutorialGameController>();
		EngineHost.Run(70);
		Assert.True(lesson.rightTip.activeSelf);
		Swipe(Vector2.right);
		Assert.True(lesson.leftTip.activeSelf);
		Swipe(Vector2.left);
		EngineHost.Run(800);
		ConfirmLevelUps();
		Touch("ContinueButton");
		// the first dig opens the daily rewards, which the player claims
		Touch("claimButton");
		Touch("DigMoreButton");
		Touch("StartDigButton");
		Shows("tutorial_3");
		// the second mine (place 3 on the map) is steered round its stones; its net across three columns costs one hit
		EngineHost.Run(10);
		Swipe(Vector2.left);
		EngineHost.Run(475);
		Swipe(Vector2.right);
		EngineHost.Run(465);
		Swipe(Vector2.right);
		EngineHost.Run(130);
		Swipe(Vector2.left);
		EngineHost.Run(400);
		Assert.Same(ScreenGuiContainer.Instance.StatsScreenInstance, ScreenGuiContainer.Instance.CurrentDisplayedInstance);
		ConfirmLevelUps();
		Touch("ContinueButton");
		// the second mine was dug to its finish
		Assert.Equal(2, TutorialProgressManager.Instance.getFinishedMine);
		EngineHost.Run(120);
		Shows("tutorial_4");
		// the map opens the next mine's boosters, which the player closes
		Touch("BoosterScreen/hideButton");
		Shows("tutorial_5");
		Touch("CraftingButtonCollider");
		EngineHost.Run(30);
		Shows("tutorial_6");
		ExperimentScreen crafting = ScreenGuiContainer.Instance.MainScreenInstance.MainScreenSwitchableContainer.GuiSubscreen_Crafting;
		Touch(crafting.GuiContainer_ExperimentTablesInstance.getItemForName("plastic").ButtonCollider.gameObject);
		Touch(crafting.GuiContainer_ExperimentTablesInstance.getItemForName("wood").ButtonCollider.gameObject);
		Touch(crafting.TryItButtonCollider.gameObject);
		EngineHost.Run(60);
		Shows("tutorial_7");
		Touch("collectButton");
		Shows("tutorial_8");
		Touch("collectButton");
		EngineHost.Run(200);
		Assert.StartsWith(Language.Get("tutorial_9").Split('{')[0], lesson.helpBoxText.text);
		Touch("foundScreen/UIButtom_OK");
		EngineHost.Run(200);
		Shows("tutorial_10");
		// the recipe is crafted, opened in its slot, sped up and collected
		Touch("CraftingContainerPrefab0/ButtonCollider");
		EngineHost.Run(60);
		Shows("tutorial_11");
		Touch("slot0");
		Shows("tutorial_12");
		Touch("collectButton");
		Shows("tutorial_13");
		Touch("collectButton");
		EngineHost.Run(30);
		// then the crafted helmet is equipped from the inventory's highlighted slot
		Shows("tutorial_14");
		Touch("InventoryButtonCollider");
		Shows("tutorial_15");
		Touch("Slot_HELMET/ButtonCollider");
		string helmet = Language.Get(EquipmentSelectionScreen.GetNameSmall(EquipmentInventory.CATEGORIES.HELMET));
		Shows("tutorial_16", helmet);
		Touch("SelectionPanel/ElementPrefab0");
		Shows("tutorial_17", helmet);
		Touch("EquipButton");
		// and the next mine is dug: the tutorial is finished
		Touch("DigMoreButton");
		Touch("DigMoreButton");
		// a mine whose hits the miner, steered only through the stones, lives through
		EngineHost.SetSeed(1);
		Touch("StartDigButton");
		Assert.Equal(TutorialProgressManager.CraftingTutorialState.finished, InGameSerializedSingleton<TutorialProgressManager>.Instance.craftTutorialState);
		// where the drill lesson stops the miner over a line of stones until it swipes down through them
		EngineHost.Run(400);
		Shows("tutorial_23");
		Swipe(Vector2.down);
		EngineHost.Run(1600);
		ConfirmLevelUps();
		Touch("ContinueButton");
		Assert.Equal(3, TutorialProgressManager.Instance.getFinishedMine);
		Assert.True(TutorialProgressManager.Instance.drillTutorialShowed);
		Assert.Contains("<craftingState>finished</craftingState>", PlayerPrefs.GetString("TutorialProgressManager"));
		Assert.Equal(0, EngineHost.ErrorCount);
	}
}
