using System.Linq;
using UnityEngine;
using Xunit;

// Missions, through the menu's missions screen. Finished missions pay their reward when the screen
// closes and their stars fill the megaquest, whose chest opens on its decision screen; a mission is skipped
// for crystals.
public class MissionTests : EngineTest
{
	static MissionManager Missions { get { return MissionManager.Instance; } }

	// A dig of mine 1, given up where the miner falls (some 45 m down), finishes a "Dig 100 m" mission 60 m done;
	// closing the missions screen pays it
	// and its star finishes the first megaquest, whose chest opens for free and holds a piece of gear.
	[Fact]
	public void DigFinishesMissionWhichPaysAndFinishesTheMegaquestWhoseChestOpens()
	{
		// a player some digs on: the game opens the map after the dig, with no lessons left
		PlayerPrefs.SetString("TutorialProgressManager", GameSaver.SerializeObjectToString(new TutorialProgressManager.TutorialData
		{
			finishedMine = 5, allowMissions = true, equipmentAllowed = true, craftingState = TutorialProgressManager.CraftingTutorialState.finished,
		}, typeof(TutorialProgressManager.TutorialData)));
		StartPastTutorial();
		// 60 of its 100 m dug before
		MissionManager.Mission dig = Missions.getMissions().First(m => m.missionID == 3);
		dig.formaterData[1] = 60;
		dig.completeFract = 0.6f;
		Missions.getMegaquest().completedStar = Missions.getMegaquest().toFinish - 1;
		Tap("DigMoreButton");
		Tap("StartDigButton");
		EngineHost.Run(1000);
		Tap("reviveDialog/dieButton");
		Tap("FullInventoryDialog/die");
		ConfirmLevelUps();
		Tap("ContinueButton");
		Assert.True(dig.completeFract >= 1f);
		int coins = SpecialInvetory.Instance.CoinsCount;
		Tap("MissionsButtonCollider");
		Tap("MineMapButtonCollider");
		Assert.Equal(coins + dig.reward.count, SpecialInvetory.Instance.CoinsCount);
		Assert.DoesNotContain(dig, Missions.getMissions());
		Assert.Equal(2, Missions.getMegaquest().count);
		Assert.True(ScreenGuiContainer.Instance.GuiScreen_TreasureChestDecisionInstance.IsShowed);
		// the first megaquest chest can't be sold: no sell button, no price
		Assert.False(ScreenGuiContainer.Instance.GuiScreen_TreasureChestDecisionInstance.UILabel_SellPrice.gameObject.activeInHierarchy);
		Tap("UIButtom_Open");
		Tap("UIButtom_OK");
		Assert.Single(EquipmentInventory.Instance.GetAllItems());
		Assert.Null(Missions.megaquestrewardData);
	}

	// The screen lists three missions by their texts; a skip is refused without crystals, then replaces the mission.
	[Fact]
	public void ScreenShowsThreeMissionsAndSkipCostsCrystals()
	{
		StartPastTutorial();
		Tap("MissionsButtonCollider");
		Assert.Equal(3, Scenes.Screen().Count(l => l.StartsWith("label missionDescription: ") && !l.Contains("MISSION_") && l.Any(char.IsDigit)));
		MissionManager.Mission first = Missions.getMissions()[0];
		Tap("missionPrefab0/ButtonCollider");
		Tap("rightButton");
		Assert.Same(first, Missions.getMissions()[0]);
		SpecialInvetory.Instance.Add(SpecialInvetory.Instance.DiamondItem, Missions.getSkipCost(0));
		EngineHost.Run(100);
		Tap("missionPrefab0/ButtonCollider");
		Tap("rightButton");
		Assert.Equal(0, SpecialInvetory.Instance.DiamondsCount);
		Assert.NotSame(first, Missions.getMissions()[0]);
	}

	// From the second megaquest on, its chest may be sold for coins instead.
	[Fact]
	public void LaterMegaquestChestSellsForCoins()
	{
		StartPastTutorial();
		MissionManager.Megaquest second = Missions.getMegaquest();
		second.count = 2;
		second.toFinish = 10;
		second.completedStar = 9;
		Missions.getMissions()[0].completeFract = 1f;
		Missions.missionsHide();
		int coins = SpecialInvetory.Instance.CoinsCount, sell = Missions.megaquestrewardData.sellCost;
		Assert.True(sell > 0);
		Assert.True(Missions.showMegaquestGained(null));
		UICamera.Click(ScreenGuiContainer.Instance.GuiScreen_TreasureChestDecisionInstance.UIButton_Sell);
		Assert.Equal(coins + sell, SpecialInvetory.Instance.CoinsCount);
		Assert.Null(Missions.megaquestrewardData);
		Assert.False(ScreenGuiContainer.Instance.GuiScreen_TreasureChestDecisionInstance.IsShowed);
	}

	// A start with a finished mission not yet paid opens the menu on the map; the missions button shows
	// the missions and pays the finished one.
	[Fact]
	public void StartWithAFinishedMissionShowsTheMapAndTheMissionsPayIt()
	{
		StartPastTutorial();
		MissionManager.Mission done = Missions.getMissions()[0];
		done.completeFract = 1f;
		Application.Quit();
		StartPastTutorial();
		EndScreenMainContainer hub = ScreenGuiContainer.Instance.MainScreenInstance.MainScreenSwitchableContainer;
		Assert.True(hub.GuiSubscreen_MineMap.IsShowed);
		Tap("MissionsButtonCollider");
		EngineHost.Run(200);
		Assert.True(hub.GuiSubscreen_Missions.IsShowed);
		Assert.Equal(done.reward.count, SpecialInvetory.Instance.CoinsCount);
	}
}
