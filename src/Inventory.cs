/*
 * Wraps a persistent item bag and a separate session bag behind one inventory API for any item
 * type. The persistent bag is created lazily by the InvetoryBag property, which also hooks the
 * bag's change callback on every read, so amount changes raise OnItemAmountChanged and call Save
 * when the change asks for it. Serialization goes straight to that bag's Content, and a null value
 * loads the empty form instead. Items gained during a session go into SessionBag and reach the
 * persistent bag only when SaveSession merges them and then clears the session.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Inventory<ItemT> :  InGameSerializedObject
{
	public event System.Action<ItemT,int,int> OnItemAmountChanged;
	override public System.Type SerializeType{get{return InvetoryBag.GetTypeOfData();}}
	
	override public System.Object SerializedObject
	{
		get{return InvetoryBag.Content;}
		set{
			if(value == null)
				InvetoryBag.LoadFromDictionary(EmptySerializedObject);
			else
				InvetoryBag.LoadFromDictionary(value);
		}
	}
	override public System.Object EmptySerializedObject
	{
		get{return SerializableInvetoryController<ItemT>.GetEmpty();}
		set{}
	}

	SerializableInvetoryController<ItemT> _invetoryBag = null;
	protected SerializableInvetoryController<ItemT> InvetoryBag
	{
		get
		{ 
			if (_invetoryBag == null)
				_invetoryBag = new SerializableInvetoryController<ItemT>();
			// The callback is reassigned on every access, not only on creation, so a bag assigned
			// through the setter starts reporting to OnAmountChanged the next time it is read.
			_invetoryBag.OnItemAmountChanged = OnAmountChanged;
			return _invetoryBag;
		}
		set
		{
			_invetoryBag = value;
		}
	}

	void OnAmountChanged(ItemT item, int newAmount, int change,bool save)
	{
		if(OnItemAmountChanged!=null)
			OnItemAmountChanged(item,newAmount, change);
		if(save)
			Save();
	}
	/// <summary>
	/// Counts only entries with a positive amount, so content {a:2, b:0, c:5} gives 2.
	/// </summary>
	public int itemsTypeCount{get{
			int c = 0;
			foreach(KeyValuePair<ItemT,int> pair in InvetoryBag.Content)
				if(pair.Value>0)
					c++;
			return c;
		}}
	public SerializableInvetoryController<ItemT> SessionBag = new SerializableInvetoryController<ItemT>();

	/// <summary>
	/// A flawless start keeps the current session bag, and any other start empties it.
	/// </summary>
	public void OnPrepareStart(bool flawless)
	{
		if(flawless)
			return;
		
		ResetSession();
	}

	
	public void ResetSession() {
		SessionBag.ClearAll();
	}
	
	public List<ItemT> GetSessionTakenItems() {			
		return SessionBag.GetAllOwnedItems();
	}
	
	public int GetAmountInSessionBag(ItemT item) {
		return SessionBag.GetAmount(item);
	}
	
	public virtual void AddSession(ItemT item, int addAmount) {
		SessionBag.Add(item, addAmount);
	}

	/// <summary>
	/// Removes the item's whole session amount, and does nothing when the item is absent.
	/// </summary>
	public void removSession(ItemT item)
	{
		if(SessionBag.ContainsItem(item))
			SessionBag.Remove(item, SessionBag.GetAmount(item));
	}
	
	public virtual void Add(ItemT item, int addAmount, bool save)
	{
		InvetoryBag.Add(item, addAmount,save);
	}
	
	public bool anyContained(ItemT item)
	{
		return InvetoryBag.IsItemRegistered(item);
	}

	public void registerItem(ItemT item)
	{
		InvetoryBag.setItemRegistered(item);
	}
	
	public int GetAmount(ItemT item)
	{
		return InvetoryBag.GetAmount(item);
	}
	
	/// <summary>
	/// Sum of the saved amount and the amount gathered in the running session.
	/// </summary>
	public int getCumulativeAmount(ItemT item)
	{
		return InvetoryBag.GetAmount(item) + SessionBag.GetAmount(item);
	}
	
	public List<ItemT> GetAllOwnedItems()
	{
		return InvetoryBag.GetAllOwnedItems();
	}
	
	public virtual void SetAmountOfItem(ItemT item, int newAmount, bool save = true)
	{
		InvetoryBag.SetAmountOfItem(item, newAmount, save);
	}
	
	public virtual void Remove(ItemT item, int amount, bool save)
	{
		InvetoryBag.Remove(item, amount, save);
	}
	
	public void SaveSession()
	{
		// if this save fails (e.g. crashes) it will be a serious issue with data consistency of savegames, thus 1. batches save 2. log any inapropriate state.
		Dictionary<string, int> notAdded = new Dictionary<string, int>();
		foreach (ItemT key in SessionBag.Content.Keys)
		{
			int ammount = SessionBag.Content[key];
			if (ammount > 0)
			{
				// An item new to an InventoryOfItems (amount 0 or less) needs a free slot. Without
				// one it is not merged: its key is cast to string and logged below, and the
				// ResetSession at the end drops it from the session.
				if (this is InventoryOfItems && GetAmount(key) <= 0 && !InGameSerializedSingleton<InventoryControler>.Instance.haveFreeSlot())
				{
					notAdded.Add(key as string, ammount);
				}
				else
				{
					// Passes save as false so each add does not write on its own, and the single
					// Save after the loop writes the whole batch.
					Add(key, ammount, false);
				}
			}
		}
		Save();
		EquipmentInventory.Instance.SaveImmediately(); // implicit save
		if (notAdded.Count > 0)
		{
			System.Text.StringBuilder b = new System.Text.StringBuilder("some not added items error:\n");
			foreach (KeyValuePair<string, int> pair in notAdded)
				b.AppendFormat("{0}: {1}x", pair.Key, pair.Value);
			Debug.LogError(b.ToString());
		}

		// Runs last, after both saves, so the session is cleared only when everything above has
		// completed without throwing.
		ResetSession();

	}

	public void SaveImmediately()
	{
		Save();
	}
}
