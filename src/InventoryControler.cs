/*
 * Tracks inventory slot capacity and which ingredients and recipes the player has seen, as a
 * serialized singleton whose InventoryData is written out through the base Save. Used slots are
 * counted live from the item and equipment inventories, so free space is capacity minus those
 * counts. Extra slots are bought with crystals in blocks of ten, priced from a tiered table, then
 * saved and announced through SlotsCountChanged. Seen flags are saved at once or deferred, and
 * Update counts the deferred save down over frames.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class InventoryControler : InGameSerializedSingleton<InventoryControler>, IComparable {

	public const int addSlotCommonCount = 10;

	public enum SaveMetod {
		NoSave,
		SaveNow,
		SaveNextFrame
	}

	/// <summary>
	/// -1 means no pending save; a positive value is a frame countdown that Update decrements,
	/// saving at zero, and Save resets it so an immediate save cancels a pending one.
	/// </summary>
	private int toSave = -1;
	public System.Action SlotsCountChanged;


	/// <summary>
	/// Price per block of addSlotCommonCount slots, indexed by blocks already bought; past the end
	/// the last price repeats.
	/// </summary>
	public static int[] slotCostPerCommonCount = new int[]{
		25,
		75,
		150,
		300,
		600,
		800,
	};

	[Serializable]
	public class InventoryData {
		public int slotsAvailable;
		public int added;

		public SerializableDictionary<string, bool> seeIgredients;
		public SerializableDictionary<string, bool> seeRecipes;

		public InventoryData() {
			// A fresh save starts with 15 slots and no purchased blocks.
			slotsAvailable = 15;
			added = 0;
			seeIgredients = new SerializableDictionary<string, bool>();
			seeRecipes = new SerializableDictionary<string, bool>();

		}
	}

	/// <summary>
	/// Returns 0 only when obj is this same instance; any other object compares as -1.
	/// </summary>
	public int CompareTo(object obj) {
		if (obj is EquipmentItemData) {
			return -1;
		}

		if (obj is InventoryItemIngredient) {
			return -1;
		}

		if (this == obj) return 0;

		return -1;
	}

	/// <summary>
	/// A missing key, a false value or a null dictionary all read as not seen.
	/// </summary>
	public bool isSee(string index) {
		return( inventoryData.seeIgredients!= null && inventoryData.seeIgredients.ContainsKey(index) && inventoryData.seeIgredients[index] );
	}
	public bool isSeeRecipe(string index) {
		return (inventoryData.seeRecipes != null && inventoryData.seeRecipes.ContainsKey(index) && inventoryData.seeRecipes[index]);
	}
	
	
	/// <summary>
	/// Upserts the flag, creating the dictionary if null; SaveNextFrame sets a countdown of 4, so
	/// the save happens on the fourth Update afterwards.
	/// </summary>
	public void setSee(string index, SaveMetod save, bool value = true) {
		if (inventoryData.seeIgredients == null) {
			inventoryData.seeIgredients = new SerializableDictionary<string, bool>();
		}
		if (inventoryData.seeIgredients.ContainsKey(index)) {
			inventoryData.seeIgredients[index] = value;
		}else {
			inventoryData.seeIgredients.Add(index, value);
		}
		if (save == SaveMetod.SaveNow) {
			Save();
		}
		if (save == SaveMetod.SaveNextFrame) {
			toSave = 4;
		}

	}
	public void setSeeRecipe(string index, SaveMetod save, bool value = true) {
		if (inventoryData.seeRecipes == null) {
			inventoryData.seeRecipes = new SerializableDictionary<string, bool>();
		}
		if (inventoryData.seeRecipes.ContainsKey(index)) {
			inventoryData.seeRecipes[index] = value;
		} else {
			inventoryData.seeRecipes.Add(index, value);
		}
		if (save == SaveMetod.SaveNow) {
			// Only the immediate path clears the crafting mark here; the deferred path clears it
			// in Update before saving.
			ExplanantionMarks.Instance.craftingExplementionMark = false;

			Save();
		}
		if (save == SaveMetod.SaveNextFrame) {
			toSave = 4;
		}
		// Raised on every call, whatever the save mode.
		if (someRecipeAddToSee != null) {
			someRecipeAddToSee();
		}
	}
	public Action someRecipeAddToSee;

	public override Type SerializeType {
		get {
			return typeof(InventoryData);
		}
	}

	public override object SerializedObject {
		get {
			return inventoryData;
		}
		set {
			// A null value becomes a fresh default, so inventoryData is not left null by this
			// setter.
			if (value == null) {
				inventoryData = (InventoryData)EmptySerializedObject;
			}else {
				inventoryData = (InventoryData)value;
			}
		}
	}

	public override object EmptySerializedObject {
		get {
			return new InventoryData();
		}
		set {
		}
	}

	InventoryData inventoryData;

	public int slotsAll
	{
		get { return inventoryData.slotsAvailable; }
	}
	public int usedSlots{
		get { return InventoryOfItems.Instance.itemsTypeCount + EquipmentInventory.Instance.getItemCount; }
	}
	public int freeSlots{
		// Nothing clamps this, so it goes negative when used slots exceed capacity, e.g. 15 slots
		// and 17 used gives -2.
		get { return inventoryData.slotsAvailable - (InventoryOfItems.Instance.itemsTypeCount + EquipmentInventory.Instance.getItemCount); }
	}

	/// <summary>
	/// Adds the slots and pay.
	/// </summary>
	/// <returns><c>true</c>, if slots and pay was addsed, <c>false</c> otherwise.</returns>
	/// <param name="mult">Mult.</param>
	public bool addSlotsAndPay(int mult) {
		// mult is a number of blocks; with 1 block already bought and mult 2, cost is 75 + 150 =
		// 225 crystals for 20 slots.
		int cost = addNextCost(mult);
		if (SpecialInvetory.Instance.canPayCrystals(cost, true, null, null)) {
			SpecialInvetory.Instance.Add("expand inventory", cost, false);
			SpecialInvetory.Instance.Remove(SpecialInvetory.Instance.DiamondItem, cost, true);
			int oldSlots = freeSlots;
			int added = addSlotCommonCount * mult;
			inventoryData.slotsAvailable += added;
			// Counts blocks, not slots, since addNextCost indexes the price table by it.
			inventoryData.added += mult;

			SpecialInvetory.Instance.logSpendCrystals( string.Format("expand inventory {0}", inventoryData.added), cost );
			Save();
			ParticlesPlayer.particlePlayer.playSound(expandSound, 1);
			if (SlotsCountChanged != null) {
				SlotsCountChanged();
			}
			return true;
		}
		return false;
	}
	public AudioClip expandSound;
	/// <summary>
	/// Grants slots without payment, leaves the block count and so future prices unchanged, and
	/// raises no SlotsCountChanged.
	/// </summary>
	public void addIndividualSlots(int slots) {
		inventoryData.slotsAvailable += slots;
		Save();
	}

	public bool haveFreeSlot() {
		return freeSlots > 0;
	}

	/// <summary>
	/// With space it returns true without calling either callback; when full it opens the dialog
	/// with the callbacks and returns false.
	/// </summary>
	public bool canAdd(bool shop = false, Action added = null, Action notAdded = null) {
		bool res =  freeSlots > 0;
		if (!res) {
			if (shop) {
				FullInventoryDialog.instance.showForBuy(added, notAdded);
			} else {
				FullInventoryDialog.instance.showForCollect(added, notAdded);
			}
			
		}
		return res;
	}



	/// <summary>
	/// count is the number of new slots needed. When it exceeds free space, items not yet held fill
	/// the free slots in list order and the rest are passed to the dialog; e.g. 1 free slot and
	/// three new items lists the second and third. Held items never need a slot and are never
	/// listed.
	/// </summary>
	public bool canAddAfterDig(int count, Action added, Action notAdded, List<TakenItemElementContent> allItems) {
		if (count > freeSlots) {
			List<TakenItemElementContent> itemsWithoutNew = new List<TakenItemElementContent>();

			if (allItems != null) {
				int existedCount = 0;
				for (int i = 0; i < allItems.Count; i++) {
					if (InventoryOfItems.Instance.GetAmount(allItems[i].inventoryItem.name) <= 0) {
						if ((freeSlots - existedCount) < 1) {
							itemsWithoutNew.Add(allItems[i]);
						}
						existedCount++;
					}
				}
			}

			FullInventoryDialog.instance.showOrAddItems(itemsWithoutNew, added, notAdded);

			return false;
		} 
		return true;
	}

	/// <summary>
	/// The index clamps to the last price; with 5 blocks bought, 3 more cost 800 + 800 + 800 =
	/// 2400, and 0 costs 0.
	/// </summary>
	public int addNextCost(int slotsNum) {
		int result = 0;
		int added = inventoryData.added;
		for (int i = 0; i < slotsNum; i++) {
			if (added >= slotCostPerCommonCount.Length) {
				added = slotCostPerCommonCount.Length-1;
			}
			result += slotCostPerCommonCount[added];
			added++;
		}
		return result;
	}

	protected override void Save() {
		base.Save();
		toSave = -1;
	}

	/// <summary>
	/// Does nothing unless a deferred save is counting down.
	/// </summary>
	void Update() {
		if (toSave > 0) {
			toSave--;
			if (toSave == 0) {
				ExplanantionMarks.Instance.craftingExplementionMark = false;

				Save();
			}
		}
	}


}
