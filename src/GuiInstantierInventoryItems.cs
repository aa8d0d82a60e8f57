/*
 * Chooses which pooled prefab represents each inventory entry and reports the size that entry will
 * take. Equipment, equipment data and online market offers use the equipment prefab; ingredients
 * and null use the ingredient prefab; an InventoryControler entry maps to the add-slots element.
 * CreateGuiFromContent takes a pooled instance by that choice and loads the content into it, while
 * getDimsForItem mirrors the same type tests to measure sizes.
 */
using UnityEngine;

internal class GuiInstantierInventoryItems : GuiInstantier
{
        
    public GuiElement IngredientItemPrefab;
    public GuiElement EquipmentPrefab;
    public InventoryAddSlots addSlots;
    

    protected override IGuiContainable CreateContainableInstance()
    {
        GuiElement itemPrefab;
        itemPrefab = IngredientItemPrefab;
        Debug.LogError("Inventory category table was unable to found prefab");
        return (IGuiContainable)itemPrefab.PoolInstantiate();
    }

    public override Vector2 getDimsForItem(object item)
    {
        GuiElement itemPrefab = IngredientItemPrefab;

        if (item is InventoryItemEquipment || item is EquipmentItemData || item is OnlineMarket.OnlineItemToBuy)
        {
            itemPrefab = EquipmentPrefab;
            // A market prefab's height depends on its content, so the prefab object itself is
            // initialised, loaded with the item and its scaled size measured.
            if(itemPrefab is GuiMarketItemEquipment)
            {
                GuiMarketItemEquipment mket = itemPrefab as GuiMarketItemEquipment;
                mket.InitialiseObject();
                mket.LoadFromContent(item);
                return mket.getScaledSize();
            }
            else if (!(itemPrefab is GuiInventoryItemEquipment) && itemPrefab is IGuiContainable)
            {
                IGuiContainable eq = itemPrefab as IGuiContainable;
                eq.LoadFromContent(item);
                return eq.getMySize();
            }
        }
        else if (item is InventoryItemIngredient || item == null)
        {
            itemPrefab = IngredientItemPrefab;
        }
        else if (item is InventoryControler)
        {
            // The add-slots entry reports its own size rather than a prefab area.
            return addSlots.getMySize();
        }
        else
        {
            Debug.LogError("Inventory category table was unable to found prefab for get size type (null)  " + item.GetType().ToString());
        }
         
        // Ingredients, null and unknown types (after the logged error) all end here with the
        // ingredient prefab's area, since itemPrefab starts as that prefab.
        return itemPrefab.Area.Size;
    }

    protected IGuiContainable CreateContainableInstanceByObject(object content)
    {
        GuiElement itemPrefab;

        if (content is InventoryItemEquipment || content is EquipmentItemData || content is OnlineMarket.OnlineItemToBuy)
        {
            itemPrefab = EquipmentPrefab;
        }
        else if (content is InventoryItemIngredient || content == null)
        {
            itemPrefab = IngredientItemPrefab;
        }
        else if (content is InventoryControler)
        {
            // The add-slots element is pooled directly instead of going through itemPrefab.
            return (IGuiContainable)addSlots.PoolInstantiate();
        }
        else
        {
            itemPrefab = IngredientItemPrefab;
            Debug.LogError("Inventory category table was unable to found prefab for displaying type (null)  " + content.GetType().ToString());
        }

        return (IGuiContainable)itemPrefab.PoolInstantiate();
        
    }

    /// <summary>
    /// Takes an instance matched to the content's type and loads the content into it; the final
    /// cast yields null if that instance is not a Gui.
    /// </summary>
    public override Gui CreateGuiFromContent(object content)
    {
        var instance = CreateContainableInstanceByObject(content);

        instance.LoadFromContent(content);

        return instance as Gui;
    }
}
