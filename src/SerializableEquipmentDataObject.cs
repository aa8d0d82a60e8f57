/*
 * Holds the saved equipment state: one item list per category, indexed by the category's integer
 * value, an equipped entry per category, gift lists, and counters and flags. The constructor
 * creates every per-category list up front, so Add and Remove can index Inventories directly by
 * category without checks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SerializableEquipmentDataObject
{
    public SerializableList<SerializableList<EquipmentItemData>> Inventories;
    public SerializableList<EquipmentItemData> alreadyDestroyed;

    public SerializableList<GiftedItem> giftedFromFriends;
    public SerializableList<GiftedItem> unknownGiftedItems;
    public bool haveUnshowedUnusedGift;

    public bool haveSomeReturnedMarketItems;

    /// <summary>
    /// One entry per category, all -1 after construction.
    /// </summary>
    public int[] EquippedItems;

    public int enhacedTimes;

    public int sellItems;

    public bool mine20OnlyPickaxe;
    public bool nurseOufit;
    public bool crazyMaxHelm;
    public bool indestructibleItem;
    public bool equippedElvenLantern;

    public int repaired;
    public int notRepaired;

    public int sendedGifts;
    public DateTime lastGiftDay;

    public SerializableEquipmentDataObject()
    {
        Inventories = new SerializableList<SerializableList<EquipmentItemData>>();
        for (int i = 0; i < (int)EquipmentInventory.CATEGORIES.MAX_NUM; ++i)
        {
            Inventories.Add(new SerializableList<EquipmentItemData>());
        }

        EquippedItems = new int[(int)EquipmentInventory.CATEGORIES.MAX_NUM];
        for (int i = 0; i < EquippedItems.Length; ++i)
        {
            EquippedItems[i] = -1;
        }

        this.alreadyDestroyed = new SerializableList<EquipmentItemData>((int)EquipmentInventory.CATEGORIES.MAX_NUM);
        this.giftedFromFriends = new SerializableList<GiftedItem>();
        this.unknownGiftedItems = new SerializableList<GiftedItem>();
        this.haveUnshowedUnusedGift = false;

        this.repaired = this.notRepaired = enhacedTimes = sellItems = sendedGifts = 0;

        mine20OnlyPickaxe = nurseOufit = crazyMaxHelm = indestructibleItem = equippedElvenLantern = false;

        // DateTime.MinValue marks that no gift day has been recorded.
        this.lastGiftDay = DateTime.MinValue;
    }

    /// <summary>
    /// Files the item under its own Category, which resolves the base item by name when it is not
    /// loaded.
    /// </summary>
    public EquipmentItemData Add(EquipmentItemData item)
    {
        Inventories[(int)item.Category].Add(item);
        return item;
    }

    /// <summary>
    /// Generates a new item from the base with the given style and stores it in the base item's
    /// category.
    /// </summary>
    public EquipmentItemData Add(InventoryItemEquipment item, EquipmentItemData.EquipmentGenerateType source)
    {
        EquipmentItemData i1 = new EquipmentItemData(item, source);
        Inventories[(int)item.Category].Add(i1);
        return i1;
    }

    public void Remove(EquipmentItemData item)
    {
        Inventories[(int)item.Category].Remove(item);
    }

    /// <summary>
    /// Removes from the list of the given category instead of the one that item.Category reports.
    /// </summary>
    public void Remove(EquipmentItemData item, EquipmentInventory.CATEGORIES category)
    {
        Inventories[(int)category].Remove(item);
    }
}
