/*
 * Recipe asset that pairs two counted ingredients with an equipment result. CanBeCrafted checks
 * owned counts through getHaveCount. For equipment, that method searches the equipment inventory
 * by base name, and for other items it reads InventoryOfItems by name. Craft passes the recipe to
 * the experiment manager's free slot. AsGameRecipe and RecipeGameState look up the registered
 * recipe with the same ingredients through ResourcesManager. RecipeGameState returns known when
 * that recipe's name is among the owned recipe names, unknown when it is not, and IS_CRAP when no
 * such recipe exists.
 */
using System;
using UnityEngine;

[Serializable]
public class InventoryItemRecipe : ScriptableObject, IComparable
{
    public enum RECIPE_EXPERIMENTAL_STATE
    {
        IS_KNOWN = 0,
        IS_UNKNOWN,
        IS_CRAP
    }

    public InventoryItem item1;
    public InventoryItem item2;
    public InventoryItemEquipment result;
    public float CraftingTimeSeconds;
    public int item1Count = 1;
    public int item2Count = 1;
    public float ExperimentTime = 5f;

    public bool IsEmpty()
    {
        return item1 == null && item2 == null;
    }

    /// <summary>
    /// Recipes with a result sort by the result's skill sum, then rating, then buy price, each from
    /// high to low, then by localized name from A to Z. Recipes without a result sort after those
    /// that have one. For example, results with skill sums 10 and 4 put the 10 first.
    /// </summary>
    public virtual int CompareTo(object obj)
    {
        int c = -1;
        if (obj != null && obj is InventoryItemRecipe)
        {
            InventoryItemRecipe o = obj as InventoryItemRecipe;
            if (o != null)
            {
                // null recipes are the minimal
                if (result == null)
                    return o.result == null ? 0 : 1;
                else if (o.result == null)
                    return -1;

                // compare skillsums
                c = o.result.skillSum.CompareTo(result.skillSum);
                if (c == 0)
                    c = o.result.Rating.CompareTo(result.Rating);
                if (c == 0)
                    c = o.result.BuyPrice.CompareTo(result.BuyPrice);
                if(c==0)
                    c = Language.Get(result.IngameName).CompareTo(Language.Get(o.result.IngameName));
            }
        }
        return c;
    }

    /// <summary>
    /// item must not be null, because IsEquipment is read from it. The special recipe override
    /// intercepts null before this method runs.
    /// </summary>
    public virtual int getHaveCount(InventoryItem item)
    {
        if (item.IsEquipment)
            return EquipmentInventory.Instance.getCountItemWithBaseName(item.name);
        else
            return InventoryOfItems.Instance.GetAmount(item.name);
    }


    public virtual bool CanBeCrafted()
    {
        return getHaveCount(item1) >= item1Count
                    && getHaveCount(item2) >= item2Count;
    }

    
    public void Craft()
    {
        // Starts the experiment in whatever slot getFreeSlot returns. The bool from
        // startExperiment leads to no further action here.
        int slot = InGameSerializedSingleton<ExperimentProgressManager>.Instance.getFreeSlot();
		if(InGameSerializedSingleton<ExperimentProgressManager>.Instance.startExperiment(this,slot))
		{
		}
    }

    /// <summary>
    /// Ingredient order does not matter, so A+B matches B+A. A plain recipe never matches a special
    /// one, and a null ingredient on either side gives false.
    /// </summary>
    public virtual bool HasSameIngredients(InventoryItemRecipe recipe)
    {
        if(recipe  is InventoryItemSpecialRecipe != this  is InventoryItemSpecialRecipe)
            return false;

        return item1 != null && item2 != null && recipe.item1 != null && recipe.item2 != null &&
               ((recipe.item1.name.Equals(item1.name) && recipe.item2.name.Equals(item2.name)) ||
                (recipe.item1.name.Equals(item2.name) && recipe.item2.name.Equals(item1.name)));
    }

    public override string ToString()
    {
        if (IsEmpty())
            return "EMPTY RECIPE";

        return "Recipe: " + name + " = " + (item1 != null ? item1.name : "null") + "," + (item2 != null ? item2.name : "null") + "=>" + (result != null ? result.name : "null");
    }

    public InventoryItemRecipe AsGameRecipe
    {
        get{
            // Falls back to this recipe itself when no registered recipe shares its ingredients.
            InventoryItemRecipe rec = ResourcesManager.Instance.getRecipeForIngredients(this);
            if(rec == null)
                return this;
            return rec;
        }
    }

    public RECIPE_EXPERIMENTAL_STATE RecipeGameState
    {
        get{
            InventoryItemRecipe rec = ResourcesManager.Instance.getRecipeForIngredients(this);
            if(rec != null)
            {
                foreach (String itemName in InventoryOfRecipes.Instance.GetAllOwnedItems())
                {
                    if (rec.name.Equals(itemName))
                        return RECIPE_EXPERIMENTAL_STATE.IS_KNOWN;
                }
                return RECIPE_EXPERIMENTAL_STATE.IS_UNKNOWN;
            }else
                return RECIPE_EXPERIMENTAL_STATE.IS_CRAP;
		}
    }
}
