using System.Linq;
using UnityEngine;
using Xunit;

// The shop and the slot machine of the game scene. The menu's shop button opens the shop; its tabs
// lay their offers out as buttons; a tap buys a game-currency offer at once, while a store offer (coins,
// packs, the coin doubler) goes to the app store, which answers unpaid, so nothing is granted.
public class ShopTests : EngineTest
{
	ShopControler shop;
	SpecialInvetory wallet;

	// The game scene on the main menu with these crystals; the menu's shop button opens the shop, then a
	// tap on the tab of the given type.
	void OpenShop(ShopControler.ShopType type, int crystals, System.Action before = null)
	{
		StartPastTutorial();
		shop = FunSingleton<ShopControler>.Instance;
		wallet = SpecialInvetory.Instance;
		wallet.Add(wallet.DiamondItem, crystals);
		before?.Invoke();
		Tap(ScreenGuiContainer.Instance.MainScreenInstance.ShopButtonCollider.gameObject);
		Tap(shop.tabs.Tabs[(int)type].gameObject);
	}

	ShopButton Offer(string id)
	{
		return shop.showedButtons.Concat(shop.showedPackButtons).Concat(shop.showedChestButtons).First(b => b.myDesc.id == id);
	}

	[Fact]
	public void StoreOffersEndUnpaidAndCrystalOfferIsBought()
	{
		OpenShop(ShopControler.ShopType.Pack, 140);
		int errors = EngineHost.ErrorCount, lives = EnergyManagerWithBatteries.Instance.livesLimit;
		Assert.Equal(2, shop.showedPackButtons.Count);
		ShopButton store = Offer(".regularpack1");
		Assert.Equal("100", Offer("..regularCrystals").costLine.label[0].text);

		Tap(store.button);
		Assert.Equal(0, wallet.CoinsCount);
		Assert.False(shop.waitObject.activeSelf);
		Assert.True(DialogGui.Instance.IsShowed);
		Assert.Equal(lives, EnergyManagerWithBatteries.Instance.livesLimit);
		DialogGui.Instance.Hide();

		Tap(shop.tabs.Tabs[(int)ShopControler.ShopType.Coin].gameObject);
		SpecialShopButton doubler = Assert.Single(shop.showedSpecialButtons);
		Tap(doubler.button);
		Assert.False(wallet.haveCoinDoubler);
		Assert.True(doubler.costButton.activeSelf);
		Assert.Equal(errors, EngineHost.ErrorCount);

		Tap(shop.tabs.Tabs[(int)ShopControler.ShopType.Pack].gameObject);
		Tap(Offer("..regularCrystals").button);
		Assert.Equal(500, wallet.CoinsCount);
		Assert.Equal(40, wallet.DiamondsCount);

		// the energy slot: the refill dialog's store offer, opened from the menu's energy meter
		Tap(ScreenGuiContainer.Instance.MainScreenInstance.GetComponentInChildren<MenuEnergyMeter>().ActionButtonCollider.gameObject);
		Tap(BigDialog.instance.button2);
		Assert.Equal(lives, EnergyManagerWithBatteries.Instance.livesLimit);
		Assert.Equal(errors, EngineHost.ErrorCount);
	}

