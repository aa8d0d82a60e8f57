using System.Collections.Generic;
using UnityEngine;

/**
 * Content handler is the main table of such objects, like InventoryGuiItem (inventory item represented by GuiItem)
 * Can have access to it
 */
public abstract class GuiContentHandler : PoolableObject
{
	public abstract List<object> GetContentToBeDisplayed();
}
