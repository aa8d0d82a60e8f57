/*
 * Lays out what the run produced in one horizontal row: the fixed gold, crystals and battery tiles
 * first, then a pooled tile for each collected ingredient, each placed offsetX to the right of the
 * last. The tiles are then revealed one by one, because every tile's showAnimationComplete event
 * calls showNextItem. That method steps nextItemIndexToShow from -3 (gold) through -1 (battery)
 * and then into _collectedItems. The reveal waits while a dialog is open (Update resumes it) or
 * while the panel is paused (setUnpause resumes it). A tile that cannot be added once freeToAdd
 * runs out is removed from the session, and every later tile slides left by cumulatedOffset.
 * showAll and the show-all button skip the waiting, and HideStarted returns the pooled tiles.
 */
using System;
using System.Collections.Generic;

using UnityEngine;




public class CollectedItemsPanel : Gui
{
	public GuiElement_Stats_ItemTaken CollectedItemPrefab;
	public GuiContentHandlerTakenItem ContentHandlerPrefab;
	public GuiElement_Stats_ItemTaken gold;
	public GuiElement_Stats_ItemTaken crystals;
	public GuiElement_Stats_ItemTaken battery;

	/// <summary>
	/// Only tiles that have something to show take a slot, so with all three fixed tiles present
	/// gold sits at x -500, crystals at -240 and battery at 20.
	/// </summary>
	public Vector3 firstItemPosition = new Vector3(-500f, 0, 0);
	public float offsetX = 260f;

	private GuiContentHandlerTakenItem _handlerInstance;
	private IList<GuiElement_Stats_ItemTaken> _collectedItems;
	private GuiItem _selectedItem;

	public GameObject showAllButton;
	public ShowHideItem nextButtonBadge;
	public GameObject completeToColect;
	public UILabel completeToCollectText;
	public Transform completeToCollectBG;

	private UIDraggablePanel panel;


	protected override void Awake()
	{
		base.Awake();

		_collectedItems = new List<GuiElement_Stats_ItemTaken>();
		// Taken from the pool once per Awake and reused on every show, only to supply the content
		// list in ShowStarted.
		_handlerInstance = ContentHandlerPrefab.PoolInstantiate() as GuiContentHandlerTakenItem;

		// The three fixed tiles are subscribed once here, not per show, so HideStarted leaves them
		// hooked up.
		gold.showAnimationComplete += showNextItem;
		crystals.showAnimationComplete += showNextItem;
		battery.showAnimationComplete += showNextItem;

		panel = GetComponent<UIDraggablePanel>();

		// Filled here because ShowStarted reads _myTransform directly.
		preCacheTransform();

		UIEventListener.Get(showAllButton).onClick += showAllNext;
	}

	protected override void Start()
	{
		base.Start();

		int txtLinecount = completeToCollectText.getLineCount();
		// When the label wraps onto more than one line, the label and its background are both
		// lifted by 15 units together so they stay aligned.
		if (txtLinecount > 1)
		{
			var pos = completeToCollectText.cachedTransform.localPosition;
			pos.y += 15;
			completeToCollectText.cachedTransform.localPosition = pos;
			pos = completeToCollectBG.localPosition;
			pos.y += 15;
			completeToCollectBG.localPosition = pos;
		}
		// The background height is the label's rendered height rounded up, plus 33 units of
		// padding; for example, a relativeSize.y of 2 at scale 20 gives 40, so the background
		// becomes 73.
		float bgSize = Mathf.Ceil(completeToCollectText.relativeSize.y * completeToCollectText.cachedTransform.localScale.y);

		var scl = completeToCollectBG.localScale;
		scl.y = bgSize + 33;
		completeToCollectBG.localScale = scl;
	}

	Transform _myTransform;
	private Transform cachedTrasformSafety
	{
		get
		{
			if (_myTransform == null)
				preCacheTransform();

			return _myTransform;
		}
	}

	private void preCacheTransform()
	{
		_myTransform = transform;
	}

