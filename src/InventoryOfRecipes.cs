/*
 * Keeps the player's owned recipe counts and a list of recipe names already generated, and saves
 * both as one RecipesData object. The singleton is looked up in the scene on first use and cleared
 * when destroyed. canGenerate allows a recipe only when it is not owned, not in the session bag
 * and not already generated. addAlreadyGenerated and clearAlreadyGenerated save after every call.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class InventoryOfRecipes : Inventory<string>
{
	[Serializable]
	public class RecipesData
	{
		public SerializableDictionary<string, int> owned;
		public SerializableList<string> alreadyGenerated;

		public RecipesData()
		{
			owned = new SerializableDictionary<string, int>();
			alreadyGenerated = new SerializableList<string>();
		}
	}

	SerializableList<string> alreadyGenerated = new SerializableList<string>();

	static InventoryOfRecipes _instance;
	public static InventoryOfRecipes Instance
	{
		get
		{
			if (_instance == null)
				_instance = FindObjectOfType(typeof(InventoryOfRecipes)) as InventoryOfRecipes;
			return _instance;
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		_instance = null;
	}

	public override Type SerializeType { get { return typeof(RecipesData); } }

	public override object SerializedObject
	{
		get
		{
			RecipesData data = new RecipesData();
			data.owned = InvetoryBag.Content;
			data.alreadyGenerated = alreadyGenerated;
			return data;
		}
		set
		{
			// A missing or wrongly typed value loads as empty data: no recipes and an empty
			// generated list.
			RecipesData data = value as RecipesData;
			if (data == null)
				data = (RecipesData)EmptySerializedObject;
			InvetoryBag.LoadFromDictionary(data.owned);
			// A save without the list gives null here, so a fresh list replaces it.
			alreadyGenerated = data.alreadyGenerated ?? new SerializableList<string>();
		}
	}

	public override object EmptySerializedObject
	{
		get { return new RecipesData(); }
		set { }
	}

	public void Add(string item, int addAmount)
	{
		Add(item, addAmount, true);
	}

	public void clearAlreadyGenerated()
	{
		alreadyGenerated.Clear();
		Save();
	}

	public void addAlreadyGenerated(string recipeName)
	{
		if (!alreadyGenerated.Contains(recipeName))
			alreadyGenerated.Add(recipeName);
		Save();
	}

	public bool canGenerate(string recipeName)
	{
		// Example: owned 0, session 0 and not listed gives true. Any one of the three being set
		// gives false.
		return GetAmount(recipeName) < 1 && GetAmountInSessionBag(recipeName) < 1 && !alreadyGenerated.Contains(recipeName);
	}

	public bool containAnySpecial()
	{
		List<InventoryItemSpecialRecipe> specials = ResourcesManager.Instance.specialRecipes;
		foreach (string name in GetAllOwnedItems())
		{
			// specials is null-checked in the loop condition, so a missing list gives false.
			for (int i = 0; specials != null && i < specials.Count; i++)
			{
				if (specials[i].name == name)
					return true;
			}
		}
		return false;
	}

	public bool containAnyBasicRing()
	{
		foreach (string name in GetAllOwnedItems())
		{
			InventoryItemRecipe recipe = ResourcesManager.Instance.getRecipeByName(name);
			// Special recipes are skipped even when their result is a ring.
			if (recipe != null && !(recipe is InventoryItemSpecialRecipe) && recipe.result != null
				&& recipe.result.Category == EquipmentInventory.CATEGORIES.RING)
				return true;
		}
		return false;
	}
}
