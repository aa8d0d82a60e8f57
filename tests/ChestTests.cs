using System.Linq;
using UnityEngine;
using Xunit;

// Through the game scene: a chest won in a dig, the decision screen (sell or open for crystals),
// what it holds, and the won chest kept over a restart.
public class ChestTests : EngineTest
{
	static ScreenGuiContainer Screens { get { return ScreenGuiContainer.Instance; } }
	static SpecialInvetory Wallet { get { return SpecialInvetory.Instance; } }
	static TreasureChestManager Chests { get { return TreasureChestManager.Instance; } }
	static GuiScreen_TreasureChestDecision Decision { get { return Screens.GuiScreen_TreasureChestDecisionInstance; } }
	static GuiScreen_TreasureChestItemFound Found { get { return Screens.GuiScreen_TreasureChestItemFoundInstance; } }

	// A dig of the map's first mine, started from its booster screen, in which the miner takes the generator's chest,
	// then runs out of energy.
	static void DigAndTakeChest()
	{
		Tap("minePrefab0");
		UICamera.Click(Scenes.FindActive("StartDigButton"));
		EngineHost.Step();
		GeneratedObject chest = Object.FindObjectOfType<Generator>().Prefabs.First(p => p.GetType().Name == "TreasureChest");
		Assert.Equal(1, chest.MaxActiveObjects);
		Chests.TreasureChestTaken(Chests.found);
		// one chest per dig: the generator places no second one
		Assert.Equal(0, chest.MaxActiveObjects);
		EnergyManagerWithBatteries.Instance.forceDie();
		EngineHost.Run(100);
	}

	// A chest taken in a dig played from the map (mine 4, open once mines 0-3 have a star; the chest drawn after
	// the shop was opened and closed is one that mine's depth holds) leads to the decision screen, whose sell and
	// open buttons show; selling pays its price.
	[Fact]
	public void ChestTakenInDigLeadsToDecisionAndSellsForItsPrice()
	{
		StartWithMineFourOpen();
		Touch("MineMapButtonCollider");
		Touch("minePrefab3");
		Touch("StartDigButton");
		EngineHost.Run(1215);
		for (int i = 0; i < 4; i++)
			Swipe(Vector2.right);
		EngineHost.Run(10);
		Swipe(Vector2.right);
		EngineHost.Run(6250);
		Assert.True(Chests.WasTreasureChestTaken);
		Assert.Same(Decision, Screens.CurrentDisplayedInstance);
		Assert.True(Decision.UIButton_Sell.activeInHierarchy && Decision.UIButtom_Open.activeInHierarchy);
		int price = Chests.GetTreasureValue(false);
		Tap(Decision.UIButton_Sell);
		Assert.Equal(price, Wallet.CoinsCount);
		Assert.Same(Screens.StatsScreenInstance, Screens.CurrentDisplayedInstance);
	}

	// A second chest opens for its crystal price: refused while too few, then it shows what it holds and
	// OK grants it.
	[Fact]
	public void SecondChestOpensForCrystalsShowsAndGrantsItsContent()
	{
		StartPastTutorial();
		DigAndTakeChest();
		Tap(Decision.UIButton_Sell);
		Tap(Screens.StatsScreenInstance.ContinueButton.gameObject);
		DigAndTakeChest();
		TreasureChestManager.TreasureChestData chest = Chests.chestData;
		Wallet.SetAmountOfItem(Wallet.DiamondItem, chest.openCost - 1);
		Tap(Decision.UIButtom_Open);
		Assert.Same(Decision, Screens.CurrentDisplayedInstance);
		Assert.Equal(chest.openCost - 1, Wallet.DiamondsCount);

		Wallet.SetAmountOfItem(Wallet.DiamondItem, chest.openCost + 2);
		Tap(Decision.UIButtom_Open);
		Assert.Equal(2, Wallet.DiamondsCount);
		AssertShownAndGranted(chest);
	}

	// A won chest left in the save comes back on the decision screen after a restart and opens with no exception.
	[Fact]
	public void WonChestLeftInTheSaveOpensAfterRestart()
	{
		StartPastTutorial();
		DigAndTakeChest();
		StartPastTutorial();
		Assert.Same(Decision, Screens.CurrentDisplayedInstance);
		TreasureChestManager.TreasureChestData chest = Chests.chestData;
		Wallet.SetAmountOfItem(Wallet.DiamondItem, chest.openCost);
		Tap(Decision.UIButtom_Open);
		AssertShownAndGranted(chest);
		Assert.Equal(0, EngineHost.ErrorCount);
	}

	// How much of a chest's reward the player holds: coins, crystals or dust, ingredients, free boosters, equipment.
	static int Held(string name)
	{
		return Wallet.GetAmount(name) + InventoryOfItems.Instance.GetAmount(name) + EquipmentInventory.Instance.getCountItemWithBaseName(name)
			+ Screens.BoosterScreen.boosterSelects.Where(b => BoosterSelectScreen.boosteNames[b.index] == name).Sum(b => b.data.freeUse);
	}

	// The item-found screen shows the chest's content; its OK adds it and goes on to the results.
	static void AssertShownAndGranted(TreasureChestManager.TreasureChestData chest)
	{
		Assert.True(Found.IsShowed);
		Assert.Same(Chests.GetFoundItemByName(chest.rewardName), Found.foundItem);
		Assert.True(Found.UILabel_ItemName.text.Length > 0);
		int had = Held(chest.rewardName);
		EngineHost.Run(300);
		Tap(Found.UIButtom_OK.gameObject);
		Assert.True(chest.added);
		Assert.Equal(had + (Found.foundItem.IsEquipment ? 1 : chest.contentCount), Held(chest.rewardName));
		Assert.Same(Screens.StatsScreenInstance, Screens.CurrentDisplayedInstance);
	}
}