	// The app store is asked for the store offers' prices as the shop wakes, so the coin tab shows
	// them at its first opening (a new start has a new IAPManager, as a new process would).
	[Fact]
	public void CoinTabShowsStorePricesAtFirstOpening()
	{
		typeof(IAPManager).GetField("instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
		OpenShop(ShopControler.ShopType.Coin, 0);
		Assert.Equal(new[] { "$0.99", "$4.99" }, shop.showedButtons.Select(b => b.costLine.label[0].text));
		Assert.Equal("$2.99", Assert.Single(shop.showedSpecialButtons).cost.text);
	}

	// A coin doubler bought earlier (kept under its offer's id, as the shop grants it) shows as owned
	// and doubles the coins the game pays.
	[Fact]
	public void OwnedCoinDoublerShowsAsOwnedAndDoublesCoins()
	{
		OpenShop(ShopControler.ShopType.Coin, 0, () => SpecialInvetory.Instance.Add(".coinsdoubler", 1));
		Assert.True(Assert.Single(shop.showedSpecialButtons).checker.activeSelf);
		new SpinnerItem.SpinnerItemData { rewardType = SpinnerItem.SpinnerItemData.RewardType.coin, count = 100 }.addToInventory();
		Assert.Equal(200, wallet.CoinsCount);
	}

	[Fact]
	public void WithoutEnoughCrystalsNothingIsBoughtAndTheShopCloses()
	{
		OpenShop(ShopControler.ShopType.Pack, 99);
		Tap(Offer("..regularCrystals").button);
		Assert.Equal(0, wallet.CoinsCount);
		Assert.Equal(99, wallet.DiamondsCount);
		Assert.True(DialogGui.Instance.IsShowed);
		Assert.False(shop.gameObject.activeSelf);
	}

	// A pack gives coins, magic dust and its other content, listed on its details; a recipe the player
	// owns is not on offer.
	[Fact]
	public void PackBoughtFromItsDetailsGivesItsContentButNoOwnedRecipe()
	{
		OpenShop(ShopControler.ShopType.Pack, 100, () => InventoryOfRecipes.Instance.Add("Basic helmet", 1, true));
		ShopPackButton pack = (ShopPackButton)Offer("..regularCrystals");
		Assert.Equal(2, pack.myDesc.content.Count);
		Tap(pack.detailsButton);
		Assert.True(shop.contentDetail.IsShowed);
		InAppDescription bought = pack.myDesc;

		Tap(shop.detailBuyButton);
		Assert.False(shop.contentDetail.IsShowed);
		Assert.False(shop.detailName.gameObject.activeInHierarchy);
		Assert.Equal(0, wallet.DiamondsCount);
		Assert.Equal(500, wallet.CoinsCount);
		Assert.Equal(5, wallet.GetAmount(SpecialInvetory.magicDustName));
		Assert.Equal(1, InventoryOfRecipes.Instance.GetAmount("Basic clothes"));
		Assert.Equal(3, InventoryOfItems.Instance.GetAmount("iron"));
		Assert.Single(bought.content);
	}

	// A limited pack is listed only while its offer runs; the offer's start announces it in a pop-up,
	// and buying it there ends the offer. The shop opened again lists the next pack.
	[Fact]
	public void LimitedPackShowsWhenItsOfferStartsAndBuyingItEndsTheOffer()
	{
		OpenShop(ShopControler.ShopType.Pack, 40);
		Assert.DoesNotContain(shop.showedPackButtons, b => b.myDesc.id == "..limitedCrystals");
		MarketManager market = InGameSerializedSingleton<MarketManager>.Instance;
		market.offerStart("..limitedCrystals", System.TimeSpan.FromHours(1));
		ShopPackPopupper popup = ShopPackPopupper.instance;
		Assert.True(popup.IsShowed);
		Assert.Equal("..limitedCrystals", popup.button.myDesc.id);
		Tap(popup.button.button);
		Assert.Equal(20, wallet.GetAmount(SpecialInvetory.magicDustName));
		Assert.Equal(0, wallet.DiamondsCount);
		Assert.False(market.havOffrerReady("..limitedCrystals"));
		Assert.False(popup.IsShowed);
		market.offerStart(".limitedoffer1", System.TimeSpan.FromDays(1));
		Tap("limitedOfferButton");
		Assert.Equal(".limitedoffer1", Assert.Single(shop.showedPackButtons, b => !b.myDesc.regular).myDesc.id);
	}

	// A chest bought for crystals closes the shop and shows what the chest holds, to be taken.
	[Fact]
	public void ChestBoughtForCrystalsIsOpenedAndItsContentTaken()
	{
		OpenShop(ShopControler.ShopType.Chests, 30);
		Tap(Offer("..WoodenChest").button);
		Assert.Equal(0, wallet.DiamondsCount);
		Assert.False(shop.gameObject.activeSelf);
		GuiScreen_TreasureChestItemFound found = ScreenGuiContainer.Instance.GuiScreen_TreasureChestItemFoundInstance;
		Assert.True(found.IsShowed);
		MarketManager market = InGameSerializedSingleton<MarketManager>.Instance;
		Assert.True(market.haveBoughtChestToShow);
		TreasureChestManager.TreasureChestData chest = market.getBoughtChest;
		System.Func<int> held = () => wallet.GetAmount(chest.rewardName) + InventoryOfItems.Instance.GetAmount(chest.rewardName)
			+ ScreenGuiContainer.Instance.BoosterScreen.boosterSelects.Where(b => BoosterSelectScreen.boosteNames[b.index] == chest.rewardName).Sum(b => b.data.freeUse);
		int had = held();
		EngineHost.Run(100);
		Tap(found.buttonGetChest.gameObject);
		Assert.False(market.haveBoughtChestToShow);
		Assert.Equal(had + chest.contentCount, held());
	}

	// The top bar's "+" over the shown shop turns it to that tab and leaves the screen answering touches.
	[Fact]
	public void TopBarPlusOverTheShopTurnsItsTabAndLeavesTouchesOn()
	{
		OpenShop(ShopControler.ShopType.Chests, 30);
		Tap(ScreenGuiContainer.Instance.addCoins);
		Assert.True(shop.switcher.AllSwitchingGuis[(int)ShopControler.ShopType.Coin].IsShowed);
		Assert.False(FunSingleton<GuiManager>.Instance.inputLock.IsLocked());
	}

	// The slot machine, on the map once mine 11 is open: the day boxes mark the days played in a row; a spin
	// costs five crystals, and three reels that stop on the same reward pay it out when the player taps the
	// win; a mega spin, five crystals too, shows a win only when its three reels stop alike, kept until taken.
	[Fact]
	public void SlotMachineMarksDaysInARowAndPaysWhatItsSpinsLandOn()
	{
		PlayerPrefs.SetString("MineManager", "<MineDataToSave><selectedMine>mine00</selectedMine><forceUnlocked><item><key><string>mine11</string></key>"
			+ "<value><boolean>true</boolean></value></item></forceUnlocked></MineDataToSave>");
		PlayerPrefs.SetString("spinnMachine", GameSaver.SerializeObjectToString(
			new spinnMachine.SpinMachineData { lastDate = System.DateTime.Now.Date.AddDays(-1), inRow = 2 }, typeof(spinnMachine.SpinMachineData)));
		StartPastTutorial();
		wallet = SpecialInvetory.Instance;
		wallet.Add(wallet.DiamondItem, 10);
		spinnMachine machine = InGameSerializedSingleton<spinnMachine>.Instance;
		int errors = EngineHost.ErrorCount;
		Tap(Object.FindObjectOfType<SlotMachineIco>().gameObject);
		Assert.True(machine.gameObject.activeSelf);
		Assert.Equal(new[] { true, true, true, false, false }, machine.checkers.Select(c => c.activeSelf));

		// a spin that lands three alike is paid out on a tap of the win
		EngineHost.SetSeed(6);
		Tap(machine.startSpinButton);
		EngineHost.Run(700);
		Assert.Equal(wallet.CoinItem, machine.winItem.spriteName);
		int coins = int.Parse(machine.winCount.text);
		EngineHost.Run(100);
		Tap(machine.winClick);
		Assert.Equal(coins, wallet.CoinsCount);
		Assert.False(machine.winClick.activeSelf);
		Assert.False(machine.winCount.gameObject.activeInHierarchy);

		Tap(machine.startMegaSpinButton);
		EngineHost.Run(700);
		// what each reel stopped on: its item in the window
		SpinnerItem.SpinnerItemData[] landed = machine.spinners.Select(r => r.items.OrderBy(i => Mathf.Abs(i.localPosition.y)).First().getReward()).ToArray();
		bool alike = landed[0] == landed[1] && landed[1] == landed[2];
		Assert.Equal(alike, machine.winClick.activeSelf);
		Assert.Equal(coins, wallet.CoinsCount);
		Assert.Equal(0, wallet.DiamondsCount);
		Assert.Equal(10, wallet.GetAmount("slotmachine-spent"));
		InGameSerializedObject.SaveObjects();
		var saved = (spinnMachine.SpinMachineData)GameSaver.DeserializeObjectFromString(PlayerPrefs.GetString("spinnMachine"), typeof(spinnMachine.SpinMachineData));
		Assert.Equal((3, 2, 5), (saved.inRow, saved.inDayInRow, saved.lastCost));
		Assert.Equal(alike, saved.winData != null);
		Assert.Equal(errors, EngineHost.ErrorCount);
	}
}
