/*
 * Equipment item data that reports itself as both equipment and craftable. It adds a category,
 * durability, level limit, stat modifiers, and repair and enhance costs.
 */
using UnityEngine;

public class InventoryItemEquipment : InventoryItem
{
    public EquipmentInventory.CATEGORIES Category;
    public int MaxDurability;
    public string PrefabName { get; set; }
    public int MagicModifier = 0; 
	public int HealthModifier = 0; 
	public int LevelLimit;
	/// <summary>
	/// Sum of the two modifiers. Recipes use this value as their first sort key.
	/// </summary>
	public int skillSum
	{ 
		get {
				return MagicModifier + HealthModifier;
		}
	}

	public int repairCost = 2;
	public int repairCoins = 10;
	public int commonMagicDust = 1;
	public int enhanceCoins = 150;

	public int defaultEffect =-1;

	public override bool IsEquipment 
    {
        get{
            return true;
        }
    }

    public override bool IsCraftable 
    {
        get{
            return true;
        }
    }
}
