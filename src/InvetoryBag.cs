/*
 * InventoryOfItems is the ingredient bag: equipment names go to EquipmentInventory, other items to
 * the base inventory, with SlotsCountChanged raised after non-equipment changes. Every ingredient
 * added is registered with InventoryOfMaxTakenItems, which keeps the highest amount seen per item
 * and raises it from session amounts in updateBySession. Both classes find their instance lazily
 * in the scene and clear it on destroy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;

public class InventoryOfItems : Inventory<string> {
	public const float itemScale = 0.8f;


	static InventoryOfItems _instance;
	public static InventoryOfItems Instance{
		get {
			if (_instance == null){
				// Stays null if no such object is in the scene.
				_instance = FindObjectOfType(typeof(InventoryOfItems)) as InventoryOfItems;
			}
			return _instance;
		}
	}

	void OnDestroy() {
		_instance = null;
	}

	protected override void Awake()
	{
		base.Awake();

		// Copies the keys so entries can be removed inside the loop; anything not in the
		// ingredient list is dropped from the bag.
		List<string> contentKeys = new List<string>(InvetoryBag.Content.Keys);
		foreach(string key in contentKeys)
		{
			if (ResourcesManager.Instance.ingredients.ContainsKey(key) == false)
				InvetoryBag.RemoveAll(key);
		}
	}
	
	public bool AreItemsAvailableForRecipe(InventoryItemRecipe recipe) {
		return InvetoryBag.GetAmount(recipe.item1.name) > 0 && InvetoryBag.GetAmount(recipe.item2.name) > 0;
	}

	public override void Add (string item, int addAmount, bool save = true)
	{
		if(IsEquipment (item))
		{
			// Each unit is added on its own, with save true only on the last, so a batch saves
			// once; an amount of 0 adds nothing.
			for (int i = 0; i < addAmount; i++) {
				EquipmentInventory.Instance.Add(ResourcesManager.Instance.getEquipmentByName(item), EquipmentItemData.EquipmentGenerateType.byCrafting, save && i == addAmount-1);
			}
		}
		else 
		{
			base.Add (item, addAmount, save);
			if (InGameSerializedSingleton<InventoryControler>.Instance.SlotsCountChanged != null) {
				InGameSerializedSingleton<InventoryControler>.Instance.SlotsCountChanged();
			}
			// Registered on every add; the max-taken inventory is written only when save is true.
			InventoryOfMaxTakenItems.Instance.registerItem (item);
			if (save) {
				InventoryOfMaxTakenItems.Instance.SaveImmediately ();
			}
		}


	}
	public override void Remove (string item, int amount, bool save)
	{
		if (IsEquipment (item))
		{
			EquipmentInventory.Instance.Remove (ResourcesManager.Instance.getEquipmentByName (item), amount, save);
		} else {
			base.Remove (item, amount, save);
			if (InGameSerializedSingleton<InventoryControler>.Instance.SlotsCountChanged != null) {
				InGameSerializedSingleton<InventoryControler>.Instance.SlotsCountChanged();
			}
		}
	}


	bool IsEquipment(string item)
	{
		return ResourcesManager.Instance.isEquipment (item);
	}
	/// <summary>
	/// The return value tells which store handled the removal: false for equipment, true for the
	/// bag.
	/// </summary>
	public bool Remove(InventoryItem item, int amount, bool save = true) {
		if (item.IsEquipment)
		{
			EquipmentInventory.Instance.Remove(item as InventoryItemEquipment, amount, save);
			return false;
		}

		base.Remove(item.name, amount, save);
		if (InGameSerializedSingleton<InventoryControler>.Instance.SlotsCountChanged != null) {
			InGameSerializedSingleton<InventoryControler>.Instance.SlotsCountChanged();
		}
		return true;
	}

	/// <summary>
	/// Also adds to the session "total-ingredients" counter, with separate counters for two named
	/// items.
	/// </summary>
	public override void AddSession (string item, int addAmount)
	{
		base.AddSession (item, addAmount);
		SpecialInvetory.Instance.AddSession( "total-ingredients", addAmount );

        if (item == "Onyx")
        {
            SpecialInvetory.Instance.AddSession("total-onyx", addAmount);
        }
        else if (item == "Rounded Bulb")
        {
            SpecialInvetory.Instance.AddSession("total-rounded-bulb", addAmount);
        }
	}

}



/// <summary>
/// Saves only.
/// </summary>
public class InventoryOfMaxTakenItems : Inventory<string> {
		static InventoryOfMaxTakenItems _instance;

		public static InventoryOfMaxTakenItems Instance {
			get {
				if (_instance == null) {
					_instance = FindObjectOfType (typeof(InventoryOfMaxTakenItems)) as InventoryOfMaxTakenItems;
				}
				return _instance;
			}
		}

		void OnDestroy ()
		{
			_instance = null;
		}

		protected override void Awake ()
		{
			base.Awake ();
		}

	/// <summary>
	/// The empty state is a new, empty dictionary.
	/// </summary>
	public override System.Object EmptySerializedObject {
		get {
			SerializableDictionary<string, int> res = new SerializableDictionary<string, int> ();
			return res;
		}
		set {
		}
	}

	/// <summary>
	/// Only raises stored amounts, never lowers them: stored 3 with session 5 becomes 5, stored 7
	/// stays 7. Items are set without saving, then one Save runs at the end.
	/// </summary>
	public void updateBySession() {
		foreach( KeyValuePair<string, int> kvp in SessionBag.Content )
		{
			if( GetAmount( kvp.Key ) < kvp.Value )
			{
				SetAmountOfItem(kvp.Key, kvp.Value, false);
			}
		}
		Save();
	}
}
