/*
 * Runs the two-ingredient experiment table. Picking an inventory item animates its sprite into the
 * first free ingredient slot. Once both arrival tweens finish, the pair is looked up as a game
 * recipe, and the action button then offers TRY or CRAFT, or stays hidden. _selectedInventoryItems
 * mirrors the slots by index (0 for ingredient1, 1 for ingredient2), and itemsInPosition counts
 * finished arrivals, so both must change together. Pressing the button starts an experiment or
 * crafts into a free progress slot, then empties both slots. Left/right buttons and drag releases
 * page the table strip by snapping the draggable panel to the current table.
 */
using UnityEngine;

public class ExperimentScreen : GuiRoot
{
	/// <summary>
	/// Local position the action button slides to when hidden; tryItButtonInPos below is its shown
	/// position.
	/// </summary>
	private Vector3 tryItButtonOffPos = new Vector3(0f, -160f, 0f);

	private Vector3 tryItButtonInPos = new Vector3(0f, 129f, 0f);

	public Collider TryItButtonCollider;

	public UISprite ButtonBG;

	public UILabel TryItLabel;

	public GameObject TryItButtonBG;

	public TweenPosition tryItButtonTween;

	private TweenAlpha tryItBGTween;

	public ExperimentIngredientItem ingredient1;

	public ExperimentIngredientItem ingredient2;

	public ExperimentIngredientItem result;

	public GuiContainerExperiment_Tables GuiContainer_ExperimentTablesInstance;

	public UIDraggablePanel DraggablePanel;

	public UISprite Table;

	public CraftingSlots CraftingSlotsGui;

	public GameObject LeftButton;

	public GameObject RightButton;

	/// <summary>
	/// Local position every ingredient sprite tweens to: the slot's origin with z set to -1.
	/// </summary>
	public static Vector3 targetItemPos = new Vector3(0f, 0f, -1f);

	public Color DisabledCraftingColor;

	public Color EnabledCraftingcColor;

	public ExperimentSwitchingContainer SwitchingContainer;

	private Vector3 _tableOriginalPosition;

	private GuiElementItemWithButton[] _selectedInventoryItems;

	private InventoryItemRecipe _recipePool;

	/// <summary>
	/// Set by LoadParameters when an int parameter arrived and cleared again in ShowStarted, so the
	/// badge-based default view is used only for shows without that parameter.
	/// </summary>
	private bool parameterLoaded;

	/// <summary>
	/// Number of ingredient sprites whose arrival scale tween has finished. ItemInPosition raises
	/// it, and a cancel with subb lowers it. The button is only evaluated when it equals 2.
	/// </summary>
	public int itemsInPosition;

	/// <summary>
	/// Reuses one lazily created recipe object, overwriting its two items with the current slot
	/// contents and clearing result on every read, so a kept reference changes on the next read.
	/// </summary>
	public InventoryItemRecipe RawAssembledRecipe
	{
		get
		{
			if (_recipePool == null)
			{
				_recipePool = ScriptableObject.CreateInstance<InventoryItemRecipe>();
			}
			_recipePool.item1 = ingredient1.TypedContent;
			_recipePool.item2 = ingredient2.TypedContent;
			_recipePool.result = null;
			return _recipePool;
		}
	}

	/// <summary>
	/// An int first parameter picks the starting view: a negative value opens the general screen on
	/// tab 0, and any other value is passed to the recipe list, which opens on tab 1. Any other
	/// parameter leaves parameterLoaded false.
	/// </summary>
	public override void LoadParameters(params object[] Parameters)
	{
		base.LoadParameters(Parameters);
		parameterLoaded = false;
		if (Parameters.Length <= 0 || !(Parameters[0] is int))
		{
			return;
		}
		parameterLoaded = true;
		int num = (int)Parameters[0];
		if (num < 0)
		{
			SwitchingContainer.switchDefaultGui(0);
			SwitchingContainer.tabs.switchDefaultTab(0);
			return;
		}
		SwitchingContainer.Recipes.LoadParameters(num);
		SwitchingContainer.switchDefaultGui(1);
		SwitchingContainer.tabs.switchDefaultTab(1);
	}

	public override void ShowFinished()
	{
		base.ShowFinished();
		FunSingleton<ExplanantionMarks>.Instance.craftingExplementionMark = false;
	}