	public override void ShowStarted()
	{
		base.ShowStarted();

		needDialogUnpause = false;

		Tuple<int, int, int> craftingBadges = FunSingleton<ExplanantionMarks>.Instance.craftingBadgeNum;
		int[] equipmentBadges = FunSingleton<ExplanantionMarks>.Instance.equipmentBadgeNum;

		// The badge count is crafting Value2 + Value3, plus equipment slot 6 when it is positive.
		// It is forced to -1 when crafting Value1 is positive, or when the total is 0 and slot 6
		// is negative. For example, 0, 2, 1 and 3 give 6.
		if (craftingBadges.Value1 != 0 || craftingBadges.Value2 != 0 || craftingBadges.Value3 != 0 || equipmentBadges[6] != 0)
		{
			showBadgeNum = craftingBadges.Value2 + craftingBadges.Value3;
			if (equipmentBadges[6] > 0)
				showBadgeNum += equipmentBadges[6];

			if ((showBadgeNum == 0 && equipmentBadges[6] < 0) || craftingBadges.Value1 > 0)
				showBadgeNum = -1;

			nextButtonBadge.show(false, showBadgeNum);
		}
		else
		{
			showBadgeNum = 0;
			nextButtonBadge.hide();
		}

		Vector3 pos = firstItemPosition;
		showAllCalled = false;

		// A tile with nothing to show is moved out under the panel's parent, so it takes no slot
		// and pos does not advance for it.
		if (SpecialInvetory.Instance.SessionCoins < 1)
			gold.transform.parent = _myTransform.parent;
		else
		{
			gold.TakenCount.text = SpecialInvetory.Instance.SessionCoins.ToString("0");
			// Counts up from greededCoins to greededCoins + SessionCoins.
			gold.increaseNum(SpecialInvetory.Instance.greededCoins, SpecialInvetory.Instance.greededCoins + SpecialInvetory.Instance.SessionCoins);
			gold.transform.parent = _myTransform;
			gold.transform.localScale = Vector3.one;
			gold.transform.localPosition = pos;

			pos.x += offsetX;
		}

		if (SpecialInvetory.Instance.SessionDiamonds < 1)
			crystals.transform.parent = transform.parent;
		else
		{
			crystals.TakenCount.text = SpecialInvetory.Instance.SessionDiamonds.ToString("0");
			crystals.transform.parent = _myTransform;
			crystals.transform.localScale = Vector3.one;
			crystals.transform.localPosition = pos;

			pos.x += offsetX;
		}

		// The hint is shown only when the dug items cannot be saved.
		completeToColect.SetActive(!InGameSerializedSingleton<MineManager>.Instance.canSaveDiggedItems);


		if (SpecialInvetory.Instance.sessionBatteries < 1)
			battery.transform.parent = transform.parent;
		else
		{
			battery.transform.parent = _myTransform;
			battery.transform.localScale = Vector3.one;
			battery.transform.localPosition = pos;

			pos.x += offsetX;
		}

		// All three fixed tiles start hidden; the reveal sequence activates them.
		crystals.gameObject.SetActive(false);
		gold.gameObject.SetActive(false);
		battery.gameObject.SetActive(false);


		List<object> ingredients = _handlerInstance.GetContentToBeDisplayed();
		ingredientToDisplay.Clear();
		int needChangeSlots = 0;

		// Only ingredient entries are kept. needChangeSlots counts those the inventory holds none
		// of, since each of those needs a new slot.
		foreach (var el in ingredients)
		{
			if (el is TakenItemElementContent && (el as TakenItemElementContent).inventoryItem is InventoryItemIngredient)
			{
				TakenItemElementContent toDisplay = el as TakenItemElementContent;
				if (InventoryOfItems.Instance.GetAmount(toDisplay.inventoryItem.name) < 1)
					needChangeSlots++;

				ingredientToDisplay.Add(toDisplay);
			}
		}

		// Sorts by ascending Rating, then larger TakenCount first, then by localized name.
		ingredientToDisplay.Sort((x, y) => { int ret = x.inventoryItem.Rating.CompareTo(y.inventoryItem.Rating); if (ret == 0) ret = y.TakenCount.CompareTo(x.TakenCount); if (ret == 0) ret = Language.Get(x.inventoryItem.IngameName).CompareTo(Language.Get(y.inventoryItem.IngameName)); return ret; });

		int takenCount = 0;
		foreach (var c in ingredientToDisplay)
		{
			takenCount += c.TakenCount;

			GuiElement_Stats_ItemTaken g = CollectedItemPrefab.PoolInstantiate() as GuiElement_Stats_ItemTaken;
			g.LoadFromContent(c);
			g.canParticles = true;

			g.transform.parent = _myTransform;
			g.transform.localScale = Vector3.one;
			g.transform.localPosition = pos;
			pos.x += offsetX;

			// Each tile starts inactive and joins the reveal chain through its
			// showAnimationComplete event.
			g.gameObject.SetActive(false);

			g.showAnimationComplete += showNextItem;

			_collectedItems.Add(g);


			InventoryOfMaxTakenItems.Instance.AddSession(c.inventoryItem.name, c.TakenCount);
		}

		paused = false;
		needUnpause = false;
		cumulatedOffset = 0;
		// Sentinel stages: -3 gold, -2 crystals, -1 battery, and 0 onward index _collectedItems.
		// The 1 second delay applies only to the first tile revealed.
		nextItemIndexToShow = -3;
		showDelay = 1.0f;

		panel.AlignToPos(true, true);

		// freeToAdd is spent only by tiles whose canAdd is false, one slot per tile shown.
		freeToAdd = InGameSerializedSingleton<InventoryControler>.Instance.freeSlots;
		if (InGameSerializedSingleton<MineManager>.Instance.canSaveDiggedItems)
		{
			// When this returns false nothing is revealed here; slotsAddDialogCallback, passed as
			// both callbacks, starts the reveal instead.
			if (InGameSerializedSingleton<InventoryControler>.Instance.canAddAfterDig(needChangeSlots, slotsAddDialogCallback, slotsAddDialogCallback,ingredientToDisplay))
			{
				updateBadgeBySession();
				showNextItem();
			}
		}
		else
		{
			// With int.MaxValue no tile is ever removed for lack of space when items are not
			// saved.
			freeToAdd = int.MaxValue;
			showNextItem();
		}

		// Dragging stays off until the reveal reaches the end (showAllNext and showNextItem turn
		// it back on).
		panel.enabled = false;
	}

