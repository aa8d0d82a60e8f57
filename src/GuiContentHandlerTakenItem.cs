/*
 * Turns the session's taken item names into TakenItemElementContent entries. Each entry pairs an
 * item with its amount in the session bag, and names with no known item are skipped.
 */
using UnityEngine;
using System.Collections.Generic;

public class GuiContentHandlerTakenItem : GuiContentHandler
{
	public override List<object> GetContentToBeDisplayed(){

		List<string> itemsNames = InventoryOfItems.Instance.GetSessionTakenItems();

		List<object> items = new List<object>();
		for (int i=0;i<itemsNames.Count;i++){
			InventoryItem inventory = ResourcesManager.Instance.getItemByName(itemsNames[i]);

			if (inventory != null)
			{
				items.Add(
					new TakenItemElementContent(inventory, 
						InventoryOfItems.Instance.GetAmountInSessionBag(inventory.name))
					);
			}
		}

		return items;
	}

}