	public override void ShowStarted()
	{
		// Without a parameter, the second value of the crafting badge tuple decides: above zero
		// opens the general screen and tab 0, otherwise the recipe list and tab 1.
		if (!parameterLoaded)
		{
			Tuple<int, int, int> craftingBadgeNum = FunSingleton<ExplanantionMarks>.Instance.craftingBadgeNum;
			if (craftingBadgeNum.Value2 > 0)
			{
				SwitchingContainer.DefaultGui = SwitchingContainer.GeneralScreen;
				SwitchingContainer.tabs.switchDefaultTab(0);
			}
			else
			{
				SwitchingContainer.DefaultGui = SwitchingContainer.Recipes;
				SwitchingContainer.tabs.switchDefaultTab(1);
			}
		}
		parameterLoaded = false;
		base.ShowStarted();
		AttributeManager.Instance.setMinerAttributesForStartGame();
		CraftingSlotsGui.startShow();
	}

	/// <summary>
	/// Index 0 fills ingredient1 and 1 fills ingredient2, animating from that slot's own sprite
	/// position; any other index does nothing.
	/// </summary>
	public void itemFounded(ExperimentInvetoryItem item, int index)
	{
		ExperimentIngredientItem experimentIngredientItem = null;
		if (index == 0)
		{
			experimentIngredientItem = ingredient1;
		}
		else if (index == 1)
		{
			experimentIngredientItem = ingredient2;
		}
		if (!(experimentIngredientItem == null))
		{
			inventoryItemSelectedInSlot(item, item.TypedContent, experimentIngredientItem, experimentIngredientItem.UIItemSprite.cachedTransform.position);
		}
	}

	public override void InitialiseObject()
	{
		base.InitialiseObject();
		// One entry per ingredient slot; null marks a free slot.
		_selectedInventoryItems = new ExperimentInvetoryItem[2];
		// Ignored unless both slots hold content. An unknown recipe starts an experiment in the
		// first free progress slot and opens its detail (tab numbers are slot + 2). Otherwise a
		// craftable recipe flies the result sprite to mover target 4 + slot, crafts, and opens
		// that slot's detail if it is in use. No free slot shows a dialog, and a non-craftable
		// recipe shows missing ingredients.
		UIEventListener.Get(TryItButtonCollider.gameObject).onClick += delegate
		{
			if (AreaAtLeast2SlotsLoaded())
			{
				InventoryItemRecipe asGameRecipe = RawAssembledRecipe.AsGameRecipe;
				if (asGameRecipe.RecipeGameState == InventoryItemRecipe.RECIPE_EXPERIMENTAL_STATE.IS_UNKNOWN)
				{
					int freeSlot = InGameSerializedSingleton<ExperimentProgressManager>.Instance.getFreeSlot();
					if (freeSlot >= 0)
					{
						if (InGameSerializedSingleton<ExperimentProgressManager>.Instance.startExperiment(asGameRecipe, freeSlot))
						{
							SwitchingContainer.tabs.switchToNum(freeSlot + 2);
							SwitchingContainer.SwitchToGui(SwitchingContainer.ExperimentDetail, asGameRecipe.AsGameRecipe, freeSlot);
							CraftingSlotsGui.reselect(freeSlot);
							EmptySlots();
							FunSingleton<ExplanantionMarks>.Instance.craftingExplementionMark = false;
						}
					}
					else
					{
						DialogGui.Instance.showNoSlotsAwailable(forExperiment: true, asGameRecipe, InGameSerializedSingleton<ExperimentProgressManager>.Instance.getFirstId());
					}
				}
				else if (asGameRecipe.CanBeCrafted())
				{
					int freeSlot2 = InGameSerializedSingleton<ExperimentProgressManager>.Instance.getFreeSlot();
					if (freeSlot2 >= 0)
					{
						ScreenGuiContainer.Instance.setSpriteAndMove(asGameRecipe.result.SpriteName, (ScreenGuiContainer.MoverSpriteTarget)(4 + freeSlot2), result.UIItemSprite.cachedTransform.position, 1f, true, 0.5f, 0f);
						EmptySlots();
						asGameRecipe.Craft();
						ExperimentProgressManager.ExperimentData experimentData = InGameSerializedSingleton<ExperimentProgressManager>.Instance.getExperimentData(freeSlot2);
						if (experimentData != null && InGameSerializedSingleton<ExperimentProgressManager>.Instance.inUse(freeSlot2))
						{
							SwitchingContainer.tabs.switchToNum(freeSlot2 + 2);
							SwitchingContainer.SwitchToGui(SwitchingContainer.ExperimentDetail, experimentData.recipe, freeSlot2, experimentData.equipmentResult);
							CraftingSlotsGui.reselect(freeSlot2);
						}
						FunSingleton<ExplanantionMarks>.Instance.craftingExplementionMark = false;
					}
					else
					{
						DialogGui.Instance.showNoSlotsAwailable(forExperiment: false, asGameRecipe, InGameSerializedSingleton<ExperimentProgressManager>.Instance.getFirstId());
					}
				}
				else
				{
					DialogGui.Instance.showMissingIngredients(asGameRecipe);
				}
			}
		};
		ingredient1.LoadEmptyItem();
		ingredient2.LoadEmptyItem();
		result.LoadEmptyItem();
		// Counters stay hidden until SetButton finds a known recipe and shows required amounts.
		ingredient1.UILabelCounter.enabled = false;
		ingredient1.canShowCount = false;
		ingredient2.UILabelCounter.enabled = false;
		ingredient2.canShowCount = false;
		ingredient1.OnCancelSelectedItem += OnItemSelectedCancel;
		ingredient2.OnCancelSelectedItem += OnItemSelectedCancel;
		ingredient1.OnItemPosChanged += OnItemSelectedChange;
		ingredient2.OnItemPosChanged += OnItemSelectedChange;
		GuiContainer_ExperimentTablesInstance.OnItemSelected += OnInventoryItemSelected;
		// Both arrow buttons keep CurrentTableIndex within 0..Tables.Count-1 and always re-snap
		// the panel, even at either end.
		UIEventListener.Get(RightButton).onClick += delegate
		{
			if (GuiContainer_ExperimentTablesInstance.CurrentTableIndex < GuiContainer_ExperimentTablesInstance.Tables.Count - 1)
			{
				GuiContainer_ExperimentTablesInstance.CurrentTableIndex++;
			}
			MoveDragPanel();
		};
		UIEventListener.Get(LeftButton).onClick += delegate
		{
			if (GuiContainer_ExperimentTablesInstance.CurrentTableIndex > 0)
			{
				GuiContainer_ExperimentTablesInstance.CurrentTableIndex--;
			}
			MoveDragPanel();
		};
		CraftingSlotsGui.InitialiseObject();
	}

