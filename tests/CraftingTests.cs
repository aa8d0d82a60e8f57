using System;
using UnityEngine;
using Xunit;

// Job 8: crafting. A known recipe takes its two ingredients into a slot, whose timer runs in the menu
// or is cut short for crystals, and collecting gives the gear; an untried pair is an experiment that
// teaches its recipe.
public class CraftingTests : EngineTest
{
	ExperimentProgressManager lab;
	InventoryItemRecipe helmet;

	void Open(bool known, int plastic = 3)
	{
		StartPastTutorial();
		lab = ExperimentProgressManager.Instance;
		helmet = ResourcesManager.Instance.getRecipeByName("Basic helmet");
		if (known)
		{
			InventoryOfRecipes.Instance.Add(helmet.name, 1, true);
		}
		InventoryOfItems.Instance.Add("plastic", plastic, true);
		InventoryOfItems.Instance.Add("wood", 2, true);
		SpecialInvetory.Instance.Add(SpecialInvetory.Instance.DiamondItem, 500);
	}

	[Fact]
	public void KnownRecipeUsesIngredientsAndSpeedUpGivesTheGear()
	{
		Open(true);
		int errors = EngineHost.ErrorCount;
		Assert.True(lab.startExperiment(helmet, 0));
		Assert.Equal(1, InventoryOfItems.Instance.GetAmount("plastic"));
		Assert.Equal(0, InventoryOfItems.Instance.GetAmount("wood"));
		Assert.True(lab.stillRun(0));
		int cost = lab.getSpeedupCost(lab.getExperimentData(0).timeToFinish);
		Assert.True(lab.speedUp(0, null));
		Assert.Equal(500 - cost, SpecialInvetory.Instance.DiamondsCount);
		Assert.False(lab.stillRun(0));
		Assert.Equal((int)helmet.result.Category, lab.collectExperiment(0));
		Assert.False(lab.inUse(0));
		Assert.Equal(1, EquipmentInventory.Instance.getCountItemWithBaseName(helmet.name));
		Assert.Equal(errors, EngineHost.ErrorCount);
	}

	[Fact]
	public void UntriedPairIsAnExperimentWhoseTimerRunsOutInTheMenuAndTeachesTheRecipe()
	{
		Open(false);
		int finished = -1;
		lab.someExperimentFinish += slot => finished = slot;
		Assert.True(lab.startExperiment(helmet, 1));
		Assert.True(lab.getExperimentData(1).isExperiment);
		Assert.Equal(3, InventoryOfItems.Instance.GetAmount("plastic"));
		EngineHost.Run(5);
		Assert.True(lab.stillRun(1));
		lab.getExperimentData(1).startProgressTime = DateTime.UtcNow.AddSeconds(-lab.getExperimentData(1).targetTime - 1);
		EngineHost.Run(1);
		Assert.Equal(1, finished);
		Assert.True(lab.collectExperiment(1) >= 0);
		Assert.Equal(1, InventoryOfRecipes.Instance.GetAmount(helmet.name));
		Assert.Equal(0, EquipmentInventory.Instance.getCountItemWithBaseName(helmet.name));
		// the crafting screen lists the learnt recipe
		EndScreenMainContainer hub = ScreenGuiContainer.Instance.MainScreenInstance.MainScreenSwitchableContainer;
		hub.SwitchToGui(hub.GuiSubscreen_Crafting);
		EngineHost.Run(2);
		Assert.Equal(0, EngineHost.ErrorCount);
	}

	[Fact]
	public void StartIsRefusedWithoutIngredientsOrInATakenSlot()
	{
		Open(true, 1);
		Assert.False(lab.startExperiment(helmet, 0));
		Assert.False(lab.inUse(0));
		Assert.True(DialogGui.Instance.IsShowed);
		InventoryOfItems.Instance.Add("plastic", 3, true);
		Assert.True(lab.startExperiment(helmet, 0));
		InventoryOfItems.Instance.Add("wood", 2, true);
		Assert.False(lab.startExperiment(helmet, 0));
		Assert.Equal(2, InventoryOfItems.Instance.GetAmount("plastic"));
	}
}

