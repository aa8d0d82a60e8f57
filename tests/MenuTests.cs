using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// Through the game scene: the menu's tutorial gates and quit dialog, the mine
// map's unlock rules, the tutorial progress, the settings' welcome-back reward and notification asks,
// and the analytics hooks.
public class MenuTests : EngineTest
{
	MineManager Mines { get { return InGameSerializedSingleton<MineManager>.Instance; } }
	SpecialInvetory Wallet { get { return SpecialInvetory.Instance; } }
	List<DataForMine> All { get { return FunSingleton<MinesInstanceManager>.Instance.GetAllReferences(); } }

	void Start(TutorialProgressManager.TutorialData saved = null)
	{
		if (saved != null)
		{
			PlayerPrefs.SetString("TutorialProgressManager", GameSaver.SerializeObjectToString(saved, typeof(TutorialProgressManager.TutorialData)));
			PlayerPrefs.Save();
		}
		Scenes.Start(DataPath, _ => { });
	}

	EndScreenMainContainer Hub { get { return ScreenGuiContainer.Instance.MainScreenInstance.MainScreenSwitchableContainer; } }

	// Before the tutorial opens them, the market, missions and clan buttons only tell that
	// they are locked; the menu stays on the map.
	[Fact]
	public void LockedMenuButtonsShowNoticeAndStayOnMap()
	{
		Start(new TutorialProgressManager.TutorialData { finishedMine = 0 });
		foreach (string button in new[] { "MarketButtonCollider", "MissionsButtonCollider", "ClanScreenButtonCollider" })
		{
			Tap(button);
			Assert.True(DialogGui.Instance.IsShowed, button);
			Assert.Same(Hub.GuiSubscreen_MineMap, Hub.CurrentDisplayedInstance);
			DialogGui.Instance.Hide();
			EngineHost.Run(30);
		}
		// the quit dialog after them shows its own two buttons' labels, not the one button's
		EngineHost.PressKey(KeyCode.Escape);
		EngineHost.Run(30);
		Assert.DoesNotContain(Scenes.Screen(), l => l.StartsWith("label fourthButtonText"));
	}

	// During the crafting tutorial, leaving for another screen asks first; continuing switches.
	[Fact]
	public void CraftingTutorialAsksBeforeLeaving()
	{
		Start(new TutorialProgressManager.TutorialData { finishedMine = 2, allowMissions = true, craftingState = TutorialProgressManager.CraftingTutorialState.experimentStarted });
		Tap("MissionsButtonCollider");
		Assert.True(DialogGui.Instance.IsShowed);
		Assert.Same(Hub.GuiSubscreen_MineMap, Hub.CurrentDisplayedInstance);
		UICamera.Click(DialogGui.Instance.leftButton);
		EngineHost.Run(30);
		Assert.Same(Hub.GuiSubscreen_Missions, Hub.CurrentDisplayedInstance);
	}

	// Escape on another screen goes back to the map; Escape on the map asks to quit.
	[Fact]
	public void EscapeReturnsToMapThenAsksToQuit()
	{
		Start(new TutorialProgressManager.TutorialData { finishedMine = 0, allowMissions = true });
		Tap("MissionsButtonCollider");
		Assert.Same(Hub.GuiSubscreen_Missions, Hub.CurrentDisplayedInstance);
		EngineHost.PressKey(KeyCode.Escape);
		EngineHost.Run(30);
		Assert.Same(Hub.GuiSubscreen_MineMap, Hub.CurrentDisplayedInstance);
		Assert.False(DialogGui.Instance.IsShowed);
		EngineHost.PressKey(KeyCode.Escape);
		EngineHost.Run(30);
		Assert.True(DialogGui.Instance.IsShowed);
		Assert.Same(Hub.GuiSubscreen_MineMap, Hub.CurrentDisplayedInstance);
	}

	// A quest-locked mine opens when the mine before it has a star, or for crystals; each
	// crystal unlock raises the next price; a locked mine can't be played, an open one is selected.
	[Fact]
	public void QuestLockedMineOpensByStarOrCrystalsAndOnlyOpenMinesPlay()
	{
		Start();
		DataForMine first = All[1], second = All[2], third = All[3];
		Assert.False(Mines.isMineUnlocked(first));
		Mines.tryPlayMine(second);
		Assert.NotEqual(second.name, Mines.savedData.selectedMine);

		Mines.savedData.starsGained[All[0].name] = 1;
		Assert.True(Mines.isMineUnlocked(first));

		int price = Mines.unlockCost(second, false);
		Assert.False(Mines.unlockAndPay(second, false));
		Assert.False(Mines.isMineUnlocked(second));
		Wallet.Add(Wallet.DiamondItem, price);
		Assert.True(Mines.unlockAndPay(second, false));
		Assert.True(Mines.isMineUnlocked(second));
		Assert.Equal(0, Wallet.DiamondsCount);
		Assert.True(Mines.unlockCost(third, false) > price);

		Mines.tryPlayMine(second);
		Assert.Equal(second.name, Mines.savedData.selectedMine);
	}