	/// <summary>
	/// Moves an item dragged from one slot to the other. num is the target index (1 when from is
	/// ingredient1), num2 the source. Only an empty target accepts it: the source is cancelled and
	/// its element is placed into the target, starting from the source sprite's position.
	/// </summary>
	private void OnItemSelectedChange(ExperimentIngredientItem from, ExperimentIngredientItem to)
	{
		int num = 0;
		int num2 = 1;
		if (from == ingredient1)
		{
			num = 1;
			num2 = 0;
		}
		if (!(_selectedInventoryItems[num] != null))
		{
			ExperimentInvetoryItem experimentInvetoryItem = _selectedInventoryItems[num2] as ExperimentInvetoryItem;
			Vector3 position = from.UIItemSprite.cachedTransform.position;
			from.CancelSelection();
			inventoryItemSelectedInSlot(experimentInvetoryItem, experimentInvetoryItem.TypedContent, to, position);
		}
	}

	/// <summary>
	/// True only when each slot holds either a typed item or equipment content.
	/// </summary>
	public bool AreaAtLeast2SlotsLoaded()
	{
		return (ingredient1.TypedContent != null || ingredient1.EquipmentContent != null) && (ingredient2.TypedContent != null || ingredient2.EquipmentContent != null);
	}

	/// <summary>
	/// Passes -1 to the tables container instead of a slot index.
	/// </summary>
	public void EmptySlots()
	{
		ingredient1.CancelSelection();
		ingredient2.CancelSelection();
		GuiContainer_ExperimentTablesInstance.updateSelectedIngredients(-1);
	}

