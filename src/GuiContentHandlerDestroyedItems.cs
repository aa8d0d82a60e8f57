using UnityEngine;
using System.Collections.Generic;

// The repair screen's rows: the worn-out items that wait for repair.
public class GuiContentHandlerDestroyedItems : GuiContentHandler
{
	public override List<object> GetContentToBeDisplayed()
	{
		return EquipmentInventory.Instance.getDestroyed().ConvertAll(item => (object)item);
	}
}