	public void updateBadgeBySession()
	{
		int sessionBadges = FunSingleton<ExplanantionMarks>.Instance.addCraftingBadgeBySession;
		// A -1 from ShowStarted is replaced by a positive session count rather than summed. For
		// example, -1 and 3 give 3, while 2 and 3 give 5.
		if (showBadgeNum < 0 && sessionBadges > 0)
			showBadgeNum = sessionBadges;
		else showBadgeNum += sessionBadges;

		if (showBadgeNum != 0)
			nextButtonBadge.show(false, showBadgeNum);
		else nextButtonBadge.hide();
	}

	public void slotsAddDialogCallback()
	{
		freeToAdd = InGameSerializedSingleton<InventoryControler>.Instance.freeSlots;

		// Works on a local copy so freeToAdd is left for the reveal. Counting from the front,
		// tiles that cannot be added are removed once the copy goes below zero; with 1 free slot
		// and three such tiles, the second and third are removed.
		int locFreeToAdd = freeToAdd;
		for (int i = 0; i < _collectedItems.Count; i++)
		{
			if (!_collectedItems[i].canAdd())
				if (--locFreeToAdd < 0)
					_collectedItems[i].removeFromSession();
		}

		updateBadgeBySession();

		if (showAllCalled)
			showAll();
		else showNextItem();
	}

	public void setPause()
	{
		paused = true;
	}

	bool showAllCalled;

