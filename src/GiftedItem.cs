/*
 * Pairs a gifted equipment item with its sender's name; the defaults are a null item and "...".
 */
using System;

[Serializable]
public class GiftedItem
{
    public EquipmentItemData item;
    public string fromName;

    public GiftedItem()
    {
        this.fromName = "...";
        this.item = null;
    }

    public GiftedItem(EquipmentItemData it, string name)
    {
        this.item = it;
        this.fromName = name;
    }
}
