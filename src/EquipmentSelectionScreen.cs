/*
 * A screen that lists one category's items in a selection panel, with equip and upgrade buttons
 * that follow the selected item. LoadParameters sets the category and a preselected item. The
 * inventory's upgradeDone and ItemAmountChanged events refresh the panel. Equipping writes through
 * EquipmentInventory and saves at once.
 */
using UnityEngine;

public class EquipmentSelectionScreen : GuiRoot
{
	// Indexed by EquipmentInventory.CATEGORIES, in the order of the recipe filter's tags.
	private static readonly string[] tags = { "Helm", "PickAxe", "Clothes", "Magic", "Ring", "Lantern" };
	/// <summary>
	/// Keys passed to Language.Get, in the same category order as tags.
	/// </summary>
	private static readonly string[] names = { "EQ_HELMET", "EQ_PICKAXE", "EQ_CLOTHES", "EQ_MAGIC", "EQ_RING", "EQ_LANTERN" };
	private static readonly string[] smallNames = { "eq_helmet", "eq_pickaxe", "eq_clothes", "eq_magic", "eq_ring", "eq_lantern" };

	public EquipmentItemSelectionPanel SelectionPanel;
	public GameObject EquipButton;
	public GameObject backButton;
	public GameObject upgradeButton;
	public UILabel titleLabel;

	public EquipmentInventory.CATEGORIES Category;

	public EquipmentItemData SelectedItem;

	public static string GetName(EquipmentInventory.CATEGORIES category)
	{
		return names[(int)category];
	}

	public static string GetNameSmall(EquipmentInventory.CATEGORIES category)
	{
		return smallNames[(int)category];
	}

	public static string ConvertToTag(EquipmentInventory.CATEGORIES category)
	{
		return tags[(int)category];
	}

	protected override void Awake()
	{
		base.Awake();
		// The equip button appears only for an unworn item within the player's level; upgrade
		// appears for any selected item.
		SelectionPanel.Selected += delegate(EquipmentItemData item)
		{
			SelectedItem = item;
			EquipButton.SetActive(canEquipSelected);
			upgradeButton.SetActive(item != null);
		};
		UIEventListener.Get(EquipButton).onClick += delegate(GameObject go)
		{
			equipSelected();
		};
		// the chosen item's upgrade dialog: enhance or disenchant it
		UIEventListener.Get(upgradeButton).onClick += delegate(GameObject go)
		{
			BigDialog.instance.showDisenchant(SelectedItem);
		};
		EquipmentInventory.Instance.upgradeDone += delegate(EquipmentItemData item)
		{
			SelectionPanel.updateContentAllShowed();
		};
		EquipmentInventory.Instance.ItemAmountChanged += delegate(EquipmentItemData item, int count, int change)
		{
			// Only removals refresh the panel, and only while the screen is showing.
			if (IsShowed && change < 0)
			{
				SelectionPanel.updateAfterChange(null);
			}
		};
		if (backButton != null)
		{
			UIEventListener.Get(backButton).onClick += delegate(GameObject go)
			{
				EquipmentSwitchingContainer.Instance.ShowDefault();
			};
		}
	}

	public override void LoadParameters(params object[] Parameters)
	{
		base.LoadParameters(Parameters);
		// The selection is cleared on every load. If the first parameter is not a category, the
		// previous Category stays.
		SelectedItem = null;
		SelectionPanel.preselected = null;
		if (Parameters == null || Parameters.Length == 0)
		{
			return;
		}
		if (Parameters[0] is EquipmentInventory.CATEGORIES)
		{
			Category = (EquipmentInventory.CATEGORIES)Parameters[0];
		}
		if (Parameters.Length > 1 && Parameters[1] is EquipmentItemData)
		{
			SelectionPanel.preselected = Parameters[1] as EquipmentItemData;
		}
	}

	public override void Show()
	{
		base.Show();
		// A panel listed in StaticSubGuis is not shown or hidden here.
		if (!StaticSubGuis.Contains(SelectionPanel))
		{
			SelectionPanel.Show();
		}
	}

	public override void HideStarted()
	{
		base.HideStarted();
		if (!StaticSubGuis.Contains(SelectionPanel) && SelectionPanel.IsShowed)
		{
			SelectionPanel.Hide();
		}
	}

	public void showWithItemCount(int count)
	{
		if (titleLabel != null)
		{
			// Example title: the localized category name followed by " (5)".
			titleLabel.text = Language.Get(GetName(Category)) + " (" + count + ")";
		}
		EquipButton.SetActive(count > 0 && canEquipSelected);
	}

	public bool haveSelectedunEquipped
	{
		get
		{
			return SelectedItem != null && SelectedItem != EquipmentInventory.Instance.GetEquippedItem(Category);
		}
	}

	public bool canEquipSelected
	{
		get
		{
			// An item whose LevelLimit equals the current level can be worn.
			return haveSelectedunEquipped && SelectedItem.LevelLimit <= InGameSerializedSingleton<LevelManager>.Instance.CurrentLevel;
		}
	}

	private void equipSelected()
	{
		if (!canEquipSelected)
		{
			return;
		}
		// The old item is read first so the panel can update both slots.
		EquipmentItemData previous = EquipmentInventory.Instance.GetEquippedItem(Category);
		EquipmentInventory.Instance.SetEquippedItem(Category, SelectedItem);
		EquipmentInventory.Instance.SaveImmediately();
		SelectionPanel.updateEquiped(SelectedItem, previous);
		EquipButton.SetActive(false);
	}
}