	public void showAll()
	{
		// Deferred while a dialog is open; Update runs showAll again once the dialog closes.
		if (DialogGui.Instance.IsShowed)
		{
			showAllCalled = true;
			needDialogUnpause = true;
			return;
		}

		// Moves the index past the end, so any later animation event only re-enables dragging in
		// showNextItem.
		nextItemIndexToShow = _collectedItems.Count + 1;

		if (SpecialInvetory.Instance.SessionCoins > 0)
		{
			gold.waitAnim = 0.0f;
			if (gold.IsShowed)
				gold.showFinishedRutine();
			else gold.Show();
		}

		if (SpecialInvetory.Instance.SessionDiamonds > 0)
		{
			crystals.waitAnim = 0.0f;
			if (crystals.IsShowed)
				crystals.showFinishedRutine();
			else crystals.Show();
		}

		if (SpecialInvetory.Instance.sessionBatteries > 0)
		{
			battery.waitAnim = 0.0f;
			if (battery.IsShowed)
				battery.showFinishedRutine();
			else battery.Show();
		}

		for (int i = 0; i < _collectedItems.Count; i++)
		{
			// The short-circuit means only tiles that cannot be added spend freeToAdd. Each
			// removed tile adds offsetX to cumulatedOffset, so the following tiles slide left;
			// with one removal, a tile at x 280 moves to 20.
			if (_collectedItems[i].canAdd()||(--freeToAdd)>=0)
			{
				Vector3 pos = _collectedItems[i].transform.localPosition;
				pos.x -= cumulatedOffset;

				_collectedItems[i].transform.localPosition = pos;
				_collectedItems[i].waitAnim = 0.0f;
				if (_collectedItems[i].IsShowed)
					_collectedItems[i].showFinishedRutine();
				else _collectedItems[i].Show();
			}
			else
			{
				cumulatedOffset += offsetX;
				                _collectedItems[i].removeFromSession();
			}
		}
	}

	public void setUnpause()
	{
		paused = false;

		// Resumes only if showNextItem was actually blocked by the pause.
		if (needUnpause)
		{
			showNextItem();
		}

		needUnpause = false;
	}

	/// <summary>
	/// Show-all button handler. It is ignored while a dialog is open, clears any pause and shows
	/// every remaining tile from the current index with no delay.
	/// </summary>
	private void showAllNext(GameObject go)
	{
		if (DialogGui.Instance.IsShowed)
			return;

		if (paused)
		{
			paused = false;
			needUnpause = false;
		}

		showDelay = 0.0f;

		// Each fixed stage advances the index even when its count is zero, so control falls
		// through to the next stage.
		if (nextItemIndexToShow == -3)
		{
			if (SpecialInvetory.Instance.SessionCoins > 0)
			{
				gold.waitAnim = 0.0f;
				gold.Show();
			}
			nextItemIndexToShow++;
		}

		if (nextItemIndexToShow == -2)
		{
			if (SpecialInvetory.Instance.SessionDiamonds > 0)
			{
				crystals.waitAnim = 0.0f;
				crystals.Show();
			}
			nextItemIndexToShow++;
		}

		if (nextItemIndexToShow == -1)
		{
			if (SpecialInvetory.Instance.sessionBatteries > 0)
			{
				battery.waitAnim = 0.0f;
				battery.Show();
			}
			nextItemIndexToShow++;
		}

		for (; _collectedItems.Count > nextItemIndexToShow; nextItemIndexToShow++)
		{
			if (_collectedItems[nextItemIndexToShow].canAdd() || (--freeToAdd) >= 0)
			{
				Vector3 pos = _collectedItems[nextItemIndexToShow].transform.localPosition;
				pos.x -= cumulatedOffset;
				_collectedItems[nextItemIndexToShow].transform.localPosition = pos;
				_collectedItems[nextItemIndexToShow].Show();
			}
			else
			{
				cumulatedOffset += offsetX;
				               _collectedItems[nextItemIndexToShow].removeFromSession();
			}
		}

		panel.enabled = true;
	}

	private void Update()
	{
		// Polled every frame, since closing a dialog does not call back into this panel.
		if (needDialogUnpause && !DialogGui.Instance.IsShowed)
		{
			needDialogUnpause = false;
			if (showAllCalled)
				showAll();
			else showNextItem();
		}
	}