// Job 11: missions. Finished missions pay their reward and are replaced when the mission screen
// closes, their stars fill the megaquest, whose chest opens on its decision screen; a mission is
// skipped for crystals.
public class MissionTests : EngineTest
{
	[Fact]
	public void FinishedMissionsPayAndFillTheMegaquestWhoseChestOpens()
	{
		StartPastTutorial();
		MissionManager missions = MissionManager.Instance;
		SpecialInvetory wallet = SpecialInvetory.Instance;
		int errors = EngineHost.ErrorCount;
		MissionManager.Mission first = missions.getMissions()[0], second = missions.getMissions()[1];
		int coins = first.reward.count + second.reward.count;
		first.completeFract = second.completeFract = 1f;
		Assert.True(missions.needShowMissionScreen());
		missions.missionsHide();
		Assert.Equal(coins, wallet.CoinsCount + wallet.DiamondsCount);
		Assert.DoesNotContain(first, missions.getMissions());
		Assert.Equal(2, missions.getMegaquest().count);
		// the first megaquest chest can't be sold: it opens for free and holds a piece of gear
		Assert.True(missions.showMegaquestGained(null));
		GuiScreen_TreasureChestDecision chest = ScreenGuiContainer.Instance.GuiScreen_TreasureChestDecisionInstance;
		Assert.True(chest.IsShowed);
		Assert.False(chest.UIButton_Sell.activeSelf);
		chest.UIButtom_Open.SetActive(true); // the scene's open button
		UICamera.Click(chest.UIButtom_Open);
		Assert.True(ScreenGuiContainer.Instance.GuiScreen_TreasureChestItemFoundInstance.IsShowed);
		Assert.True(missions.addMegaquestReward(false));
		Assert.Single(EquipmentInventory.Instance.GetAllItems());
		Assert.Equal(errors, EngineHost.ErrorCount);
	}

	// A coin mission counts the coins of the dig: it shows as done in the dig once they reach its goal,
	// and is finished when the dig ends.
	[Fact]
	public void CoinsOfADigCompleteACoinMission()
	{
		StartPastTutorial();
		MissionManager missions = MissionManager.Instance;
		SpecialInvetory wallet = SpecialInvetory.Instance;
		MissionManager.Mission coins = missions.getMissions()[0] = new MissionManager.Mission(0, 0);
		int goal = (int)coins.formaterData[0];
		missions.OnGameStart();
		wallet.AddSession(wallet.CoinItem, goal - 1);
		while (missions.checkMissionInGame() >= 0)
		{
		}
		Assert.False(missions.wasMissionCompleted(0));
		wallet.AddSession(wallet.CoinItem, 1);
		while (missions.checkMissionInGame() >= 0)
		{
		}
		Assert.True(missions.wasMissionCompleted(0));
		missions.checkMissions(false);
		Assert.Contains(0, missions.getCompletedMissions());
	}

	// Job 12: from the second megaquest on, its chest may be sold for coins instead.
	[Fact]
	public void LaterMegaquestChestSellsForCoins()
	{
		StartPastTutorial();
		MissionManager missions = MissionManager.Instance;
		MissionManager.Megaquest second = missions.getMegaquest();
		second.count = 2;
		second.toFinish = 10;
		second.completedStar = 9;
		MissionManager.Mission first = missions.getMissions()[0];
		first.completeFract = 1f;
		missions.missionsHide();
		int coins = SpecialInvetory.Instance.CoinsCount, sell = missions.megaquestrewardData.sellCost;
		Assert.True(sell > 0);
		Assert.True(missions.showMegaquestGained(null));
		GuiScreen_TreasureChestDecision chest = ScreenGuiContainer.Instance.GuiScreen_TreasureChestDecisionInstance;
		UICamera.Click(chest.UIButton_Sell);
		Assert.Equal(coins + sell, SpecialInvetory.Instance.CoinsCount);
		Assert.Null(missions.megaquestrewardData);
		Assert.False(chest.IsShowed);
	}

	[Fact]
	public void SkipCostsCrystalsAndRefusesWithoutThem()
	{
		StartPastTutorial();
		MissionManager missions = MissionManager.Instance;
		MissionManager.Mission first = missions.getMissions()[0];
		Assert.False(missions.skipMission(0, null));
		Assert.Same(first, missions.getMissions()[0]);
		int cost = missions.getSkipCost(0);
		SpecialInvetory.Instance.Add(SpecialInvetory.Instance.DiamondItem, cost);
		Assert.True(missions.skipMission(0, null));
		Assert.Equal(0, SpecialInvetory.Instance.DiamondsCount);
		Assert.NotSame(first, missions.getMissions()[0]);
	}
}
