/*
 * Builds the lists of items a treasure chest may contain. GetContentByChestQuality returns item
 * and quality pairs in a fixed priority order and stops adding once count is reached.
 * GetContentToBeDisplayed finds the chest type for the decision screen and returns a longer
 * preview list that is not capped. Equipment entries carry a quality; other entries carry -1 or
 * are plain items. treasureType must be a valid index into the recipePoints and dustPoints arrays.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TreasurechestChanceToGetContentHandler : GuiContentHandler
{
	public GuiScreen_TreasureChestDecision decisionScreen;

	public static List<Tuple<InventoryItem, float>> GetContentByChestQuality( int treasureType, int count)
	{
		List<Tuple<InventoryItem, float>> result = new List<Tuple<InventoryItem, float>>();

		if ( treasureType > 0)
		{
			// Categories with nothing equipped are tried first for equipment offers.
			List<EquipmentInventory.CATEGORIES> freeCategory = new List<EquipmentInventory.CATEGORIES>();
			List <EquipmentItemData> equippedCategory = new List<EquipmentItemData>();

			for ( int i = 0; i < (int)EquipmentInventory.CATEGORIES.Count; ++i)
			{
				EquipmentItemData eid = EquipmentInventory.Instance.GetEquippedItem((EquipmentInventory.CATEGORIES)i);
				if (eid != null)
					equippedCategory.Add(eid);
				else
					freeCategory.Add((EquipmentInventory.CATEGORIES)i);
			}
			equippedCategory.Sort(delegate (EquipmentItemData a, EquipmentItemData b) 
				{ 
					if (a == null && b == null)
						return 0;
					if (a == null)
						return 1;
					if (b == null)
						return -1;
					return a.LevelLimit.CompareTo(b.LevelLimit);
				});


			// Only the type 4 chest offers three pieces of equipment; all other positive types
			// offer one.
			int tryToEquip = 1;
			if (treasureType == 4)
				tryToEquip = 3;

			int tryCounter = 0;

			// Quality per equipment slot: type 1 gives 0.5, type 2 gives 0.7, type 3 gives 0.9 and
			// type 4 gives 0.9, 0.9 and 0.7 across its three slots.
			float[] skillsToTry = new float[] { 0.5f, 0.5f, 0.5f };
			if ( treasureType == 2)
				skillsToTry[0] = 0.7f;
			if ( treasureType == 3)
			{
				skillsToTry[0] = 0.9f;
				skillsToTry[1] = 0.7f;
			}
			if ( treasureType == 4)
			{
				skillsToTry[0] = 0.9f;
				skillsToTry[1] = 0.9f;
				skillsToTry[2] = 0.7f;
			}

			for (int i = 0; i < freeCategory.Count && tryCounter < tryToEquip; ++i)
			{
				InventoryItemEquipment _item = ResourcesManager.Instance.getEquipmentInCategory((int)freeCategory[i]);
				EquipmentItemData eid = EquipmentInventory.Instance.GetEquippedItem(freeCategory[i]);
				if (eid == null || eid.name != _item.name)
				{
					result.Add(new Tuple<InventoryItem, float>(_item, skillsToTry[tryCounter]));
					tryCounter++;
				}
			}

			if (tryCounter < tryToEquip)
			{
				// If there are too few free categories, random equipment is drawn, with at most
				// twice tryToEquip attempts so that repeated null or duplicate draws cannot loop
				// forever.
				for (int i = 0; i < tryToEquip * 2 && tryCounter < tryToEquip; ++i)
				{
					InventoryItemEquipment _item = ResourcesManager.Instance.getRandomEquipment();
					Tuple<InventoryItem, float> resultPart = new Tuple<InventoryItem, float>(_item, skillsToTry[tryCounter]); 
					if (_item != null && !result.Contains(resultPart))
					{
						result.Add(resultPart);
						tryCounter++;
					}
				}
			}
		}



		// The equipment block can add up to three items before this first check, so the result can
		// be longer than count; for example, type 4 with count 1 can return three items.
		if (result.Count >= count)
			return result;



		// From here on, each step adds at most one item and then checks count again, so earlier
		// steps take priority.
		List<InventoryItemIngredient> _ingredients = InGameSerializedSingleton<MineManager>.Instance.lastUnlockedIngredients(1,1,1,true);


		if (_ingredients.Count > 0)
			result.Add(new Tuple<InventoryItem, float>(_ingredients[UnityEngine.Random.Range(0, _ingredients.Count)],-1));



		if (result.Count >= count)
			return result;



		// Coins come early only for chest types 0 and 1; types 2 and above get coins at the very
		// end.
		if (treasureType < 2)
			result.Add(new Tuple<InventoryItem, float>(FunSingleton<TreasureChestManager>.Instance.coinItem,-1));

		if (result.Count >= count )
			return result;

		int skipBoosterId = -1;

		// Only the first allowed booster is added here, and skipBoosterId records which one it was
		// so that later steps can add the next booster in the chain.
		if (InGameSerializedSingleton<TutorialProgressManager>.Instance.isBoosterAllowed((int)BoosterBox.BOOSTER_TYPE.SHIELD))
		{
			result.Add(new Tuple<InventoryItem, float>(FunSingleton<TreasureChestManager>.Instance.shieldBoosterItem,-1));
			skipBoosterId = (int)BoosterBox.BOOSTER_TYPE.SHIELD;
		}
		if (InGameSerializedSingleton<TutorialProgressManager>.Instance.isBoosterAllowed((int)BoosterBox.BOOSTER_TYPE.COIN_MAGNET)
			&& skipBoosterId < 0)
		{
			result.Add(new Tuple<InventoryItem, float>(FunSingleton<TreasureChestManager>.Instance.coinMagnedBoosterItem,-1));
			skipBoosterId = (int)BoosterBox.BOOSTER_TYPE.COIN_MAGNET;
		}
		if (InGameSerializedSingleton<TutorialProgressManager>.Instance.isBoosterAllowed((int)BoosterBox.BOOSTER_TYPE.MEGA_EXPLOSION)
			&& skipBoosterId < 0)
		{
			result.Add(new Tuple<InventoryItem, float>(FunSingleton<TreasureChestManager>.Instance.fireBoosterItem,-1));
			skipBoosterId = (int)BoosterBox.BOOSTER_TYPE.MEGA_EXPLOSION;
		}

		if (result.Count >= count)
			return result;

		if (treasureType < 3 && TreasureChestManager.TreasureChestData.dustPoints[(int)treasureType] > 0)
			result.Add(new Tuple<InventoryItem, float>(FunSingleton<TreasureChestManager>.Instance.dustItem,-1));

		if (result.Count >= count )
			return result;

		if (TreasureChestManager.TreasureChestData.recipePoints[(int)treasureType] > 0)
		{
			if ( ResourcesManager.Instance.haveAnySpecialRecipe(InGameSerializedSingleton<LevelManager>.Instance.CurrentLevel))
				result.Add(new Tuple<InventoryItem, float>(FunSingleton<TreasureChestManager>.Instance.recipeItem,-1));
		}

		if (result.Count >= count)
			return result;

		// Continues the booster chain: if the first pick was the shield, the coin magnet comes
		// next, and if the magnet was then added, the explosion booster follows below.
		if (InGameSerializedSingleton<TutorialProgressManager>.Instance.isBoosterAllowed((int)BoosterBox.BOOSTER_TYPE.COIN_MAGNET)
			&& skipBoosterId == (int)BoosterBox.BOOSTER_TYPE.SHIELD)
		{
			result.Add(new Tuple<InventoryItem, float>(FunSingleton<TreasureChestManager>.Instance.coinMagnedBoosterItem,-1));
			skipBoosterId = (int)BoosterBox.BOOSTER_TYPE.COIN_MAGNET;
		}

		if (result.Count >= count)
			return result;

		if (InGameSerializedSingleton<TutorialProgressManager>.Instance.isBoosterAllowed((int)BoosterBox.BOOSTER_TYPE.MEGA_EXPLOSION)
			&& skipBoosterId == (int)BoosterBox.BOOSTER_TYPE.COIN_MAGNET)
		{
			result.Add(new Tuple<InventoryItem, float>(FunSingleton<TreasureChestManager>.Instance.fireBoosterItem,-1));
			skipBoosterId = (int)BoosterBox.BOOSTER_TYPE.MEGA_EXPLOSION;
		}

		if (result.Count >= count)
			return result;

		if (treasureType >= 3 && TreasureChestManager.TreasureChestData.dustPoints[(int)treasureType] > 0)
			result.Add(new Tuple<InventoryItem, float>(FunSingleton<TreasureChestManager>.Instance.dustItem,-1));

		if (result.Count >= count)
			return result;

		if (treasureType >= 2)
			result.Add(new Tuple<InventoryItem, float>(FunSingleton<TreasureChestManager>.Instance.coinItem,-1));



		return result;
	}



	public override List<object> GetContentToBeDisplayed()
	{
		List<object> result = new List<object>();
		int treasureType = 0;
		// A megaquest reward takes precedence over the heroic flag, and the normal chest is used
		// last.
		if(this.decisionScreen.fromMegaquest)
		{
			treasureType = MissionManager.Instance.megaquestrewardData.treasureType;
		}
		else
		{
			if(this.decisionScreen.isHeroic == true)
			{
				treasureType = FunSingleton<TreasureChestManager>.Instance.heroicChest.treasureType;
			}
			else
			{
				treasureType = FunSingleton<TreasureChestManager>.Instance.chestData.treasureType;
			}
		}

		if (TreasureChestManager.TreasureChestData.recipePoints[(int)treasureType] > 0)
		{
			if ( ResourcesManager.Instance.haveAnySpecialRecipe(InGameSerializedSingleton<LevelManager>.Instance.CurrentLevel))
				result.Add(FunSingleton<TreasureChestManager>.Instance.recipeItem);
		}

		List<EquipmentInventory.CATEGORIES> freeCategory = new List<EquipmentInventory.CATEGORIES>();
		List <EquipmentItemData> equippedCategory = new List<EquipmentItemData>();

		for ( int i = 0; i < (int)EquipmentInventory.CATEGORIES.Count; ++i)
		{
			EquipmentItemData eid = EquipmentInventory.Instance.GetEquippedItem((EquipmentInventory.CATEGORIES)i);
			if (eid != null)
				equippedCategory.Add(eid);
			else
				freeCategory.Add((EquipmentInventory.CATEGORIES)i);
		}
		equippedCategory.Sort(delegate (EquipmentItemData a, EquipmentItemData b) 
			{ 
				if (a == null && b == null)
					return 0;
				if (a == null)
					return 1;
				if (b == null)
					return -1;
				return a.LevelLimit.CompareTo(b.LevelLimit);
			});
		// Equipped categories are appended after the free ones, ordered by ascending LevelLimit,
		// so categories holding lower-level gear are offered first.
		for ( int i = 0; i < equippedCategory.Count; ++i)
		{
			freeCategory.Add(equippedCategory[i].Category);
		}


		int counter = 0;

		// Random.Range with int arguments excludes the upper bound, so 2 or 3 equipment items are
		// aimed for.
		int tryToEquip = UnityEngine.Random.Range(2, 4);
		// Two spare qualities beyond tryToEquip keep skillsToTry[counter] in range for the
		// fallback draws below.
		float[] skillsToTry = new float[tryToEquip +2];
		for ( int i = 0; i < skillsToTry.Length; ++i)
		{
			EquipmentItemData.setTreasureCurve((EquipmentItemData.EquipmentGenerateType)(5 + treasureType));
			// Each quality is read from the treasure curve at a random point between 0.3 and 1.0
			// in steps of 0.001 and floored at 0.5.
			skillsToTry[i] = Mathf.Max(EquipmentItemData.skillCurve.Evaluate(((float)UnityEngine.Random.Range(300, 1001))/1000),0.5f);
			// sort
			for (int j = i; j -1 >= 0 && skillsToTry[j-1] < skillsToTry[j] ; --j)
			{
				float temp = skillsToTry[j];
				skillsToTry[j] = skillsToTry[j-1];
				skillsToTry[j - 1] = temp;
			}
		}

		InventoryItemEquipment lastAddedItem = null;

		for (int i = 0; i < freeCategory.Count && counter < tryToEquip ; ++i)
		{
			InventoryItemEquipment _item = ResourcesManager.Instance.getEquipmentInCategory((int)freeCategory[i]);
			EquipmentItemData eid = EquipmentInventory.Instance.GetEquippedItem(freeCategory[i]);
			// A category is skipped when the item it would offer has the same name as the one
			// already equipped there.
			if (eid == null || eid.name != _item.name)
			{
				result.Add(new Tuple<InventoryItem, float>(_item,skillsToTry[counter]));
				lastAddedItem = _item;
				counter++;
			}
		}

		if (counter < 2)
		{

			for (int i = 0; i < 4 && counter < 2; ++i)
			{
				InventoryItemEquipment _item = ResourcesManager.Instance.getRandomEquipment();
				// Only the item added just before is excluded, so the same equipment can still
				// appear twice if it is drawn again after another item.
				if (_item != lastAddedItem && _item != null)
				{
					result.Add(new Tuple<InventoryItem, float>(_item,skillsToTry[counter]));
					lastAddedItem = _item;
					counter++;
				}
			}
		}

		List<InventoryItemIngredient> _ingredients = InGameSerializedSingleton<MineManager>.Instance.lastUnlockedIngredients(5,2,5,true);
		counter = 0;

		for (int i = 0; i < _ingredients.Count; ++i)
		{
			// Every ingredient with rarity above 1 is listed; if none qualifies, one random
			// ingredient stands in.
			if (_ingredients[i].itemRarity > 1)
			{
				result.Add(_ingredients[i]);
				counter++;
			}
		}
		if (counter < 1 && _ingredients.Count > 0)
		{	
			result.Add(_ingredients[UnityEngine.Random.Range(0, _ingredients.Count)]);
		}
			
		if (InGameSerializedSingleton<TutorialProgressManager>.Instance.isBoosterAllowed((int)BoosterBox.BOOSTER_TYPE.SHIELD))
			result.Add(FunSingleton<TreasureChestManager>.Instance.shieldBoosterItem);
		if (InGameSerializedSingleton<TutorialProgressManager>.Instance.isBoosterAllowed((int)BoosterBox.BOOSTER_TYPE.COIN_MAGNET))
			result.Add(FunSingleton<TreasureChestManager>.Instance.coinMagnedBoosterItem);
		if (InGameSerializedSingleton<TutorialProgressManager>.Instance.isBoosterAllowed((int)BoosterBox.BOOSTER_TYPE.MEGA_EXPLOSION))
			result.Add(FunSingleton<TreasureChestManager>.Instance.fireBoosterItem);

		if (TreasureChestManager.TreasureChestData.dustPoints[(int)treasureType] > 0)
			result.Add(FunSingleton<TreasureChestManager>.Instance.dustItem);

		// Coins are always listed, and always last.
		result.Add(FunSingleton<TreasureChestManager>.Instance.coinItem);


		return result;
	}
}
