using System.Linq;
using UnityEngine;
using Xunit;

// Job 10: the shop. Its tabs lay their offers out as buttons; a tap buys a game-currency offer at once,
// while a store offer (coins, the coin doubler) goes to the app store, which answers unpaid, so nothing
// is granted.
public class ShopTests : EngineTest
{
	ShopControler shop;
	SpecialInvetory wallet;

	// The game scene on the main menu, its shop tabs holding these offers as the scene's shop would
	// (tab labels and button lines are the scene's art), opened on the tab of the given type.
	void OpenShop(ShopControler.ShopType type, int crystals, params InAppDescription[] offers)
	{
		OpenShop(type, crystals, null, offers);
	}

	void OpenShop(ShopControler.ShopType type, int crystals, System.Action before, params InAppDescription[] offers)
	{
		MenuSave.Open(DataPath);
		shop = FunSingleton<ShopControler>.Instance;
		wallet = SpecialInvetory.Instance;
		wallet.Add(wallet.DiamondItem, crystals);
		shop.addEnergy = new InAppDescription { id = ".energyadd", type = ShopControler.OtherInApp.OtherInApps, costInUSD = "1.99" };
		shop.tabs.Tabs = new Tab[4];
		shop.switcher.AllSwitchingGuis.Clear();
		for (int i = 0; i < 4; i++)
		{
			ShopScreen screen = Child<ShopScreen>(shop.switcher.transform);
			screen.content = screen.transform;
			shop.switcher.AllSwitchingGuis.Add(screen);
			shop.tabs.Tabs[i] = Child<Tab>(shop.tabs.transform);
			shop.tabs.Tabs[i].Background = shop.tabs.Tabs[i].gameObject.AddComponent<UISprite>();
			shop.tabs.Tabs[i].ButtonCollider = shop.tabs.Tabs[i].gameObject.AddComponent<BoxCollider>();
		}
		ShopScreen tab = shop.switcher.AllSwitchingGuis[(int)type] as ShopScreen;
		foreach (InAppDescription offer in offers)
		{
			(offer.type == ShopControler.OtherInApp.CoinDoubler ? tab.specialInapps : tab.myInapps).Add(offer);
		}
		shop.specialButtonPrefab.button.SetActive(true);
		foreach (ShopButton prefab in new ShopButton[] { shop.buttonPrefab, shop.packButtonPrefab, shop.chestButtonPrefab, ShopPackPopupper.instance.button })
		{
			prefab.button.SetActive(true);
			prefab.firstLine.label = prefab.costLine.label = new[] { Child<UILabel>(prefab.transform), Child<UILabel>(prefab.transform) };
			prefab.firstLine.sprites = prefab.costLine.sprites = new[] { Child<UISprite>(prefab.transform), Child<UISprite>(prefab.transform) };
		}
		shop.packButtonPrefab.detailsButton.SetActive(true);
		shop.detailBuyButton.SetActive(true);
		before?.Invoke();
		shop.showShop(type);
		EngineHost.Run(30);
	}

	static T Child<T>(Transform parent) where T : Component
	{
		T part = new GameObject(typeof(T).Name).AddComponent<T>();
		part.transform.parent = parent;
		return part;
	}

	static InAppDescription Offer(string id, string cost, int coins, ShopControler.OtherInApp type = ShopControler.OtherInApp.Basic)
	{
		bool store = id[1] != '.';
		return new InAppDescription { id = id, type = type, formatedCost = store ? "" : cost, costInUSD = store ? cost : "", coins = coins };
	}

	void Tap(InAppDescription offer)
	{
		UICamera.Click(shop.showedButtons.Concat(shop.showedPackButtons).Concat(shop.showedChestButtons).First(b => b.myDesc == offer).button);
		EngineHost.Run(30);
	}

	[Fact]
	public void CrystalOfferIsBoughtAndStoreOfferEndsUnpaid()
	{
		InAppDescription soft = Offer("..coins1", "50 item-crystal", 1000);
		InAppDescription store = Offer(".coins2", "0.99", 5000);
		InAppDescription doubler = Offer(".coinsdoubler", "2.99", 0, ShopControler.OtherInApp.CoinDoubler);
		OpenShop(ShopControler.ShopType.Coin, 60, soft, store, doubler);
		int errors = EngineHost.ErrorCount, lives = EnergyManagerWithBatteries.Instance.livesLimit;
		Assert.Equal(2, shop.showedButtons.Count);
		SpecialShopButton doublerRow = Assert.Single(shop.showedSpecialButtons);

		Tap(soft);
		Assert.Equal(1000, wallet.CoinsCount);
		Assert.Equal(10, wallet.DiamondsCount);

		Tap(store);
		Assert.Equal("$0.99", store.formatedCost);
		Assert.Equal(1000, wallet.CoinsCount);
		Assert.False(shop.waitObject.activeSelf);
		Assert.True(DialogGui.Instance.IsShowed);
		Assert.Equal(lives, EnergyManagerWithBatteries.Instance.livesLimit);

		UICamera.Click(doublerRow.button);
		EngineHost.Run(30);
		Assert.False(wallet.haveCoinDoubler);
		Assert.True(doublerRow.costButton.activeSelf);
		Assert.Equal(errors, EngineHost.ErrorCount);
	}

