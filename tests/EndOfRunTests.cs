using UnityEngine;
using Xunit;

// Through the game scene: the miner's death and revive, the end of the run (the dig's bags
// into the inventories, the results kept over a restart, worn-out items, the chest), the results screen,
// level up and trophies.
public class EndOfRunTests : EngineTest
{
	static Miner Digger { get { return Miner.Instance; } }
	static SpecialInvetory Wallet { get { return SpecialInvetory.Instance; } }
	static EnergyManagerWithBatteries Energy { get { return EnergyManagerWithBatteries.Instance; } }
	static ScreenGuiContainer Screens { get { return ScreenGuiContainer.Instance; } }
	static EndGameProgressManager EndGame { get { return EndGameProgressManager.Instance; } }

	// A dig of the map's first mine started from its booster screen, with 2 wood and 30 coins in the dig's bags.
	void Dig()
	{
		Tap("minePrefab0");
		UICamera.Click(Scenes.FindActive("StartDigButton"));
		EngineHost.Step();
		InventoryOfItems.Instance.AddSession("wood", 2);
		Wallet.AddSession(Wallet.CoinItem, 30);
	}

	// With no energy left the miner stops and is offered a revive. The revive bought in the app
	// goes to the carrier billing, which answers unpaid: nothing is given and the miner stays down. A
	// revive for crystals takes nothing while too few, then 50, brings the miner back with 10 energy, and
	// the next one costs 100.
	[Fact]
	public void OutOfEnergyOffersReviveUnpaidInAppGivesNothingCrystalRevivesGetDearer()
	{
		StartPastTutorial();
		Dig();
		Energy.DecreaseGameEnergy(1000, "spider", false, true);
		Assert.False(Digger.IsAlive);
		Assert.True(Digger.reviveDialog.gameObject.activeSelf);
		Assert.True(Digger.reviveDialog.reviveButton.activeInHierarchy);
		Assert.Equal("50", Digger.reviveDialog.smallReviveCostLabel.text);

		Tap(Digger.reviveDialog.reviveButton.transform);
		Assert.Equal(0, Wallet.DiamondsCount);
		Assert.False(Digger.IsAlive);
		Assert.True(Digger.reviveDialog.gameObject.activeSelf);

		Wallet.SetAmountOfItem(Wallet.DiamondItem, 49);
		Digger.reviveDo(false);
		Assert.Equal(49, Wallet.DiamondsCount);
		Assert.False(Digger.IsAlive);

		Wallet.SetAmountOfItem(Wallet.DiamondItem, 150);
		Digger.reviveDo(false);
		EngineHost.Run(100);
		Assert.Equal(100, Wallet.DiamondsCount);
		Energy.DecreaseGameEnergy(9, "spider", false, true);
		Assert.True(Digger.IsAlive);
		Assert.False(Digger.reviveDialog.gameObject.activeSelf);

		Energy.DecreaseGameEnergy(1000, "spider", false, true);
		Digger.reviveDo(false);
		Assert.Equal(0, Wallet.DiamondsCount);

		// giving up asks first, then ends the dig on the results
		EngineHost.Run(100);
		Energy.DecreaseGameEnergy(1000, "spider", false, true);
		Tap(Digger.reviveDialog.dieButton.transform);
		Tap(FullInventoryDialog.instance.die.transform);
		EngineHost.Run(100);
		Assert.Same(Screens.StatsScreenInstance, Screens.CurrentDisplayedInstance);

		// a revive left untaken till its countdown runs out ends the dig as well
		Tap(Screens.StatsScreenInstance.ContinueButton);
		Dig();
		Energy.DecreaseGameEnergy(1000, "spider", false, true);
		EngineHost.Run(1200);
		Assert.Same(Screens.StatsScreenInstance, Screens.CurrentDisplayedInstance);
	}

	// A death ends the dig on the results screen; going on keeps the dig's coins but not its
	// ingredients and opens the menu. A dig that reaches the finish keeps the ingredients too.
	[Fact]
	public void DeathKeepsCoinsButNotIngredientsAFinishedDigKeepsBoth()
	{
		StartPastTutorial();
		Dig();
		Energy.forceDie();
		EngineHost.Run(100);
		Assert.Same(Screens.StatsScreenInstance, Screens.CurrentDisplayedInstance);
		Assert.Equal(EndGameProgressManager.DataToSend.SeeNextEndLevel.Items, EndGame.data.endLevelState);
		Tap(Screens.StatsScreenInstance.ContinueButton);
		Assert.Same(Screens.MainScreenInstance, Screens.CurrentDisplayedInstance);
		Assert.Equal(30, Wallet.CoinsCount);
		Assert.Equal(0, InventoryOfItems.Instance.GetAmount("wood"));
		Assert.Equal(EndGameProgressManager.DataToSend.SeeNextEndLevel.Complete, EndGame.data.endLevelState);

		Dig();
		// the finish line, reached with a scratch (a flawless dig goes on to a bonus dig), stops the miner and its end animation ends the dig
		Energy.DecreaseGameEnergy(1, "spider", false, true);
		Digger.finishMine(true);
		DepthController.Instance.updateToEndMeters();
		EngineHost.Run(200);
		Tap(Screens.StatsScreenInstance.ContinueButton);
		Assert.Equal(60, Wallet.CoinsCount);
		Assert.Equal(2, InventoryOfItems.Instance.GetAmount("wood"));
	}

