/*
 * Keeps the player's equipment as one list per category inside a serialized data object, with an
 * index per category that marks the worn item, and raises events when item amounts, equipped stats
 * or upgrades change. Equipping, removing, wearing out and repairing all pass through
 * SetEquippedItem, removeFromList and repairAndEquip, which keep that index on the same item and
 * drop cached effects. Effects of worn items are folded into one ItemsEffects object on demand.
 * Payment goes through SpecialInvetory and dialogs through DialogGui and BigDialog. Friends' gifts
 * wait in a queue, and returned market items are handled one per call.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EquipmentInventory : InGameSerializedSingleton<EquipmentInventory>
{
	/// <summary>
	/// The first six values index the category lists, the equipped-index array, spriteScale and
	/// baseSpriteNames. MAX_NUM is the count (6), TOTAL_NUM and Count share its value, and NECKLACE
	/// shares MAGIC's value, so both names reach the same list.
	/// </summary>
	public enum CATEGORIES
	{
		HELMET,
		PICKAXE,
		CLOTHES,
		MAGIC,
		RING,
		LANTERN,
		MAX_NUM,
		TOTAL_NUM = MAX_NUM,
		Count = MAX_NUM,
		NECKLACE = MAGIC
	}

	/// <summary>
	/// Magic and health totals summed from item modifiers.
	/// </summary>
	public struct StatsHolder
	{
		public int magic;
		public int health;
	}

	/// <summary>
	/// One entry per category, in enum order.
	/// </summary>
	public static float[] spriteScale = new float[] { 0.9f, 1f, 0.9f, 0.8f, 0.7f, 0.8f };

	// Empty: the part is hidden.
	public string[] baseSpriteNames = new string[] { "", "", "miner-body", "", "", "" };

	public event Action<EquipmentItemData> upgradeDone;
	public event Action someEquipmentRepaired;
	public event Action<StatsHolder> statsFromItemChanged;
	/// <summary>
	/// Arguments are the item, how many items with its base name are now held across all
	/// categories, and the change: +1 added, -1 removed, 0 only its state changed.
	/// </summary>
	public event Action<EquipmentItemData, int, int> ItemAmountChanged;

	/// <summary>
	/// Everything that is saved lives here; a load replaces the whole object.
	/// </summary>
	SerializableEquipmentDataObject data = new SerializableEquipmentDataObject();
	/// <summary>
	/// Null means the effects must be rebuilt from the worn items.
	/// </summary>
	ItemsEffects cachedEffects;

	public override Type SerializeType { get { return typeof(SerializableEquipmentDataObject); } }

	public override object SerializedObject
	{
		get { return data; }
		set
		{
			// A null or wrongly typed value falls back to a fresh empty object.
			data = value as SerializableEquipmentDataObject ?? (SerializableEquipmentDataObject)EmptySerializedObject;
			// XmlSerializer appends the loaded category lists to the empty ones the constructor made.
			int surplus = data.Inventories.Count - (int)CATEGORIES.MAX_NUM;
			if (surplus > 0)
				data.Inventories.RemoveRange(0, surplus);
			// Effects computed from the old data must not be reused.
			cachedEffects = null;
		}
	}

	public override object EmptySerializedObject
	{
		// Each read builds a new object; assignments are ignored.
		get { return new SerializableEquipmentDataObject(); }
		set { }
	}

	public void SaveImmediately()
	{
		Save();
	}

	#region items

	/// <summary>
	/// Returns the live list. Removals must go through removeFromList, because the equipped index
	/// is a position in this list.
	/// </summary>
	List<EquipmentItemData> inCategory(CATEGORIES category)
	{
		return data.Inventories[(int)category];
	}

	public List<EquipmentItemData> GetEquipmentInCategory(CATEGORIES category)
	{
		// A copy, so callers cannot shift positions behind the equipped index.
		return new List<EquipmentItemData>(inCategory(category));
	}

	public List<EquipmentItemData> GetAllItems()
	{
		// A fresh list in category order, so a caller may remove items while walking it.
		List<EquipmentItemData> all = new List<EquipmentItemData>();
		for (int i = 0; i < (int)CATEGORIES.MAX_NUM; i++)
			all.AddRange(data.Inventories[i]);
		return all;
	}

	public int getItemCount
	{
		get
		{
			int c = 0;
			for (int i = 0; i < (int)CATEGORIES.MAX_NUM; i++)
				c += data.Inventories[i].Count;
			return c;
		}
	}

	/// <summary>
	/// Counts exact name matches across all categories.
	/// </summary>
	public int getCountItemWithBaseName(string baseName)
	{
		int c = 0;
		foreach (EquipmentItemData item in GetAllItems())
			if (item.name == baseName)
				c++;
		return c;
	}

	public bool contain(EquipmentItemData item)
	{
		// Searches only the item's own category.
		return item != null && inCategory(item.Category).Contains(item);
	}

	/// <summary>
	/// Add the item before raising the event so the reported count includes it. Batch callers pass
	/// save false and save once.
	/// </summary>
	public EquipmentItemData Add(EquipmentItemData item, bool save = true)
	{
		data.Add(item);
		onAmountChanged(item, 1);
		if (save)
			Save();
		return item;
	}

	public EquipmentItemData Add(InventoryItemEquipment item, EquipmentItemData.EquipmentGenerateType source, bool save = true)
	{
		EquipmentItemData added = data.Add(item, source);
		onAmountChanged(added, 1);
		if (save)
			Save();
		return added;
	}

	public void Remove(EquipmentItemData item, bool save = true)
	{
		// An item that is not held changes nothing, raises no event and is not saved.
		if (!removeFromList(item))
			return;
		onAmountChanged(item, -1);
		if (save)
			Save();
	}

	// Unequipped and lowest quality first.
	public void Remove(InventoryItemEquipment baseItem, int amount, bool save = true)
	{
		// Each pass rescans the category and removes one item. If fewer matches exist than amount,
		// the loop stops early: asking for 3 with 2 held removes both.
		for (int n = 0; n < amount; n++)
		{
			EquipmentItemData worst = null;
			foreach (EquipmentItemData item in inCategory(baseItem.Category))
			{
				if (item.name != baseItem.name)
					continue;
				// An unequipped item beats an equipped one; within the same equipped state the
				// lower myQuality wins, and on a tie the first found stays.
				if (worst == null || (IsEquipped(worst) && !IsEquipped(item))
					|| (IsEquipped(worst) == IsEquipped(item) && item.myQuality < worst.myQuality))
					worst = item;
			}
			if (worst == null)
				break;
			// save is false here so the whole batch saves once below.
			Remove(worst, false);
		}
		if (save)
			Save();
	}

	// Keeps the equipped indices pointing at the same items.
	bool removeFromList(EquipmentItemData item)
	{
		CATEGORIES category = item.Category;
		// Read the worn item before removing, because positions shift. Example: index 2 is worn
		// and the item at 0 is removed, so the worn item moves to 1, and IndexOf stores 1.
		EquipmentItemData equipped = GetEquippedItem(category);
		if (!inCategory(category).Remove(item))
			return false;
		data.EquippedItems[(int)category] = equipped == item || equipped == null ? -1 : inCategory(category).IndexOf(equipped);
		// Only taking off the worn item changes the stats.
		if (equipped == item)
			statsChanged();
		return true;
	}

	void onAmountChanged(EquipmentItemData item, int change)
	{
		if (ItemAmountChanged != null)
			ItemAmountChanged(item, getCountItemWithBaseName(item.name), change);
	}

	// On the market an item cannot stay equipped.
	public void changeAmountOrMarketState(EquipmentItemData item)
	{
		// Putting an item on the market takes it off; change 0 tells listeners its state changed
		// while the count stayed the same.
		if (item.onMarket == EquipmentItemData.MarketState.OnMarket && IsEquipped(item))
			SetEquippedItem(item.Category, null);
		onAmountChanged(item, 0);
	}

	#endregion

	#region equipped

	public int GetEquippedItemIndex(CATEGORIES category)
	{
		int index = data.EquippedItems[(int)category];
		// A stored index past the end of the list reads as -1, nothing worn; -1 passes through
		// unchanged.
		return index < inCategory(category).Count ? index : -1;
	}

	public EquipmentItemData GetEquippedItem(CATEGORIES category)
	{
		int index = GetEquippedItemIndex(category);
		return index >= 0 ? inCategory(category)[index] : null;
	}

	public bool IsEquipped(EquipmentItemData item)
	{
		return item != null && GetEquippedItem(item.Category) == item;
	}

	// null takes the category's item off.
	public void SetEquippedItem(CATEGORIES category, EquipmentItemData item)
	{
		// IndexOf returns -1 for an item missing from the list, which also reads as nothing worn.
		data.EquippedItems[(int)category] = item == null ? -1 : inCategory(category).IndexOf(item);
		if (item != null)
		{
			// These trophy flags are only ever set true here, matched case-insensitively on the
			// base name.
			string baseName = item.name.ToLowerInvariant();
			if (category == CATEGORIES.CLOTHES && baseName.Contains("nurse"))
				data.nurseOufit = true;
			if (category == CATEGORIES.HELMET && baseName.Contains("crazy"))
				data.crazyMaxHelm = true;
			if (category == CATEGORIES.LANTERN && baseName.Contains("elven"))
				data.equippedElvenLantern = true;
			if (!item.canDestruct())
				data.indestructibleItem = true;
		}
		// The tutorial is told even when the slot is cleared.
		InGameSerializedSingleton<TutorialProgressManager>.Instance.itemEquipped(item, category);
		statsChanged();
	}

	public string getSpriteNameForCategory(CATEGORIES category)
	{
		EquipmentItemData item = GetEquippedItem(category);
		if (item != null)
			return item.SpriteName;
		// The base sprite is used only when nothing is worn; an empty one stays empty, with no
		// suffix.
		string sprite = baseSpriteNames[(int)category];
		if (category == CATEGORIES.CLOTHES && sprite != string.Empty)
		{
			// Example: "miner-body" becomes "miner-body-girl" for the woman character.
			if (Settings.Instance.minerChoosen == Settings.CharakterType.Woman)
				sprite += "-girl";
			if (Settings.Instance.minerChoosen == Settings.CharakterType.Alien)
				sprite += "-alien";
		}
		return sprite;
	}

	public StatsHolder getActualStatsModifiers()
	{
		StatsHolder s = new StatsHolder();
		for (int i = 0; i < (int)CATEGORIES.MAX_NUM; i++)
		{
			EquipmentItemData item = GetEquippedItem((CATEGORIES)i);
			if (item != null)
			{
				s.magic += item.MagicModifier;
				s.health += item.HealthModifier;
			}
		}
		return s;
	}

	/// <summary>
	/// Returns the totals as if item were worn in the category, not the difference. Example: totals
	/// magic 10, current item 4, new item 7 gives 13. Passing null gives the totals with the slot
	/// empty.
	/// </summary>
	public StatsHolder getDiffForItem(CATEGORIES category, EquipmentItemData item)
	{
		StatsHolder s = getActualStatsModifiers();
		EquipmentItemData current = GetEquippedItem(category);
		if (current != null)
		{
			s.magic -= current.MagicModifier;
			s.health -= current.HealthModifier;
		}
		if (item != null)
		{
			s.magic += item.MagicModifier;
			s.health += item.HealthModifier;
		}
		return s;
	}

	void statsChanged()
	{
		cachedEffects = null;
		if (statsFromItemChanged != null)
			statsFromItemChanged(getActualStatsModifiers());
	}

	#endregion

	#region effects

	/// <summary>
	/// Reuses one object, so holders of the cached reference see the rebuilt values. Each effect id
	/// selects a handler in prestartUpdate, paired by position with its entry in effectsSubvalues.
	/// </summary>
	public ItemsEffects getUpdatedItemsEffect()
	{
		if (cachedEffects == null)
			cachedEffects = new ItemsEffects();
		cachedEffects.reset();
		for (int i = 0; i < (int)CATEGORIES.MAX_NUM; i++)
		{
			EquipmentItemData item = GetEquippedItem((CATEGORIES)i);
			if (item == null || item.effects == null)
				continue;
			for (int e = 0; e < item.effects.Length; e++)
				ItemsEffects.prestartUpdate[item.effects[e]](cachedEffects, item.effectsSubvalues[e]);
		}
		return cachedEffects;
	}

	public ItemsEffects getCachedItemsEffects()
	{
		// Rebuilds only when the cache was dropped by a stat change or a load.
		return cachedEffects ?? getUpdatedItemsEffect();
	}

	public float getDamageMult(bool explosive, string tag)
	{
		ItemsEffects ef = getCachedItemsEffects();
		float mult = ef.damageMult;
		// Only one type multiplier applies: explosive or "bomb" first, then stone, robot, and any
		// tag containing "laser" in any case. Example: damageMult 1.5 and stoneDemageMult 2 give
		// 3; a negative product is clamped to 0.
		if (explosive || tag == "bomb")
			mult *= ef.bombDemageMult;
		else if (tag == "stone")
			mult *= ef.stoneDemageMult;
		else if (tag == "grumpyRobot")
			mult *= ef.robotMult;
		else if (tag != null && tag.ToLowerInvariant().Contains("laser"))
			mult *= ef.laserMult;
		return Mathf.Max(0f, mult);
	}

	// One blast per dig.
	public void removeBombShield()
	{
		// Changes only the cached object, which a stat change or a load replaces.
		getCachedItemsEffects().bombShiels = false;
	}

	public bool isGreeded()
	{
		return getCachedItemsEffects().isGreed;
	}

	#endregion

	#region enhance, disenchant

	/// <summary>
	/// setCurve sets the static shared skillCurve, then 100 midpoints from 0.005 to 0.995 are
	/// sampled. The result is the share of samples above 0.8: 23 such samples give 0.23.
	/// </summary>
	public static float findLegendaryChance(int playerLevel, int itemLevel)
	{
		EquipmentItemData.setCurve(playerLevel, itemLevel);
		int legendary = 0;
		const int steps = 100;
		for (int i = 0; i < steps; i++)
		{
			if (EquipmentItemData.skillCurve.Evaluate((i + 0.5f) / steps) > 0.8f)
				legendary++;
		}
		return legendary / (float)steps;
	}

	public bool enhanceItem(EquipmentItemData item)
	{
		if (item == null || !item.canEnhance())
			return false;
		int dust = item.magicDustToUpgrade;
		int coins = item.coinsToUpgrade;
		// Missing dust shows a dialog here; the coin check at canPayCoins returns without one
		// here.
		if (SpecialInvetory.Instance.GetAmount(SpecialInvetory.magicDustName) < dust)
		{
			DialogGui.Instance.showTextAndOneButtons(Language.Get("OOPS"), false, Language.Get("not_enough_dust"), Language.Get("OK"), false, null, null);
			return false;
		}
		if (!SpecialInvetory.Instance.canPayCoins(coins))
			return false;
		// Both costs are taken only after both checks pass.
		SpecialInvetory.Instance.Remove(SpecialInvetory.magicDustName, dust, false);
		SpecialInvetory.Instance.Remove(SpecialInvetory.Instance.CoinItem, coins, true);

		// Kept so the dialog can show the durability gained.
		int durability = item.Durability;
		Tuple<bool, int, object> result = item.enhance();
		item.clearCacher();
		data.enhacedTimes++;
		Save();
		// Stats are recomputed only when the upgraded item is worn.
		if (IsEquipped(item))
			statsChanged();
		if (upgradeDone != null)
			upgradeDone(item);
		DialogGui.Instance.showItemUpgraded(result, item.Durability - durability, item.Durability + "/" + item.MaxDurability);
		return true;
	}

	public int disenchantItem(EquipmentItemData item)
	{
		if (!contain(item))
			return 0;
		// At least 1 dust: an item with magicDustToUpgrade 0 still yields 1.
		int dust = Mathf.Max(1, item.magicDustToUpgrade * item.Rating);
		Remove(item, false);
		SpecialInvetory.Instance.Add(SpecialInvetory.magicDustName, dust, true);
		Save();
		BigDialog.instance.showDisenchanted(dust);
		return dust;
	}

	#endregion

	#region durability and repair

	// A worn-out item leaves the inventory and waits in the destroyed list for repair.
	public void removeDurability()
	{
		// True only when a pickaxe is worn; any other worn item clears it below, even an
		// indestructible one, because that check runs first.
		bool onlyPickaxe = GetEquippedItem(CATEGORIES.PICKAXE) != null;
		for (int i = 0; i < (int)CATEGORIES.MAX_NUM; i++)
		{
			EquipmentItemData item = GetEquippedItem((CATEGORIES)i);
			if (item == null)
				continue;
			if ((CATEGORIES)i != CATEGORIES.PICKAXE)
				onlyPickaxe = false;
			if (!item.canDestruct())
				continue;
			item.Durability--;
			// Take the item off and out of its list before it goes to the destroyed list, so the
			// equipped index stays right.
			if (item.Durability <= 0)
			{
				item.Durability = 0;
				removeFromList(item);
				data.alreadyDestroyed.Add(item);
				onAmountChanged(item, -1);
			}
		}
		// mineIndex is zero-based; 19 and above counts.
		if (onlyPickaxe && InGameSerializedSingleton<MineManager>.Instance.selectedMineData.mineIndex >= 19)
			data.mine20OnlyPickaxe = true;
		Save();
	}

	public List<EquipmentItemData> getDestroyed()
	{
		// Repaired items stay in alreadyDestroyed with full durability, so this filter hides them.
		return data.alreadyDestroyed.FindAll(i => i.Durability <= 0);
	}

	public bool hasDestroyedItem()
	{
		return getDestroyed().Count > 0;
	}

	public EquipmentItemData getAlredyDestroyedInCategory(CATEGORIES category)
	{
		// Returns the first worn-out item of the category, or null.
		foreach (EquipmentItemData item in getDestroyed())
			if (item.Category == category)
				return item;
		return null;
	}

	public bool tryRepair(EquipmentItemData item)
	{
		// Only a worn-out item can be repaired, and both crystals and coins must be affordable
		// before either is taken.
		if (item == null || item.Durability > 0)
			return false;
		if (!SpecialInvetory.Instance.canPayCrystals(item.repaiCost) || !SpecialInvetory.Instance.canPayCoins(item.repairCoisn))
			return false;
		SpecialInvetory.Instance.Remove(SpecialInvetory.Instance.DiamondItem, item.repaiCost, false);
		SpecialInvetory.Instance.Remove(SpecialInvetory.Instance.CoinItem, item.repairCoisn, true);
		SpecialInvetory.Instance.logSpendCrystals("repair", item.repaiCost);
		repairAndEquip(item);
		Save();
		if (someEquipmentRepaired != null)
			someEquipmentRepaired();
		return true;
	}

	public bool tryRepairAll()
	{
		List<EquipmentItemData> items = getDestroyed();
		// All or nothing: the summed cost must be affordable, and an empty list returns false.
		int crystals = 0, coins = 0;
		foreach (EquipmentItemData item in items)
		{
			crystals += item.repaiCost;
			coins += item.repairCoisn;
		}
		if (items.Count == 0 || !SpecialInvetory.Instance.canPayCrystals(crystals) || !SpecialInvetory.Instance.canPayCoins(coins))
			return false;
		SpecialInvetory.Instance.Remove(SpecialInvetory.Instance.DiamondItem, crystals, false);
		SpecialInvetory.Instance.Remove(SpecialInvetory.Instance.CoinItem, coins, true);
		SpecialInvetory.Instance.logSpendCrystals("repair all", crystals);
		foreach (EquipmentItemData item in items)
			repairAndEquip(item);
		Save();
		if (someEquipmentRepaired != null)
			someEquipmentRepaired();
		return true;
	}

	void repairAndEquip(EquipmentItemData item)
	{
		// Refills durability, returns the item to the inventory and wears it only if its slot is
		// empty.
		item.Durability = item.MaxDurability;
		data.Add(item);
		data.repaired++;
		onAmountChanged(item, 1);
		if (GetEquippedItem(item.Category) == null)
			SetEquippedItem(item.Category, item);
	}

	// What was not repaired is lost.
	public void clearDestroyed()
	{
		// Counts only the items still at 0 durability, then drops the whole list.
		data.notRepaired += getDestroyed().Count;
		data.alreadyDestroyed.Clear();
		Save();
	}

	#endregion

	#region gifts and market

	// One gift per day.
	public bool canGift()
	{
		// Uses the local date: a new day allows a gift whatever the counter says.
		return data.lastGiftDay != DateTime.Now.Date || data.sendedGifts < 1;
	}

	public int increaseAndGetSendedGiftCount(DateTime day)
	{
		// A different day resets the counter, so the first gift of a day returns 1 and a second
		// one returns 2.
		if (data.lastGiftDay != day)
		{
			data.lastGiftDay = day;
			data.sendedGifts = 0;
		}
		data.sendedGifts++;
		Save();
		return data.sendedGifts;
	}

	public void addGift(EquipmentItemData item, string fromName)
	{
		data.giftedFromFriends.Add(new GiftedItem(item, fromName));
		data.haveUnshowedUnusedGift = true;
		Save();
		// Shows the queue head right away if no dialog is up.
		showNextGift();
	}

	// A gift this version cannot use (unknown item or effects) is kept aside.
	public void addNoGift(EquipmentItemData item, string fromName)
	{
		data.unknownGiftedItems.Add(new GiftedItem(item, fromName));
		Save();
	}

	void showNextGift()
	{
		// Shows only the head of the queue, and only while no dialog is up.
		if (data.giftedFromFriends.Count > 0 && !BigDialog.instance.IsShowed)
			BigDialog.instance.showGiftedItem(data.giftedFromFriends[0].item, data.giftedFromFriends[0].fromName);
	}

	public void giftdialogClicked()
	{
		if (data.giftedFromFriends.Count == 0)
			return;
		GiftedItem gift = data.giftedFromFriends[0];
		// The gift leaves the queue before it is added, and the unshown-gift flag stays set while
		// more are waiting.
		data.giftedFromFriends.RemoveAt(0);
		data.haveUnshowedUnusedGift = data.giftedFromFriends.Count > 0;
		Add(gift.item, true);
		showNextGift();
	}

	// items: {"id": guId, "sold": bool} each.
	public void getItemsFromShop(List<object> items)
	{
		bool changed = false;
		foreach (object o in items)
		{
			Dictionary<string, object> entry = o as Dictionary<string, object>;
			// Entries must carry the key "Id"; sold counts only when its value reads "1".
			if (entry == null || !entry.ContainsKey("Id"))
				continue;
			string id = Convert.ToString(entry["Id"]);
			bool sold = entry.ContainsKey("sold") && Convert.ToString(entry["sold"]) == "1";
			foreach (EquipmentItemData item in GetAllItems())
			{
				// Only items still on the market change. Unsold ones return once marketTime has
				// passed in UTC; the rest stay listed.
				if (item.guId != id || item.onMarket != EquipmentItemData.MarketState.OnMarket)
					continue;
				if (sold)
					item.onMarket = EquipmentItemData.MarketState.ReturnedSell;
				else if (item.marketTime < DateTime.UtcNow)
					item.onMarket = EquipmentItemData.MarketState.ReturnedNoSell;
				changed |= item.onMarket != EquipmentItemData.MarketState.OnMarket;
			}
		}
		if (changed)
		{
			data.haveSomeReturnedMarketItems = true;
			Save();
			mayShowOnolineMarketReturnedItems();
		}
	}

	// The menu calls this on its frames with no dialog up: a gift left waiting (it came while a dialog was up, or before
	// a quit) shows once no returned item is left to show.
	public void mayShowOnolineMarketReturnedItems()
	{
		// Waiting gifts are shown only when no returned market item is pending.
		if (!data.haveSomeReturnedMarketItems)
			showNextGift();
		if (!data.haveSomeReturnedMarketItems || BigDialog.instance.IsShowed)
			return;
		// Handles the first returned item and returns, so each call opens one dialog. A sold item
		// is removed and its onlineCost paid in coins; an unsold one goes back to Local.
		foreach (EquipmentItemData item in GetAllItems())
		{
			bool sold = item.onMarket == EquipmentItemData.MarketState.ReturnedSell;
			if (!sold && item.onMarket != EquipmentItemData.MarketState.ReturnedNoSell)
				continue;
			if (sold)
			{
				Remove(item, false);
				SpecialInvetory.Instance.Add(SpecialInvetory.Instance.CoinItem, item.onlineCost, true);
				data.sellItems++;
			}
			else
			{
				item.onMarket = EquipmentItemData.MarketState.Local;
				onAmountChanged(item, 0);
			}
			Save();
			BigDialog.instance.showItemFromMarket(item, sold);
			return;
		}
		// The flag is cleared only after a pass finds nothing left to show.
		data.haveSomeReturnedMarketItems = false;
		Save();
	}

	#endregion

	#region trophy flags

	/// <summary>
	/// Read-only trophy flags over the saved counters and flags.
	/// </summary>
	public bool mine20OnlyPickaxe { get { return data.mine20OnlyPickaxe; } }
	public bool anyEnhanced { get { return data.enhacedTimes > 0; } }
	public bool crazymaxHelmet { get { return data.crazyMaxHelm; } }
	public bool equippedElvenLantern { get { return data.equippedElvenLantern; } }
	public bool nurseoufit { get { return data.nurseOufit; } }
	public bool indestructibleItem { get { return data.indestructibleItem; } }
	public bool anySellItem { get { return data.sellItems > 0; } }

	#endregion
}
