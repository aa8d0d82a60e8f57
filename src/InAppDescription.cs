/*
 * One shop offer as the shop screens list it. An id whose second character is '.' (for example
 * "..CrystalChest") is paid in game currency, and formatedCost then holds "amount currency" pairs
 * joined by '|', such as "50 crystals". Any other id is a store product: IAPManager fills
 * formatedCost with the store's price for it, and costInUSD is its listed price. The offer gives
 * coins, crystals and magic dust, and a pack also gives its other content: items by name, with
 * "recipe_" in front of a recipe's name. checkContent works out which of that content is still
 * on offer (recipes already owned drop out), and addOthercontent grants it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class InAppDescription
{
	public string id;

	public ShopControler.OtherInApp type;

	public string formatedCost = string.Empty;

	/// <summary>
	/// Empty for an offer paid in game currency, as Unity leaves an unset string field.
	/// </summary>
	public string costInUSD = string.Empty;

	public int coins;

	public int crystals;

	public int magicDust;

	public string[] otherContent = new string[0];

	/// <summary>
	/// Amount of each otherContent entry by index; a missing or non-positive amount counts as 1.
	/// </summary>
	public int[] otherContentCounts = new int[0];

	/// <summary>
	/// Percentage shown on the save badge; 0 hides the badge.
	/// </summary>
	public int save;

	public bool bestDeal;

	/// <summary>
	/// False for a limited-time offer, which is shown only while MarketManager has it running.
	/// </summary>
	public bool regular = true;

	public string spriteName = string.Empty;

	[NonSerialized]
	public Action onChange;

	private List<string> contentNames = new List<string>();

	private List<int> contentCounts = new List<int>();

	private List<object> contentItems = new List<object>();

	/// <summary>
	/// The other content on offer since the last checkContent, as the items the shop shows.
	/// </summary>
	public List<object> content
	{
		get { return contentItems; }
	}

	public int getContentCount(int index)
	{
		return contentCounts[index];
	}

	public void checkContent()
	{
		contentNames.Clear();
		contentCounts.Clear();
		contentItems.Clear();
		for (int i = 0; i < otherContent.Length; i++)
		{
			string name = otherContent[i];
			object shown = null;
			if (name.StartsWith("recipe_"))
			{
				InventoryItemRecipe recipe = ResourcesManager.Instance.getRecipeByName(name.Substring(7));
				if (recipe != null && InventoryOfRecipes.Instance.canGenerate(recipe.name))
				{
					shown = FunSingleton<TreasureChestManager>.Instance.recipeItem;
				}
			}
			else
			{
				shown = ResourcesManager.Instance.getItemByName(name);
			}
			if (shown != null)
			{
				contentNames.Add(name);
				contentCounts.Add(i < otherContentCounts.Length && otherContentCounts[i] > 0 ? otherContentCounts[i] : 1);
				contentItems.Add(shown);
			}
		}
	}

	public void addOthercontent()
	{
		for (int i = 0; i < contentNames.Count; i++)
		{
			if (contentNames[i].StartsWith("recipe_"))
			{
				InventoryOfRecipes.Instance.Add(contentNames[i].Substring(7), 1, true);
			}
			else
			{
				InventoryOfItems.Instance.Add(contentNames[i], contentCounts[i], true);
			}
		}
	}
}
