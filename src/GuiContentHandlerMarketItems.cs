/*
 * Gathers the market's current offer for a category-filtered list and tallies it per category in
 * counts. Ingredients from offer Value1 go to slot 6. When online, the entries of Value2 are
 * counted by their item's Category and are listed when that matches the selected category.
 * Offline, slots 0 to 5 are set to -1 instead. Listeners registered through
 * registerUpdateCountEvent are called after the tallies are complete.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class GuiContentHandlerMarketItems : GuiContentHandler , filteredGuicontentHandler
{
	public Action updateHandler;
	public int recipeCategory;

	public List<int> counts = new List<int>(7);

	public List<int> getContentCounts()
	{
		return counts;
	}
    public List<int> getUnseenCount()
    {
        return null;
    }

    public void setCategoryForItems(int num)
	{
		recipeCategory = num;
	}
	public int getSelectedCategory()
	{
		return recipeCategory;
	}

	public void registerUpdateCountEvent(Action toHandle)
	{
		updateHandler += toHandle;
	}
	public void unRegisterUpdateCountEvent(Action toHandle)
	{
		updateHandler -= toHandle;
	}

	public void setCondition(bool cond)
	{
	}
	public bool actualCondition()
	{ 
		return false;
	}
	public override List<object> GetContentToBeDisplayed()
	{
		// counts is reset to seven zeros on each call, and is grown on the first call.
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
		}
		var offer = InGameSerializedSingleton<MarketManager>.Instance.getCurrentOffer();

		List<object> items = new List<object>();


		for (int i = 0; i < offer.Value1.Count; i++)
		{
			// Value1 entries that are not ingredients are skipped entirely.
			if (offer.Value1[i] is InventoryItemIngredient)
			{
				counts[6] ++;

				if (recipeCategory == 6)
				{
					items.Add(offer.Value1[i]);
				}
			}
		}

		if (InGameSerializedSingleton<OnlineFeatures>.Instance.isOnline) {
			// A null Value2 leaves all equipment tallies at zero.
			if (offer.Value2 != null) {
					for (int i = 0; i < offer.Value2.Count; i++) {
						counts [(int)(offer.Value2 [i].item.Category)]++;

						if ((int)(offer.Value2 [i].item.Category) == recipeCategory) {
							items.Add (offer.Value2 [i]);
						}
					}
				} 
		} else {
			// Offline, slots 0 to 5 read -1, while slot 6 keeps the ingredient tally from the loop
			// above.
			for (int i = 0; i < 6; i++)
			{
				counts[i] = -1;
			}
		}


		if (updateHandler != null)
		{
			updateHandler();
		}

		return items;
	}

}
