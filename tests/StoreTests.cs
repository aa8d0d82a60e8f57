using System;
using UnityEngine;
using Xunit;
using CAT = EquipmentInventory.CATEGORIES;

// Jobs 7 and 13 and issue 5: the stores (crystals and coins, inventory slots, equipment, recipes, lives)
// driven through the real game scene, paying, filling, refilling, and saved and loaded back.
public class StoreTests : EngineTest
{
	static SpecialInvetory Special { get { return SpecialInvetory.Instance; } }
	static InventoryControler Slots { get { return InventoryControler.Instance; } }
	static EquipmentInventory Equipment { get { return EquipmentInventory.Instance; } }
	static EnergyManagerWithBatteries Energy { get { return EnergyManagerWithBatteries.Instance; } }

	// A player past the first (tutorial) dig: the game opens in the main menu.
	void Start()
	{
		StartPastTutorial();
		EngineHost.Run(30);
	}

	static void Set(string item, int amount) { Special.SetAmountOfItem(item, amount); }

	static EquipmentItemData AddEquipment(string name)
	{
		return Equipment.Add(ResourcesManager.Instance.getEquipmentByName(name), EquipmentItemData.EquipmentGenerateType.basicItem);
	}

	static void UseLives(int n)
	{
		for (int i = 0; i < n; i++)
		{
			Energy.startGame(true);
			Energy.startMenu();
		}
	}

	// Job 7: ten more slots for crystals; too few crystals buy nothing and show the not-enough dialog; each
	// purchase raises the price, up to the last one in the table.
	[Fact]
	public void BuyingSlotsNeedsEnoughCrystalsAndRaisesThePrice()
	{
		Start();
		int errors = EngineHost.ErrorCount;
		Set(Special.DiamondItem, 24);
		Assert.False(Slots.addSlotsAndPay(1));
		Assert.Equal(15, Slots.slotsAll);
		Assert.Equal(24, Special.DiamondsCount);
		Assert.True(DialogGui.Instance.IsShowed);

		Set(Special.DiamondItem, 100);
		Assert.True(Slots.addSlotsAndPay(1));
		Assert.Equal(25, Slots.slotsAll);
		Assert.Equal(75, Special.DiamondsCount);
		Assert.Equal(75 + 150 + 300 + 600 + 800 + 800, Slots.addNextCost(6));
		Assert.Equal(errors, EngineHost.ErrorCount);
	}

	// Issue 5: past the inventory size a dig's new kinds stay out while kinds already owned still stack.
	[Fact]
	public void FullInventoryKeepsNewKindsOutButStacksOwnedOnes()
	{
		Start();
		string[] kinds = { "plastic", "wood", "Basic fibre", "iron", "Onyx", "Rounded Bulb", "ice crystal" };
		foreach (string kind in kinds)
			InventoryOfItems.Instance.Add(kind, 1);
		InventoryOfItems.Instance.Add("Basic helmet", 8);
		Assert.Equal(8, Equipment.getItemCount);
		Assert.Equal(0, Slots.freeSlots);
		Assert.False(Slots.canAdd());

		InventoryOfItems.Instance.AddSession("candy", 2);
		InventoryOfItems.Instance.AddSession("wood", 3);
		InventoryOfItems.Instance.SaveSession();
		Assert.Equal(0, InventoryOfItems.Instance.GetAmount("candy"));
		Assert.Equal(4, InventoryOfItems.Instance.GetAmount("wood"));
		Assert.Equal(0, Slots.freeSlots);
	}

	// Job 7: equipping one item of a category; the stats follow it, and taking another item out of the
	// category keeps the same item equipped.
	[Fact]
	public void EquippedItemStaysEquippedWhenAnotherLeaves()
	{
		Start();
		EquipmentItemData plain = AddEquipment("Basic helmet");
		EquipmentItemData iron = AddEquipment("Iron helmet");
		Equipment.SetEquippedItem(CAT.HELMET, iron);
		Assert.True(Equipment.IsEquipped(iron));
		Assert.False(Equipment.IsEquipped(plain));
		Assert.Equal(iron.HealthModifier, Equipment.getActualStatsModifiers().health);

		Equipment.Remove(plain);
		Assert.Same(iron, Equipment.GetEquippedItem(CAT.HELMET));
		Equipment.Remove(iron);
		Assert.Null(Equipment.GetEquippedItem(CAT.HELMET));
		Assert.Equal(0, Equipment.getActualStatsModifiers().health);
	}

