/*
 * Keeps UI badge and mark state up to date for crafting, clans, the slot machine, the inventory
 * and equipment. Start subscribes to inventory, clan and slot-count events and passes them on
 * through public Actions. The mark property setters store nothing and only raise their Action,
 * while getters compute counts live from other managers. A countdown started on pause cancels
 * local notifications and rechecks the slot machine date on the third Update after it is set.
 */
using UnityEngine;
using System.Collections.Generic;

public class ExplanantionMarks : FunSingleton<ExplanantionMarks>
{
    protected override void Start()
    {
        // If the old amount was above zero and did not change, the crafting mark is raised; if the
        // old amount was zero or less, it is cleared; any other change leaves it alone.
        InventoryOfItems.Instance.OnItemAmountChanged += (itemId, oldAmount, newAmount) => 
        {
            if (oldAmount > 0)
            {
                if (newAmount == oldAmount)
                {
                    craftingExplementionMark = true;
                }
            }
            else
            {
                craftingExplementionMark = false;
            }};

        // An invitation change is passed on only when the flag is true, while a clan data change
        // is always passed on.
        InGameSerializedSingleton<ClanManager>.Instance.invitationsChanged += (b) =>
        {
            if (b && invitationChanged != null)
            {
                invitationChanged();
            }
        };
        InGameSerializedSingleton<ClanManager>.Instance.onClanDataChanged += () =>
        {
            if (invitationChanged != null)
            {
                invitationChanged();
            }
        };

        // Assigning any value fires inventoryChanged, since the setter ignores the value.
        InventoryControler.Instance.SlotsCountChanged += () =>
        {
            inventoryExplementionMark = 1;
        };
    }

    public System.Action invitationChanged;

    /// <summary>
    /// Returns 0 when offline or when clans are not yet allowed; otherwise pending invitations,
    /// plus clan join asks when in a clan. Example: 2 invitations and 3 asks gives 5.
    /// </summary>
    public int invitationNum
    {
        get
        {
            if (!InGameSerializedSingleton<OnlineFeatures>.Instance.isOnline || !InGameSerializedSingleton<TutorialProgressManager>.Instance.clanAllowed)
            {
                return 0;
            }

            int res = InGameSerializedSingleton<ClanManager>.Instance.invitations.Count;
            if (InGameSerializedSingleton<ClanManager>.Instance.inClan)
            {
                res += InGameSerializedSingleton<ClanManager>.Instance.clanAsks.Count;
            }
            return res;
        }
    }

    private int updateCounter = 0;
    /// <summary>
    /// After the -3 set on pause, the counter goes -2, -1, 0, so the work runs once on the third
    /// Update and then stops until the next pause.
    /// </summary>
    void Update()
    {
        if (updateCounter < 0)
        {
            if (++updateCounter == 0)
            {
                NotificationsManager.Instance.cancelLocalNotifications();
                spinnMachine.Instance.checkDate();
            }
        }
    }

    #region basicMarks
    public System.Action<bool> craftingChange;

	/// <summary>
	/// Write-only: the value is passed straight to craftingChange and is not kept.
	/// </summary>
	public bool craftingExplementionMark
    {
        set
        {
            if (craftingChange != null)
            {
                craftingChange(value);
            }
        }
    }

    /// <summary>
    /// Lit when a free spin or free super spin is available and the slot machine is unlocked; the
    /// setter ignores its value and only fires mapChange.
    /// </summary>
    public bool mineMapExplanationMark 
    {
		get
        {
            return (InGameSerializedSingleton<spinnMachine>.Instance.isFreeSpinn || InGameSerializedSingleton<spinnMachine>.Instance.isFreeSuperspin) && InGameSerializedSingleton<TutorialProgressManager>.Instance.isSlotmachineAllowed;
        }
		//may be not nessesary, but let it be - for smooth interface in time, when we need to ask reload this marks
		set
        {
			if (mapChange != null)
			{
				mapChange();
			}
		}
    }
	
    public System.Action mapChange;
	
    public System.Action inventoryChanged;
	
	/// <summary>
	/// 0 when the inventory has a free slot and -1 when it is full; the setter only fires
	/// inventoryChanged.
	/// </summary>
	public int inventoryExplementionMark
    {
        get
        {
            if (InventoryControler.Instance.haveFreeSlot())
            {
                return 0;
            }
            return -1;
        }
        set
        {
            if (inventoryChanged != null)
            {
                inventoryChanged();
            }
        }
    }
    #endregion

    #region recipes
    /// <summary>
    /// Counts unknown, non-special recipes that no slot holds where both ingredients are in the
    /// session bag and neither is max-taken, or exactly one is max-taken and the other is in the
    /// session bag.
    /// </summary>
    public int addCraftingBadgeBySession
    {
        get
        {
            int res = 0;
            Dictionary<string, InventoryItemRecipe> recipes = ResourcesManager.Instance.recipes;
            List<string> knowedRecipes = InventoryOfRecipes.Instance.GetAllOwnedItems();
            foreach (InventoryItemRecipe recipe in recipes.Values)
            {
                if (!(recipe is InventoryItemSpecialRecipe) && !knowedRecipes.Contains(recipe.name))
                {
                    // recipe is not knowed, it's not loaded before
					if (!ExperimentProgressManager.Instance.experimenting(recipe))
                    {
                        bool withMax1 = InventoryOfMaxTakenItems.Instance.anyContained(recipe.item1.name);
                        bool withMax2 = InventoryOfMaxTakenItems.Instance.anyContained(recipe.item2.name);

                        bool withSess1 = InventoryOfItems.Instance.GetAmountInSessionBag(recipe.item1.name) > 0;
                        bool withSess2 = InventoryOfItems.Instance.GetAmountInSessionBag(recipe.item2.name) > 0;
                        // recipe can be crafted and is not experimentin
                        if ((withSess1 && withSess2 && !withMax1 && !withMax2) || ((withMax1 && !withMax2 && withSess2) || (withMax2 && !withMax1 && withSess1)))
                        {
                            // recipe contains one max and one sess
                            res++;
                        }
                    }
                }
            }
            return res;
        }
    }