	/// <summary>
	/// Undoes a placement: frees entry 0 for ingredient1 or entry 1 otherwise, and moves the
	/// element's sprite back to its own position with its button re-enabled. It also clears the
	/// result, hides the counters and slides the action button off. subb decides whether
	/// itemsInPosition is lowered.
	/// </summary>
	public void OnItemSelectedCancel(ExperimentIngredientItem guiExperimentSlot, bool subb)
	{
		int num = 1;
		if (guiExperimentSlot == ingredient1)
		{
			num = 0;
		}
		ExperimentInvetoryItem experimentInvetoryItem = _selectedInventoryItems[num] as ExperimentInvetoryItem;
		_selectedInventoryItems[num] = null;
		experimentInvetoryItem.UIItemSprite.gameObject.SetActive(value: true);
		experimentInvetoryItem.UIItemSprite.transform.position = experimentInvetoryItem.transform.position;
		experimentInvetoryItem.ButtonCollider.enabled = true;
		experimentInvetoryItem.ButtonScale.enabled = true;
		result.LoadEmptyItem();
		ingredient1.UILabelCounter.enabled = false;
		ingredient1.canShowCount = false;
		ingredient2.UILabelCounter.enabled = false;
		ingredient2.canShowCount = false;
		TryItButtonCollider.enabled = false;
		tryItButtonTween = TweenPosition.Begin(TryItButtonCollider.gameObject, 0.2f, tryItButtonOffPos, 0f);
		if (tryItBGTween != null)
		{
			tryItBGTween.canContinue = false;
		}
		if (subb)
		{
			itemsInPosition--;
		}
	}

	public bool IsAnyExperimentSlotFree => _selectedInventoryItems[0] == null || _selectedInventoryItems[1] == null;

	/// <summary>
	/// Prefers ingredient1 and throws when both are filled, so callers check
	/// IsAnyExperimentSlotFree first.
	/// </summary>
	public ExperimentIngredientItem GetFirstFree()
	{
		if (_selectedInventoryItems[0] == null)
		{
			return ingredient1;
		}
		if (_selectedInventoryItems[1] == null)
		{
			return ingredient2;
		}
		throw new System.Exception("There is no free slot but you are asking for one. Always check with method IsAnyExperimentSlotFree() first. Thank you very much, biatch");
	}

	/// <summary>
	/// With both slots filled the selection is ignored.
	/// </summary>
	private void OnInventoryItemSelected(GuiElementItemWithButton selectedElement, InventoryItem selectedItem)
	{
		ExperimentInvetoryItem experimentInvetoryItem = selectedElement as ExperimentInvetoryItem;
		if (IsAnyExperimentSlotFree)
		{
			ExperimentIngredientItem firstFree = GetFirstFree();
			inventoryItemSelectedInSlot(experimentInvetoryItem, selectedItem, firstFree, experimentInvetoryItem.UIItemSprite.cachedTransform.position);
		}
	}

	/// <summary>
	/// Loads the item, starts the slot sprite at the element's screen position and tweens it to
	/// targetItemPos, scaling it 1.4x with a delay 0.05 s short of the move's duration.
	/// ItemInPosition runs when the scale ends. With the tables shown, duration is the x/y distance
	/// divided by 3: a distance of 0.6 gives 0.2 s. Otherwise 0.01 s makes it snap.
	/// </summary>
	public void inventoryItemSelectedInSlot(ExperimentInvetoryItem element, InventoryItem selectedItem, ExperimentIngredientItem freeSlot, Vector3 globalSpritePos)
	{
		if (!IsAnyExperimentSlotFree)
		{
			Debug.Log("some error, no free slot");
			return;
		}
		element.ButtonScale.enabled = false;
		element.ButtonCollider.enabled = false;
		freeSlot.LoadFromContent(selectedItem);
		float num = 0.01f;
		float num2 = 0.01f;
		if (GuiContainer_ExperimentTablesInstance.IsShowed)
		{
			Vector3 vector = freeSlot.UIItemSprite.transform.position - globalSpritePos;
			// z is dropped so the depth offset does not lengthen the tween.
			vector.z = 0f;
			num = vector.magnitude / 3f;
			num2 = 0.3f;
		}
		freeSlot.UIItemSprite.transform.position = globalSpritePos;
		element.UIItemSprite.gameObject.SetActive(value: false);
		freeSlot.posTween = TweenPosition.Begin(freeSlot.UIItemSprite.gameObject, num, targetItemPos, 0f);
		freeSlot.scaleTween = TweenScale.Begin(freeSlot.UIItemSprite.gameObject, num2, freeSlot.UIItemSprite.cachedTransform.localScale * 1.4f, num - 0.05f);
		freeSlot.scaleTween.onFinished += ItemInPosition;
		int num3 = 1;
		if (freeSlot == ingredient1)
		{
			num3 = 0;
		}
		_selectedInventoryItems[num3] = element;
		GuiContainer_ExperimentTablesInstance.updateSelectedIngredients(num3);
	}

	/// <summary>
	/// Any tweener other than ingredient1's scale tween is treated as ingredient2's.
	/// </summary>
	private void ItemInPosition(UITweener tweener)
	{
		if (tweener == ingredient1.scaleTween)
		{
			ingredient1.xButton.SetActive(value: true);
		}
		else
		{
			ingredient2.xButton.SetActive(value: true);
		}
		itemsInPosition++;
		if (!IsAnyExperimentSlotFree && itemsInPosition == 2)
		{
			SetButton();
		}
	}

