/*
 * Base view for an item given either as an InventoryItem or as a string key into the special
 * inventory. LoadFromContent fills sprite, name, description and stars from whichever it is, and
 * the counter reads the amount from the special inventory for keys, the equipment inventory for
 * equipment, and the item inventory otherwise. While shown, the view listens to the special
 * inventory's amount event for keys and the item inventory's event otherwise, updating its counter
 * when the matching item changes.
 */
using UnityEngine;

public class GuiItem : GuiElementWithContent
{
    /// <summary>
    /// Sprite scale passed to the loader; LoadFromContent overwrites it for typed items.
    /// </summary>
    public float ItemPictureSizeMultiplier = 1f;

    public UISprite _UIItemSprite;
    public UILabel _UILabelCounter;
    public UILabel _UILabelName;
    public UILabel _UILabelDecription;
    public StarSetter starSetter;

    public string formateString = "0";
    public bool canShowCount = false;
    /// <summary>
    /// Set from the loaded content; null when the content is a string key or nothing.
    /// </summary>
    public InventoryItem TypedContent;

    /// <summary>
    /// These four properties fall back to shared stub widgets from GuiManager when no field is
    /// assigned, so code can write to them without null checks.
    /// </summary>
    public UISprite UIItemSprite
    {
        get
        {
            return _UIItemSprite == null ? FunSingleton<GuiManager>.Instance.StubSprite : _UIItemSprite;
        }
    }

    public UILabel UILabelCounter
    {
        get
        {
            return _UILabelCounter == null ? FunSingleton<GuiManager>.Instance.StubLabel : _UILabelCounter;
        }
    }

    public UILabel UILabelName
    {
        get
        {
            return _UILabelName == null ? FunSingleton<GuiManager>.Instance.StubLabel : _UILabelName;
        }
    }

    public UILabel UILabelDescription
    {
        get
        {
            return _UILabelDecription == null ? FunSingleton<GuiManager>.Instance.StubLabel : _UILabelDecription;
        }
    }

    protected override void Awake()
    {
        base.Awake();
    }

    protected virtual void OnItemAmountChanged( string itemChanged, int actualAmount, int change )
    {
        // Matches either the typed item's name or the string key; && binds tighter than ||, so
        // each side is tested on its own.
        if (TypedContent != null && (TypedContent).name.Equals(itemChanged) || ElementContent is string && ElementContent.Equals(itemChanged))
        {
            OnThisItemAmountChanged( actualAmount, change );
        }


    }

    protected virtual void OnThisItemAmountChanged(int actualAmount, int change)
    {
        UpdateAmountTo(actualAmount);
    }

    public void UpdateAmountTo( int newAmount )
    {
        UILabelCounter.text = newAmount.ToString(formateString);
    }

    /// <summary>
    /// Needs either a typed item or a string key; UpdateAmountByInventory checks that before
    /// calling. Equipment is counted by base name in the equipment inventory.
    /// </summary>
    public int RepresentedItemAmount()
    {
        if (TypedContent == null && ElementContent is string)
        {
            return SpecialInvetory.Instance.GetAmount(ElementContent as string);
        }

        if(TypedContent.IsEquipment)
        {
            return EquipmentInventory.Instance.getCountItemWithBaseName((TypedContent).name);
        }
        else
        {
            return InventoryOfItems.Instance.GetAmount((TypedContent).name);
        }

    }


    public virtual void UpdateAmountByInventory()
    {
        bool defineBySpecialInventory = ElementContent is string;

        if (TypedContent == null && !defineBySpecialInventory)
        {
            UILabelCounter.enabled = false;
            return;
        }

        // The counter is visible only when canShowCount is set and the content is a string key or
        // a non-equipment item; its text is updated either way.
        UILabelCounter.enabled = (defineBySpecialInventory || !TypedContent.IsEquipment) && canShowCount;

        UpdateAmountTo(RepresentedItemAmount());

    }

    public override void ShowStarted()
    {
        base.ShowStarted();

        UpdateAmountByInventory();

        // Subscribes to the inventory matching the content; HideStarted uses the same test so the
        // handler is removed from the same event it was added to.
        if (TypedContent == null && ElementContent is string)
        {
            SpecialInvetory.Instance.OnItemAmountChanged += OnItemAmountChanged;
        }
        else
        {
            InventoryOfItems.Instance.OnItemAmountChanged += OnItemAmountChanged;
        }
        
    }

    public override void HideStarted()
    {
        base.HideStarted();

        if (TypedContent == null && ElementContent is string)
        {
            SpecialInvetory.Instance.OnItemAmountChanged -= OnItemAmountChanged;
        }
        else
        {
            InventoryOfItems.Instance.OnItemAmountChanged -= OnItemAmountChanged;
        }
    }

    public virtual void LoadEmptyItem()
    {
        LoadFromContent(null);
    }

    public override void LoadFromContent(object loadContent)
    {
        base.LoadFromContent(loadContent);

        // Any content that is not an InventoryItem leaves TypedContent null, so string keys are
        // handled in the branch below.
        TypedContent = loadContent as InventoryItem;

        if (TypedContent == null)
        {
            if (ElementContent is string)
            {
                var specInv = ElementContent as string;
                UIItemSprite.enabled = false;
                // A string key serves directly as both sprite name and display name.
                FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(UIItemSprite, specInv, 0.8f);
                UIItemSprite.enabled = true;
                UILabelName.text = specInv;
                UILabelDescription.text = string.Empty;
                if (starSetter != null)
                {
                    starSetter.setStars(0);
                }
            }
            else
            {
                UIItemSprite.enabled = false;
                UILabelName.text = string.Empty;
                UILabelDescription.text = string.Empty;
                if (starSetter != null)
                {
                    starSetter.setStars(0);
                }
            }
        }
        else
        {
            if(TypedContent is InventoryItemEquipment)
            {
                // Equipment uses its category's sprite scale; every other item uses 0.8.
                ItemPictureSizeMultiplier = EquipmentInventory.spriteScale[(int)(TypedContent as InventoryItemEquipment).Category];
            }
            else
            {
                ItemPictureSizeMultiplier = 0.8f;
            }
            UIItemSprite.enabled = false;
            FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(UIItemSprite, TypedContent.SpriteName, ItemPictureSizeMultiplier);
            UIItemSprite.enabled = true;
            UILabelName.text = TypedContent.IngameName;
            UILabelDescription.text = TypedContent.Description;
            if (starSetter != null)
            {
                starSetter.setStars(TypedContent.Rating);
            }
        }


        // The counter is refreshed after loading so it matches the new content.
        UpdateAmountByInventory();
    }

    /// <summary>
    /// Also true for string-key content, since only TypedContent is checked.
    /// </summary>
    public virtual bool ContainsEmptyItem()
    {
        return TypedContent == null;
    }


}