	private void showNextItem()
	{
		if (DialogGui.Instance.IsShowed)
		{
			needDialogUnpause = true;
			return;
		}

		if (paused)
		{
			needUnpause = true;
			return;
		}

		// Each stage advances before its check, so an empty stage falls through in the same call.
		// Only the first tile revealed uses showDelay.
		if (nextItemIndexToShow == -3)
		{
			nextItemIndexToShow++;
			if (SpecialInvetory.Instance.SessionCoins > 0)
			{
				gold.waitAnim = showDelay;
				gold.Show();
				showDelay = 0.0f;
				return;
			}
		}

		if (nextItemIndexToShow == -2)
		{
			nextItemIndexToShow++;
			if (SpecialInvetory.Instance.SessionDiamonds > 0)
			{
				crystals.waitAnim = showDelay;
				crystals.Show();
				showDelay = 0.0f;
				return;
			}
		}

		if (nextItemIndexToShow == -1)
		{
			nextItemIndexToShow++;
			if (SpecialInvetory.Instance.sessionBatteries > 0)
			{
				battery.waitAnim = showDelay;
				battery.Show();
				showDelay = 0.0f;
				return;
			}
		}

		bool removedCalled = false;

		if (_collectedItems.Count > nextItemIndexToShow)
		{
			if (_collectedItems[nextItemIndexToShow].canAdd() || (--freeToAdd)>=0)
			{
				Vector3 pos = _collectedItems[nextItemIndexToShow].transform.localPosition;
				pos.x -= cumulatedOffset;

				// Builds a window one slot wide that starts 255 units left of the tile's
				// rightHelper, for RestrictByVectors to check against the panel.
				Vector3 left = pos + _collectedItems[nextItemIndexToShow].rightHelper.localPosition;
				left.x -= 255.0f;
				Vector3 right = left;
				right.x += offsetX;
				if (panel.RestrictByVectors(left, right, false, showNextItem))
				{
					// The index is not advanced on this return, so the same tile is tried again on
					// the next call; the slot taken above is handed back to keep the count right.
					if (!_collectedItems[nextItemIndexToShow].canAdd())
						freeToAdd++;

					return;
				}

				_collectedItems[nextItemIndexToShow].transform.localPosition = pos;
				_collectedItems[nextItemIndexToShow].Show();
			}
			else
			{
				// A removed tile plays no animation and raises no event, so the recursive call
				// below keeps the chain going.
				removedCalled = true;
				cumulatedOffset += offsetX;

				Debug.LogWarning(string.Format("removing {0} from session, becose not space in inventory ({1} = {2})", _collectedItems[nextItemIndexToShow], InGameSerializedSingleton<InventoryControler>.Instance.freeSlots, freeToAdd));
				               _collectedItems[nextItemIndexToShow].removeFromSession();
			}
		}
		else
		{
			// Every tile has been handled, so dragging is re-enabled; the index keeps rising
			// harmlessly on later calls.
			panel.enabled = true;
		}

		nextItemIndexToShow++;
		showDelay = 0.0f;

		if (removedCalled)
			showNextItem();
	}

	public override void HideStarted()
	{
		base.HideStarted();
		foreach (var item in _collectedItems)
		{
			// Tiles never revealed that cannot be added still spend free slots, and those past the
			// limit are removed. Each tile is then unhooked and returned to the pool so a reused
			// tile does not call this panel.
			if (!item.canAdd() && !item.IsShowed)
			{
				if (--freeToAdd < 0)
					item.removeFromSession();
			}

			item.showAnimationComplete -= showNextItem;
			item.MarkAsPoolFree();
		}

		_collectedItems.Clear();

		gold.Hide();
		crystals.Hide();
		battery.Hide();
	}

	private List<TakenItemElementContent> ingredientToDisplay = new List<TakenItemElementContent>(10);
	/// <summary>
	/// ShowStarted always resets this to -3 before any reveal.
	/// </summary>
	private int nextItemIndexToShow = -1;
	/// <summary>
	/// -1 is the badge state set in ShowStarted; updateBadgeBySession replaces it with a positive
	/// session count.
	/// </summary>
	private int showBadgeNum = 0;
	private int freeToAdd = 0;
	private float showDelay;
	private float cumulatedOffset;
	private bool paused;
	private bool needUnpause;
	private bool needDialogUnpause;
}
