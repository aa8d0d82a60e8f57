/*
 * Builds a paged grid of ingredient items for the experiment screen. InstatiateElements reads the
 * page size from the parent panel's clip range and derives columns, rows and spacing. It sorts
 * owned ingredients into usable ones, which complete a still-available recipe with another owned
 * ingredient, and the rest. Items are then batched onto UITableDynamicXY pages through
 * AddItemToTable and pushGui, and the pages are added to this table and counted on the pager.
 * UpdateContent returns all pages to the pool and rebuilds from scratch, also whenever an
 * inventory amount changes while shown. itemsSelected lets the two chosen ingredients be marked
 * again after each rebuild.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GuiContainerExperiment_Tables : UITableDynamicXY
{
	public UITableDynamicXY ItemsTablePrefM;
	private UITableDynamicXY actualTableInstanceM;
	public GuiElementItemWithButton InventoryItemPrefab;

	public ExperimentScreen experimentScreen;
	public List<Gui> Tables = new List<Gui>();
	public List<Gui> GuisToAdd = new List<Gui>(9);
	/// <summary>
	/// Slot 0 mirrors experimentScreen.ingredient1 and slot 1 ingredient2.
	/// </summary>
	public List<InventoryItem> itemsSelected = new List<InventoryItem>(2);
	
	public int CurrentTableIndex = 0;
	public Transform leftHelper;
	public Transform rightHelper;
	public pagerScript pager;


	public Vector2 rootDims = new Vector2(1280, 1920);
	public Vector2 itemsDims = new Vector2(250, 340);
	public Vector2 pseudoItemDims = new Vector2(250, 340);
	public int numInRow = 2;
	public int numRows = 1;


	private int itemsPerTable = 2;
	protected UIRoot root;
	public UIRoot root_saveGet
	{
		get
		{
			if(root == null)
			{
				// Searched only while no root is cached. If none exists, the error is logged on
				// every read and null is returned.
				root = FindObjectOfType(typeof(UIRoot)) as UIRoot;			
			}
			if(root == null)
			{
				Debug.LogError("NO any UIroot - failed " + name);
			}
			return root;
		}
	}

	private UITableDynamicXY CreateNextTableM()
	{
		actualTableInstanceM = (UITableDynamicXY)ItemsTablePrefM.InstantiateGui(transform);
		// With the defaults (items and pseudo items both 250 wide, 2 per row), offsets are 0,
		// startXOffset is -(125 + 125) = -250 and sizeX is 600.
		actualTableInstanceM.repositioner.offsetX = pseudoItemDims.x - itemsDims.x;
		actualTableInstanceM.repositioner.offsetY = pseudoItemDims.y - itemsDims.y;
		actualTableInstanceM.repositioner.startXOffset = -(itemsDims.x/2 + (pseudoItemDims.x * (numInRow-1)) * 0.5f);
		actualTableInstanceM.repositioner.sizeX = pseudoItemDims.x * numInRow + 100;
		Transform child = actualTableInstanceM.transform.FindChild("GuiArea");
		if(child != null)
		{
			Vector3 scale = rootDims;
			scale.z = 1;
			child.localScale = scale;
			scale.z = 0;
			scale.x = 0;
			// The area is scaled to the whole page and moved down by half its height, so its top
			// edge lies at the page origin.
			scale.y = - scale.y/2;
			child.localPosition = scale;
		}
		else
		{
			Debug.LogError("no transform for gui area");
		}
		
		Tables.Add(actualTableInstanceM);
		// A new page starts with an empty pending batch.
		GuisToAdd.Clear();

		return actualTableInstanceM;
	}
	public ExperimentInvetoryItem getItemForName(string itemName)
	{
		// Linear scan over every page. It returns the first item whose content name matches, or
		// null.
		for(int t = 0; t < Tables.Count; t++)
		{
			for(int i = 0; i < (Tables[t] as UITableDynamicXY).SubGuisInstantiated.Count; i++)
			{
				Gui gui = (Tables[t] as UITableDynamicXY).SubGuisInstantiated[i];
				if(gui is ExperimentInvetoryItem)
				{
					ExperimentInvetoryItem guiRecipe = gui as ExperimentInvetoryItem;
					if(guiRecipe.TypedContent.name == itemName)
					{
						return guiRecipe;
					}
				}
			}
		}
		return null;
	}
	public override void InitialiseObject ()
	{
		base.InitialiseObject ();
		// Removing before adding keeps exactly one subscription however often the object is
		// initialised.
		InventoryOfItems.Instance.OnItemAmountChanged -= HandleItemAmountChanged;
		InventoryOfItems.Instance.OnItemAmountChanged += HandleItemAmountChanged;
	}
	void HandleItemAmountChanged (string item, int newAmount, int change)
	{
		if(IsShowed)
		{
			UpdateContent();
		}
	}
	private void InstatiateElements()
	{
		Vector4 vec = transform.parent.GetComponent<UIPanel>().clipRange;
		rootDims.x = vec.z;
		rootDims.y = vec.w;

		itemsDims = InventoryItemPrefab.AreaSimple.AreaCollider.transform.localScale;
		// Example: clip width 1280 and item width 250 give floor(930/250 - 0.15) = 3 columns and a
		// column pitch of floor(680/2) = 340. Clip height 1920 and item height 340 give
		// floor(5.647 - 0.1) = 5 rows of pitch 384, so 15 items per page.
		numInRow = Mathf.FloorToInt((rootDims.x - 600 + itemsDims.x)/itemsDims.x - 0.15f);
		pseudoItemDims.x = Mathf.Floor((rootDims.x- 600) / (numInRow - 1));
		numRows = Mathf.FloorToInt(rootDims.y/itemsDims.y - 0.1f);
		pseudoItemDims.y = rootDims.y / numRows ;
		// Page stride; rightHelper below assumes each page adds rootDims.x + 50.
		repositioner.offsetX = rootDims.x - itemsDims.x + 50;

		itemsPerTable = numInRow * numRows;

		leftHelper.localPosition = new Vector3(-rootDims.x / 2 + 5, -rootDims.y / 2, 0);
		CreateNextTableM();
		List<InventoryItemIngredient> myAll = ResourcesManager.Instance.getAllIngredients();
		List<InventoryItemIngredient> searchedIngrids = new List<InventoryItemIngredient>();
		List<InventoryItemIngredient> otherIgrids = new List<InventoryItemIngredient>();
		List<string> ownedItm = InventoryOfRecipes.Instance.GetAllOwnedItems();
		foreach(InventoryItemIngredient m in myAll)
		{
			// Ingredients not held at all are left out of both lists.
			if(InventoryOfMaxTakenItems.Instance.anyContained(m.name))
			{
				bool changed = false;
				foreach(InventoryItemRecipe a in ResourcesManager.Instance.recipes.Values)
				{
					// Recipes already owned, special, or currently being experimented on cannot
					// make an ingredient usable.
					if(ownedItm.Contains(a.name) || (a is InventoryItemSpecialRecipe) || (InGameSerializedSingleton<ExperimentProgressManager>.Instance.experimenting(a)))
					{
						continue;
					}
					// An ingredient is usable when some remaining recipe uses it together with
					// another held ingredient, in either slot. The first such recipe ends the
					// search.
					if(a.item1 == m)
					{
						if(InventoryOfMaxTakenItems.Instance.anyContained(a.item2.name))
						{
							searchedIngrids.Add(m);
							changed = true;
							break;
						}
					}
					else if(a.item2 == m)
					{
						if(InventoryOfMaxTakenItems.Instance.anyContained(a.item1.name))
						{
							searchedIngrids.Add(m);
							changed = true;
							break;
						}
					}
				}
				if(changed == false)
				{
					otherIgrids.Add(m);
				}
			}
		}
		// Both groups use the items' own ordering, and usable ones come first in the grid.
		searchedIngrids.Sort();
		otherIgrids.Sort();
		foreach(InventoryItem ingrid in searchedIngrids)
		{
			if(!ingrid.IsEquipment)
			{
				AddItemToTable(ingrid, true);
			}
		}
		foreach(InventoryItem ingrid in otherIgrids)
		{
			if(!ingrid.IsEquipment)
			{
				AddItemToTable(ingrid, false);
			}
		}
		// Flushes the last, partly filled batch, which pushGui never reaches the page size for.
		if(GuisToAdd.Count != 0)
		{
			actualTableInstanceM.AddSubGuis(GuisToAdd);
			GuisToAdd.Clear();
		}
		AddSubGuis(Tables);
		// Placed half a page width from the last page's centre, giving the scroll limit.
		rightHelper.localPosition = new Vector3(rootDims.x / 2 - 5 + (Tables.Count - 1) * (rootDims.x + 50), -rootDims.y / 2, 0);
		experimentScreen.experimentTableShowStart();
		pager.setPages(Tables.Count);
		pager.selectPage(CurrentTableIndex);

	}
	private void pushGui(Gui g)
	{
		GuisToAdd.Add(g);
		// Guis reach the page in whole-page batches, so a page is filled all at once.
		if(GuisToAdd.Count == itemsPerTable)
		{
			actualTableInstanceM.AddSubGuis(GuisToAdd);
			GuisToAdd.Clear();
		}
	}
	private void AddItemToTable(InventoryItem ingredient, bool use)
	{
		// Opens a new page once the current one holds a full page of items.
		if(actualTableInstanceM.SubGuisInstantiated.Count >= itemsPerTable)
		{
			CreateNextTableM();
		}
		ExperimentInvetoryItem actualGui;
		// The cast throws if the prefab's pooled copy is not an ExperimentInvetoryItem.
		actualGui = (ExperimentInvetoryItem)InventoryItemPrefab.PoolInstantiate();

		actualGui.LoadFromContent(ingredient);


		actualGui.setUsable(use);
		actualGui.ItemClicked += OnItemClicked;
		actualGui.parentControler = experimentScreen;
		pushGui(actualGui);

		for(int i = 0; i < itemsSelected.Count; i++)
		{
			// Reference match against the remembered selection, so the screen can mark the new gui
			// in the same slot after a rebuild.
			if(ingredient == itemsSelected[i])
			{
				experimentScreen.itemFounded(actualGui, i);
				break;
			}
		}
	}
	public override void UpdateContent()
	{
		if(Tables != null && Tables.Count > 0)
		{
			for(int a = 0 ; a < Tables.Count ; a ++ )
			{
				// Old pages go back to the pool before the list is emptied and rebuilt.
				Tables[a].MarkAsPoolFree();
			}
		}
		Tables.Clear();
		InstatiateElements();
	}
	
	public override void HideStarted()
	{
		base.HideStarted ();
		// Both slots are captured from the screen before the two CancelSelection calls.
		updateSelectedIngredients(-1);
		experimentScreen.ingredient1.CancelSelection();
		experimentScreen.ingredient2.CancelSelection();
	}
	
	/// <summary>
	/// mask below 0 updates both slots, 0 only slot 0, 1 only slot 1, and 2 or more neither. The
	/// list is first padded to two entries so both indices exist.
	/// </summary>
	public void updateSelectedIngredients(int mask)
	{
		while(itemsSelected.Count < 2)
		{
			itemsSelected.Add(null);
		}
		if(mask < 1)
		{
			itemsSelected[0] = experimentScreen.ingredient1.TypedContent;
		}
		if(mask == 1 || mask < 0)
		{
			itemsSelected[1] = experimentScreen.ingredient2.TypedContent;
		}
		
	}
	public event Action<GuiElementItemWithButton, InventoryItem> OnItemSelected;
	
	public void OnItemClicked(GuiElementItemWithButton clickedGuiItem)
	{
		if(OnItemSelected != null)
		{
			// The content is passed as null when it is not an InventoryItem.
			OnItemSelected(clickedGuiItem,clickedGuiItem.TypedContent as InventoryItem);
		}
	}
}
