/*
 * Shows the equipment of one category as a horizontal scrolling strip, keeping in `items` only the
 * items whose market state is Local, in sorted order. `_spawnedElements` runs parallel to `items`:
 * slot i holds a pooled EquipmentSelectionItem placed at x = i * xOffset, or null when nothing is
 * spawned there. Show and updateAfterChange rebuild both lists and spawn only the item to select.
 * showHide then runs, and runs again on every panel move, freeing elements that leave the visible
 * range and spawning those that enter it. A click on an element reaches HandleElementSelected,
 * which updates the stats diff and raises Selected; Hide returns the elements to the pool and
 * saves the inventory.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EquipmentItemSelectionPanel : Gui
{
    public EquipmentSelectionItem ElementPrefab;
    public EquipmentSelectionScreen SelectionScreen;
    public Transform craftButton;
    public StatsContainer stats;
    public UIDraggablePanel panel;

    public UILabel notItemsText;
    public GameObject XbuttonBG;
    public GameObject XbuttonFG;

    private TweenAlpha xButtonTween;
    private TweenAlpha xButtonTweenFG;
    /// <summary>
    /// Indexed like items; null marks a slot with no spawned element. Show appends without
    /// clearing, so it relies on Hide or a fresh instance having left this list empty.
    /// </summary>
    private IList<EquipmentSelectionItem> _spawnedElements = new List<EquipmentSelectionItem>();

    public Transform leftHelper;
    public Transform rightHelper;

    public event Action<EquipmentItemData> Selected;
    /// <summary>
    /// One-shot choice read by Show, where it outranks the equipped item, and reset to null there
    /// afterwards.
    /// </summary>
    public EquipmentItemData preselected;

    /// <summary>
    /// Local-market items of the current category after Sort; index 0 is the item that gets the
    /// BEST label and that isBest matches.
    /// </summary>
    private List<EquipmentItemData> items;

    /// <summary>
    /// Spacing between slots, and also the extra margin on each side of the clip range that
    /// showHide keeps spawned.
    /// </summary>
    public float xOffset = 240f;

    /// <summary>
    /// showHide never frees this element, even when it is scrolled out, so the current selection
    /// stays alive.
    /// </summary>
    public EquipmentSelectionItem SelectedItem;

    protected override void Awake()
    {
        base.Awake();
        // Re-run the free/spawn pass each time the draggable panel moves.
        panel.onMovePerformed += showHide;
    }

    /// <summary>
    /// Transform of the first spawned, unselected element whose level limit the player has reached,
    /// scanning in sorted order; null if none qualifies. Null slots are skipped, so items that are
    /// not spawned are never returned.
    /// </summary>
    public Transform getBetterItem
    {
        get
        {
            Transform bestItem = null;
            for (int i = 0; i < _spawnedElements.Count && bestItem == null; i++)
            {
                if (_spawnedElements[i] != null && !_spawnedElements[i].selected && _spawnedElements[i].Item.LevelLimit <= LevelManager.Instance.CurrentLevel)
                {
                    bestItem = _spawnedElements[i].transform;
                }
            }
            return bestItem;
        }
    }

    /// <summary>
    /// True only when the item is first in the sorted list; false for null or an empty list. Needs
    /// items, which Show or updateAfterChange sets.
    /// </summary>
    public bool isBest(EquipmentItemData it)
    {
        if (it == null)
        {
            return false;
        }
        if (items.Count < 1)
        {
            return false;
        }
        return items[0] == it;
    }

    private void showHide()
    {
        var panelClip = panel.panelClip;
        // Example: xOffset 240 with clip x 0 and z 480 gives a range of -240 to 720.
        float minX = panelClip.x - xOffset;
        float maxX = panelClip.x + panelClip.z + xOffset;
        for (int i = 0; i < _spawnedElements.Count; i++)
        {
            if (_spawnedElements[i] == null)
            {
                continue;
            }

            // Elements whose content x lies in the range, bounds included, stay spawned.
            if (_spawnedElements[i].content.localPosition.x >= minX && _spawnedElements[i].content.localPosition.x <= maxX)
            {
                continue;
            }

            if (_spawnedElements[i] == SelectedItem)
            {
                continue;
            }

            _spawnedElements[i].Selected -= HandleElementSelected;
            _spawnedElements[i].MarkAsPoolFree();
            // Freed slots go back to null so the second pass can respawn them later.
            _spawnedElements[i] = null;
        }
        // Second pass walks slot positions i * xOffset; with the range above, slots at 0, 240 and
        // 480 are spawned, but 720 is not, since both bounds are strict here.
        Vector3 pos = Vector3.zero;
        for (int i = 0; i < _spawnedElements.Count; i++)
        {
            if (_spawnedElements[i] == null && pos.x > minX && pos.x < maxX)
            {
                EquipmentSelectionItem instantiatedElement = ElementPrefab.PoolInstantiate() as EquipmentSelectionItem;
                instantiatedElement.transform.parent = transform;
                instantiatedElement.transform.localScale = Vector3.one;
                instantiatedElement.transform.localPosition = pos;

                // items and _spawnedElements share indices, so slot i shows items[i].
                instantiatedElement.LoadFromContent(items[i]);

                _spawnedElements[i] = instantiatedElement;

                instantiatedElement.Selected += HandleElementSelected;
                // The first slot gets the BEST label only when there is more than one item.
                if (i == 0 && _spawnedElements.Count > 1)
                {
                    instantiatedElement.showLabel();
                }
            }
            pos.x += xOffset;
        }
    }

    /// <summary>
    /// Rebuilds the strip after the category's contents change. Unlike Show, it selects
    /// newSelected, falling back to the last item in sorted order when that is null, and it leaves
    /// preselected and the tutorial tweens untouched.
    /// </summary>
    public void updateAfterChange(EquipmentItemData newSelected)
    {
        for (int i = 0; i < _spawnedElements.Count; i++)
        {
            if (_spawnedElements[i] != null)
            {
                _spawnedElements[i].Selected -= HandleElementSelected;
                _spawnedElements[i].MarkAsPoolFree();
            }
        }

        _spawnedElements.Clear();
        List<EquipmentItemData> allItems = EquipmentInventory.Instance.GetEquipmentInCategory(SelectionScreen.Category);
       
        items = new List<EquipmentItemData>(allItems.Count);
        for (int i = 0; i < allItems.Count; i++)
        {
            if (allItems[i].onMarket == EquipmentItemData.MarketState.Local)
            {
                items.Add(allItems[i]);
            }
        }
        // Uses the item type's own ordering; the BEST label, isBest and the fallback choice above
        // all depend on positions after this sort.
        items.Sort();
        if (newSelected == null && items.Count > 0)
        {
            newSelected = items[items.Count - 1];
        }

        int selectedItemIndex = -1;
        Vector3 pos = Vector3.zero;
        // leftHelper sits half a slot left of the first slot, e.g. at -120 with xOffset 240.
        pos.x -= xOffset / 2f;
        leftHelper.localPosition = pos;
        pos = Vector3.zero;
        for (int i = 0; i < items.Count; i++)
        {
            if (items[i] == newSelected)
            {
                selectedItemIndex = i;
                // Only the item to select is spawned here; showHide fills the visible slots
                // afterwards.
                EquipmentSelectionItem instantiatedElement = ElementPrefab.PoolInstantiate() as EquipmentSelectionItem;
                instantiatedElement.transform.parent = transform;
                instantiatedElement.transform.localScale = Vector3.one;
                instantiatedElement.transform.localPosition = pos;

                instantiatedElement.LoadFromContent(items[i]);

                _spawnedElements.Add(instantiatedElement);

                instantiatedElement.Selected += HandleElementSelected;
                if (i == 0 && items.Count > 1)
                {
                    instantiatedElement.showLabel();
                }
            }
            else
            {
                _spawnedElements.Add(null);

            }
            pos.x += xOffset;
        }

        // After the loop pos.x is items.Count * xOffset, so the craft button takes the slot after
        // the last item and rightHelper sits half a slot further; with 3 items and 240 that is 720
        // and 840.
        craftButton.localPosition = pos;
        pos.x += xOffset / 2f;
        rightHelper.localPosition = pos;

        notItemsText.text = String.Format(Language.Get("NO_EQUIPMENT"), Language.Get(EquipmentSelectionScreen.GetName(SelectionScreen.Category)));
        notItemsText.gameObject.SetActive(items.Count == 0);

        SelectionScreen.showWithItemCount(items.Count);
        // Select(true) raises the element's Selected event, which reaches HandleElementSelected
        // and so updates stats and notifies listeners; without a match, listeners get null
        // instead.
        if (selectedItemIndex >= 0 && selectedItemIndex < _spawnedElements.Count)
        {
            _spawnedElements[selectedItemIndex].Select(true);
        }
        else
        {
            SelectDefault();
        }
        // Spawning runs after selection, so the selected element is already SelectedItem and is
        // not freed.
        showHide();
        panel.AlignToPos(true,true);
    }

    /// <summary>
    /// Refreshes only spawned elements; null slots load fresh data when showHide spawns them.
    /// </summary>
    public void updateContentAllShowed()
    {
        for (int i = 0; i < _spawnedElements.Count; i++)
        {
            if (_spawnedElements[i] != null)
            {
                _spawnedElements[i].UpdateContent();
            }
        }
    }

    /// <summary>
    /// True as soon as one item other than the equipped one has a positive skillSumWithoutEffects
    /// and a level limit the player has reached; the loop stops at the first match.
    /// </summary>
    public bool haveMoreThenOneItem
    {
        get
        {
            int c = 0;
            for (int i = 0; i < items.Count && c < 1; i++)
            {
                if (items[i] != EquipmentInventory.Instance.GetEquippedItem(SelectionScreen.Category) && items[i].skillSumWithoutEffects > 0 && items[i].LevelLimit <= LevelManager.Instance.CurrentLevel)
                {
                    c++;
                }
            }
            return c > 0;
        }
    }

    public override void Show()
    {
        base.Show();
        List<EquipmentItemData> allItems = EquipmentInventory.Instance.GetEquipmentInCategory(SelectionScreen.Category);
        items = new List<EquipmentItemData>(allItems.Count);
        for (int i = 0; i < allItems.Count;i++)
        {
            if (allItems[i].onMarket == EquipmentItemData.MarketState.Local)
            {
                items.Add(allItems[i]);
            }
        }
        items.Sort();
        // The equipped item is spawned and selected unless preselected names another item in the
        // list.
        EquipmentItemData preselectedItem = EquipmentInventory.Instance.GetEquippedItem(SelectionScreen.Category);


        int selectedItemIndex = -1;
        Vector3 pos = Vector3.zero;
        pos.x -= xOffset / 2f;
        leftHelper.localPosition = pos;
        pos = Vector3.zero;
        int preselectedItemIndex = -1;
        for (int i = 0; i < items.Count; i++)
        {
            // Both the equipped and the preselected item are spawned, since either may end up
            // selected.
            if (items[i] == preselectedItem || (preselected != null && items[i] == preselected))
            {
                if (items[i] == preselectedItem)
                {
                    selectedItemIndex = i;
                }
                if (preselected != null && items[i] == preselected)
                {
                    preselectedItemIndex = i;
                }
                EquipmentSelectionItem instantiatedElement = ElementPrefab.PoolInstantiate() as EquipmentSelectionItem;
                instantiatedElement.transform.parent = transform;
                instantiatedElement.transform.localScale = Vector3.one;
                instantiatedElement.transform.localPosition = pos;

                instantiatedElement.LoadFromContent(items[i]);

                _spawnedElements.Add(instantiatedElement);

                instantiatedElement.Selected += HandleElementSelected;
                if (i == 0 && items.Count > 1)
                {
                    instantiatedElement.showLabel();
                }
            }
            else
            {
                _spawnedElements.Add(null);

            }
            pos.x += xOffset;
        }

        craftButton.localPosition = pos;
        pos.x += xOffset / 2f;
        rightHelper.localPosition = pos;

        notItemsText.text = String.Format(Language.Get("NO_EQUIPMENT"), Language.Get(EquipmentSelectionScreen.GetName(SelectionScreen.Category)));
        notItemsText.gameObject.SetActive(items.Count == 0);

        SelectionScreen.showWithItemCount(items.Count);
        // preselected outranks the equipped item; if neither is in the list, listeners receive
        // null.
        if (preselectedItemIndex >= 0 && preselectedItemIndex < _spawnedElements.Count)
        {
            _spawnedElements[preselectedItemIndex].Select(true);
        }
        else if (selectedItemIndex >= 0 && selectedItemIndex < _spawnedElements.Count)
        {
            _spawnedElements[selectedItemIndex].Select(true);
        }
        else
        {
            SelectDefault();
        }
        // Consumed here so a later Show falls back to the equipped item.
        preselected = null;
        showHide();
        panel.AlignToPos(true,true);
        ExplanantionMarks.Instance.equipmentExplementionMark = false;
        // During the crafting tutorial step, when no other usable item exists, the X button
        // background and foreground pulse with ping-pong alpha tweens that start at 1; otherwise
        // any earlier pulse is stopped.
        if (TutorialProgressManager.Instance.craftTutorialState == TutorialProgressManager.CraftingTutorialState.craftingCollected && !haveMoreThenOneItem)
        {
            xButtonTween = TweenAlpha.Begin(XbuttonBG, 0.5f, 0, 0);
            xButtonTween.from = 1f;
            xButtonTween.alpha = 1f;
            xButtonTween.style = UITweener.Style.PingPong;

            xButtonTweenFG = TweenAlpha.Begin(XbuttonFG, 0.5f, 0, 0);
            xButtonTweenFG.from = 1f;
            xButtonTweenFG.alpha = 1f;
            xButtonTweenFG.style = UITweener.Style.PingPong;
        }
        else
        {
            if (xButtonTweenFG != null)
            {
                xButtonTweenFG.setBeforStartAndDisable();
            }
            if (xButtonTween != null)
            {
                xButtonTween.setBeforStartAndDisable();
            }
        }
    }

    /// <summary>
    /// Affects only spawned elements: the newly equipped one gets its equipped look and becomes
    /// selected, and the old one loses its check. The stats diff uses the equipped item, or the
    /// unequipped one when equiped is null.
    /// </summary>
    public void updateEquiped(EquipmentItemData equiped, EquipmentItemData unequiped)
    {
        foreach (EquipmentSelectionItem element in _spawnedElements)
        {
            if (element != null)
            {
                if (element.Item == equiped)
                {
                    element.equip();
                    element.Select(true);
                }
                if (element.Item == unequiped)
                {
                    element.unEquip();
                }
            }
        }
        stats.updateNewValues(EquipmentInventory.Instance.getDiffForItem(SelectionScreen.Category, equiped == null ? unequiped : equiped));
    }

    /// <summary>
    /// Keeps at most one element selected: the previous one is deselected unless the same element
    /// was selected again. The stats diff and the Selected event then follow the new item.
    /// </summary>
    private void HandleElementSelected(EquipmentSelectionItem obj)
    {
        if (SelectedItem != null && SelectedItem != obj)
        {
            SelectedItem.Deselect();
        }

        SelectedItem = obj;

        stats.updateNewValues(EquipmentInventory.Instance.getDiffForItem(SelectionScreen.Category, obj.Item));
        if (Selected != null)
        {
            Selected(SelectedItem.Item);
        }
    }

    /// <summary>
    /// Selection with no item: listeners receive null.
    /// </summary>
    private void SelectDefault()
    {
        if (Selected != null)
        {
            Selected(null);
        }
    }

    public override void Hide()
    {
        base.Hide();
        for (int i = 0; i < _spawnedElements.Count; i++)
        {
            if (_spawnedElements[i] != null)
            {
                _spawnedElements[i].Selected -= HandleElementSelected;
                _spawnedElements[i].MarkAsPoolFree();
            }
        }
        _spawnedElements.Clear();
        // Items seen during this visit (isShowInSelect 1, set when their element loaded) move to
        // 2, so they stop showing as new; SaveImmediately then persists that change.
        for (int i = 0; i < items.Count;i++)
        {
            if (items[i].isShowInSelect == 1)
            {
                items[i].isShowInSelect = 2;
            }
        }
        EquipmentInventory.Instance.SaveImmediately();
        // Stop the tutorial pulse so it does not keep running while the panel is hidden.
        if (xButtonTween != null)
        {
            xButtonTween.setBeforStartAndDisable();
        }
        if (xButtonTweenFG != null)
        {
            xButtonTweenFG.setBeforStartAndDisable();
        }
    }
}
