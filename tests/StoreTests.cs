using UnityEngine;
using Xunit;
using CAT = EquipmentInventory.CATEGORIES;

// The stores (crystals and coins, inventory slots, equipment) driven through the real
// game scene: paying, filling and repairing.
public class StoreTests : EngineTest
{
	static SpecialInvetory Special { get { return SpecialInvetory.Instance; } }
	static InventoryControler Slots { get { return InventoryControler.Instance; } }
	static EquipmentInventory Equipment { get { return EquipmentInventory.Instance; } }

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

	// Ten more slots for crystals; too few crystals buy nothing and show the not-enough dialog; each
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

	// Past the inventory size a dig's new kinds stay out while kinds already owned still stack.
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

	// Equipping one item of a category; the stats follow it, and taking another item out of the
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

	// A worn-out equipped item leaves the inventory at the end of a dig; repairing all costs the sum of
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
}