	// The results of a dig outlive a restart on the results screen: the game opens on them with
	// the dig's bag as it was, and going on then stores it.
	[Fact]
	public void ResultsComeBackAfterRestartWithTheDigsBag()
	{
		StartPastTutorial();
		Dig();
		Energy.forceDie();
		EngineHost.Run(100);

		StartPastTutorial();
		Assert.Same(Screens.StatsScreenInstance, Screens.CurrentDisplayedInstance);
		Assert.Equal(30, Wallet.SessionCoins);
		Assert.Equal(0, Wallet.CoinsCount);
		Tap(Screens.StatsScreenInstance.ContinueButton);
		Assert.Equal(30, Wallet.CoinsCount);
		Assert.Same(Screens.MainScreenInstance, Screens.CurrentDisplayedInstance);
	}

	// The end of the run leads on to what the dig left: a chest taken opens the chest screen instead
	// of the results and is kept for it; an equipped item worn out in the dig leads from the results to repair.
	[Fact]
	public void ChestTakenOpensChestScreenAndWornOutItemLeadsToRepair()
	{
		StartPastTutorial();
		Dig();
		TreasureChestManager chests = TreasureChestManager.Instance;
		chests.TreasureChestTaken(chests.found);
		Energy.forceDie();
		EngineHost.Run(100);
		Assert.Same(Screens.GuiScreen_TreasureChestDecisionInstance, Screens.CurrentDisplayedInstance);
		Assert.Equal(EndGameProgressManager.DataToSend.SeeNextEndLevel.TreasureChest, EndGame.data.endLevelState);
		Assert.Same(chests.chestData, EndGame.data.chestData);
		Tap(Screens.GuiScreen_TreasureChestDecisionInstance.UIButton_Sell);
		Tap(Screens.StatsScreenInstance.ContinueButton);

		EquipmentInventory equipment = EquipmentInventory.Instance;
		EquipmentItemData helmet = equipment.Add(ResourcesManager.Instance.getEquipmentByName("Basic helmet"), EquipmentItemData.EquipmentGenerateType.basicItem);
		equipment.SetEquippedItem(EquipmentInventory.CATEGORIES.HELMET, helmet);
		helmet.Durability = 1;
		Dig();
		Energy.forceDie();
		EngineHost.Run(100);
		Tap(Screens.StatsScreenInstance.ContinueButton);
		Assert.Same(Screens.DestroyedItemScreen, Screens.CurrentDisplayedInstance);
		Assert.Equal(EndGameProgressManager.DataToSend.SeeNextEndLevel.Repair, EndGame.data.endLevelState);
	}

	// A level reached in the run shows the level-up screen over the results and switches the level;
	// while it shows, the results can't be left; its button returns to them, and going on opens the menu.
	[Fact]
	public void LevelUpHoldsTheResultsUntilDone()
	{
		StartPastTutorial();
		Dig();
		LevelManager levels = LevelManager.Instance;
		levels.addExperience(levels.NextLevelIn);
		Energy.forceDie();
		EngineHost.Run(200);
		StatsScreen stats = Screens.StatsScreenInstance;
		Assert.True(stats.levelUpScreen.isShowed);
		Assert.Equal(1, levels.CurrentLevel);
		Tap(stats.ContinueButton);
		Assert.Same(stats, Screens.CurrentDisplayedInstance);

		Tap(stats.LevelUpDone.transform);
		Assert.False(stats.levelUpScreen.isShowed);
		Assert.Same(stats, Screens.CurrentDisplayedInstance);
		Tap(stats.ContinueButton);
		Assert.Same(Screens.MainScreenInstance, Screens.CurrentDisplayedInstance);
		Assert.Equal(1, levels.CurrentLevel);
	}

	// Signed in: a dig scoring items fills the XP to level 4, whose reward is paid; the trophy dialog
	// shows the sign-in trophy (hidden until then), and once shared, the level trophy on the next page; closing pays both and marks them.
	[Fact]
	public void SignedInDigToALevelShowsItsTrophiesPageByPageAndPaysThem()
	{
		StartPastTutorial();
		OnlineFeatures.Instance.tryLoginFB(null);
		EngineHost.Run(100);
		// the trophy dialog waits hidden until it is shown
		Assert.Null(Scenes.FindActive("AchievmentDialog/downButton"));
		int crystals = Wallet.DiamondsCount;
		LevelManager levels = LevelManager.Instance;
		levels.CurrentLevel = 3;
		levels.addExperience(levels.NextLevelIn - 5);
		Dig();
		ScoreManager.Instance.addScore(10, ScoreManager.scoreType.items);
		Energy.forceDie();
		EngineHost.Run(1000);
		StatsScreen stats = Screens.StatsScreenInstance;
		Assert.True(stats.levelUpScreen.isShowed);
		Tap(stats.LevelUpDone.transform);
		Assert.Equal(4, levels.CurrentLevel);
		Assert.Equal(crystals + levels.actualReward, Wallet.DiamondsCount);

		AchievmentDialog dialog = AchievmentDialog.instance;
		Assert.True(dialog.IsShowed);
		Assert.Equal("1000", dialog.pages[0].reward.text);
		Tap(dialog.downButtonLabel.transform.parent);
		Tap(dialog.downButtonLabel.transform.parent);
		Assert.Contains(dialog.pages, p => p.gameObject.activeSelf && p.reward.text == "250");
		Tap(dialog.xButton.transform);
		Assert.Equal(1000 + 250, Wallet.CoinsCount);
		Assert.Equal((1L << 39) | (1L << 6), EndGame.trophyDialogShowed);
	}
}