	// A coin doubler bought earlier (kept under its offer's id, as the shop grants it) shows as owned
	// and doubles the coins the game pays.
	[Fact]
	public void OwnedCoinDoublerShowsAsOwnedAndDoublesCoins()
	{
		InAppDescription doubler = Offer(".coinsdoubler", "2.99", 0, ShopControler.OtherInApp.CoinDoubler);
		OpenShop(ShopControler.ShopType.Coin, 0, () => SpecialInvetory.Instance.Add(doubler.id, 1), doubler);
		SpecialShopButton row = Assert.Single(shop.showedSpecialButtons);
		Assert.True(row.checker.activeSelf);
		new SpinnerItem.SpinnerItemData { rewardType = SpinnerItem.SpinnerItemData.RewardType.coin, count = 100 }.addToInventory();
		Assert.Equal(200, wallet.CoinsCount);
	}

	[Fact]
	public void WithoutEnoughCrystalsNothingIsBoughtAndTheShopCloses()
	{
		InAppDescription soft = Offer("..coins1", "50 item-crystal", 1000);
		OpenShop(ShopControler.ShopType.Coin, 49, soft);
		Tap(soft);
		Assert.Equal(0, wallet.CoinsCount);
		Assert.Equal(49, wallet.DiamondsCount);
		Assert.True(DialogGui.Instance.IsShowed);
		Assert.False(shop.gameObject.activeSelf);
	}

	// A pack gives coins, magic dust and its other content, listed on its details; a recipe the player
	// owns is not on offer.
	[Fact]
	public void PackBoughtFromItsDetailsGivesItsContentButNoOwnedRecipe()
	{
		InAppDescription pack = Offer("..pack1", "100 item-crystal", 500, ShopControler.OtherInApp.recipePack);
		pack.magicDust = 5;
		pack.otherContent = new[] { "recipe_Basic helmet", "recipe_Basic clothes", "iron" };
		pack.otherContentCounts = new[] { 1, 1, 3 };
		OpenShop(ShopControler.ShopType.Pack, 100, () => InventoryOfRecipes.Instance.Add("Basic helmet", 1, true), pack);
		Assert.Equal(2, pack.content.Count);
		UICamera.Click(shop.showedPackButtons[0].detailsButton);
		Assert.True(shop.contentDetail.IsShowed);
		Assert.Equal(pack.content, shop.contentHandler.GetContentToBeDisplayed());

		UICamera.Click(shop.detailBuyButton);
		EngineHost.Run(30);
		Assert.False(shop.contentDetail.IsShowed);
		Assert.Equal(0, wallet.DiamondsCount);
		Assert.Equal(500, wallet.CoinsCount);
		Assert.Equal(5, wallet.GetAmount(SpecialInvetory.magicDustName));
		Assert.Equal(1, InventoryOfRecipes.Instance.GetAmount("Basic clothes"));
		Assert.Equal(3, InventoryOfItems.Instance.GetAmount("iron"));
		Assert.Single(pack.content);
	}

	// A limited pack is listed only while its offer runs; the offer's start announces it in a pop-up,
	// and buying it there ends the offer.
	[Fact]
	public void LimitedPackShowsWhenItsOfferStartsAndBuyingItEndsTheOffer()
	{
		InAppDescription limited = Offer("..limitedCrystals", "40 item-crystal", 0, ShopControler.OtherInApp.dustPack);
		limited.regular = false;
		limited.magicDust = 20;
		OpenShop(ShopControler.ShopType.Pack, 40, limited);
		Assert.Empty(shop.showedPackButtons);
		MarketManager market = InGameSerializedSingleton<MarketManager>.Instance;
		market.offerStart(limited.id, System.TimeSpan.FromHours(1));
		ShopPackPopupper popup = ShopPackPopupper.instance;
		Assert.True(popup.IsShowed);
		Assert.Same(limited, popup.button.myDesc);
		UICamera.Click(popup.button.button);
		EngineHost.Run(30);
		Assert.Equal(20, wallet.GetAmount(SpecialInvetory.magicDustName));
		Assert.Equal(0, wallet.DiamondsCount);
		Assert.False(market.havOffrerReady(limited.id));
		Assert.False(popup.IsShowed);
	}

	// A chest bought for crystals closes the shop and shows what the chest holds, to be taken.
	[Fact]
	public void ChestBoughtForCrystalsIsOpenedAndItsContentTaken()
	{
		InAppDescription wooden = Offer("..WoodenChest", "30 item-crystal", 0, ShopControler.OtherInApp.treasurechest);
		OpenShop(ShopControler.ShopType.Chests, 30, wooden);
		Tap(wooden);
		Assert.Equal(0, wallet.DiamondsCount);
		Assert.False(shop.gameObject.activeSelf);
		GuiScreen_TreasureChestItemFound found = ScreenGuiContainer.Instance.GuiScreen_TreasureChestItemFoundInstance;
		Assert.True(found.IsShowed);
		MarketManager market = InGameSerializedSingleton<MarketManager>.Instance;
		Assert.True(market.haveBoughtChestToShow);
		string content = market.getBoughtChest.rewardName;
		Assert.True(market.addBoughtChestReward(false));
		Assert.False(market.haveBoughtChestToShow);
		Assert.Equal(market.getBoughtChest.contentCount, wallet.GetAmount(content) + InventoryOfItems.Instance.GetAmount(content));
	}
}

// The game scene opened on the main menu: a save past the first (tutorial) dig, missions allowed.
static class MenuSave
{
	public static void Open(string dataPath)
	{
		PlayerPrefs.SetString("TutorialProgressManager", GameSaver.SerializeObjectToString(
			new TutorialProgressManager.TutorialData { finishedMine = 0, allowMissions = true }, typeof(TutorialProgressManager.TutorialData)));
		PlayerPrefs.Save();
		Scenes.Start(dataPath, _ => { });
	}
}
