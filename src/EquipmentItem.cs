/*
 * An equipment slot in the equipment screen. It shows either the equipped item (sprite, star
 * rating, durability coloured by three levels) or, when empty, the icon for its category. Clicking
 * the slot tells the tutorial manager and switches the screen to equipment selection for that
 * category. Slots from NECKLACE on in the category enum have their durability widgets and badge
 * mirrored horizontally. After each load, tryBlick checks whether a usable unequipped item exists;
 * if so, and unless a pickaxe upgrade is waiting first, it pulses the slot's alpha to point the
 * player at it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;



public class EquipmentItem : GuiElementWithContent
{
    /// <summary>
    /// Indexed by the slot's Category cast to int when the slot is empty, so the order must match
    /// the category enum.
    /// </summary>
    public static string[] equipmentIcons = new[] { "menu-ico-equipment", "menu-filther-pickaxes", "menu-filther-clothes", "menu-filther-necklaces", "menu-filther-rings", "menu-filther-lanterns" };
    public StarSetter starSetter;
    public UISprite ItemSprite;
    public UILabel Durability;
    public Collider ButtonCollider;
    public InventoryItemEquipment ChosenEquipment;
    public EquipmentInventory.CATEGORIES Category;
    public UILabel categoryName;
    public GameObject durabilityContainer;
    public UISprite durabilityBG;
    public UISprite durabilityIco;
    public GameObject freeText;
    public ShowHideItem badge;
    /// <summary>
    /// A count of 0 hides the badge; any other value shows it with that number.
    /// </summary>
    public void showBadge(int num)
    {
        if (num == 0)
        {
            this.badge.hide();
        }
        else
        {
            this.badge.show(false, num, 0f);
        }
    }

    TweenAlpha bgTween;
    TweenAlpha itemTween;
    public bool canBlick = false;
    public Color normalColor = Color.white;
    public Color warningColor = Color.red;
    public Color criticalColor = Color.red;

    protected override void Awake()
    {
        base.Awake();
        this.categoryName.text = EquipmentSelectionScreen.GetName(this.Category);
        this.name = "Slot_" + this.Category.ToString();
        UIEventListener.Get(this.ButtonCollider.gameObject).onClick += delegate (GameObject go)
        {
            InGameSerializedSingleton<TutorialProgressManager>.Instance.equipmentSlotClicked(this.Category);
            EquipmentSwitchingContainer.Instance.SwitchToGui(EquipmentSwitchingContainer.Instance.EquipmentSelection, new object[]
            {
                Category
            });

        };
        // Relies on the enum order: this slot and every category declared after NECKLACE get the
        // container, durability icon, label and badge positions flipped in x, plus a flipped
        // background scale.
        if (this.Category >= EquipmentInventory.CATEGORIES.NECKLACE)
        {
            Vector3 localPosition = this.durabilityContainer.transform.localPosition;
            localPosition.x = -localPosition.x;
            this.durabilityContainer.transform.localPosition = localPosition;
            localPosition = this.durabilityBG.cachedTransform.localScale;
            localPosition.x = -localPosition.x;
            this.durabilityBG.cachedTransform.localScale = localPosition;
            localPosition = this.durabilityIco.cachedTransform.localPosition;
            localPosition.x = -localPosition.x;
            this.durabilityIco.cachedTransform.localPosition = localPosition;
            localPosition = this.Durability.cachedTransform.localPosition;
            localPosition.x = -localPosition.x;
            this.Durability.cachedTransform.localPosition = localPosition;
            localPosition = ((Component)this.badge).transform.localPosition;
            localPosition.x = -localPosition.x;
            ((Component)this.badge).transform.localPosition = localPosition;
        }
    }

    public override void LoadFromContent(object loadContent)
    {

        // Null means an empty slot: the durability box is hidden, stars are cleared and the
        // category icon is used instead of an item sprite.
        this.durabilityContainer.SetActive(loadContent != null);
        if (loadContent == null)
        {
            this.starSetter.setStars(0);
            FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(this.ItemSprite, EquipmentItem.equipmentIcons[(int)this.Category], 1);
            this.tryBlick();
            return;
        }
        base.LoadFromContent(loadContent);
        this.freeText.SetActive(false);
        EquipmentItemData equipmentItemData = loadContent as EquipmentItemData;
        FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(this.ItemSprite, equipmentItemData.SpriteName, EquipmentInventory.spriteScale[(int)equipmentItemData.Category]);
        this.starSetter.setStars(equipmentItemData.Rating);
        this.Durability.text = equipmentItemData.Durability.ToString();
        // Durability above 5 uses normalColor, 4 or 5 uses warningColor, and 3 or lower uses
        // criticalColor. Label and icon stay white in every case.
        if (equipmentItemData.Durability > 5)
        {
            this.durabilityBG.color = normalColor;
            this.Durability.color = Color.white;
            this.durabilityIco.color = Color.white;
        }
        else if (equipmentItemData.Durability > 3)
        {
            this.durabilityBG.color = warningColor;
            this.Durability.color = Color.white;
            this.durabilityIco.color = Color.white;
        }
        else
        {
            this.durabilityBG.color = criticalColor;
            this.Durability.color = Color.white;
            this.durabilityIco.color = Color.white;
        }
        this.tryBlick();
        
    }


    /// <summary>
    /// Only runs its search when the tutorial allows slot blinking. A candidate is an item in this
    /// category that is not the equipped one, has skillSumWithoutEffects above 0 and a LevelLimit
    /// at or below the current level. The loop stops at the first match.
    /// </summary>
    private void tryBlick()
    {
        this.canBlick = false;
        if (InGameSerializedSingleton<TutorialProgressManager>.Instance.canBlickSlotItem) {
            List<EquipmentItemData> equipmentListWithoutInUse = EquipmentInventory.Instance.GetEquipmentInCategory(this.Category);
            for (int i = 0; i < equipmentListWithoutInUse.Count && !this.canBlick; i++) {
                this.canBlick = EquipmentInventory.Instance.GetEquippedItem(this.Category) != equipmentListWithoutInUse[i] && equipmentListWithoutInUse[i].skillSumWithoutEffects > 0 && equipmentListWithoutInUse[i].LevelLimit <= InGameSerializedSingleton<LevelManager>.Instance.CurrentLevel;
            }
            // For any slot other than the pickaxe one, a pickaxe candidate that meets the same
            // test turns the blink off, so only the pickaxe slot blinks while one exists.
            if (this.canBlick && this.Category != EquipmentInventory.CATEGORIES.PICKAXE) {
                List<EquipmentItemData> pickaxes = EquipmentInventory.Instance.GetEquipmentInCategory(EquipmentInventory.CATEGORIES.PICKAXE);
                for (int j = 0; j < pickaxes.Count && this.canBlick; j++) {
                    this.canBlick = !(EquipmentInventory.Instance.GetEquippedItem(EquipmentInventory.CATEGORIES.PICKAXE) != pickaxes[j] && pickaxes[j].skillSumWithoutEffects > 0 && pickaxes[j].LevelLimit <= InGameSerializedSingleton<LevelManager>.Instance.CurrentLevel);
                }
            }
        }
        if (this.canBlick) {
            // Each tween fades from alpha 1 to 0 over 0.5 s and ping-pongs, so the background and
            // the item sprite pulse together.
            this.bgTween = TweenAlpha.Begin(this._UISpriteBackground.gameObject, 0.5f, 0, 0);
            this.bgTween.from = 1;
            this.bgTween.alpha = 1;
            this.bgTween.style = UITweener.Style.PingPong;
            this.itemTween = TweenAlpha.Begin(this.ItemSprite.gameObject, 0.5f, 0, 0);
            this.itemTween.from = 1;
            this.itemTween.alpha = 1;
            this.itemTween.style = UITweener.Style.PingPong;
        } else {
            // The tweens are kept from an earlier blink and are stopped here, reset by
            // setBeforStartAndDisable, when blinking is no longer wanted.
            if (this.bgTween != null) {
                this.bgTween.setBeforStartAndDisable();
            }
            if (this.itemTween != null) {
                this.itemTween.setBeforStartAndDisable();
            }
        }
    }
}
