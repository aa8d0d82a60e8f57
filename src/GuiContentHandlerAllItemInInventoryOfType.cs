/*
 * Collects content for an inventory list filtered by one category. The list starts with the
 * inventory controller, then an empty-item placeholder when free slots remain. Owned ingredients
 * and equipment of the selected category follow. While collecting, it tallies items per category
 * in counts, with ingredients in slot 6 and equipment indexed by its Category value. It then
 * notifies registered listeners so they can read the fresh tallies. The condition methods are
 * no-ops here.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class GuiContentHandlerAllItemInInventoryOfType : GuiContentHandler, filteredGuicontentHandler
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
		// The constructor capacity of 7 leaves counts empty, so the first call appends seven zeros
		// and later calls reset them in place.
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
		
		List<object> items = new List<object>();
        items.Add(InGameSerializedSingleton<InventoryControler>.Instance);

        // The placeholder appears only while at least one slot is free, e.g. 9 used of 10.
        if(InGameSerializedSingleton<InventoryControler>.Instance.usedSlots < InGameSerializedSingleton<InventoryControler>.Instance.slotsAll){
            items.Add(InventoryItem.nullInventoryItem);
        }
        
        var itemsNames = InventoryOfItems.Instance.GetAllOwnedItems();
        
        for (int i = 0; i < itemsNames.Count; i++)
        {
            // Names with no matching ingredient are neither counted nor shown.
            var ing = ResourcesManager.Instance.getIngredientByName(itemsNames[i]);

            if(ing != null){

                counts[6]++;
                
                if (recipeCategory == 6)
                {
                    items.Add(ing);
                }
            }
        }
        
        var items_equips = EquipmentInventory.Instance.GetAllItems();
        for (int i = 0; i < items_equips.Count; i++)
        {
            // Equipment in the ReturnedSell market state is neither counted nor listed.
            if (items_equips[i].onMarket != EquipmentItemData.MarketState.ReturnedSell)
            {
                counts[(int)items_equips[i].Category]++;

                if ((int)items_equips[i].Category == recipeCategory)
                {
                    items.Add(items_equips[i]);
                }
            }
        }
        // Listeners fire after every tally is final, so they read this call's totals.
        if (updateHandler != null)
        {
            updateHandler();
        }else{
            Debug.LogError("handler still not set " + name);
        }
		return items;
	}
}
