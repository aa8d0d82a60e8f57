/*
 * A pooled slot in the equipment strip that shows an item's sprite, frame, star rating, an
 * equipped check box, a new-item indicator and an optional BEST label. LoadFromContent binds an
 * item and resets state left over from earlier use. A click calls Select, which enlarges the
 * sprite, marks the item as seen and raises Selected for the owning panel. isShowInSelect acts as
 * a seen state: a value below 1 becomes 1 on load, the indicator is visible while the value is at
 * most 1, and Select sets it to 2. equip and unEquip switch the frame and check box between the
 * equipped and normal looks.
 */
using System;
using UnityEngine;

public class EquipmentSelectionItem : GuiElementWithContent
{
    #region Fields
    public UISprite ItemSprite;

    public string normalSpriteName = "menu-iem-slot";

    public string EquipedSpriteName = "menu-equipment-selected";

    public Color SelectedItemFrameColor;

    public Color NormalFrameColor;

    public Color EquipedFrameColor;

    public StarSetter starSetter;
    public EquipmentItemData Item;
    public UISprite checkBox;

    public Transform content;
    public UILabel isNewIndicator;
    private TweenAlpha ta;

    public LabelForItem labelPrefab;
    /// <summary>
    /// Created on the first showLabel call and returned to the pool by FreeResources.
    /// </summary>
    private LabelForItem label;

    public GameObject selectedBG;
    private TweenScale checkTween;

    public event Action<EquipmentSelectionItem> Selected;

    #endregion

    /// <summary>
    /// Releases the label together with the element so a reused instance does not carry an old BEST
    /// tag.
    /// </summary>
    public override void FreeResources()
    {
        if (label != null)
        {
            label.MarkAsPoolFree();
            label = null;
        }
        base.FreeResources();
    }

    public void showLabel()
    {
        if (label == null)
        {
            label = labelPrefab.InstantiateGui(transform) as LabelForItem;
        }
        float width = label.preset(Language.Get("BEST"), DialogGui.yellow, Color.black);
        // Label x starts at -110 and moves right by half its width, rounded up; a width of 75
        // gives -110 + 38 = -72.
        Vector3 posl = new Vector3(-110f, 90f, 0f);
        posl.x += Mathf.Ceil(width * 0.5f);
 
        label.transform.localPosition = posl;
    }

    TweenScale tween;

    public bool selected = false;

    protected override void Awake()
    {
        base.Awake();
        // Any click selects the element with an animated scale.
        UIEventListener.Get(gameObject).onClick += delegate(GameObject go) {  
            Select();
        };
    }

    public void equip()
    {
        FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(UISpriteFrame, EquipedSpriteName, 1f);
        UISpriteFrame.color = EquipedFrameColor;

        checkBox.gameObject.SetActive(true);
        // The check box starts at five times its sprite size and shrinks to normal over 0.1 s,
        // with an explosion effect played at its position.
        Vector3 checkSize = FunSingleton<NGUIManager>.Instance.GetSpriteSize(checkBox.GetAtlasSprite(), checkBox.atlas, 1f);
        checkBox.cachedTransform.localScale = checkSize * 5f;
        checkTween = TweenScale.Begin(checkBox.gameObject, 0.1f, checkSize,0f);
        ScreenGuiContainer.Instance.playExplosionOnPos(checkBox.cachedTransform.position, checkBox.cachedTransform.parent,0.08f,0);
    }
    public void unEquip()
    {
        FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(UISpriteFrame, normalSpriteName, 1f);
        UISpriteFrame.color = NormalFrameColor;

        checkBox.gameObject.SetActive(false);
        if (checkTween != null)
        {
            checkTween.enabled = false;
        }

        // Re-running Select refreshes the frame, since the item may no longer count as equipped,
        // and raises Selected again.
        if (selected)
        {
            Select();
        }
    }

