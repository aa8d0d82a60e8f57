/*
 * Fills one pooled list cell with a possible chest item. LoadFromContent takes either a bare item
 * or an item paired with a quality, sizes the sprite by item kind and writes the item's name,
 * adding quality to it for equipment.
 */
using System;
using UnityEngine;

public class ItemToFoundInChest : Gui, IGuiContainable
{
	public UILabel showName;
	public UISprite item;

	private InventoryItem loadedItem;
	private float loadedQuality = 0;

	public object GetContent()
	{
		return loadedItem;
	}

	public void LoadFromContent(object content)
	{
		if (content is InventoryItem)
		{
			loadedItem = content as InventoryItem;
			// A bare item gets quality 0.5, which lies inside the range that makes equipment names
			// include quality.
			loadedQuality = 0.5f;
		}
		else if (content is Tuple<InventoryItem, float>)
		{
			var tuple = content as Tuple<InventoryItem, float>;
			loadedItem = tuple.Value1;
			loadedQuality = tuple.Value2;
		}
		else
		{
			// Unknown content clears the item and returns early, leaving the old sprite and label
			// on screen.
			loadedItem = null;
			return;
		}

		float scale = 1f;
		if (loadedItem is InventoryItemEquipment)
			scale = EquipmentInventory.spriteScale[(int)(loadedItem as InventoryItemEquipment).Category] ;
		else if (loadedItem is InventoryItemIngredient)
			scale = 0.8f;
		else if (loadedItem.Rating == -2)
			scale = 0.5f;
		else if (loadedItem.Rating == -1)
			scale = 0.75f;
		else if (loadedItem.Rating < -2)
			scale = 1.25f;
			

		item.enabled = false;
		FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(item, loadedItem.SpriteName, scale);
		item.enabled = true;

		// Entries built with quality -1 fail this range and fall back to the plain localised name.
		if (loadedItem.IsEquipment && loadedQuality > 0 && loadedQuality < 1)
		{
			this.showName.text = EquipmentItemData.getNameByParams(loadedItem.IngameName,loadedQuality);
		}
		else
		{			
			this.showName.text = Language.Get(loadedItem.IngameName);
		}
	}


	public void returnToPool()
	{
		MarkAsPoolFree();
			
	}

	public Vector2 getMySize()
	{
		return Area.Size;
	}


	public void setRolledUp()
	{
	}
}
