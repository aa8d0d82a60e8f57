/*
 * Unity and NGUI dialog widgets for a crafting game. DialogManager keeps a list of open IDialog
 * objects. FullInventoryDialog and InputDialog add themselves to it when shown and remove
 * themselves when hidden, and pressing Escape closes the registered dialog with the lowest z.
 * DialogItemHolder compares an item's magic and health against values recorded earlier.
 * DownloadProgressDisplayerd polls download progress every frame. FullInventoryDialog collects
 * callbacks and ingredient entries until one button fires. InputDialog clamps a typed number
 * between limits, and CraftingSlots forwards experiment events to slots by index.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Call setForItem before updateForItem, because setForItem records the baseline stats that the
/// deltas are measured from. Without that call, m and h are 0 and the item's full values are shown
/// as the increase.
/// </summary>
public class DialogItemHolder : MonoBehaviour {
    public GameObject enhanced;
    public UILabel labelName;
    public UILabel magic;
    public UILabel health;
    public GameObject attibutes;
    public UISprite itemSprite;
    public UILabel addLabel;
    public UILabel downLabel;
    /// <summary>
    /// Magic and health recorded by setForItem, used as the baseline in updateForItem.
    /// </summary>
    int m;
    int h;

    /// <summary>
    /// Shows the disenchant result: the flask sprite is moved to x = 80 and the stats panel is
    /// hidden. The count uses a literal plus sign in its format, so 5 is shown as "+5".
    /// </summary>
    public void setDisenchanted(int num) {
        enhanced.SetActive(false);
        Vector3 pos = itemSprite.cachedTransform.localPosition;
        pos.x = 80f;
        itemSprite.cachedTransform.localPosition = pos;
        FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(itemSprite, DialogGui.magicDustFlaskSpriteName, 2F);
        attibutes.SetActive(false);
        labelName.text = Language.Get("Item disenchanted");
        addLabel.enabled = true;
        addLabel.text = num.ToString("'+'0");
        downLabel.enabled = true;
    }

    /// <summary>
    /// Resets the layout that setDisenchanted changed: it hides the add and down labels and moves
    /// the sprite back to x = 0. topName places the name at y = 325 when true and at y = -180 when
    /// false.
    /// </summary>
    public void setForItem(EquipmentItemData item, bool topName = true) {
        addLabel.enabled = false;
        downLabel.enabled = false;
        Vector3 pos = itemSprite.cachedTransform.localPosition;
        pos.x = 0f;
        itemSprite.cachedTransform.localPosition = pos;
        // The scale is 2.5 times a factor looked up by the item's Category cast to int, so every
        // category value must be a valid index into spriteScale.
        FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(itemSprite, item.SpriteName, 2.5f * EquipmentInventory.spriteScale[(int)item.Category]);

        enhanced.SetActive(false);
        attibutes.SetActive(false);
        labelName.text = item.IngameName;
        m = item.myMagic;
        h = item.myHealth;

        Vector3 labelPos = labelName.cachedTransform.localPosition;
        labelPos.y = topName ? 325f : -180f;
        labelName.cachedTransform.localPosition = labelPos;
    }

    /// <summary>
    /// The deltas are formatted with "+0;-0;0", so 3 becomes "+3", -2 becomes "-2" and 0 becomes
    /// "0". The enhanced marker depends on the sum of both deltas. For example, magic +3 and health
    /// -1 add up to 2 and show it, while +1 and -1 add up to 0 and hide both the marker and the
    /// attribute panel.
    /// </summary>
    public void updateForItem(EquipmentItemData item) {
        int newM = item.myMagic - m;
        int newH = item.myHealth - h;
        bool hasIncrease = newM + newH > 0;

        magic.text = newM.ToString("+0;-0;0");
        health.text = newH.ToString("+0;-0;0");
        attibutes.SetActive(hasIncrease);
        enhanced.SetActive(hasIncrease);
        labelName.text = item.IngameName;
    }
}

/// <summary>
/// Tracks the dialogs that are currently open so that Escape can close the topmost one.
/// </summary>
public class DialogManager : MonoBehaviour {
    public List<IDialog> openDialogs = new List<IDialog>();

    /// <summary>
    /// Escape is ignored while any GUI is still showing up or hiding. Otherwise the dialog with the
    /// smallest world z is picked. Because the comparison is strict, the first one in the list wins
    /// a tie. An empty list closes nothing.
    /// </summary>
    void Update() {
        if (Input.GetKeyDown(KeyCode.Escape)
            && FunSingleton<GuiManager>.Instance.ShowingUpGuis.Count == 0
            && FunSingleton<GuiManager>.Instance.HidingGuis.Count == 0) {
            IDialog toClose = null;
            float dist = float.MaxValue;
            foreach (IDialog active in openDialogs) {
                if (active.transform.position.z < dist) {
                    dist = active.transform.position.z;
                    toClose = active;
                }
            }
            if (toClose != null) {
                // DoClose is called after the loop has finished, so it can call RegisterHide and
                // remove this dialog from openDialogs without breaking the enumeration.
                toClose.DoClose();
            }
        }
    }

    /// <summary>
    /// A dialog that is already registered is not added a second time; the duplicate is only
    /// logged.
    /// </summary>
    public void RegisterOpen(IDialog dialog) {
        if (!openDialogs.Contains(dialog)) {
            openDialogs.Add(dialog);
        }
        else {
            Debug.Log(string.Format("DialogManager.RegisterOpen - dialog {0} already registered!", dialog.gameObject.name));
        }
    }

    /// <summary>
    /// Removing a dialog that is not in the list changes nothing and only writes a log entry.
    /// </summary>
    public void RegisterHide(IDialog dialog) {
        if (openDialogs.Contains(dialog)) {
            openDialogs.Remove(dialog);
        }
        else {
            Debug.Log(string.Format("DialogManager.RegisterClose - dialog {0} was already closed or never opened!", dialog.gameObject.name));
        }
    }
}

/// <summary>
/// Has two modes. A non-null bundleToShow means bundle mode; otherwise mineToShow selects a world
/// whose texture loading is tracked. Update refreshes the filler sprite every frame while the
/// component is enabled.
/// </summary>
public class DownloadProgressDisplayerd : MonoBehaviour {
    ResourcesManager.BundlesToLoad bundleToShow = null;
    DataForMine.MineBG mineToShow;
    public GameObject progresContent;
    public GameObject fullContent;
    public UISprite filler;
    public UILabel finishedLabel;
    TweenPosition tp;
    TweenScale ts;
    /// <summary>
    /// Records whether this displayer turned on DialogBG, so the background is shown once per show
    /// and hidden only by the displayer that showed it.
    /// </summary>
    bool bgShowed = false;

    /// <summary>
    /// Worlds at or above NUMBER_OF_WORLDS are ignored. Clearing bundleToShow makes Update take the
    /// world branch.
    /// </summary>
    public void showForWorld(DataForMine.MineBG mine, Vector3 middlePos) {
        if ((int)mine >= (int)DataForMine.MineBG.NUMBER_OF_WORLDS) {
            return;
        }

        mineToShow = mine;
        bundleToShow = null;
        realShow(middlePos);
    }

    /// <summary>
    /// A null bundle is ignored. mineToShow is left as it was, but Update checks the bundle first,
    /// so it has no effect.
    /// </summary>
    public void showForBundle(ResourcesManager.BundlesToLoad bundle, Vector3 middlePos) {
        if (bundle == null) {
            return;
        }

        bundleToShow = bundle;
        realShow(middlePos);
    }

    /// <summary>
    /// Enables the component so that Update runs. It also disables any position tween started by
    /// hide(), so that tween stops moving the object.
    /// </summary>
    void realShow(Vector3 middlePos) {
        enabled = true;
        if (tp != null) {
            tp.enabled = false;
        }
        // A z of 0 leaves the current position alone and skips both the pop-in and the background.
        // Any other z places the object, scales it from 0.0001 up to 1 over 0.25 s, and shows the
        // background at middlePos.z plus the parent's local z.
        if (middlePos.z != 0f) {
            transform.localPosition = middlePos;
            transform.localScale = Vector3.one * 0.0001f;
            ts = TweenScale.Begin(gameObject, 0.25f, Vector3.one, 0);
            if (!bgShowed) {
                DialogBG.instance.showForZ(middlePos.z + transform.parent.localPosition.z);
                bgShowed = true;
            }
        }
        // The filler starts empty on every show.
        filler.fillAmount = 0f;
        gameObject.SetActive(true);
    }

    /// <summary>
    /// In world mode, a progress value below 0 or above 150 leaves the filler unchanged for that
    /// frame. A world index that is out of range disables the component. In bundle mode, the filler
    /// is updated only while loadinInProgress is non-zero.
    /// </summary>
    void Update() {
        if (bundleToShow == null) {
            if ((int)mineToShow < (int)DataForMine.MineBG.NUMBER_OF_WORLDS) {
                float downProgress = ResourcesManager.Instance.checkTextureLoading(mineToShow, false);
                if (downProgress < 0 || downProgress > 150) {
                    return;
                }

                filler.fillAmount = downProgress;
            }
            else {
                enabled = false;
            }
            return;
        }
        if (bundleToShow.loadinInProgress != 0) {
            filler.fillAmount = bundleToShow.downloadingStatus;
        }
    }

    /// <summary>
    /// Slides the object 4000 units down over 0.25 s. When the tween finishes, the object is
    /// deactivated and the background is hidden if this displayer showed it.
    /// </summary>
    public void hide() {
        Vector3 position = transform.localPosition;
        position.y -= 4000f;
        tp = TweenPosition.Begin(gameObject, 0.25f, position, 0);
        tp.onFinished = delegate(UITweener tw) {
            gameObject.SetActive(false);
            if (bgShowed) {
                DialogBG.instance.hide();
                bgShowed = false;
            }
        };
    }
}

/// <summary>
/// Each show method adds its callbacks to bought and dissmised with +=, so repeated calls before a
/// hide build up. hide() clears them, together with the ingredients.
/// </summary>
public class FullInventoryDialog : GuiContentHandler, IDialog {
    static FullInventoryDialog _instance;
    public UILabel cost;
    public UILabel message;
    public UILabel title;
    public UILabel tabText;
    public GameObject buy;
    public GameObject dissmis;
    public GameObject no;
    public GameObject die;
    public System.Action bought;
    public System.Action dissmised;
    public UITableWithPooledContent downTable;
    public UISprite bg1;
    public UISprite bg2;
    public GameObject downTab;
    public List<TakenItemElementContent> ingredients = new List<TakenItemElementContent>();
    public UILabel hintText;
    int mult;

    /// <summary>
    /// Finds the scene instance on first access and caches it. OnDestroy clears the cache.
    /// </summary>
    public static FullInventoryDialog instance {
        get {
            if (_instance == null) {
                _instance = (FullInventoryDialog)Object.FindObjectOfType(typeof(FullInventoryDialog));
            }

            return _instance;
        }
    }
    public TextSizeChanger expandText;

    /// <summary>
    /// The dialog starts inactive at z = -295. The buy button runs the callback only if
    /// addSlotsAndPay succeeds for the current mult. The callback is copied before hide(), because
    /// hide() sets bought to null.
    /// </summary>
    protected override void Awake() {
        base.Awake();
        gameObject.SetActive(false);
        transform.localPosition = new Vector3(0f, 0f, -295f);
        _instance = this;
        UIEventListener.Get(buy).onClick += delegate(GameObject o) {
            if (InGameSerializedSingleton<InventoryControler>.Instance.addSlotsAndPay(mult)) {
                System.Action accCallback = bought;
                hide();
                if (accCallback != null) {
                    accCallback();
                }
            }
        };
        UIEventListener.Get(dissmis).onClick += dismissClick;
        UIEventListener.Get(no).onClick += dismissClick;
        // The die button runs bought without paying anything. showForGiveUp stores its confirm
        // action in bought, so this is the give-up confirmation.
        UIEventListener.Get(die).onClick += delegate(GameObject go) {
            System.Action accCallback = bought;
            hide();
            if (accCallback != null) {
                accCallback();
            }
        };
    }

    public void DoClose() {
        dismissClick(null);
    }

    void OnDestroy() {
        _instance = null;
    }

    /// <summary>
    /// Registers with DialogManager so Escape can reach DoClose. The cost label copies the scale
    /// that expandText applies to its own label.
    /// </summary>
    void show() {

        FunSingleton<GuiManager>.Instance.dialogManager.RegisterOpen(this);

        gameObject.SetActive(true);
        expandText.Start();
        cost.cachedTransform.localScale = expandText.labelToChange.cachedTransform.localScale;
    }

    /// <summary>
    /// Clears the ingredients and both callbacks, so the next show starts with an empty table and
    /// no leftover actions.
    /// </summary>
    void hide() {
        ingredients.Clear();
        bought = null;
        dissmised = null;
        downTable.Hide();
        gameObject.SetActive(false);

        FunSingleton<GuiManager>.Instance.dialogManager.RegisterHide(this);
    }

    /// <summary>
    /// true shows buy and dismiss for the inventory-expand offer; false shows no and die for the
    /// give-up question.
    /// </summary>
    void showForExpand(bool expand) {
        buy.SetActive(expand);
        dissmis.SetActive(expand);
        no.SetActive(!expand);
        die.SetActive(!expand);
    }

    /// <summary>
    /// Returns a new list with the current ingredients as objects, in their present order.
    /// </summary>
    public override List<object> GetContentToBeDisplayed() {
        List<object> ret = new List<object>();
        for (int i = 0; i < ingredients.Count; i++) {
            ret.Add(ingredients[i]);
        }
        return ret;
    }

    /// <summary>
    /// Entries whose inventoryItem name is already present add their TakenCount to the existing
    /// entry; new names are appended as the given object. mult rounds the number of distinct
    /// entries up to tens: 1 to 10 gives 1, 11 gives 2, and 0 gives 0.
    /// </summary>
    public void showOrAddItems(List<TakenItemElementContent> items, System.Action added, System.Action notAdded) {
        for (int i = 0; i < items.Count; i++) {
            int oldItemId = ingredients.FindIndex((o) => o.inventoryItem.name == items[i].inventoryItem.name);
            if (oldItemId >= 0) {
                ingredients[oldItemId].TakenCount += items[i].TakenCount;
            }
            else {
                ingredients.Add(items[i]);
            }
        }
        bought += added;
        dissmised += notAdded;
        int num = ingredients.Count;
        mult = (num + 10 - 1) / 10; //div round up
        int medCost = InGameSerializedSingleton<InventoryControler>.Instance.addNextCost(mult);
        cost.text = medCost.ToString();
        title.text = "INVENTORY FULL";
        title.color = DialogGui.yellow;
        // The message gets the entry count and "item" or "items" depending on whether that count
        // is 1.
        message.text = string.Format(Language.Get("inventory_full_ask"), num, ((num == 1) ? Language.Get("item") : Language.Get("items")));
        message.color = DialogGui.yellow;
        bg1.fillAmount = 1f;
        bg2.fillAmount = 0f;
        hintText.gameObject.SetActive(false);
        showForExpand(true);
        tabText.text = "EXPAND_KEEP";
        downTab.SetActive(true);
        show();
        downTable.Show();
    }

    /// <summary>
    /// Offers one expansion step: mult is 1 and the cost is read for that single step. No
    /// ingredient table or hint is shown.
    /// </summary>
    public void showForCollect(System.Action added, System.Action notAdded) {
        bought += added;
        dissmised += notAdded;
        title.text = "INVENTORY FULL";
        title.color = DialogGui.yellow;
        message.text = string.Format(Language.Get("inventory_full_collect"), 10);
        message.color = DialogGui.yellow;
        mult = 1;
        cost.text = InGameSerializedSingleton<InventoryControler>.Instance.addNextCost(1).ToString();
        downTab.SetActive(false);
        bg1.fillAmount = 0.5f;
        bg2.fillAmount = 0.25f;
        hintText.gameObject.SetActive(false);
        showForExpand(true);
        show();
    }

    /// <summary>
    /// Same as showForCollect, with a different message and a visible hint line.
    /// </summary>
    public void showForBuy(System.Action added, System.Action notAdded) {
        bought += added;
        dissmised += notAdded;
        title.text = "INVENTORY FULL";
        title.color = DialogGui.yellow;
        message.text = string.Format(Language.Get("inventory_full_buy"), 10);
        message.color = DialogGui.yellow;
        mult = 1;
        cost.text = InGameSerializedSingleton<InventoryControler>.Instance.addNextCost(1).ToString();
        downTab.SetActive(false);
        bg1.fillAmount = 0.5f;
        bg2.fillAmount = 0.25f;
        hintText.gameObject.SetActive(true);
        hintText.text = "inventory_full_buy_hint";
        showForExpand(true);
        show();
    }

    /// <summary>
    /// Same as showForBuy, with the treasure message and hint.
    /// </summary>
    public void addTreasure(System.Action added, System.Action notAdded) {
        bought += added;
        dissmised += notAdded;
        title.text = "INVENTORY FULL";
        title.color = DialogGui.yellow;
        message.text = string.Format(Language.Get("inventory_full_treasure"), 10);
        message.color = DialogGui.yellow;
        mult = 1;
        cost.text = InGameSerializedSingleton<InventoryControler>.Instance.addNextCost(1).ToString();
        downTab.SetActive(false);
        bg1.fillAmount = 0.5f;
        bg2.fillAmount = 0.25f;
        hintText.gameObject.SetActive(true);
        hintText.text = "inventory_full_treasure_hint";
        showForExpand(true);
        show();
    }

    /// <summary>
    /// confirm is stored in bought, which the die button runs, and decline is stored in dissmised.
    /// Session item names that getItemByName cannot resolve are skipped. The entries are appended
    /// to any ingredients that are already in the list.
    /// </summary>
    public void showForGiveUp(System.Action confirm, System.Action decline) {
        bought += confirm;
        dissmised += decline;

        List<string> names = InventoryOfItems.Instance.GetSessionTakenItems();
        DataForMine md = InGameSerializedSingleton<MineManager>.Instance.selectedMineData;
        for (int i = 0; i < names.Count; i++) {
            InventoryItem item = ResourcesManager.Instance.getItemByName(names[i]);
            if (item != null) {
                ingredients.Add(new TakenItemElementContent(item, InventoryOfItems.Instance.GetAmountInSessionBag(item.name)));
            }
        }

        title.text = "are_you_sure";
        title.color = DialogGui.red;
        // The ingredient table and the longer message appear only for Unlimited mines that have at
        // least one resolved item. Otherwise the panel is half height and the texts are empty.
        bool hasContent = md.mineLimitedType == DataForMine.MineLimitType.Unlimited && ingredients.Count > 0;
        if (hasContent) {
            message.text = Language.Get("are_you_sure2");
            bg1.fillAmount = 1f;
            bg2.fillAmount = 0f;
            tabText.text = "founded_ingredients_giveup";
        }
        else {
            message.text = string.Empty;
            bg1.fillAmount = 0.5f;
            bg2.fillAmount = 0.25f;
            tabText.text = string.Empty;
        }
        message.color = DialogGui.red;
        hintText.gameObject.SetActive(false);
        showForExpand(false);
        downTab.SetActive(hasContent);
        show();
        if (hasContent) {
            downTable.Show();
        }
    }

    /// <summary>
    /// Copies dissmised before hide() clears it, then runs the copy. DoClose uses the same path, so
    /// Escape counts as a decline.
    /// </summary>
    void dismissClick(GameObject go) {
        System.Action cancelCallback = dissmised;
        hide();
        if (cancelCallback != null) {
            cancelCallback();
        }
    }

    /// <summary>
    /// Explicit IDialog members that DialogManager uses for its z comparison and its log messages.
    /// </summary>
    Transform IDialog.transform {
        get {
            return transform;
        }
    }

    GameObject IDialog.gameObject {
        get {
            return gameObject;
        }
    }

}

/// <summary>
/// Has two layouts. showNumberInput uses index 0 or 2 of the size and position tables, and
/// showCountInput uses 1 or 3 and adds a max label and a running price. OK clamps the number to
/// [minLimit, maxLimit] before passing it to the callback.
/// </summary>
public class InputDialog : GuiRoot, IDialog {
    static InputDialog _instance;
    public GameObject okButton;
    public GameObject cancelButton;
    public GameObject xHelper;
    public GameObject line;
    bool changed;

    /// <summary>
    /// bgSizes holds the dialog background (0 for number input, 1 for count input) and then the
    /// input field (2 for number, 3 for count). The stroke uses half the field scale.
    /// </summary>
    static Vector3[] bgSizes = new Vector3[] { new Vector3(1000f, 904f, 1f), new Vector3(1000f, 1004f, 1f), new Vector3(700f, 120f, 1f), new Vector3(460f, 120f, 1f) };
    static Vector3[] buttonPos = new Vector3[] { new Vector3(0, 80f, 0f), new Vector3(0, -60f, 0f) };
    static Vector3[] numPos = new Vector3[]{new Vector3(0f, 0f, -1f), new Vector3(120f, 0f, -1f)};
    System.Action<int> numCallback;
    TouchScreenKeyboard keyboard;
    public UILabel titleText;
    public UILabel setText;
    public UILabel buttonText;
    public UILabel maxLabel;
    public UILabel costLabel;
    public UISprite currencySprite;
    public GameObject maxAndAmount;
    public GameObject priceObject;
    public Transform bg;
    public Transform buttonTrans;
    public Transform inputBG;
    public Transform inputStroke;

    /// <summary>
    /// minLimit starts at 0 and maxLimit at 20 until a show method sets them.
    /// </summary>
    int minLimit, maxLimit = 20;
    int perPieceCost;
    float yMove;

    /// <summary>
    /// Logs an error if no instance can be found and returns null in that case.
    /// </summary>
    public static InputDialog Instance {
        get {
            if (_instance == null) {
                _instance = (InputDialog)Object.FindObjectOfType(typeof(InputDialog));
            }

            if (_instance == null) {
                Debug.LogError("error, no dialog gui in scene");
            }

            return _instance;
        }
    }

    protected override void Awake() {
        base.Awake();
        _instance = this;
        // Handlers are assigned with = rather than +=, so they replace anything that was attached
        // earlier.
        UIEventListener.Get(cancelButton).onClick = closeDialog;
        // If the keyboard is active, a press on the X only closes the keyboard; a later press
        // closes the dialog.
        UIEventListener.Get(xHelper).onClick = delegate(GameObject o) {
            if (keyboard != null && keyboard.active) {
                keyboard.active = false;
            }
            else {
                closeDialog(o);
            }
        };
        // Toggles the number pad. It opens with the last seen text, and reopening uses different
        // autocorrection and multiline flags from the first open.
        UIEventListener.Get(line).onClick = delegate(GameObject o) {
            if (keyboard != null) {
                if (keyboard.active) {
                    keyboard.active = false;
                }
                else {
                    keyboard = TouchScreenKeyboard.Open(last, TouchScreenKeyboardType.NumberPad, true, true, false, false, "0");
                }
            }
            else {
                keyboard = TouchScreenKeyboard.Open(last, TouchScreenKeyboardType.NumberPad, false, false, false, false, "0");
            }
        };
        // If the text was never edited, the displayed label text is used. Text that does not parse
        // becomes minLimit, and other values are clamped. For example, with min 1 and max 20, "35"
        // becomes 20 and "0" becomes 1. The keyboard is closed before Hide.
        UIEventListener.Get(okButton).onClick = delegate(GameObject o) {
            if (keyboard != null) {
                int num = 0;
                if (!changed) {
                    keyboard.text = setText.text;
                }
                if (!int.TryParse(keyboard.text, out num)) {
                    num = minLimit;
                }
                else {
                    if (num < minLimit) {
                        num = minLimit;
                        keyboard.text = num.ToString();
                    }
                    if (num > maxLimit) {
                        num = maxLimit;
                        keyboard.text = num.ToString();
                    }
                }
                if (numCallback != null) {
                    numCallback(num);
                }
                keyboard.active = false;
                keyboard = null;
                Hide();
            }
            else {
                // Without a keyboard, the label text is parsed and clamped with the same rules.
                int num = 0;
                if (!int.TryParse(setText.text, out num)) {
                    num = minLimit;
                }
                else {
                    if (num < minLimit) {
                        num = minLimit;
                    }
                    if (num > maxLimit) {
                        num = maxLimit;
                    }
                }
                if (numCallback != null) {
                    numCallback(num);
                }
                Hide();
            }
        };
    }

    /// <summary>
    /// The dialog registers only after the show animation ends, and unregisters when hiding starts.
    /// Escape therefore cannot target it mid-transition.
    /// </summary>
    public override void ShowFinished() {
        FunSingleton<GuiManager>.Instance.dialogManager.RegisterOpen(this);
        base.ShowFinished();
    }

    public override void HideStarted() {
        DialogBG.instance.hide();
        FunSingleton<GuiManager>.Instance.dialogManager.RegisterHide(this);
        base.HideStarted();
    }

    public void DoClose() {
        closeDialog(null);
    }

    void OnDestroy() {
        _instance = null;
    }

    void closeDialog(GameObject go) {
        if (keyboard != null) {
            keyboard.active = false;
            keyboard = null;
        }
        Hide();
    }

    /// <summary>
    /// Does nothing while the dialog is already shown. The price equals cost times the starting
    /// number; for example, cost 5 and base 3 give 15. The max label formats max with the localized
    /// max_X format string.
    /// </summary>
    public void showCountInput(System.Action<int> numberCallback, int baseNum, int min, int max, int cost, string title, string button, string currencyItem) {
        if (IsShowed) {
            return;
        }

        perPieceCost = cost;
        TouchScreenKeyboard.hideInput = true;
        numCallback = numberCallback;
        last = baseNum.ToString();
        setText.text = last;
        titleText.text = title;
        buttonText.text = button;
        minLimit = min;
        maxLimit = max;
        bg.localScale = bgSizes[1];
        buttonTrans.localPosition = buttonPos[1];
        maxAndAmount.SetActive(true);
        priceObject.SetActive(true);
        costLabel.text = (perPieceCost * baseNum).ToString();
        maxLabel.text = max.ToString(Language.Get("max_X"));
        FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(currencySprite, currencyItem, 0.45f);
        setText.cachedTransform.localPosition = numPos[1];
        inputBG.localScale = bgSizes[3];
        inputStroke.localScale = bgSizes[3] * 0.5f;
        // Raises the dialog by 80 units; ShowStarted applies this offset.
        yMove = 80f;
        Show();
    }

    public void showNumberInput(System.Action<int> numberCallback, int baseNum, string toDisplay, int min, int max, string button) {
        if (IsShowed) {
            return;
        }
        TouchScreenKeyboard.hideInput = true;
        numCallback = numberCallback;
        last = baseNum.ToString();
        setText.text = last;
        titleText.text = toDisplay;
        buttonText.text = button;
        minLimit = min;
        maxLimit = max;
        bg.localScale = bgSizes[0];
        buttonTrans.localPosition = buttonPos[0];
        maxAndAmount.SetActive(false);
        priceObject.SetActive(false);
        setText.cachedTransform.localPosition = numPos[0];
        inputBG.localScale = bgSizes[2];
        inputStroke.localScale = bgSizes[2] * 0.5f;
        yMove = 0f;
        Show();
    }

    /// <summary>
    /// Moves the dialog 10 units down in z and by yMove in y, then shows the background at that z.
    /// A keyboard left from an earlier show is deactivated.
    /// </summary>
    public override void ShowStarted() {
        base.ShowStarted();
        changed = false;
        if (keyboard != null) {
            keyboard.active = false;
        }
        Vector3 position = transform.localPosition;
        position.z -= 10f;
        position.y += yMove;
        transform.localPosition = position;
        DialogBG.instance.showForZ(position.z);
    }

    /// <summary>
    /// The most recent keyboard text seen by Update. It is also the initial text when the keyboard
    /// is opened.
    /// </summary>
    string last = "0";

    /// <summary>
    /// Work is done only on frames where the keyboard text differs from last; the equal flag is
    /// true only in that case. Text that does not parse shows minLimit in grey, while empty text
    /// stays empty. A clamp rewrites the keyboard text, and the next frame sees that as another
    /// change and settles. For example, with max 20, "35" becomes "20" in one frame and stays
    /// unchanged in the next.
    /// </summary>
    void Update() {
        if (!IsShowed || keyboard == null) return;
        int num = 0;
        bool equal = false;
        if (keyboard.text != last) {
            changed = true;
            equal = true;
            last = keyboard.text;
        }
        if (!equal) return;

        if (changed) {
            if (!int.TryParse(keyboard.text, out num)) {
                num = minLimit;
                if (keyboard.text != string.Empty) {
                    keyboard.text = num.ToString();
                }
            }
            else {
                if (num < minLimit) {
                    num = minLimit;
                    keyboard.text = num.ToString();
                }
                if (num > maxLimit) {
                    num = maxLimit;
                    keyboard.text = num.ToString();
                }
            }
            setText.text = num.ToString();
            if (keyboard.text != string.Empty) {
                setText.color = Color.black;
            }
            else {
                setText.color = ClanNameInserter.lightGrey;
            }
            // The price follows the clamped number, not the raw text.
            costLabel.text = (perPieceCost * num).ToString();
        }
        else {
            setText.color = ClanNameInserter.lightGrey;
        }
    }

    /// <summary>
    /// Explicit IDialog members that expose this component's transform and gameObject.
    /// </summary>
    Transform IDialog.transform {
        get {
            return transform;
        }
    }

    GameObject IDialog.gameObject {
        get {
            return base.gameObject;
        }
    }

}

/// <summary>
/// init runs once, guarded by initialized. It gives each slot its array index as myId and
/// subscribes to the experiment events. Every slot index those events pass must be valid for Slots.
/// </summary>
public class CraftingSlots : GuiAreaComposed {
    public GuiCraftingSlot[] Slots;
    bool initialized = false;
    public UIGrid grid;
    public GuiScreen_TreasureChestItemFound foundScreen;

    void init() {
        if (initialized)
            return;

        for (int i = 0; i < Slots.Length; ++i) {
            Slots[i].myId = i;
            Slots[i].InitialiseObject();
        }

        // Because of the guard, these handlers are added only once, even though both
        // InitialiseObject and startShow call init.
        InGameSerializedSingleton<ExperimentProgressManager>.Instance.someExperimentStart += handleExperimentStart;
        InGameSerializedSingleton<ExperimentProgressManager>.Instance.someExperimentAccepted += handleExperimentAccept;
        InGameSerializedSingleton<ExperimentProgressManager>.Instance.someExperimentFinish += handleExperimentFinish;
        initialized = true;
    }

    public override void InitialiseObject() {
        base.InitialiseObject();

        init();
    }

    /// <summary>
    /// The slot index from the event is used directly as the array index.
    /// </summary>
    public void handleExperimentFinish(int slot) {
        Slots[slot].HandleFinish();
    }

    /// <summary>
    /// Loads the experiment with true, while startShow loads with false. The grid is repositioned
    /// afterwards so the layout follows the slot's new content.
    /// </summary>
    public void handleExperimentStart(int slot) {
		Slots[slot].LoadExperiment(true);
        grid.Reposition();
    }

    public void handleExperimentAccept(int slot) {
        Slots[slot].HandleAccepted();
		grid.Reposition();
    }

    /// <summary>
    /// Selects only the slot at index; -1 or any other value outside the array deselects all of
    /// them.
    /// </summary>
    public void reselect(int index) {
        for (int i = 0; i < Slots.Length; ++i) {
            Slots[i].setSelect(i == index);
        }
    }

    /// <summary>
    /// Calls init first, so it also works when InitialiseObject has not run yet. It then reloads
    /// every slot, clears the selection and lays out the grid.
    /// </summary>
    public void startShow() {
        init();

        for (int i = 0; i < Slots.Length; i++) {
            Slots[i].LoadExperiment(false);
        }
        reselect(-1);
        grid.Reposition();
    }

}