    public void Deselect(bool immadiately = false)
    {
        // An equipped item keeps its equipped frame.
        if (!EquipmentInventory.Instance.IsEquipped(Item))
        {
            FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(UISpriteFrame, normalSpriteName, 1f);
            UISpriteFrame.color = NormalFrameColor;
        }

        // Unselected or immediate resets snap the sprite to its category size; a selected item
        // shrinks back over 0.2 s instead.
        if (!selected || immadiately)
        {
            if (tween != null)
            {
                tween.enabled = false;
            }
            ItemSprite.cachedTransform.localScale = FunSingleton<NGUIManager>.Instance.GetSpriteSize(ItemSprite.GetAtlasSprite(), ItemSprite.atlas, EquipmentInventory.spriteScale[(int)Item.Category]);
        }
        else
        {
            tween = TweenScale.Begin(ItemSprite.gameObject, 0.2f, FunSingleton<NGUIManager>.Instance.GetSpriteSize(ItemSprite.GetAtlasSprite(), ItemSprite.atlas, EquipmentInventory.spriteScale[(int)Item.Category]));
        }
        selected = false;
        selectedBG.SetActive(false);
    }

    public void Select(bool immadiately = false)
    {
        ta = TweenAlpha.Begin(isNewIndicator.gameObject, 0.35f, 0f, 0.5f);
        // Marks the item as seen, so Hide and later loads keep the new indicator hidden.
        Item.isShowInSelect = 2;

        if (!EquipmentInventory.Instance.IsEquipped(Item))
        {
            FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(UISpriteFrame, EquipedSpriteName, 1f);
            UISpriteFrame.color = SelectedItemFrameColor;
        }

        // MakePixelPerfect resets the scale to the sprite's native size first, so the 1.3 factor
        // does not compound over repeated Select calls; e.g. a native size of 100 with category
        // scale 1 gives 130.
        ItemSprite.MakePixelPerfect();
        Vector3 newScale = ItemSprite.cachedTransform.localScale * 1.3f * EquipmentInventory.spriteScale[(int)Item.Category] ;
        // Reselecting or an immediate selection applies the size at once and stops any running
        // scale tween.
        if (selected || immadiately)
        {
            ItemSprite.cachedTransform.localScale = newScale;
            if (tween != null)
            {
                tween.enabled = false;
            }
        }
        else
        {
            tween = TweenScale.Begin(ItemSprite.gameObject, 0.2f, newScale);
        }
        selected = true;
        selectedBG.SetActive(true);

        if (Selected != null)
        {
            Selected(this);
        }
    }

    public override void LoadFromContent(object loadContent)
    {
        base.LoadFromContent(loadContent);

        EquipmentItemData data = loadContent as EquipmentItemData;

        if (data == null)
        {
            Debug.LogError("WrongCall");
        }

        Item = data;

        FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(ItemSprite, data.SpriteName, EquipmentInventory.spriteScale[(int)Item.Category]);

        // A pooled instance may still be running tweens from its previous item.
        if (checkTween != null)
        {
            checkTween.enabled = false;
        }

        if (EquipmentInventory.Instance.IsEquipped(Item))
        {
            FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(UISpriteFrame, EquipedSpriteName, 1f);
            UISpriteFrame.color =EquipedFrameColor;

            checkBox.gameObject.SetActive(true);
            checkBox.MakePixelPerfect();
        }
        else
        {
            FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(UISpriteFrame, normalSpriteName, 1f);
            checkBox.gameObject.SetActive(false);
        }

        if (ta != null)
        {
            ta.enabled = false;
        }

        // The indicator stays visible while the item is not yet marked as seen, i.e. while the
        // value is at most 1.
        isNewIndicator.alpha = data.isShowInSelect > 1 ? 0f: 1f;

        if (data.isShowInSelect < 1)
        {
            data.isShowInSelect = 1;
        }
 
        // Deselect resets the frame, the scale and the selected flag for the newly bound item.
        Deselect();
        UpdateContent();
    }

    public override void UpdateContent()
    {
        base.UpdateContent();
        starSetter.setStars(Item.Rating);
    }
}
