/*
 * Base data asset for inventory items. It holds a rating, a score, a description and a price, and
 * its display name and sprite name fall back to the asset name when empty. Subclasses override
 * virtual flags to mark equipment or craftable kinds. Sorting orders items by localized name, then
 * by rating from high to low, and ranks the static nullInventoryItem below other items.
 */
using System;
using UnityEngine;

[Serializable]
public class InventoryItem : ScriptableObject, IComparable
{
    public static InventoryItem nullInventoryItem;

    public string _ingameName; // string
    
    public int Rating; // int
    public int takenScore = 0; // int
    public string _spriteName; // string
    
    public string Description = "no description"; // string
    public int BuyPrice = 200; // int

    /// <summary>
    /// Returns -1 for any object that matches none of the rules, such as an object that is not an
    /// item. For example, two items with the same localized name and ratings 3 and 5 sort the
    /// rating-5 item first.
    /// </summary>
    public virtual int CompareTo(object obj)
    {
        int c = -1;
        if (this == obj) //They point to each other or are both null
            return 0;

        if(obj == nullInventoryItem || obj is InventoryControler)
            return 1;

        if (this == nullInventoryItem)
            return -1;

        if (obj is InventoryItem)
        {
            InventoryItem item = obj as InventoryItem;
            if (obj != null)
            {
                c = Language.Get(IngameName).CompareTo(Language.Get(item.IngameName));
                if (c == 0)
                    c = item.Rating.CompareTo(Rating);
            }
        }

        return c;
    }
	public string IngameName
	{
		get
		{ 
			// An empty or null stored name falls back to the asset name, and SpriteName below
			// works the same way.
			if (_ingameName == null || _ingameName.Length == 0)
				return name;
			
			return _ingameName;
		}
		set
		{
			_ingameName = value;
		}
	}


    public string SpriteName
    {
        get
        {
            if (_spriteName == null || _spriteName.Length == 0)
                return name;

            return _spriteName;
        }
        set
        {
            _spriteName = value;
        }
    }


    public override string ToString()
    {
        return "Item " + name + " (" + GetType() + ")";
    }

    public virtual bool IsCraftable
    {
        get{
            return false;
        }
    }
    
    public virtual bool IsEquipment
    {
        get{
            return false;
        }
    }
}
