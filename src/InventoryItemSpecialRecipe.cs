/*
 * Recipe with a third ingredient. A null ingredient is counted from the special inventory's
 * diamond count, so a null item3 means the recipe costs crystals.
 */
using UnityEngine;

public class InventoryItemSpecialRecipe : InventoryItemRecipe
{
    public int item3Count;
    public InventoryItem item3;

    /// <summary>
    /// Any null item reads the diamond count. With item3 null and item3Count 50, the recipe needs
    /// 50 diamonds in addition to the two base ingredients.
    /// </summary>
    public override int getHaveCount(InventoryItem item)
    {
        if(item == null)
            return SpecialInvetory.Instance.DiamondsCount;
        
        return base.getHaveCount(item);
    }

    
    public override bool CanBeCrafted()
    {
        return getHaveCount(item3) >= item3Count
                    && base.CanBeCrafted();
    }

    /// <summary>
    /// The third ingredients must be the same reference, and the first two may be swapped as in the
    /// base check. A non-special recipe never matches.
    /// </summary>
    public override bool HasSameIngredients(InventoryItemRecipe recipe)
    {
        if (recipe is InventoryItemSpecialRecipe)
        {
            InventoryItemSpecialRecipe s = recipe as InventoryItemSpecialRecipe;
            return item3 == s.item3 && base.HasSameIngredients(recipe);
        }
        return false;
    }

    public override string ToString()
    {
        // The level shown is LevelLimit + 1, so a limit of 4 prints "lvl 5".
        return string.Format("SPECIAL recipe {0}: {1} + {2} + {3} => {4} (lvl {5} )", name, item1 != null ? item1.name : "null", item2 != null ? item2.name : "null",item3!=null?item3.name:"Crystals", result != null ? result.name : "null", result != null ? result.LevelLimit+1 : 0);
    }
}