	// Job 7: enhancing costs magic dust and coins, and takes neither unless both suffice.
	[Fact]
	public void EnhanceChargesDustAndCoinsOnlyWhenBothSuffice()
	{
		Start();
		EquipmentItemData item = AddEquipment("Basic helmet");
		int dust = item.magicDustToUpgrade, coins = item.coinsToUpgrade;
		float quality = item.myQuality;
		int errors = EngineHost.ErrorCount;
		Set(Special.CoinItem, coins);
		Assert.False(Equipment.enhanceItem(item));
		Set(SpecialInvetory.magicDustName, dust);
		Set(Special.CoinItem, coins - 1);
		Assert.False(Equipment.enhanceItem(item));
		Assert.Equal(dust, Special.GetAmount(SpecialInvetory.magicDustName));
		Assert.Equal(quality, item.myQuality);

		Set(Special.CoinItem, coins);
		Assert.True(Equipment.enhanceItem(item));
		Assert.Equal(0, Special.GetAmount(SpecialInvetory.magicDustName));
		Assert.Equal(0, Special.CoinsCount);
		Assert.True(item.myQuality > quality);
		Assert.Equal(errors, EngineHost.ErrorCount);
	}

	// Job 7: disenchanting an equipped item from the item dialog asks first; confirmed, the item is taken off
	// and out of the inventory and turns into magic dust.
	[Fact]
	public void DisenchantingAnEquippedItemAsksThenTurnsItIntoDust()
	{
		Start();
		EquipmentItemData item = AddEquipment("Basic pickaxe");
		Equipment.SetEquippedItem(CAT.PICKAXE, item);
		int errors = EngineHost.ErrorCount;
		BigDialog.instance.showDisenchant(item);
		EngineHost.Run(30);
		UICamera.Click(BigDialog.instance.button2);
		EngineHost.Run(30);
		Assert.True(Equipment.contain(item));
		Assert.True(DialogGui.Instance.IsShowed);

		UICamera.Click(DialogGui.Instance.rightButton);
		EngineHost.Run(30);
		Assert.Equal(Math.Max(1, item.magicDustToUpgrade * item.Rating), Special.GetAmount(SpecialInvetory.magicDustName));
		Assert.Null(Equipment.GetEquippedItem(CAT.PICKAXE));
		Assert.Equal(0, Equipment.getItemCount);
		Assert.Equal(errors, EngineHost.ErrorCount);
	}

	// Job 7: a worn-out equipped item leaves the inventory at the end of a dig; repairing all costs the sum of
	// their crystals and coins, nothing when too few, and brings them back whole and equipped.
	[Fact]
	public void WornOutItemsAreRepairedOnlyWhenPaid()
	{
		Start();
		EquipmentItemData helmet = AddEquipment("Basic helmet"), lantern = AddEquipment("Basic lantern");
		Equipment.SetEquippedItem(CAT.HELMET, helmet);
		Equipment.SetEquippedItem(CAT.LANTERN, lantern);
		helmet.Durability = lantern.Durability = 1;
		Equipment.removeDurability();
		Assert.Equal(2, Equipment.getDestroyed().Count);
		Assert.Equal(0, Equipment.getItemCount);
		Assert.Null(Equipment.GetEquippedItem(CAT.HELMET));

		int errors = EngineHost.ErrorCount;
		Set(Special.DiamondItem, helmet.repaiCost + lantern.repaiCost - 1);
		Set(Special.CoinItem, helmet.repairCoisn + lantern.repairCoisn);
		Assert.False(Equipment.tryRepairAll());
		Assert.Equal(2, Equipment.getDestroyed().Count);

		Set(Special.DiamondItem, helmet.repaiCost + lantern.repaiCost);
		Assert.True(Equipment.tryRepairAll());
		Assert.Equal(0, Special.DiamondsCount);
		Assert.Equal(0, Special.CoinsCount);
		Assert.Empty(Equipment.getDestroyed());
		Assert.Same(helmet, Equipment.GetEquippedItem(CAT.HELMET));
		Assert.Equal(helmet.MaxDurability, helmet.Durability);
		Assert.Equal(errors, EngineHost.ErrorCount);
	}

	// Job 13: each dig started uses a life, none is left to start with, and a life refills every
	// refillSeconds while the game is closed: saved, the clock moved on 45 minutes, and loaded back.
	[Fact]
	public void LivesUsedByDigsRefillOverTime()
	{
		Start();
		UseLives(5);
		Assert.False(Energy.canStart());
		Assert.InRange(Energy.secondsToRefill, Energy.refillSeconds - 60, Energy.refillSeconds);
		InGameSerializedObject.SaveObjects();

		string key = Energy.name;
		var data = (EnergyManagerWithBatteries.EnergyData)GameSaver.DeserializeObjectFromString(PlayerPrefs.GetString(key), typeof(EnergyManagerWithBatteries.EnergyData));
		data.lastRefillUtc = data.lastRefillUtc.AddMinutes(-45);
		PlayerPrefs.SetString(key, GameSaver.SerializeObjectToString(data, typeof(EnergyManagerWithBatteries.EnergyData)));
		PlayerPrefs.Save();

		Start();
		Assert.Equal(2, Energy.getLives());
		Assert.InRange(Energy.secondsToRefill, 15 * 60 - 60, 15 * 60);
	}