	// A world gate needs a star on the mine before it and 20 stars in all (a star past the first
	// on each mine counts); short of the stars, playing it opens the gate dialog, which tells how many are
	// missing, closes by its x and opens the world for crystals.
	[Fact]
	public void WorldGateOpensWithEnoughStars()
	{
		Start();
		DataForMine gate = All[20];
		Mines.savedData.starsGained[All[19].name] = 1;
		Assert.False(Mines.isMineUnlocked(gate));
		Mines.tryPlayMine(gate);
		Assert.Equal(string.Format(Language.Get("need_more"), 20), Mines.mineGateDialog.needMore.text);
		Tap("mineGateDialog/xButton");
		Assert.False(Mines.mineGateDialog.gameObject.activeSelf);
		Assert.NotEqual(gate.name, Mines.savedData.selectedMine);

		Mines.tryPlayMine(gate);
		Wallet.Add(Wallet.DiamondItem, gate.crystalCost);
		Tap("mineGateDialog/unlockButton");
		Assert.True(Mines.isMineBuyUnlocked(gate));
		Assert.Equal(0, Wallet.DiamondsCount);
		Mines.savedData.forceUnlocked[gate.name] = false;

		// the numbered mines 1 to 7 (place 2, the gold mine, is off the path)
		foreach (int i in new[] { 0, 1, 3, 4, 5, 6, 7 })
		{
			Mines.savedData.starsGained[All[i].name] = 4;
		}
		Assert.Equal(21, Mines.allGainedStars);
		Assert.True(Mines.isMineUnlocked(gate));
	}

	// Finishing the second mine starts the crafting tutorial (crafting open, the market not
	// yet); finishing an earlier mine again never lowers the progress.
	[Fact]
	public void FinishingSecondMineOpensCraftingButNotMarket()
	{
		Start();
		TutorialProgressManager tutorial = InGameSerializedSingleton<TutorialProgressManager>.Instance;
		tutorial.SerializedObject = new TutorialProgressManager.TutorialData { finishedMine = 1 };
		Assert.False(tutorial.craftingAllowed);

		Mines.forceSetSelectedMine(Mines.getMineDataByNum(3));
		tutorial.finishMine();
		Assert.Equal(2, tutorial.getFinishedMine);
		Assert.True(tutorial.craftingAllowed);
		Assert.True(tutorial.craftingTutorialInProgress);
		Assert.False(tutorial.marketAllowed);

		Mines.forceSetSelectedMine(Mines.getMineDataByNum(1));
		tutorial.finishMine();
		Assert.Equal(2, tutorial.getFinishedMine);
	}

	// A player back after six days gets 3 crystals once, three frames after coming back.
	[Fact]
	public void WelcomeBackRewardIsGivenOnceForDaysAway()
	{
		Start();
		Settings settings = InGameSerializedSingleton<Settings>.Instance;
		settings.HandleApplicationPause(true);
		((Settings.SettingsData)settings.SerializedObject).lastOffDate = DateTime.UtcNow.AddDays(-6);
		int before = Wallet.DiamondsCount;
		EngineHost.Run(2);
		Assert.Equal(before, Wallet.DiamondsCount);
		EngineHost.Run(1);
		Assert.Equal(before + 3, Wallet.DiamondsCount);
		EngineHost.Run(10);
		Assert.Equal(before + 3, Wallet.DiamondsCount);
	}

	// The notification question is asked at most twice, five days apart, unless forced;
	// turning notifications on registers for pushes.
	[Fact]
	public void NotificationAskIsSpacedAndCapped()
	{
		Start();
		Settings settings = InGameSerializedSingleton<Settings>.Instance;
		Settings.SettingsData data = (Settings.SettingsData)settings.SerializedObject;
		settings.tryAskForNotifications(Settings.NotificationAskType.General);
		settings.tryAskForNotifications(Settings.NotificationAskType.General);
		Assert.Equal(1, data.notificationAsked);
		for (int i = 0; i < 2; i++)
		{
			data.lastTimeDialogShowed = DateTime.UtcNow.AddDays(-6);
			settings.tryAskForNotifications(Settings.NotificationAskType.General);
		}
		Assert.Equal(2, data.notificationAsked);
		settings.tryAskForNotifications(Settings.NotificationAskType.Clan, true);
		Assert.Equal(0, data.notificationAsked);

		settings.socialNotification = true;
		Assert.Equal(1, settings.pushAllowedProgres);
	}
}