	/// <summary>
	/// Re-evaluates the button when both items are in place, stops any running slide and sets the
	/// button directly to its in or off position.
	/// </summary>
	public void resetButton()
	{
		if (itemsInPosition == 2)
		{
			SetButton();
		}
		if (tryItButtonTween != null)
		{
			tryItButtonTween.enabled = false;
		}
		TryItButtonCollider.transform.localPosition = (TryItButtonCollider.enabled && itemsInPosition == 2) ? tryItButtonInPos : tryItButtonOffPos;
	}

	/// <summary>
	/// Unknown and crap recipes show an unknown result with counters hidden. While that recipe is
	/// already being experimented, it labels the result and returns without touching the button.
	/// Known recipes show the result and per-slot required counts. The button slides in for unknown
	/// or known recipes; crap or any other state slides it out.
	/// </summary>
	private void SetButton()
	{
		InventoryItemRecipe inventoryItemRecipe = RawAssembledRecipe;
		bool flag = false;
		InventoryItemRecipe asGameRecipe = inventoryItemRecipe.AsGameRecipe;
		bool flag2 = InGameSerializedSingleton<ExperimentProgressManager>.Instance.experimenting(asGameRecipe);
		InventoryItemRecipe.RECIPE_EXPERIMENTAL_STATE recipeGameState = asGameRecipe.RecipeGameState;
		if (recipeGameState != InventoryItemRecipe.RECIPE_EXPERIMENTAL_STATE.IS_KNOWN)
		{
			if (recipeGameState == InventoryItemRecipe.RECIPE_EXPERIMENTAL_STATE.IS_UNKNOWN || recipeGameState == InventoryItemRecipe.RECIPE_EXPERIMENTAL_STATE.IS_CRAP)
			{
				ingredient1.UILabelCounter.enabled = false;
				ingredient1.canShowCount = false;
				ingredient2.UILabelCounter.enabled = false;
				ingredient2.canShowCount = false;
				if (flag2)
				{
					result.LoadEmptyItem();
					result.DisplayUnknown(recipeGameState != InventoryItemRecipe.RECIPE_EXPERIMENTAL_STATE.IS_CRAP);
					result.UILabelName.text = "alredy_experimenting";
					return;
				}
				result.LoadEmptyItem();
				result.DisplayUnknown(recipeGameState != InventoryItemRecipe.RECIPE_EXPERIMENTAL_STATE.IS_CRAP);
				TryItLabel.text = "TRY";
				flag = (recipeGameState == InventoryItemRecipe.RECIPE_EXPERIMENTAL_STATE.IS_UNKNOWN);
			}
		}
		else
		{
			result.LoadFromContent(asGameRecipe.result);
			TryItLabel.text = "CRAFT";
			flag = true;
			int num = asGameRecipe.item1Count;
			int num2 = asGameRecipe.item2Count;
			// Counts follow the game recipe's item order and are swapped when the slots are
			// reversed. For example, counts 3 and 1 become 1 for ingredient1 and 3 for ingredient2
			// when ingredient1 holds the recipe's item2.
			if (inventoryItemRecipe.item1 != asGameRecipe.item1)
			{
				int num3 = num;
				num = num2;
				num2 = num3;
			}
			ingredient1.formateString = num.ToString("'0 \"/' 0'\"'");
			ingredient2.formateString = num2.ToString("'0 \"/' 0'\"'");
			ingredient1.UpdateAmountByInventory();
			ingredient2.UpdateAmountByInventory();
			// A counter turns red when the inventory holds fewer than required.
			ingredient1.UILabelCounter.color = ((ingredient1.RepresentedItemAmount() >= num) ? Color.white : DialogGui.red);
			ingredient2.UILabelCounter.color = ((ingredient2.RepresentedItemAmount() >= num2) ? Color.white : DialogGui.red);
			ingredient1.UILabelCounter.enabled = true;
			ingredient1.canShowCount = true;
			ingredient2.UILabelCounter.enabled = true;
			ingredient2.canShowCount = true;
		}
		if (flag)
		{
			tryItButtonTween = TweenPosition.Begin(TryItButtonCollider.gameObject, 0.2f, tryItButtonInPos, 0f);
			// During the crafting tutorial the button background pulses between alpha 1 and 0;
			// otherwise any earlier pulse is reset and disabled.
			if (InGameSerializedSingleton<TutorialProgressManager>.Instance.craftTutorialState == TutorialProgressManager.CraftingTutorialState.alreadyStarted)
			{
				tryItBGTween = TweenAlpha.Begin(TryItButtonBG, 0.5f, 0f, 0f);
				tryItBGTween.style = UITweener.Style.PingPong;
				tryItBGTween.from = 1f;
			}
			else if (tryItBGTween != null)
			{
				tryItBGTween.setBeforStartAndDisable();
			}
		}
		else
		{
			tryItButtonTween = TweenPosition.Begin(TryItButtonCollider.gameObject, 0.01f, tryItButtonOffPos, 0f);
			if (tryItBGTween != null)
			{
				tryItBGTween.canContinue = false;
			}
		}
		TryItButtonCollider.enabled = flag;
	}

