/*
 * Lists owned recipes for the selected category and keeps three per-category tallies. fullCounts
 * counts every owned recipe, and unSeenCounts counts those the inventory controller reports as not
 * yet seen. counts covers only recipes that pass the optional ingredients filter set through
 * setCondition. Special recipes are tallied in slot 6 and also in their result's category, so they
 * can appear under either. A shared static placeholder recipe is created once for use as a table
 * header marker.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class GuiContentHandlerOwnedRecipes : GuiContentHandler, filteredGuicontentHandler
{
    public event Action updateHandler;


	public List<int> counts = new List<int>(7);
	public List<int> fullCounts = new List<int>(7);
	public List<int> unSeenCounts = new List<int>(7);
	public int recipeCategory;
	/// <summary>
	/// Shared by all instances; GuiInstantierCraftingContainer compares content against this
	/// reference to build a table header instead of a craft button.
	/// </summary>
	public static InventoryItemRecipe fakeRecipe;
	private bool haveIngredients;
	public List<int> getContentCounts()
	{
		return counts;
	}
	public List<int> getUnseenCount()
	{
		return unSeenCounts;
	}
	public void setCategoryForItems(int num)
	{
        recipeCategory = num;
	}
	public int getSelectedCategory()
	{
		return recipeCategory;
	}

	public override List<object> GetContentToBeDisplayed()
	{
		// Created on the first content request only, with localized text as its name and no
		// result.
		if (fakeRecipe == null)
		{
			fakeRecipe = ScriptableObject.CreateInstance<InventoryItemRecipe>();
            fakeRecipe.name = Language.Get("Special_recipes");
            fakeRecipe.result = null;
		}
		// All three lists are reset to seven zeros each call, and are appended on the first call.
		for (int i = 0; i < 7; i++)
		{
			if (i < counts.Count)
			{
				counts[i] = 0;
			}
			else
			{
				counts.Add(0);
			}
			if (i < fullCounts.Count)
			{
				fullCounts[i] = 0;
			}
			else
			{
				fullCounts.Add(0);
			}
			if (i < unSeenCounts.Count)
			{
				unSeenCounts[i] = 0;
			}
			else
			{
				unSeenCounts.Add(0);
			}
		}

		List<string> itemsNames = InventoryOfRecipes.Instance.GetAllOwnedItems();

		List<InventoryItemRecipe> recipes = ResourcesManager.Instance.getRecipesByNames(itemsNames);

		List<object> items = new List<object>();
		foreach (InventoryItemRecipe v in recipes)
		{
            InventoryItemEquipment toCraft = v.result;

            // Special recipes add to slot 6 here and to their result's category below, so one
            // recipe raises two fullCounts slots.
            if(v is InventoryItemSpecialRecipe){
				fullCounts[6]++;
                if(!InGameSerializedSingleton<InventoryControler>.Instance.isSeeRecipe(v.name)){
                    unSeenCounts[6]++;
                }
            }
            // The slot index comes from the category of the crafted result.
            fullCounts[(int)toCraft.Category]++;
            if(!InGameSerializedSingleton<InventoryControler>.Instance.isSeeRecipe(v.name)){
                unSeenCounts[(int)toCraft.Category]++;
            }

			// With the filter off every recipe passes; after setCondition(true), only recipes
			// whose CanBeCrafted returns true are counted and listed.
			if (!haveIngredients || v.CanBeCrafted())
			{
				if (v is InventoryItemSpecialRecipe)
				{
					counts[6]++;
                    if (recipeCategory == 6)
					{
						items.Add(v);
					}
				}

				counts[(int)toCraft.Category]++;
				if ((int)toCraft.Category == recipeCategory)
				{
					items.Add(v);
				}
			}
		}
		if (updateHandler != null)
		{
			updateHandler();
		}

		return items;
	}

	/// <summary>
	/// The filter takes effect on the next GetContentToBeDisplayed call.
	/// </summary>
	public void setCondition(bool cond)
	{
		haveIngredients = cond;
	}
	public bool actualCondition()
	{
		return haveIngredients;
	}
	public void registerUpdateCountEvent(Action toHandle)
	{
		updateHandler += toHandle;
	}
	public void unRegisterUpdateCountEvent(Action toHandle)
	{
		updateHandler -= toHandle;
	}
}
