/*
 * Stores item counts in a serializable dictionary and reports each change through
 * OnItemAmountChanged with the item, new amount, difference and save flag. Add, Remove and
 * SetAmountOfItem all end in SetAmountOfItem. RemoveAll deletes the key, reports only a non-zero
 * old amount and passes false for saving. Loading takes this dictionary type directly, copies any
 * other IDictionary of the same types, or else starts empty.
 */
using System;
using System.Collections.Generic;

// A removal stops at zero, while an added negative amount (a booster paid before the dig start checks the
// wallet) may go below it; a registered item keeps its key at zero.
public class SerializableInvetoryController<T>
{
	public Action<T, int, int, bool> OnItemAmountChanged;

	SerializableDictionary<T, int> _content = new SerializableDictionary<T, int>();

	public SerializableDictionary<T, int> Content
	{
		get { return _content; }
		// Setting null gives an empty dictionary, so later lookups never hit a null dictionary.
		set { _content = value ?? new SerializableDictionary<T, int>(); }
	}

	public Type GetTypeOfData()
	{
		return typeof(SerializableDictionary<T, int>);
	}

	public static object GetEmpty()
	{
		return new SerializableDictionary<T, int>();
	}

	public void LoadFromDictionary(object data)
	{
		SerializableDictionary<T, int> loaded = data as SerializableDictionary<T, int>;
		if (loaded == null)
		{
			IDictionary<T, int> other = data as IDictionary<T, int>;
			loaded = other != null ? new SerializableDictionary<T, int>(other) : new SerializableDictionary<T, int>();
		}
		_content = loaded;
	}

	public void ClearAll()
	{
		_content.Clear();
	}

	public List<T> GetAllOwnedItems()
	{
		List<T> result = new List<T>();
		foreach (KeyValuePair<T, int> pair in _content)
		{
			// Items registered at zero and negative amounts are left out.
			if (pair.Value > 0)
				result.Add(pair.Key);
		}
		return result;
	}

	public int GetAmount(T item)
	{
		int amount;
		// A null key would throw in TryGetValue, so it counts as 0 instead.
		if (item != null && _content.TryGetValue(item, out amount))
			return amount;
		return 0;
	}

	public bool ContainsItem(T item)
	{
		return GetAmount(item) > 0;
	}

	public bool IsItemRegistered(T item)
	{
		return item != null && _content.ContainsKey(item);
	}

	public void setItemRegistered(T item)
	{
		// Only adds a missing key. An existing amount is kept.
		if (!_content.ContainsKey(item))
			_content.Add(item, 0);
	}

	public void Add(T item, int amount, bool save = true)
	{
		SetAmountOfItem(item, GetAmount(item) + amount, save);
	}

	public void Remove(T item, int amount, bool save = true)
	{
		// Example: removing 5 from 3 leaves 0, and the event reports a difference of -3.
		SetAmountOfItem(item, Math.Max(0, GetAmount(item) - amount), save);
	}

	public void RemoveAll(T item)
	{
		int old = GetAmount(item);
		_content.Remove(item);
		if (old != 0 && OnItemAmountChanged != null)
			OnItemAmountChanged(item, 0, -old, false);
	}

	public void SetAmountOfItem(T item, int newAmount, bool save = true)
	{
		int old = GetAmount(item);
		_content[item] = newAmount;
		// Fires even when the amount did not change, with a difference of 0.
		if (OnItemAmountChanged != null)
			OnItemAmountChanged(item, newAmount, newAmount - old, save);
	}
}