	protected override void Awake()
	{
		base.Awake();
		_tableOriginalPosition = Table.transform.localPosition;
		DraggablePanel.onDragFinished += DragFinished;
	}

	/// <summary>
	/// Clamps CurrentTableIndex into 0..Tables.Count-1 and re-snaps only when it changed; an empty
	/// Tables list leaves the index at 0.
	/// </summary>
	public void experimentTableShowStart()
	{
		bool flag = false;
		if (GuiContainer_ExperimentTablesInstance.CurrentTableIndex >= GuiContainer_ExperimentTablesInstance.Tables.Count)
		{
			GuiContainer_ExperimentTablesInstance.CurrentTableIndex = GuiContainer_ExperimentTablesInstance.Tables.Count - 1;
			flag = true;
		}
		if (GuiContainer_ExperimentTablesInstance.CurrentTableIndex < 0)
		{
			GuiContainer_ExperimentTablesInstance.CurrentTableIndex = 0;
			flag = true;
		}
		if (flag)
		{
			MoveDragPanel();
		}
	}

	/// <summary>
	/// Runs only while panel dragging is enabled, and moves at most one table per release. Forward
	/// example: with the current table at x 500 and the panel at x -650, |−550| exceeds 500 and x
	/// is below -100, so the index advances. Back when |x-100| is below the current table's x.
	/// </summary>
	private void DragFinished()
	{
		if (DraggablePanel.enabled)
		{
			if (GuiContainer_ExperimentTablesInstance.CurrentTableIndex < GuiContainer_ExperimentTablesInstance.Tables.Count - 1 && Mathf.Abs(DraggablePanel.transform.localPosition.x + 100f) > GuiContainer_ExperimentTablesInstance.Tables[GuiContainer_ExperimentTablesInstance.CurrentTableIndex].transform.localPosition.x && DraggablePanel.transform.localPosition.x < -100f)
			{
				GuiContainer_ExperimentTablesInstance.CurrentTableIndex++;
			}
			else if (GuiContainer_ExperimentTablesInstance.CurrentTableIndex > 0 && Mathf.Abs(DraggablePanel.transform.localPosition.x - 100f) < GuiContainer_ExperimentTablesInstance.Tables[GuiContainer_ExperimentTablesInstance.CurrentTableIndex].transform.localPosition.x)
			{
				GuiContainer_ExperimentTablesInstance.CurrentTableIndex--;
			}
			MoveDragPanel();
		}
	}

	/// <summary>
	/// Stops scrolling, springs the panel to x = -(current table x) so that table sits at the
	/// origin, and syncs the pager.
	/// </summary>
	private void MoveDragPanel()
	{
		Vector3 localPosition = new Vector3(0f - GuiContainer_ExperimentTablesInstance.Tables[GuiContainer_ExperimentTablesInstance.CurrentTableIndex].transform.localPosition.x, DraggablePanel.transform.localPosition.y, DraggablePanel.transform.localPosition.z);
		DraggablePanel.stopScroll();
		SpringPanel.Begin(DraggablePanel.panel.gameObject, localPosition, 13f);
		GuiContainer_ExperimentTablesInstance.pager.selectPage(GuiContainer_ExperimentTablesInstance.CurrentTableIndex);
	}

	/// <summary>
	/// Snaps the panel, then disables it so the strip stays still during an item drag;
	/// dragItemFinished re-enables it before snapping.
	/// </summary>
	public void dragItemStarted()
	{
		MoveDragPanel();
		DraggablePanel.enabled = false;
	}

	public void dragItemFinished()
	{
		DraggablePanel.enabled = true;
		MoveDragPanel();
	}
}
