/*
 * Drives the game scene from a save written by hand into PlayerPrefs, then taps through the
 * inventory, equipment selection, upgrade dialog, market inventory and repair screen. Start
 * composes the XML for equipment, wallet, ingredients, level, end-game state and tutorial progress
 * before the scene starts, so every test calls it first. Item and Bag build the repeated XML
 * pieces, and Labels reads shown labels by name. Each test checks both the visible labels and the
 * singletons' state afterwards.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Inventory and equipment. A save past the tutorial with two helmets, a pickaxe, ingredients, a few
// crystals and coins: the six slots, equipping, the upgrade dialog, the held items with the slot offer, repair.
public class InventoryTests : EngineTest
{
	/// <summary>
	/// The XML declaration put in front of each save string except the two lists Bag does not
	/// build.
	/// </summary>
	const string Head = "<?xml version=\"1.0\" encoding=\"utf-16\"?>";

	/// <summary>
	/// One EquipmentItemData element; only name and durability vary, and a durability of 0 is used
	/// for the destroyed items.
	/// </summary>
	static string Item(string name, int durability)
	{
		return "<EquipmentItemData><name>" + name + "</name><Durability>" + durability + "</Durability><myCost>100</myCost><myQuality>0.5</myQuality><onMarket>Local</onMarket></EquipmentItemData>";
	}

	/// <summary>
	/// Reads pairs two at a time, key then amount, so ("item-coin", 100, "item-crystal", 3) gives a
	/// dictionary of two int entries.
	/// </summary>
	static string Bag(params object[] pairs)
	{
		string items = "";
		for (int i = 0; i < pairs.Length; i += 2)
		{
			items += "<item><key><string>" + pairs[i] + "</string></key><value><int>" + pairs[i + 1] + "</int></value></item>";
		}
		return Head + "<dictionary>" + items + "</dictionary>";
	}

	/// <summary>
	/// helmet is the index written into the first equipped slot, where -1 leaves it empty;
	/// destroyed adds two zero-durability items and sets the end state to Repair, which opens the
	/// repair screen.
	/// </summary>
	void Start(int coins, int crystals, int dust = 0, bool destroyed = false, int helmet = 0)
	{
		// Six category lists in slot order: two helmets, one pickaxe, then four empty ones,
		// matching the six slots the first test counts.
		string lists = "<SerializableListOfEquipmentItemData>" + Item("Basic helmet", 20) + Item("Iron helmet", 30) + "</SerializableListOfEquipmentItemData><SerializableListOfEquipmentItemData>" + Item("Basic pickaxe", 25) + "</SerializableListOfEquipmentItemData>"
			+ string.Concat(Enumerable.Repeat("<SerializableListOfEquipmentItemData />", 4));
		PlayerPrefs.SetString("EquipmentInventory", Head + "<SerializableEquipmentDataObject><Inventories>" + lists + "</Inventories><alreadyDestroyed>"
			+ (destroyed ? Item("Plastic helmet", 0) + Item("Basic clothes", 0) : "") + "</alreadyDestroyed><EquippedItems><int>" + helmet + "</int><int>0</int><int>-1</int><int>-1</int><int>-1</int><int>-1</int></EquippedItems></SerializableEquipmentDataObject>");
		PlayerPrefs.SetString("SpecialInvetory", Bag("item-coin", coins, "item-crystal", crystals, "magic_dust", dust));
		PlayerPrefs.SetString("InventoryOfItems", Bag("plastic", 3, "wood", 2));
		PlayerPrefs.SetString("LevelManager", Head + "<LevelData><level>5</level></LevelData>");
		PlayerPrefs.SetString("EndGameProgressManager", Head + "<DataToSend><endLevelState>" + (destroyed ? "Repair" : "Complete") + "</endLevelState></DataToSend>");
		PlayerPrefs.SetString("TutorialProgressManager", Head + "<TutorialData><finishedMine>5</finishedMine><allowMissions>true</allowMissions><equipmentAllowed>true</equipmentAllowed><craftingState>finished</craftingState><anyRepairShowed>true</anyRepairShowed><haveMinerChoosed>true</haveMinerChoosed></TutorialData>");
		PlayerPrefs.Save();
		Scenes.Start(DataPath, _ => { });
	}

	/// <summary>
	/// The trailing colon keeps a name from matching a longer label name, so Labels("Name") does
	/// not pick up "label NameX: ...".
	/// </summary>
	static string[] Labels(string name)
	{
		return Scenes.Screen().Where(l => l.StartsWith("label " + name + ":")).ToArray();
	}

	[Fact]
	public void SixSlotsListTheirItemsAndEquippingTheSecondHelmetIsSaved()
	{
		Start(100, 3);
		Tap("InventoryButtonCollider");
		Assert.Equal(6, Labels("categoryName").Length);
		Tap("Slot_PICKAXE/ButtonCollider");
		Assert.Contains("label titleLabel: Pickaxes (1)", Scenes.Screen());
		Tap("EquipmentSelection/backButton");
		Tap("Slot_HELMET/ButtonCollider");
		Assert.Contains("label titleLabel: Helmets (2)", Scenes.Screen());
		Tap("ElementPrefab1");
		Tap("EquipButton");
		Assert.Equal("Iron helmet", EquipmentInventory.Instance.GetEquippedItem(EquipmentInventory.CATEGORIES.HELMET).name);
		// The assertion below reads the equipment save as written on quit; whitespace is stripped
		// so formatting doesn't matter.
		Application.Quit();
		Assert.Contains("<EquippedItems><int>1</int>", System.Text.RegularExpressions.Regex.Replace(PlayerPrefs.GetString("EquipmentInventory"), @"\s", ""));
	}

	// With nothing worn the slot's selection places both helmets and the second is equipped; the magic
	// description replaces the health one; the Helm filter lists the held helmets after the ingredient rows.
	[Fact]
	public void BothHelmetsAreSelectableTheMagicDescriptionReplacesTheHealthOneAndTheHelmFilterFollowsIngredients()
	{
		// With no helmet worn, the second element of the selection is the Basic helmet, where the
		// first test's is the Iron helmet.
		Start(100, 3, helmet: -1);
		Tap("InventoryButtonCollider");
		Tap("Slot_HELMET/ButtonCollider");
		Tap("ElementPrefab1");
		Tap("EquipButton");
		Assert.Equal("Basic helmet", EquipmentInventory.Instance.GetEquippedItem(EquipmentInventory.CATEGORIES.HELMET).name);
		Tap("healthHelp");
		Tap("magicHelp");
		Assert.Equal(new[] { "label TitleName: Magic" }, Labels("TitleName"));
		Tap("MarketButtonCollider");
		Tap("InventoryTab");
		Assert.Contains("label itemName: Plastic", Scenes.Screen());
		Tap("inventoryFilter/Helm");
		Assert.Equal(new[] { "label Name: Basic helmet", "label Name: Iron helmet" }, Labels("Name"));
		Assert.Equal(0, EngineHost.ErrorCount);
	}

	[Fact]
	public void TheUpgradeDialogEnhancesForItsPriceAndDisenchantingGivesTheDust()
	{
		Start(100, 3, 5);
		Tap("InventoryButtonCollider");
		Tap("Slot_HELMET/ButtonCollider");
		Tap("ElementPrefab1");
		EquipmentItemData helmet = EquipmentSwitchingContainer.Instance.EquipmentSelection.SelectedItem;
		Tap("upgradeButton");
		// With 100 coins the first upgrade attempt leaves the 5 dust unchanged; the 900 coins
		// added next make 1000 for the second.
		Tap("BigDialog/button1");
		Assert.Equal(5, SpecialInvetory.Instance.GetAmount(SpecialInvetory.magicDustName));
		SpecialInvetory.Instance.Add(SpecialInvetory.Instance.CoinItem, 900, true);
		int rating = helmet.Rating;
		Tap("BigDialog/button1");
		Assert.Equal(1000 - helmet.coinsToUpgrade, SpecialInvetory.Instance.GetAmount(SpecialInvetory.Instance.CoinItem));
		Assert.True(helmet.Rating > rating || helmet.effects.Length > 0);
		int dust = SpecialInvetory.Instance.GetAmount(SpecialInvetory.magicDustName);
		// At least one dust even when the rating is 0; for 2 dust per point at rating 3 the gain
		// is 6.
		int gain = Mathf.Max(1, helmet.magicDustToUpgrade * helmet.Rating);
		Tap("BigDialog/button2");
		Assert.Equal(dust + gain, SpecialInvetory.Instance.GetAmount(SpecialInvetory.magicDustName));
		Assert.Contains("label titleLabel: Helmets (1)", Scenes.Screen());
	}

	[Fact]
	public void TwoDestroyedItemsAreRepairedForTheirPriceAndTheScreenMovesOn()
	{
		Start(100, 3, 0, true);
		Assert.Equal(2, Labels("repairCost").Length);
		Tap("member0/repairButton");
		// From 3 crystals and 100 coins the first repair leaves 1 and 80, so the second, needing 2
		// crystals, is refused until one more is added.
		Assert.Equal(1, SpecialInvetory.Instance.DiamondsCount);
		Assert.Equal(80, SpecialInvetory.Instance.GetAmount(SpecialInvetory.Instance.CoinItem));
		Tap("member1/repairButton");
		Assert.Single(EquipmentInventory.Instance.getDestroyed());
		SpecialInvetory.Instance.Add(SpecialInvetory.Instance.DiamondItem, 1, true);
		Tap("member1/repairButton");
		// Gives the repair screen frames to close after the last item is repaired.
		EngineHost.Run(60);
		Assert.Empty(EquipmentInventory.Instance.getDestroyed());
		Assert.False(ScreenGuiContainer.Instance.DestroyedItemScreen.gameObject.activeInHierarchy);
	}
}