    /// <summary>
    /// All zeros before two finished mines. Otherwise returns finished slots, unknown recipes whose
    /// two ingredients are both max-taken, and known recipes not yet seen plus session-taken recipe
    /// entries with an amount below 1.
    /// </summary>
    public Tuple<int, int, int> craftingBadgeNum
    {
        get
        {
            if (TutorialProgressManager.Instance.getFinishedMine < 2)
            {
                return new Tuple<int, int, int>(0,0,0);
            }
            int emptyExperiment = ExperimentProgressManager.Instance.unseenSlots;
            int meterialsCanCraft = 0;
            int equipmentCanCraft = 0;
			
            Dictionary<string, InventoryItemRecipe> recipes = ResourcesManager.Instance.recipes;
            List<string> knowedRecipes = InventoryOfRecipes.Instance.GetAllOwnedItems();
            foreach (InventoryItemRecipe recipe in recipes.Values)
            {
                if (!(recipe is InventoryItemSpecialRecipe) && !knowedRecipes.Contains(recipe.name))
                {
                    // recipe is not knowed, it's not loaded before
                    if (!ExperimentProgressManager.Instance.experimenting(recipe))
                    {
                        bool withMax1 = InventoryOfMaxTakenItems.Instance.anyContained(recipe.item1.name);
                        bool withMax2 = InventoryOfMaxTakenItems.Instance.anyContained(recipe.item2.name);

// recipe can be crafted and is not experimentin
                        if (withMax1 && withMax2)
                        {
                            meterialsCanCraft++;
                        }
                    }
                }
            }
            int allSessions = 0;
            for (int i=0; i<knowedRecipes.Count; i++)
            {
                if (!InventoryControler.Instance.isSeeRecipe(knowedRecipes[i]))
                {
                    allSessions++;
                }
            }
			List<string> showingMaxes = InventoryOfRecipes.Instance.GetSessionTakenItems();
			for (int i=0; i<showingMaxes.Count; i++)
			{
				if (InventoryOfRecipes.Instance.GetAmount(showingMaxes[i])<1)
				{
					allSessions++;
				}
			}
            return new Tuple<int, int, int>(emptyExperiment, meterialsCanCraft, allSessions);
        }
    }
    #endregion

    #region equipment
    public System.Action<bool> equipmentChange;
	public bool equipmentExplementionMark
    {
        set
        {
            if (equipmentChange != null)
            {
                equipmentChange(value);
            }
        }
    }

    /// <summary>
    /// Indices 0 to 5 hold per-category counts and index 6 holds the total; the same array is
    /// zeroed and returned on each read, so a held reference changes with the next call.
    /// </summary>
    int[] equipments = new int[7];
    public int[] equipmentBadgeNum
    {
        get
        {
            if (equipments == null || equipments.Length < 7)
            {
                equipments = new int[7];
            }
            for (int i = 0; i < equipments.Length; i++)
            {
                equipments[i] = 0;
            }
            List<EquipmentItemData> equips = EquipmentInventory.Instance.GetAllItems();
            int equippableCount = 0;
            int level = LevelManager.Instance.CurrentLevel;
            for (int i = 0; i < equips.Count; i++)
            {
                if (equips[i].baseItem == null)
                {
                    continue;
                }
                // Unseen items that are not on the market are counted; otherwise items usable at
                // the current level set their category's bit in equippableCount, which is used as
                // a bitmask.
                if (equips[i].isShowInSelect < 1 && equips[i].onMarket != EquipmentItemData.MarketState.OnMarket)
                {
                    equipments[(int)equips[i].Category]++;
                    equipments[6]++;
                }
                else if (equips[i].LevelLimit <= level && equips[i].onMarket != EquipmentItemData.MarketState.OnMarket)
                {
                    equippableCount |= 1 << (int)equips[i].Category;
                }
            }
            // not have destroyed
            for (int i = 0; i < 6; i++)
            {
                // A category with no unseen items, at least one usable item, nothing equipped and
                // no destroyed item is marked -1; the total becomes -1 only while it is still 0.
                if (equipments[i] < 1 && (equippableCount & 1 << i) > 0 && EquipmentInventory.Instance.GetEquippedItemIndex((EquipmentInventory.CATEGORIES)i) < 0
                    && EquipmentInventory.Instance.getAlredyDestroyedInCategory((EquipmentInventory.CATEGORIES)i) == null)
                {
                    equipments[i] = -1;
                    if (equipments[6] == 0)
                    {
                        equipments[6] = -1;
                    }
                }
            }
            return equipments;
        }
    }
    #endregion

	
    /// <summary>
    /// Starts the three-Update countdown handled in Update.
    /// </summary>
    public void HandleApplicationPause(bool pause)
    {
        if (pause)
        {
            updateCounter = -3;
        }
    }
}
