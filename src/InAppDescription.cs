using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
// An id whose second character is '.' is paid in game currency; formatedCost then holds "amount currency" pairs joined by '|'.
public class InAppDescription
{
	public string id;

	public ShopControler.OtherInApp type;

	public string formatedCost = string.Empty;

	// Empty for an offer paid in game currency.
	public string costInUSD = string.Empty;

	public int coins;

	public int crystals;

	public int magicDust;

	public string[] otherContent = new string[0];

	// A missing or non-positive amount counts as 1.
	public int[] otherContentCounts = new int[0];

	// 0 hides the badge.
	public int save;

	public bool bestDeal;

	// False for a limited-time offer.
	public bool regular = true;

	public string spriteName = string.Empty;

	[NonSerialized]
	public Action onChange;

	private List<string> contentNames = new List<string>();

	private List<int> contentCounts = new List<int>();

	private List<object> contentItems = new List<object>();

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