	// Job 13: the refill dialog fills the lives for crystals at the price of the missing ones (50 - 10 a life
	// left; 70 - 10 a life left with the bought limit of 7); too few crystals buy nothing.
	[Fact]
	public void RefillForCrystalsFillsLivesAtTheirPrice()
	{
		Start();
		UseLives(2);
		Set(Special.DiamondItem, 19);
		int errors = EngineHost.ErrorCount;
		BigDialog.instance.showRefill();
		UICamera.Click(BigDialog.instance.button1);
		Assert.Equal(3, Energy.getLives());
		Assert.Equal(19, Special.DiamondsCount);

		Set(Special.DiamondItem, 25);
		UICamera.Click(BigDialog.instance.button1);
		Assert.Equal(5, Energy.getLives());
		Assert.Equal(5, Special.DiamondsCount);
		Assert.Equal(errors, EngineHost.ErrorCount);

		Energy.increaseLivelimit();
		UseLives(1);
		Assert.Equal(10, MenuEnergyMeter.GetSpeedupPrice(1));
	}

	// Job 13: the menu's energy meter and the refill dialog's refiller show the time to the next life (and the
	// refill price) while lives are missing, and hide it (show "full") when none is.
	[Fact]
	public void EnergyMetersShowTimeAndPriceUntilFull()
	{
		Start();
		MenuEnergyMeter meter = new GameObject("meter").AddComponent<MenuEnergyMeter>();
		meter.refillIn = new GameObject("refillIn").AddComponent<UILabel>();
		GameObject go = new GameObject("refiller");
		go.SetActive(false);
		EnergyRefiller refiller = go.AddComponent<EnergyRefiller>();
		refiller.time = new GameObject("time").AddComponent<UILabel>();
		refiller.cost = new GameObject("cost").AddComponent<UILabel>();
		refiller.button1Label = new GameObject("button").AddComponent<UILabel>();
		refiller.costHolder = new GameObject("costHolder");
		go.SetActive(true);

		UseLives(2);
		EngineHost.Run(60);
		Assert.Equal("20", refiller.cost.text);
		Assert.True(refiller.costHolder.activeSelf);
		Assert.Matches(@" (20m0s|19m\d+s)$", refiller.time.text);
		Assert.Matches(@" (20:00|19:[0-5]\d)$", meter.refillIn.text);

		Energy.addLives(2);
		EngineHost.Run(60);
		Assert.False(refiller.costHolder.activeSelf);
		Assert.Equal(Language.Get("Full_energy"), refiller.time.text);
		Assert.False(meter.refillIn.gameObject.activeSelf);
	}

	// Issue 5: every store saved through the game's own path comes back after a restart.
	[Fact]
	public void StoresComeBackAfterSaveAndRestart()
	{
		Start();
		Set(Special.DiamondItem, 30);
		Set(Special.CoinItem, 500);
		Slots.addSlotsAndPay(1);
		InventoryOfItems.Instance.Add("wood", 3);
		InventoryOfRecipes.Instance.Add("Basic helmet", 1);
		InventoryOfRecipes.Instance.addAlreadyGenerated("Iron helmet");
		EquipmentItemData helmet = AddEquipment("Iron helmet");
		AddEquipment("Basic helmet");
		Equipment.SetEquippedItem(CAT.HELMET, helmet);
		UseLives(1);
		InGameSerializedObject.SaveObjects();

		Start();
		Assert.Equal(5, Special.DiamondsCount);
		Assert.Equal(500, Special.CoinsCount);
		Assert.Equal(25, Slots.slotsAll);
		Assert.Equal(3, InventoryOfItems.Instance.GetAmount("wood"));
		Assert.False(InventoryOfRecipes.Instance.canGenerate("Basic helmet"));
		Assert.False(InventoryOfRecipes.Instance.canGenerate("Iron helmet"));
		Assert.True(InventoryOfRecipes.Instance.canGenerate("Onyx pickaxe"));
		Assert.Equal(2, Equipment.getItemCount);
		Assert.Equal("Iron helmet", Equipment.GetEquippedItem(CAT.HELMET).name);
		Assert.Equal(4, Energy.getLives());
	}
}
