/*
 * Extends the item view so that, after the base loads the content, the optional attributes panel
 * is filled too, but only for equipment.
 */
using UnityEngine;

public class GuiEquipment : GuiItem {

    public GuiItemAttributes attributes;
    public override void  LoadFromContent(object loadContent)
    {
        base.LoadFromContent(loadContent);

        if (attributes != null && TypedContent is InventoryItemEquipment)
        {
            attributes.LoadFromContent(loadContent);
        }
    }
}
