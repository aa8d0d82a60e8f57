/*
 * Supplies table entries as pooled copies of a GuiElementWithContent prefab.
 */
using UnityEngine;

class GuiInstatierContainableElement : GuiInstantier {

	public GuiElementWithContent GuiElementWithContentPrefab;
	protected override IGuiContainable CreateContainableInstance ()
	{
		return GuiElementWithContentPrefab.PoolInstantiate() as GuiElementWithContent;
	}
}
