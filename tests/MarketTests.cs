using System;
using System.Linq;
using UnityEngine;
using Xunit;

// The market screen's offers, buying, the paid and the timed refresh, the limited offers and the daily
// rewards, on a save past the crafting lessons (the online market's selling, buying and gifts: OnlineTests).
public class MarketTests : EngineTest
{
	MarketScreen Screen { get { return ScreenGuiContainer.Instance.MainScreenInstance.MainScreenSwitchableContainer.GuiSubscreen_Market; } }

	// Starts past the crafting lessons (finished mines and a started one, for the limited offer and the daily rewards).
	void Open(int crystals)
	{
		PlayerPrefs.SetString("TutorialProgressManager", GameSaver.SerializeObjectToString(new TutorialProgressManager.TutorialData
		{
			finishedMine = 7, allowMissions = true, equipmentAllowed = true, craftingState = TutorialProgressManager.CraftingTutorialState.finished,
		}, typeof(TutorialProgressManager.TutorialData)));
		PlayerPrefs.SetString("MineManager", "<MineDataToSave><selectedMine>mine00</selectedMine><lastStartedMine>1</lastStartedMine></MineDataToSave>");
		PlayerPrefs.Save();
		StartPastTutorial();
		SpecialInvetory.Instance.Add(SpecialInvetory.Instance.CoinItem, 3000);
		SpecialInvetory.Instance.Add(SpecialInvetory.Instance.DiamondItem, crystals);
	}

	void OpenMarket()
	{
		UICamera.Click(ScreenGuiContainer.Instance.MainScreenInstance.MarketButtonCollider.gameObject);
		EngineHost.Run(10);
	}

	GuiMarketItemIngredient[] Lines { get { return Screen.marketFilter.pooledTable.GetComponentsInChildren<GuiMarketItemIngredient>().Where(l => l.gameObject.activeInHierarchy).ToArray(); } }

	[Fact]
	public void OffersShowAndBuyingPaysAndAddsToInventoryOrIsRefused()
	{
		Open(50);
		OpenMarket();
		Assert.Equal(MarketManager.Instance.getCurrentOffer().Value1.Count, Lines.Length);
		GuiMarketItemIngredient line = Lines[0];
		InventoryItemIngredient item = (InventoryItemIngredient)line.GetContent();
		int cost = item.getCost;
		UICamera.Click(line.buyButton);
		Assert.Equal(1, InventoryOfItems.Instance.GetAmount(item.name));
		Assert.Equal(50 - cost, SpecialInvetory.Instance.DiamondsCount);

		SpecialInvetory.Instance.Remove(SpecialInvetory.Instance.DiamondItem, SpecialInvetory.Instance.DiamondsCount);
		EngineHost.Run(2);
		line = Lines[0];
		item = (InventoryItemIngredient)line.GetContent();
		UICamera.Click(line.buyButton);
		Assert.Equal(0, InventoryOfItems.Instance.GetAmount(item.name));
	}

	[Fact]
	public void PaidRefreshChangesOffersForItsPriceAndIsRefusedWithTooFewCrystals()
	{
		Open(15);
		OpenMarket();
		DateTime before = MarketManager.Instance.mData.lastEquipmentResetTime;
		Assert.Equal("10", Screen.refreshCost.text);
		UICamera.Click(Screen.refreshButton);
		EngineHost.Run(2);
		Assert.Equal(5, SpecialInvetory.Instance.DiamondsCount);
		Assert.True(MarketManager.Instance.mData.lastEquipmentResetTime > before);
		Assert.Equal(MarketManager.Instance.getCurrentOffer().Value1.Count, Lines.Length);

		before = MarketManager.Instance.mData.lastEquipmentResetTime;
		UICamera.Click(Screen.refreshButton);
		Assert.Equal(5, SpecialInvetory.Instance.DiamondsCount);
		Assert.Equal(before, MarketManager.Instance.mData.lastEquipmentResetTime);
	}

	[Fact]
	public void OffersChangeByThemselvesOnALaterStartAfterTheOfferTime()
	{
		Open(0);
		OpenMarket();
		MarketManager.Instance.mData.lastEquipmentResetTime = DateTime.UtcNow - MarketManager.refreshInterval - TimeSpan.FromMinutes(1);
		MarketManager.Instance.saveNow();
		Application.Quit();
		StartPastTutorial();
		OpenMarket();
		Assert.True(MarketManager.Instance.mData.lastEquipmentResetTime > DateTime.UtcNow.AddMinutes(-1));
		Assert.StartsWith("New stock in 3h", Screen.resetCounter.text);
	}

	// The game starts a limited offer, shown on the map with its time left; the daily rewards screen opens with
	// the week's rewards, and claiming pays the marked day's.
	[Fact]
	public void LimitedOfferShowsItsTimeAndDailyRewardClaimPaysTheDays()
	{
		Open(0);
		Assert.Equal(".limitedoffer1", MarketManager.Instance.haveAnySpecialOffer());
		MinemapSetter map = UnityEngine.Object.FindObjectOfType<MinemapSetter>();
		Assert.True(map.limitedOfferButton.activeInHierarchy);
		Assert.Matches(@"^(1d 00h|23:59:\d\d)$", map.limitedOfferTime.label.text);
		// the started offer's pop-up comes first; closed, the daily rewards follow
		Assert.True(ShopPackPopupper.instance.IsShowed);
		UICamera.Click(ShopPackPopupper.instance.closeButton);
		EngineHost.Run(60);
		DailyRewardsScreen daily = ScreenGuiContainer.Instance.MainScreenInstance.dailyRewardScreen;
		Assert.True(daily.IsShowed);
		Assert.Equal(new[] { "Day 1", "Day 2", "Day 3", "Day 4", "Day 5", "Day 6", "Day 7" }, daily.dayLabels.Select(l => l.text));
		int today = Array.FindIndex(daily.todayMarks, m => m.activeSelf);
		Assert.Equal(0, today);
		Assert.Equal("item-crystal", daily.rewardSprites[today].spriteName);
		int amount = int.Parse(daily.amountLabels[today].text);
		UICamera.Click(daily.claimButton);
		Assert.Equal(amount, SpecialInvetory.Instance.DiamondsCount);
		Assert.False(daily.IsShowed);
	}
}
