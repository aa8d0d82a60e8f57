/*
 * Craftable, non-equipment ingredient data with rarity, shop flags and a price in either crystals
 * or coins. A typed comparison orders ingredients by raw name, then by rating from high to low.
 */
using System;
using UnityEngine;

[Serializable]
public class InventoryItemIngredient : InventoryItem, IComparable<InventoryItemIngredient>
{
    public bool fromStone;
    public int itemRarity;
    public int buyCrystalCost;
    public bool alwaysInShop = false;
    public int sellCost = 2;
	/// <summary>
	/// The crystal cost applies whenever it is positive, and otherwise BuyPrice does. costSprite
	/// uses the same test to pick the diamond or coin sprite.
	/// </summary>
	public int getCost
	{
		get{
			return buyCrystalCost > 0 ? buyCrystalCost : BuyPrice;
		}
	}
	public string costSprite
	{
		get{
			return buyCrystalCost > 0 ? SpecialInvetory.Instance.DiamondItem : SpecialInvetory.Instance.CoinItem;
		}
	}

    public override bool IsCraftable
    {
        get{
            return true;
        }
    }
    
    public override bool IsEquipment
    {
        get{
            return false;
        }
    }

    /// <summary>
    /// Compares the raw IngameName without localization, unlike the base comparison. A null other
    /// gives -1.
    /// </summary>
    public int CompareTo(InventoryItemIngredient other)
    {
        int c = -1;
        if (other != null)
        {
            c = IngameName.CompareTo(other.IngameName);
            if (c == 0)
                c = other.Rating.CompareTo(Rating);
        }
        return c;
    }
}
