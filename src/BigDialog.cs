/*
 * Drives one reusable NGUI dialog that switches between many modes: enhancing or disenchanting an
 * item, the disenchant result, listing an item on the online market or gifting it, received gifts,
 * market results, bought items, login prompts when offline, energy refill, a timed coin-tapping
 * bonus, a character unlock, a rate prompt, a completion message and a generic special action.
 * Each public show method calls Show, then setSize to stretch the background and move widgets
 * around its new height, then switches widgets on or off and attaches that mode's click handlers.
 * setSize records base positions. When hiding ends, resetAll puts those positions back, detaches
 * every mode's handlers and clears the shown item, so the next show method starts from the same
 * base state.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

/// <summary>
/// Implements IDialog so the dialog manager can record it as open or hidden; the explicit members
/// at the end of the class return the component's own transform and gameObject.
/// </summary>
public class BigDialog : GuiRoot, IDialog
{
    /// <summary>
    /// Number of diamonds that rateApp grants; it is also filled into the rate description and the
    /// rate button label.
    /// </summary>
    public const int rateAppReward = 5;

    /// <summary>
    /// Awake wires both close targets to hideEvent; the market and gift modes swap that handler out
    /// and unsetFromMarket puts it back.
    /// </summary>
    public GameObject xButton;
    public GameObject xButtonHelper;
    public GameObject button1;
    public GameObject button2;
    /// <summary>
    /// Only the enhance/disenchant view turns this hint on.
    /// </summary>
    public GameObject downHint;
    public GameObject topCount;
    /// <summary>
    /// Shows the player's current magic dust amount, formatted with thousands separators in the
    /// active culture.
    /// </summary>
    public UILabel topNum;
    public DialogItemHolder mainItem;
    /// <summary>
    /// The background's localScale.y is the dialog height; setSize reads and writes it, and
    /// updateContentForRefill compares against it.
    /// </summary>
    public Transform bg;
    /// <summary>
    /// Together with title, image, lines, main text, x and main, moves opposite to the bottom group
    /// (down, b1, hint, b2) in setSize, so that growing the background pushes the two groups apart.
    /// </summary>
    public Transform top;
    public Transform x;
    public Transform down;
    public Transform main;
    public Transform b1;
    public Transform b2;

    public UISprite button2BG;
    public UILabel button2Label;

    /// <summary>
    /// Disabling a collider makes its button an inert display row; setOffreFinish and
    /// showItemFromMarket rely on this.
    /// </summary>
    public BoxCollider button1Collider;
    public BoxCollider button2Collider;

    /// <summary>
    /// Widgets of the timed coin-tap bonus; they are visible only between showTrap and closeTrap.
    /// </summary>
    public GameObject button4;
    public UISprite trapBox;
    public UILabel trapTick;
    public UILabel trapTitle;
    public UILabel trapMsg;
    public UILabel trapBtnCost;
    public UILabel trapBtnMain;
    public UISprite trapClock;
    public UISprite trapBG_A;
    public UISprite trapBG_B;
    public HandTapper trapHand;

    public UISprite button1bg;
    public UILabel button1Label;

    public UISprite button1LeftIco;
    public UISprite button2LeftIco;

    public UISprite button1PreIco;
    public UISprite button2PreIco;

    /// <summary>
    /// Two-row line: the top row shows magic dust cost, "+" and coin cost, the bottom row shows
    /// dashes.
    /// </summary>
    public LineWithSprites enhanceCostLine;

    /// <summary>
    /// Each base position is overwritten by every setSize call, and for b1, b2 and refill also by
    /// showRefill; resetAll copies them back onto the widgets, which removes the extra offsets a
    /// mode added.
    /// </summary>
    UnityEngine.Vector3 basePositionForB1 = Vector3.zero;
    UnityEngine.Vector3 basePositionForB2 = Vector3.zero;
    UnityEngine.Vector3 basePositionForHintText = Vector3.zero;
    UnityEngine.Vector3 basePosForTitle = Vector3.zero;
    UnityEngine.Vector3 basePosForMainText = Vector3.zero;
    UnityEngine.Vector3 baseMainItemPos = Vector3.zero;
    UnityEngine.Vector3 baseRefillPosition = Vector3.zero;

    /// <summary>
    /// Group of the offline clan prompt: a title and three reward lines, with a crystal icon placed
    /// after the first line.
    /// </summary>
    public GameObject lineHolder;
    public GameObject line1Go;
    public Transform line2Trans;
    public Transform line3Trans;
    public UILabel lineTitle;
    public UILabel line1;
    public UILabel line2;
    public UILabel line3;
    public UISprite crystal;

    /// <summary>
    /// Group of the energy refill mode; resetAll turns it off.
    /// </summary>
    public GameObject refillHolder;
    public GameObject costHolder1;
    public GameObject costholder2;
    public GameObject multiLine2;
    public UISprite cost1Ico;
    public UILabel cost1Text;
    public UILabel cost2Text;
    public UILabel mainText;
    public UILabel hintText;
    public UILabel titleText;
    public UITexture imageTexture;
    public UILabel refillTitle;

    public GameObject rateImage;
    public GameObject alienImage;

    public Transform orLine;
    public GameObject congratulationImage;
    public GameObject button3;
    public GameObject button3Line;
    public LineWithSprites button3TopLine;
    public UILabel button3downLabel;


    /// <summary>
    /// Cached singleton; set in Awake, cleared in OnDestroy, and searched for again lazily by the
    /// property when empty.
    /// </summary>
    private static BigDialog _instance;

    /// <summary>
    /// Returns the cached dialog or, if none is cached, the first BigDialog Unity finds in the
    /// scene; null when the scene has none.
    /// </summary>
    public static BigDialog instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<BigDialog>();
            }
            return _instance;
        }
    }

    public static string appID = "YOUR_APP_ID";

    /// <summary>
    /// Layout constants in local units. The Vector3 sizes are used as localScale for NGUI sprites
    /// and labels, which makes them pixel sizes; the Box values are collider sizes and are a little
    /// larger than the matching button sprites.
    /// </summary>
    public static UnityEngine.Vector3 buttonBigTextPos = new UnityEngine.Vector3(0f, 10f, -1f);
    public static UnityEngine.Vector3 buttonBigFewRight = new UnityEngine.Vector3(30f, 10f, -1f);
    static UnityEngine.Vector3 buttonBigFew2Right = new UnityEngine.Vector3(50f, 10f, -1f);
    public static UnityEngine.Vector3 buttonBilLeftTextPos = new UnityEngine.Vector3(-300f, 10f, -1f);
    static UnityEngine.Vector3 buttonSmallTextPos = new UnityEngine.Vector3(0f, 3f, -1f);
    static UnityEngine.Vector3 buttonSmallSize = new UnityEngine.Vector3(320f, 100f, 1f);
    static UnityEngine.Vector3 buttonBigSize = new UnityEngine.Vector3(740f, 162f, 1f);
    static UnityEngine.Vector3 buttonNoBgSize = new UnityEngine.Vector3(740f, 142f, 1f);
    public static UnityEngine.Vector3 buttonBigTextSize = new UnityEngine.Vector3(80f, 80f, 1f);
    public static UnityEngine.Vector3 titleTextTextSize = new UnityEngine.Vector3(130f, 130f, 1f);
    static UnityEngine.Vector3 buttonSmallBox = new UnityEngine.Vector3(400f, 120f, 1f);
    static UnityEngine.Vector3 buttonBigBox = new UnityEngine.Vector3(800f, 200f, 1f);
    /// <summary>
    /// Left icon positions: the normal one, one shifted right once an offer has finished, and a
    /// farther-left one for the login buttons.
    /// </summary>
    static UnityEngine.Vector3 buttonIcoCommonPos = new UnityEngine.Vector3(-270f, 10f, 0f);
    static UnityEngine.Vector3 buttonIcoMovedPos = new UnityEngine.Vector3(-245f, 10f, 0f);
    static UnityEngine.Vector3 buttonIcoFarPos = new UnityEngine.Vector3(-290f, 16f, 0f);

    /// <summary>
    /// Sprite names for the button backgrounds; the stroke-only sprite draws a frame without a fill
    /// for the price banner.
    /// </summary>
    static string buttonSmallName = "menu-button-small-white";
    static string buttonSmallYellow = "menu-button-small";
    static string buttonBigName = "menu-button-yellow";
    static string buttonBigName1 = "menu-button";
    public static string buttonStrokeOnly = "menu-fancystroke";

    /// <summary>
    /// Button tints per mode: enhance, disenchant, the market price banner, the two login services
    /// and the extra-energy button.
    /// </summary>
    static Color enhanceColor = new Color(1f, 103f / 255f, 207f / 255f);
    static Color dienchantColor = new Color(133f / 255f, 193f / 255f, 1f);
    static Color darkYellow = new Color(246f / 255f, 171f / 255f, 3f / 255f);
    public static Color fbColor = new Color(32f / 255f, 88f / 255f, 253f / 255f);
    public static Color gpgsColor = new Color(245f / 255f, 95 / 255f, 76 / 255f);
    public static Color transparentColor = new Color(0f, 0f, 0f, 0f);
    static Color extraLightBlue = new Color(0f, 245f / 255f, 1f);

    static UnityEngine.Vector3 line2Pos = new UnityEngine.Vector3(0f, -410f, 0f);

    /// <summary>
    /// Friend picker opened by sendFriends; friendsForGiftSelected hides it again once a friend id
    /// arrives.
    /// </summary>
    public ClanInviteDialog giftDialog;

    /// <summary>
    /// Sets the singleton before the base setup and wires the close buttons once for the dialog's
    /// whole lifetime; later modes only swap those handlers.
    /// </summary>
    protected override void Awake()
    {
        _instance = this;
        base.Awake();

        setEvents();
    }

    /// <summary>
    /// The dialog counts as open in the manager only once the show transition has finished.
    /// </summary>
    public override void ShowFinished()
    {
        base.ShowFinished();
        FunSingleton<GuiManager>.Instance.dialogManager.RegisterOpen(this);
    }

    /// <summary>
    /// Hides the shared dim background and unregisters before the base hide runs.
    /// </summary>
    public override void HideStarted()
    {
        DialogBG.instance.hide();
        FunSingleton<GuiManager>.Instance.dialogManager.RegisterHide(this);
        base.HideStarted();
    }

    /// <summary>
    /// Resets after the hide has finished, so widgets are moved back and handlers removed only once
    /// the dialog is no longer shown.
    /// </summary>
    public override void HideFinished()
    {
        resetAll();
        base.HideFinished();
    }

    /// <summary>
    /// Fires the x button's current click handler with a null argument, so it closes the dialog the
    /// way the active mode would (plain hide, next market item or gift acknowledge). Does nothing
    /// while the x button is inactive, as during the coin bonus, or when no handler is attached.
    /// </summary>
    public void DoClose()
    {
        if (xButton.activeSelf)
        {
            UIEventListener listener = UIEventListener.Get(xButton);
            if (listener.onClick != null)
            {
                listener.onClick(null);
            }
        }
    }

    void OnDestroy()
    {
        _instance = null;
    }

    void setEvents()
    {
        UIEventListener.Get(xButton).onClick += new UIEventListener.VoidDelegate(hideEvent);
        UIEventListener.Get(xButtonHelper).onClick += new UIEventListener.VoidDelegate(hideEvent);
    }

    /// <summary>
    /// Enhance mode: button1 enhances and button2 disenchants. The inventory's upgradeDone event
    /// refreshes the dialog after each enhance. Removing a delegate that was never added does
    /// nothing in C#, so resetAll can call every unset method whatever the mode was.
    /// </summary>
    void setEventsForUpgrade()
    {
        UIEventListener.Get(button2).onClick += disenchantClick;
        UIEventListener.Get(button1).onClick += upgradeItemStats;

        EquipmentInventory.Instance.upgradeDone += upgradeDone;
    }

    void unsetEventsForUpgrade()
    {
        UIEventListener.Get(button2).onClick -= disenchantClick;
        UIEventListener.Get(button1).onClick -= upgradeItemStats;

        EquipmentInventory.Instance.upgradeDone -= upgradeDone;
    }

    /// <summary>
    /// Called for any upgraded item. The item view refreshes only when the item is the one shown
    /// (compared with ==). The dust count and the cost line or fully-upgraded text always refresh,
    /// using the same rules as the end of showDisenchant.
    /// </summary>
    void upgradeDone(EquipmentItemData item)
    {
        if (item == showedItem)
        {
            mainItem.updateForItem(showedItem);
        }
        topNum.text = SpecialInvetory.Instance.GetAmount(SpecialInvetory.magicDustName).ToString("N0", Language.usedCultureInfo);
        if (item.canEnhance())
        {
            string[] topTexts = { item.magicDustToUpgrade.ToString("N0", Language.usedCultureInfo), "+", item.coinsToUpgrade.ToString("N0", Language.usedCultureInfo) };
            string[] bottomTexts = { "-", "-", "-" };
            enhanceCostLine.setByText(topTexts, bottomTexts);
            enhanceCostLine.gameObject.SetActive(true);
            mainText.gameObject.SetActive(false);
        }
        else
        {
            enhanceCostLine.gameObject.SetActive(false);
            mainText.text = Language.Get("full_upgraded_item");
            // Starts from the recorded base position rather than the current one, so repeated
            // upgrades keep the text 30 units below base instead of moving it lower each time.
            var tempPos = basePosForMainText;
            tempPos.y -= 30;
            mainText.cachedTransform.localPosition = tempPos;
            mainText.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Equipped items need a confirmation through the two-button dialog, whose callback
    /// disenchants. In both paths the item is copied into a local before Hide, because the hide
    /// leads to resetAll, which clears showedItem.
    /// </summary>
    void disenchantClick(GameObject go)
    {
        if (EquipmentInventory.Instance.IsEquipped(showedItem))
        {
            DialogGui.Instance.showTextAndTwoButtons(Language.Get("DISENCHANT_EQUIPPED_TITLE"), Language.Get("DISENCHANT_EQUIPPED"), Language.Get("Cancel"), Language.Get("disenchant"), null, null, (o) =>
            {
                EquipmentItemData myData = showedItem;
                Hide();
                EquipmentInventory.Instance.disenchantItem(myData);
            });
        }
        else
        {
            EquipmentItemData myData = showedItem;
            Hide();
            EquipmentInventory.Instance.disenchantItem(myData);
        }
    }

    /// <summary>
    /// Only starts the enhance; the result comes back through upgradeDone.
    /// </summary>
    void upgradeItemStats(GameObject go)
    {
        EquipmentInventory.Instance.enhanceItem(showedItem);
    }

    /// <summary>
    /// Sell mode: button1 opens the price input (offer) and button2 opens the friend picker.
    /// </summary>
    void setEventsForSell()
    {
        UIEventListener.Get(button1).onClick += offer;
        UIEventListener.Get(button2).onClick += sendFriends;
    }

    void unsetEventsForSell()
    {
        UIEventListener.Get(button1).onClick -= offer;
        UIEventListener.Get(button2).onClick -= sendFriends;
    }

    /// <summary>
    /// Callback of the price input with the chosen price. Before the network call it marks the item
    /// as on the market with a two-day expiry and the price, and stores that state, then shows the
    /// waiting overlay. The server reply either keeps the listing or reverts it. An item no longer
    /// in the inventory only produces an error log.
    /// </summary>
    void offerFor(int num)
    {
        if (EquipmentInventory.Instance.contain(showedItem))
        {
            EquipmentItemData myData = showedItem;
            myData.onMarket = EquipmentItemData.MarketState.OnMarket;
            EquipmentInventory.Instance.changeAmountOrMarketState(myData);
            InGameSerializedSingleton<MarketManager>.Instance.waitingOverlay.SetActive(true);
            myData.marketTime = DateTime.UtcNow.AddDays(2);
            myData.onlineCost = num;

            // The callback gets a result code, a string and the item object. Code 1 means success:
            // the item's guId becomes the reply string from its fifth character on, and the market
            // fields are written again on the returned object.
            InGameSerializedSingleton<OnlineFeatures>.Instance.sellItem(myData, num, (n, s, o) =>
            {
                if (n == 1)
                {
                    //ok!!!!
                    if (o is EquipmentItemData)
                    {
                        (o as EquipmentItemData).guId = s.Substring(4);
                        (o as EquipmentItemData).onlineCost = num;
                        (o as EquipmentItemData).marketTime = DateTime.UtcNow.AddDays(2);
                        (o as EquipmentItemData).onMarket = EquipmentItemData.MarketState.OnMarket;
                    }
                    // After a success: saves the inventory, may ask about market notifications,
                    // switches the dialog to its success view and clears the equipment explanation
                    // mark.
                    EquipmentInventory.Instance.SaveImmediately();
                    InGameSerializedSingleton<Settings>.Instance.tryAskForNotifications(Settings.NotificationAskType.Market);
                    setOffreFinish(true);
                    FunSingleton<ExplanantionMarks>.Instance.equipmentExplementionMark = false;
                }
                else
                {
                    //cant!!!!
                    if (o is EquipmentItemData)
                    {
                        (o as EquipmentItemData).onMarket = EquipmentItemData.MarketState.Local;
                        EquipmentInventory.Instance.changeAmountOrMarketState(myData);
                        EquipmentInventory.Instance.SaveImmediately();
                    }
                    setOffreFinish(false);
                }
                // The overlay is turned off on both paths, so it never stays up after a reply.
                InGameSerializedSingleton<MarketManager>.Instance.waitingOverlay.SetActive(false);
            });
        }
        else
        {
            Debug.LogError("offering item NOT IN INVENTORY!!!");
        }
    }

    /// <summary>
    /// Turns the sell view into a result view. The sell handlers are removed and button2 becomes an
    /// OK button that hides the dialog. Button1 becomes an inert status row: its background and
    /// collider are switched off at the end, and a check or cross icon shows the outcome.
    /// </summary>
    void setOffreFinish(bool ok)
    {
        unsetEventsForSell();
        setB2Hide();
        button2LeftIco.gameObject.SetActive(false);
        button2PreIco.gameObject.SetActive(false);

        button2Label.text = "OK";
        button2Label.color = Color.black;
        button2BG.color = Color.white;
        button2BG.spriteName = buttonBigName;

        button1LeftIco.cachedTransform.localPosition = buttonIcoMovedPos;
        ToolsGameObject.setTransformScaleXPositiveNegative(button1PreIco.cachedTransform, true);

        if (ok)
        {
            // Positions are captured before setSize(1600) moves them. b1 is then moved back past
            // its old spot by the same amount: old y -300 moved to -400 ends at -300 - (-100) =
            // -200. The hint ends halfway along its shift: -300 + (-100 * 0.5) = -350.
            UnityEngine.Vector3 tempV3 = b1.localPosition;
            UnityEngine.Vector3 tempHint = hintText.cachedTransform.localPosition;
            setSize(1600);
            tempV3.y -= b1.localPosition.y - tempV3.y;
            b1.localPosition = tempV3;
            tempHint.y += (hintText.cachedTransform.localPosition.y - tempHint.y) * 0.5f;
            hintText.cachedTransform.localPosition = tempHint;

            button1Label.lineWidth = 600;
            // Button labels receive raw keys. showRateApp turns localizeText off before giving an
            // already translated string, so these labels translate keys themselves.
            button1Label.text = "offer_done";

            hintText.cachedTransform.localScale = buttonBigTextSize;
            hintText.lineWidth = 700;
            hintText.text = Language.Get("Item_on_market_time");
            hintText.color = Color.black;
            hintText.gameObject.SetActive(true);

            FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(button1PreIco, "game-boosters-box-selected", 1f);
            button1PreIco.color = GuiElement_Mission.greenColor;

            button1Label.cachedTransform.localPosition = buttonBigFewRight;
        }
        else
        {

            // Failure view: narrower red text with a red cross icon, placed farther right than in
            // the success view.
            button1Label.lineWidth = 530;
            button1Label.text = "online_sell_failed";
            button1Label.color = DialogGui.red;
            FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(button1PreIco, "menu-button-small-square-x", 1.5f);
            button1PreIco.color = DialogGui.red;

            button1Label.cachedTransform.localPosition = buttonBigFew2Right;
        }
        button1bg.enabled = false;
        button1Collider.enabled = false;
    }

    /// <summary>
    /// Opens the friend picker only while the inventory allows a gift; otherwise shows the
    /// once-per-day notice.
    /// </summary>
    void sendFriends(GameObject go)
    {
        if (EquipmentInventory.Instance.canGift())
        {
            giftDialog.Show();
        }
        else
            DialogGui.Instance.showTextAndOneButtons(Language.Get("OOPS"), false, Language.Get("gift_only_one_per_day"), Language.Get("OK"), false, null, null);
    }

    /// <summary>
    /// Receives the friend chosen in the picker, closes the picker and sends the shown item as a
    /// gift under the waiting overlay. An item that is no longer in the inventory only produces an
    /// error log.
    /// </summary>
    public void friendsForGiftSelected(long friendId)
    {
        giftDialog.Hide();

        if (EquipmentInventory.Instance.contain(showedItem))
        {
            InGameSerializedSingleton<MarketManager>.Instance.waitingOverlay.SetActive(true);
            InGameSerializedSingleton<OnlineFeatures>.Instance.giftItem(showedItem, friendId, (n, s, o) =>
            {
                // Code 1: today's sent-gift count goes up, keyed by the local date, the item
                // leaves the inventory, a success dialog appears and this dialog hides.
                if (n == 1)
                {
                    //ok!!!!
                    if (o is EquipmentItemData)
                    {
                        int currGiftCount = EquipmentInventory.Instance.increaseAndGetSendedGiftCount(DateTime.Now.Date);
                        EquipmentInventory.Instance.Remove(o as EquipmentItemData, true);
                    }
                    FunSingleton<ExplanantionMarks>.Instance.equipmentExplementionMark = false;
                    DialogGui.Instance.showTextAndOneButtons(Language.Get("gift_ok_title"), true, Language.Get("gift_ok"), Language.Get("OK"), false, null, null);
                    Hide();
                }
                else
                {
                    //cant!!!!
                    if (n == 14)
                        DialogGui.Instance.showTextAndOneButtons(Language.Get("OOPS"), false, Language.Get("gift_only_one_per_day"), Language.Get("OK"), false, null, null);
                    else
                        DialogGui.Instance.showTextAndOneButtons(Language.Get("OOPS"), false, Language.Get("gift_failed"), Language.Get("OK"), false, null, null);
                }
                InGameSerializedSingleton<MarketManager>.Instance.waitingOverlay.SetActive(false);
            });
        }
        else
        {
            Debug.LogError("gifting item NOT IN INVENTORY!!!");
        }
    }

    /// <summary>
    /// Upper price limit is 100 times the item cost, but at least 10000: cost 50 gives 5000, raised
    /// to 10000; cost 300 gives 30000. The input starts at the item cost, allows 1 as the minimum,
    /// and passes the chosen number to offerFor.
    /// </summary>
    void offer(GameObject obj)
    {
        int maxPrice = showedItem.cost * 100;
        if (maxPrice < 10000)
            maxPrice = 10000;
        InputDialog.Instance.showNumberInput(offerFor, showedItem.cost, Language.Get("set_price"), 1, maxPrice, Language.Get("set_price_button"));
    }

    /// <summary>
    /// Ignored while the coin bonus runs, so it cannot be cut short. The special callback is
    /// cleared after it runs, so it fires at most once per show.
    /// </summary>
    void hideEvent(GameObject go)
    {
        if (trapActived)
        {
            return;
        }
        if (hideSpecialCallback != null)
        {
            hideSpecialCallback();
            hideSpecialCallback = null;
        }
        Hide();
    }

    /// <summary>
    /// True from showTrap until closeTrap; Update and hideEvent check it. trapCount counts taps in
    /// the current bonus.
    /// </summary>
    bool trapActived = false;
    int trapCount;

    /// <summary>
    /// One-shot action set by showAllMinesCompleted and showSpecialAction and run by hideEvent.
    /// </summary>
    Action hideSpecialCallback;

    /// <summary>
    /// Sets the background height and moves every widget by half the change: delta = (old - new) /
    /// 2. Top-anchored widgets get y -= delta and bottom-anchored ones get y += delta. Going from
    /// 1200 to 1600 gives delta -200, so top widgets rise 200 and bottom ones drop 200. Repeating
    /// the same size gives delta 0. It also resets the title scale, hides the congratulation image
    /// and the or-line, and records new base positions.
    /// </summary>
    void setSize(float ySize)
    {
        titleText.cachedTransform.localScale = DialogGui.realyBigTextSize;
        float delta = (bg.localScale.y - ySize) / 2;
        UnityEngine.Vector3 tempV3 = bg.localScale;
        tempV3.y = ySize;
        bg.localScale = tempV3;

        tempV3 = top.localPosition;
        tempV3.y -= delta;
        top.localPosition = tempV3;

        tempV3 = congratulationImage.transform.localPosition;
        tempV3.y -= delta;
        congratulationImage.transform.localPosition = tempV3;
        congratulationImage.SetActive(false);

        tempV3 = titleText.cachedTransform.localPosition;
        tempV3.y -= delta;
        titleText.cachedTransform.localPosition = tempV3;
        basePosForTitle = tempV3;

        tempV3 = imageTexture.cachedTransform.localPosition;
        tempV3.y -= delta;
        imageTexture.cachedTransform.localPosition = tempV3;

        tempV3 = lineHolder.transform.localPosition;
        tempV3.y -= delta;
        lineHolder.transform.localPosition = tempV3;

        tempV3 = mainText.cachedTransform.localPosition;
        tempV3.y -= delta;
        mainText.cachedTransform.localPosition = tempV3;
        basePosForMainText = tempV3;

        tempV3 = rateImage.transform.localPosition;
        tempV3.y -= delta;
        rateImage.transform.localPosition = tempV3;

        tempV3 = alienImage.transform.localPosition;
        tempV3.y -= delta;
        alienImage.transform.localPosition = tempV3;

        tempV3 = x.localPosition;
        tempV3.y -= delta;
        x.localPosition = tempV3;

        tempV3 = main.localPosition;
        tempV3.y -= delta;
        main.localPosition = tempV3;
        baseMainItemPos = tempV3;

        tempV3 = down.localPosition;
        tempV3.y += delta;
        down.localPosition = tempV3;

        tempV3 = refillHolder.transform.localPosition;
        tempV3.y -= delta;
        refillHolder.transform.localPosition = tempV3;
        baseRefillPosition = tempV3;

        tempV3 = b1.localPosition;
        tempV3.y += delta;
        b1.localPosition = tempV3;
        basePositionForB1 = tempV3;

        tempV3 = hintText.cachedTransform.localPosition;
        tempV3.y += delta;
        hintText.cachedTransform.localPosition = tempV3;
        basePositionForHintText = tempV3;

        tempV3 = b2.localPosition;
        tempV3.y += delta;
        b2.localPosition = tempV3;
        basePositionForB2 = tempV3;

        // The video refill button sits 20 units above button2's new base.
        tempV3.y += 20;
        button3.transform.localPosition = tempV3;

        orLine.gameObject.SetActive(false);
    }

    /// <summary>
    /// Moves widgets back to the positions recorded by the last setSize or showRefill and removes
    /// every mode's handlers. unsetFromMarket must run for the gift mode too: it is the step that
    /// puts the single hideEvent back on the close buttons, removing before adding so there is
    /// never a duplicate.
    /// </summary>
    void resetAll()
    {
        b1.localPosition = basePositionForB1;

        b2.localPosition = basePositionForB2;

        hintText.cachedTransform.localPosition = basePositionForHintText;

        mainText.cachedTransform.localPosition = basePosForMainText;

        titleText.cachedTransform.localPosition = basePosForTitle;

        refillHolder.transform.localPosition = baseRefillPosition;

        titleText.lineWidth = 850;

        main.localPosition = baseMainItemPos;

        unsetEventsForUpgrade();
        unsetEventsForSell();

        unsetEventsForClanButOffline();
        unsetEventsForSellButOffline();

        unsetEventsForRefill();

        unsetEventsForSpecial();

        unsetEventsForRate();

        unsetB2Hide();

        unsetGiftsEvent();

        unsetFromMarket();

        showedItem = null;

        // Turns key translation back on, which showRateApp had switched off, and lets the label
        // size itself again.
        button2Label.localizeText = true;

        button2Label.lineWidth = 0;

        refillHolder.SetActive(false);

        button1Label.cachedTransform.localScale = buttonBigTextSize;
    }

    /// <summary>
    /// Makes button2 a plain close button through hideEvent; removed again in resetAll.
    /// </summary>
    void setB2Hide()
    {
        UIEventListener.Get(button2).onClick += hideEvent;
    }
    void unsetB2Hide()
    {
        UIEventListener.Get(button2).onClick -= hideEvent;
    }

    /// <summary>
    /// Result after a disenchant: the item holder shows the dust gained, the top counter shows the
    /// new dust total, and a single OK button closes the dialog.
    /// </summary>
    public void showDisenchanted(int dustNum)
    {
        Show();
        setSize(1200);
        titleText.gameObject.SetActive(false);
        imageTexture.gameObject.SetActive(false);
        mainItem.gameObject.SetActive(true);

        rateImage.SetActive(false);
        alienImage.SetActive(false);

        topCount.SetActive(true);
        lineHolder.SetActive(false);
        refillHolder.SetActive(false);

        button3.SetActive(false);
        costHolder1.SetActive(false);
        costholder2.SetActive(false);
        multiLine2.SetActive(false);

        topNum.text = SpecialInvetory.Instance.GetAmount(SpecialInvetory.magicDustName).ToString("N0", Language.usedCultureInfo);

        button1.SetActive(false);

        button2.SetActive(true);

        button2Label.text = "OK";
        button2Label.color = Color.black;
        button2Label.pivot = UIWidget.Pivot.Center;
        button2Label.cachedTransform.localScale = buttonBigTextSize;
        button2Label.cachedTransform.localPosition = buttonBigTextPos;

        button2BG.spriteName = buttonBigName;
        button2BG.color = Color.white;
        button2BG.cachedTransform.localScale = buttonBigSize;

        button2Collider.size = buttonBigBox;

        button2LeftIco.gameObject.SetActive(false);
        button2PreIco.gameObject.SetActive(false);

        setB2Hide();

        mainItem.setDisenchanted(dustNum);

        downHint.SetActive(false);

        enhanceCostLine.gameObject.SetActive(false);
        mainText.gameObject.SetActive(false);

        hintText.gameObject.SetActive(false);
    }

    /// <summary>
    /// Item that the enhance, disenchant, sell, gift and market handlers act on; set by the show
    /// methods that need it and set to null by resetAll.
    /// </summary>
    EquipmentItemData showedItem;

    /// <summary>
    /// Enhance/disenchant view. It does nothing while the dialog is already showing, so this mode's
    /// handlers are never added on top of another mode.
    /// </summary>
    public void showDisenchant(EquipmentItemData item)
    {
        if (IsShowed)
        {
            return;
        }
        Show();
        setSize(1550);

        showedItem = item;

        setEventsForUpgrade();

        titleText.gameObject.SetActive(false);
        imageTexture.gameObject.SetActive(false);
        rateImage.SetActive(false);
        alienImage.SetActive(false);
        mainItem.gameObject.SetActive(true);

        topCount.SetActive(true);
        lineHolder.SetActive(false);
        button3.SetActive(false);
        refillHolder.SetActive(false);
        costHolder1.SetActive(false);
        costholder2.SetActive(false);
        multiLine2.SetActive(false);
        hintText.gameObject.SetActive(false);

        topNum.text = SpecialInvetory.Instance.GetAmount(SpecialInvetory.magicDustName).ToString("N0", Language.usedCultureInfo);

        mainItem.setForItem(item, true);

        button1bg.enabled = true;
        button1Collider.enabled = true;

        button1bg.spriteName = buttonBigName1;
        button1bg.color = enhanceColor;
        button1bg.cachedTransform.localScale = buttonBigSize;
        button1Label.lineWidth = 600;
        button1Label.text = "ENHANCE";
        button1Label.pivot = UIWidget.Pivot.Center;
        button1Label.cachedTransform.localPosition = buttonBigTextPos;
        button1Label.color = Color.black;
        FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(button1LeftIco, "menu-enchant-ico", 1f);
        button1LeftIco.cachedTransform.localPosition = buttonIcoCommonPos;
        button1LeftIco.gameObject.SetActive(true);
        button1PreIco.gameObject.SetActive(false);

        button1.SetActive(true);

        button2.SetActive(true);

        button2Label.text = "disenchant";
        button2Label.color = Color.black;
        button2Label.pivot = UIWidget.Pivot.Center;
        button2Label.cachedTransform.localScale = DialogGui.smallTextSize;
        button2Label.cachedTransform.localPosition = buttonSmallTextPos;

        button2BG.spriteName = buttonSmallName;
        button2BG.color = dienchantColor;
        Vector3 temp = buttonSmallSize;
        // Button2 widens to fit its label: label width in pixels, rounded up, plus 60 of padding,
        // but never narrower than 320. A label 300 wide gives 360. The collider keeps its fixed
        // small box.
        float newX = Mathf.Ceil(button2Label.relativeSize.x * button2Label.cachedTransform.localScale.x) + 60;
        if (newX > temp.x)
        {
            temp.x = newX;
        }
        button2BG.cachedTransform.localScale = temp;

        button2Collider.size = buttonSmallBox;

        button2LeftIco.gameObject.SetActive(false);
        button2PreIco.gameObject.SetActive(false);
        downHint.SetActive(true);
        // With an enhance possible, the cost line shows dust and coin prices; otherwise a
        // fully-upgraded note appears 30 below its base.
        if (item.canEnhance())
        {
            string[] topTexts = { item.magicDustToUpgrade.ToString("N0", Language.usedCultureInfo), "+", item.coinsToUpgrade.ToString("N0", Language.usedCultureInfo) };
            string[] bottomTexts = { "-", "-", "-" };
            enhanceCostLine.setByText(topTexts, bottomTexts);
            enhanceCostLine.gameObject.SetActive(true);
            mainText.gameObject.SetActive(false);
        }
        else
        {
            enhanceCostLine.gameObject.SetActive(false);
            mainText.text = Language.Get("full_upgraded_item");
            var tempPos = basePosForMainText;
            tempPos.y -= 30;
            mainText.cachedTransform.localPosition = tempPos;
            mainText.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Hides, then asks the inventory for the next returned market item, so these results appear
    /// one after another.
    /// </summary>
    void showNextMarketItem(GameObject go)
    {
        Hide();
        EquipmentInventory.Instance.mayShowOnolineMarketReturnedItems();
    }

    /// <summary>
    /// Swaps the close buttons' hideEvent for showNextMarketItem, so closing also moves on to the
    /// next item; unsetFromMarket reverses this.
    /// </summary>
    void setFromMarket()
    {
        UIEventListener.Get(button2).onClick += showNextMarketItem;

        UIEventListener.Get(xButton).onClick -= hideEvent;
        UIEventListener.Get(xButtonHelper).onClick -= hideEvent;
        UIEventListener.Get(xButton).onClick += showNextMarketItem;
        UIEventListener.Get(xButtonHelper).onClick += showNextMarketItem;
    }

    void unsetFromMarket()
    {
        UIEventListener.Get(button2).onClick -= showNextMarketItem;

        UIEventListener.Get(xButton).onClick -= showNextMarketItem;
        UIEventListener.Get(xButtonHelper).onClick -= showNextMarketItem;

        UIEventListener.Get(xButton).onClick -= hideEvent;
        UIEventListener.Get(xButtonHelper).onClick -= hideEvent;
        UIEventListener.Get(xButton).onClick += hideEvent;
        UIEventListener.Get(xButtonHelper).onClick += hideEvent;
    }

    /// <summary>
    /// Same swap for a received gift: button2 and both close buttons acknowledge the gift to the
    /// inventory.
    /// </summary>
    void setGiftsEvent()
    {
        UIEventListener.Get(button2).onClick += giftItemClick;

        UIEventListener.Get(xButton).onClick -= hideEvent;
        UIEventListener.Get(xButtonHelper).onClick -= hideEvent;
        UIEventListener.Get(xButton).onClick += giftItemClick;
        UIEventListener.Get(xButtonHelper).onClick += giftItemClick;
    }

    void unsetGiftsEvent()
    {
        UIEventListener.Get(button2).onClick -= giftItemClick;
        UIEventListener.Get(xButton).onClick -= giftItemClick;
        UIEventListener.Get(xButtonHelper).onClick -= giftItemClick;
    }

    void giftItemClick(GameObject go)
    {
        EquipmentInventory.Instance.giftdialogClicked();
        Hide();
    }

    /// <summary>
    /// The text is set before setSize because the height is 1250 plus the text's rendered height:
    /// text 120 tall gives 1370. showedItem stays unset here, since the only action is
    /// acknowledging the gift.
    /// </summary>
    public void showGiftedItem(EquipmentItemData item, String friendName)
    {
        Show();

        setGiftsEvent();
        mainText.text = String.Format(Language.Get("gift_from"), friendName);
        setSize(1250 + mainText.relativeSize.y * mainText.cachedTransform.localScale.y);

        titleText.gameObject.SetActive(false);
        rateImage.SetActive(false);
        alienImage.SetActive(false);
        imageTexture.gameObject.SetActive(false);
        mainItem.gameObject.SetActive(true);

        topCount.SetActive(false);
        downHint.SetActive(false);

        mainItem.setForItem(item, true);

        lineHolder.SetActive(false);
        button3.SetActive(false);
        refillHolder.SetActive(false);
        costHolder1.SetActive(true);
        costholder2.SetActive(false);
        multiLine2.SetActive(false);

        button1.SetActive(false);

        mainText.gameObject.SetActive(true);

        button2.SetActive(true);

        button2Label.text = "AWESOME";

        mainText.text = String.Format(Language.Get("gift_from"), friendName);

        hintText.gameObject.SetActive(false);

        button2Label.color = Color.black;
        button2Label.pivot = UIWidget.Pivot.Center;
        button2Label.cachedTransform.localScale = buttonBigTextSize;
        button2Label.cachedTransform.localPosition = buttonBigTextPos;

        button2BG.spriteName = buttonBigName;
        button2BG.color = Color.white;
        button2BG.cachedTransform.localScale = buttonBigSize;

        button2Collider.size = buttonBigBox;

        button2LeftIco.gameObject.SetActive(false);
        button2PreIco.gameObject.SetActive(false);

        enhanceCostLine.gameObject.SetActive(false);
    }

    /// <summary>
    /// Sold results use height 1480; returned items use 1630 to make room for a red hint. Button1
    /// is an inert price banner (stroke sprite, collider off) with the coin icon and price in
    /// costHolder1. For returned items b1 is raised 160 above its base.
    /// </summary>
    public void showItemFromMarket(EquipmentItemData item, bool sold)
    {
        Show();
        if (sold)
            setSize(1480);
        else
            setSize(1630);

        showedItem = item;

        setFromMarket();

        rateImage.SetActive(false);
        alienImage.SetActive(false);
        titleText.gameObject.SetActive(false);
        imageTexture.gameObject.SetActive(false);
        mainItem.gameObject.SetActive(true);

        topCount.SetActive(false);
        downHint.SetActive(false);
        button3.SetActive(false);

        mainItem.setForItem(item, true);

        lineHolder.SetActive(false);
        refillHolder.SetActive(false);
        costHolder1.SetActive(true);
        costholder2.SetActive(false);
        multiLine2.SetActive(false);
        FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(cost1Ico, "game-coin", 0.5f);

        button1bg.enabled = true;
        button1Collider.enabled = false;

        button1bg.spriteName = buttonStrokeOnly;
        button1bg.cachedTransform.localScale = buttonNoBgSize;
        button1Label.lineWidth = 600;
        button1Label.text = string.Empty;
        button1Label.pivot = UIWidget.Pivot.Center;
        button1Label.cachedTransform.localPosition = buttonBigTextPos;
        button1Label.color = Color.black;
        button1LeftIco.gameObject.SetActive(false);
        button1PreIco.gameObject.SetActive(false);

        button1.SetActive(true);

        mainText.gameObject.SetActive(true);

        button2.SetActive(true);
        if (sold)
        {
            button2Label.text = "AWESOME";
            mainText.text = Language.Get("item_sold");
            hintText.gameObject.SetActive(false);
            button1bg.color = darkYellow;
            cost1Text.text = String.Format(Language.Get("sold_for"), item.onlineCost);
        }
        else
        {
            mainText.text = Language.Get("item_returned");
            button2Label.text = "OK";
            hintText.gameObject.SetActive(true);
            hintText.cachedTransform.localScale = DialogGui.smallTextSize;
            hintText.lineWidth = 800;
            hintText.text = Language.Get("not_sold_hint");
            hintText.color = DialogGui.red;

            UnityEngine.Vector3 tempV3 = basePositionForB1;
            tempV3.y += 160;
            b1.transform.localPosition = tempV3;

            button1bg.color = UnityEngine.Color.red;
            cost1Text.text = String.Format(Language.Get("not_sold_for"), item.onlineCost);
        }
        cost1Text.color = darkYellow;
        // Centres the icon-and-price row: x = (text width + 10 - icon width) / 2. Text 200 wide
        // with a 60-wide icon gives 75.
        costHolder1.transform.localPosition = new UnityEngine.Vector3((cost1Text.cachedTransform.localScale.x * cost1Text.relativeSize.x + 10 - cost1Ico.cachedTransform.localScale.x) / 2, 0);

        button2Label.color = Color.black;
        button2Label.pivot = UIWidget.Pivot.Center;
        button2Label.cachedTransform.localScale = buttonBigTextSize;
        button2Label.cachedTransform.localPosition = buttonBigTextPos;

        button2BG.spriteName = buttonBigName;
        button2BG.color = Color.white;
        button2BG.cachedTransform.localScale = buttonBigSize;

        button2Collider.size = buttonBigBox;

        button2LeftIco.gameObject.SetActive(false);
        button2PreIco.gameObject.SetActive(false);

        enhanceCostLine.gameObject.SetActive(false);
    }

    /// <summary>
    /// Purchase confirmation; button2 closes through hideEvent. The item holder, title and text get
    /// fixed offsets from where setSize put them, and resetAll removes those offsets.
    /// </summary>
    public void showBoughtDialog(EquipmentItemData item)
    {
        if (IsShowed)
        {
            return;
        }
        Show();
        setSize(1350);

        setEventsForSpecial();

        imageTexture.gameObject.SetActive(false);

        topCount.SetActive(false);
        downHint.SetActive(false);
        lineHolder.SetActive(false);
        refillHolder.SetActive(false);
        costHolder1.SetActive(false);
        costholder2.SetActive(false);
        button3.SetActive(false);
        multiLine2.SetActive(false);
        hintText.gameObject.SetActive(false);
        rateImage.SetActive(false);
        alienImage.SetActive(false);
        mainItem.gameObject.SetActive(true);

        mainItem.setForItem(item, false);

        UnityEngine.Vector3 tempV3 = main.localPosition;
        tempV3.y -= 40;
        main.localPosition = tempV3;

        titleText.gameObject.SetActive(true);

        titleText.text = Language.Get("BOUGHT_EQUIPMENT_TITILE");

        titleText.lineWidth = 850;

        tempV3 = titleText.cachedTransform.localPosition;
        tempV3.y += 31;
        titleText.cachedTransform.localPosition = tempV3;

        mainText.gameObject.SetActive(true);

        mainText.text = Language.Get("BOUGHT_EQUIPMENT_TEXT");

        tempV3 = mainText.cachedTransform.localPosition;
        tempV3.y -= 40;
        mainText.cachedTransform.localPosition = tempV3;

        button1.SetActive(false);

        button2.SetActive(true);

        button2Label.text = "OK";
        button2Label.color = Color.black;
        button2Label.pivot = UIWidget.Pivot.Center;
        button2Label.cachedTransform.localScale = buttonBigTextSize;
        button2Label.cachedTransform.localPosition = buttonBigTextPos;

        button2BG.spriteName = buttonBigName;
        button2BG.color = Color.white;
        button2BG.cachedTransform.localScale = buttonBigSize;

        button2Collider.size = buttonBigBox;

        button2LeftIco.gameObject.SetActive(false);
        button2PreIco.gameObject.SetActive(false);

        enhanceCostLine.gameObject.SetActive(false);
    }

    /// <summary>
    /// Sell choice for an item. When the online features are offline it shows the login prompt
    /// instead, which remembers the item. Otherwise button1 opens the price input and button2 opens
    /// the friend picker.
    /// </summary>
    public void showBigSellDialog(EquipmentItemData item)
    {
        if (IsShowed)
        {
            return;
        }
        if (!InGameSerializedSingleton<OnlineFeatures>.Instance.isOnline)
        {
            showSellButOffline(item);
            return;
        }
        Show();
        setSize(1350);

        showedItem = item;

        setEventsForSell();

        rateImage.SetActive(false);
        alienImage.SetActive(false);
        titleText.gameObject.SetActive(false);
        imageTexture.gameObject.SetActive(false);
        mainItem.gameObject.SetActive(true);

        topCount.SetActive(false);
        downHint.SetActive(false);

        mainItem.setForItem(item, true);

        lineHolder.SetActive(false);
        refillHolder.SetActive(false);
        costHolder1.SetActive(false);
        costholder2.SetActive(false);
        button3.SetActive(false);
        multiLine2.SetActive(false);
        mainText.gameObject.SetActive(false);
        hintText.gameObject.SetActive(false);

        button1bg.enabled = true;
        button1Collider.enabled = true;

        button1bg.spriteName = buttonBigName;
        button1bg.color = UnityEngine.Color.white;
        button1bg.cachedTransform.localScale = buttonBigSize;
        button1Label.lineWidth = 600;
        button1Label.text = "offer";
        button1Label.pivot = UIWidget.Pivot.Center;
        button1Label.cachedTransform.localPosition = buttonBigTextPos;
        button1Label.color = Color.black;
        FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(button1LeftIco, "menu-button-market-ico", 1f);
        button1LeftIco.cachedTransform.localPosition = buttonIcoCommonPos;
        button1LeftIco.gameObject.SetActive(true);
        FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(button1PreIco, "menu-arrow-small", 1f);
        ToolsGameObject.setTransformScaleXPositiveNegative(button1PreIco.cachedTransform, true);
        button1PreIco.color = Color.black;
        button1PreIco.gameObject.SetActive(true);

        button1.SetActive(true);

        button2.SetActive(true);

        button2Label.text = "sell_friends";
        button2Label.color = Color.black;
        button2Label.pivot = UIWidget.Pivot.Center;
        button2Label.cachedTransform.localScale = buttonBigTextSize;
        button2Label.cachedTransform.localPosition = buttonBigTextPos;

        button2BG.spriteName = buttonBigName;
        button2BG.color = Color.white;
        button2BG.cachedTransform.localScale = buttonBigSize;

        button2Collider.size = buttonBigBox;
        button2LeftIco.cachedTransform.localPosition = buttonIcoCommonPos;
        FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(button2LeftIco, "menu-button-friend-ico", 1f);
        button2LeftIco.gameObject.SetActive(true);

        FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(button2PreIco, "menu-arrow-small", 1f);
        button2PreIco.color = Color.black;

        // The friend button's arrow keeps its x and is set to y 10.
        UnityEngine.Vector3 tempV3 = button2PreIco.cachedTransform.localPosition;
        tempV3.y = 10;
        button2PreIco.cachedTransform.localPosition = tempV3;

        button2PreIco.gameObject.SetActive(true);

        enhanceCostLine.gameObject.SetActive(false);
    }

    /// <summary>
    /// Offline clan prompt: button1 logs in with Facebook, button2 with the games service.
    /// </summary>
    void setEventsForClanButOffline()
    {
        UIEventListener.Get(button1).onClick += loginFB;
        UIEventListener.Get(button2).onClick += loginGPGS;
    }

    void unsetEventsForClanButOffline()
    {
        UIEventListener.Get(button1).onClick -= loginFB;
        UIEventListener.Get(button2).onClick -= loginGPGS;
    }

    /// <summary>
    /// Subscribes before starting the login so the change event reaches gpgsLogin, then hides.
    /// gpgsLogin opens clans only if the player is online by then, and unsubscribes itself on the
    /// first event whatever the result.
    /// </summary>
    void loginGPGS(GameObject go)
    {
        InGameSerializedSingleton<OnlineFeatures>.Instance.someSocialSitechanged += gpgsLogin;
        InGameSerializedSingleton<OnlineFeatures>.Instance.tryLoginGPGS(go);
        Hide();
    }

    void gpgsLogin()
    {
        if (InGameSerializedSingleton<OnlineFeatures>.Instance.isOnline)
            ScreenGuiContainer.Instance.MainScreenInstance.showClans();

        InGameSerializedSingleton<OnlineFeatures>.Instance.someSocialSitechanged -= gpgsLogin;
    }

    /// <summary>
    /// Facebook version of the same one-shot pattern, listening on the Facebook change event.
    /// </summary>
    void loginFB(GameObject go)
    {
        InGameSerializedSingleton<OnlineFeatures>.Instance.someFBchanged += fbLogin;
        InGameSerializedSingleton<OnlineFeatures>.Instance.tryLoginFB(go);
        Hide();
    }

    void fbLogin()
    {
        if (InGameSerializedSingleton<OnlineFeatures>.Instance.isOnline)
            ScreenGuiContainer.Instance.MainScreenInstance.showClans();

        InGameSerializedSingleton<OnlineFeatures>.Instance.someFBchanged -= fbLogin;
    }

    /// <summary>
    /// Offline sell prompt: the same two logins, but a successful login reopens the sell dialog
    /// instead of clans.
    /// </summary>
    void setEventsForSellButOffline()
    {
        UIEventListener.Get(button1).onClick += loginFB2;
        UIEventListener.Get(button2).onClick += loginGPGS2;
    }

    void unsetEventsForSellButOffline()
    {
        UIEventListener.Get(button1).onClick -= loginFB2;
        UIEventListener.Get(button2).onClick -= loginGPGS2;
    }

    void loginFB2(GameObject go)
    {
        InGameSerializedSingleton<OnlineFeatures>.Instance.someFBchanged += fbLogin2;
        InGameSerializedSingleton<OnlineFeatures>.Instance.tryLoginFB(go);
        Hide();
    }

    /// <summary>
    /// Reopens the sell dialog for the cached item through the singleton; the cache is still set
    /// because resetAll does not clear it.
    /// </summary>
    void fbLogin2()
    {
        if (InGameSerializedSingleton<OnlineFeatures>.Instance.isOnline)
        {
            instance.showBigSellDialog(sellOflineCache);
        }

        InGameSerializedSingleton<OnlineFeatures>.Instance.someFBchanged -= fbLogin2;
    }

    void loginGPGS2(GameObject go)
    {
        InGameSerializedSingleton<OnlineFeatures>.Instance.someSocialSitechanged += gpgsLogin2;
        InGameSerializedSingleton<OnlineFeatures>.Instance.tryLoginGPGS(go);
        Hide();
    }

    void gpgsLogin2()
    {
        if (InGameSerializedSingleton<OnlineFeatures>.Instance.isOnline)
        {
            instance.showBigSellDialog(sellOflineCache);
        }

        InGameSerializedSingleton<OnlineFeatures>.Instance.someSocialSitechanged -= gpgsLogin2;
    }

    /// <summary>
    /// Item kept by showSellButOffline so the sell dialog can reopen with it after a login.
    /// </summary>
    EquipmentItemData sellOflineCache;

    /// <summary>
    /// Sizes the prompt from the measured text: title height plus main text height plus a 50 gap,
    /// on a base of 900. Title 130 and text 100 give 900 + 130 + 150 = 1180. The main text is then
    /// centred below the title, half the title height plus 50 plus half its own height lower.
    /// </summary>
    public void showSellButOffline(EquipmentItemData item)
    {
        Show();

        sellOflineCache = item;

        setEventsForSellButOffline();

        titleText.gameObject.SetActive(true);
        // The scale must be set before measuring, and is set again after setSize because setSize
        // resets the title scale.
        titleText.cachedTransform.localScale = DialogGui.bigTextSize;
        titleText.lineWidth = 630;

        mainText.gameObject.SetActive(true);

        mainText.text = Language.Get("connect_fb_or_gc_trade");

        float mainTextHeight = UnityEngine.Mathf.Round(mainText.relativeSize.y * mainText.cachedTransform.localScale.y);

        titleText.text = Language.Get("connect_fb_or_gpgs");

        mainTextHeight += 50;

        float titleHeight = UnityEngine.Mathf.Round(titleText.relativeSize.y * titleText.cachedTransform.localScale.y);

        setSize(900 + titleHeight + mainTextHeight);

        titleText.cachedTransform.localScale = DialogGui.bigTextSize;

        UnityEngine.Vector3 tempV3 = titleText.cachedTransform.localPosition;
        tempV3.y -= titleHeight * 0.5f + 50 + mainTextHeight * 0.5f;
        mainText.cachedTransform.localPosition = tempV3;

        imageTexture.gameObject.SetActive(false);

        topCount.SetActive(false);
        downHint.SetActive(false);
        rateImage.SetActive(false);
        alienImage.SetActive(false);
        enhanceCostLine.gameObject.SetActive(false);
        mainItem.gameObject.SetActive(false);
        lineHolder.SetActive(false);
        refillHolder.SetActive(false);
        costHolder1.SetActive(false);
        costholder2.SetActive(false);
        button3.SetActive(false);
        multiLine2.SetActive(false);
        hintText.gameObject.SetActive(false);

        setButtonsForLoginDialog();
    }

    /// <summary>
    /// Lays out the offline clan prompt from measured label heights. Each row moves down by
    /// max(145, height + 43), starting 117 below the title. A title 100 tall and short lines give
    /// -217, -362, -507, -652 and a height of 830 + 652 = 1482. Players already in a clan skip
    /// line1 and start 15 lower.
    /// </summary>
    public void showClanButOffline()
    {
        Show();

        lineTitle.text = "login_clan";
        UnityEngine.Vector2 titleSize = lineTitle.cachedTransform.localScale;
        titleSize.Scale(lineTitle.relativeSize);
        float titleHeight = UnityEngine.Mathf.Ceil(titleSize.y);

        line1.text = String.Format(Language.Get("clan_reward"), 3);
        line2.text = Language.Get("clan_participate_quest");
        line3.text = Language.Get("clan_battle_megareward");

        UnityEngine.Vector2 lineSize = line1.cachedTransform.localScale;
        lineSize.Scale(line1.relativeSize);
        float line1Height = UnityEngine.Mathf.Ceil(lineSize.y);

        lineSize = line2.cachedTransform.localScale;
        lineSize.Scale(line2.relativeSize);
        float line2Height = UnityEngine.Mathf.Ceil(lineSize.y);

        lineSize = line3.cachedTransform.localScale;
        lineSize.Scale(line3.relativeSize);
        float line3Height = UnityEngine.Mathf.Ceil(lineSize.y);

        Debug.LogFormat("title {0}\nl1 {1}\nl2 {2}\nl3 {3}\ntotal {4}", titleHeight, line1Height, line2Height, line3Height, titleHeight + line1Height + line2Height + line3Height);

        UnityEngine.Vector3 tempPos = crystal.cachedTransform.localPosition;
        tempPos.x = line1.cachedTransform.localPosition.x + line1.lastLineLenght + 10;
        int lineNum = line1.getLineCount();
        float oneLineHeight = line1.relativeSize.y * line1.cachedTransform.localScale.y / lineNum;
        tempPos.y = -oneLineHeight * (lineNum - 1);
        crystal.cachedTransform.localPosition = tempPos;

        UnityEngine.Vector3 tempV3 = line1Go.transform.localPosition;
        tempV3.y = -titleHeight - 117;

        if (InGameSerializedSingleton<ClanManager>.Instance.savedData.anyInClan)
        {
            tempV3.y -= 15;
        }
        else
        {
            line1Go.transform.localPosition = tempV3;
            tempV3.y -= UnityEngine.Mathf.Max(145, line1Height + 43);
        }

        line2Trans.localPosition = tempV3;
        tempV3.y -= UnityEngine.Mathf.Max(145, line2Height + 43);

        line3Trans.localPosition = tempV3;
        tempV3.y -= UnityEngine.Mathf.Max(145, line3Height + 43);

        float size = 830 - tempV3.y;
        setSize(size);

        setEventsForClanButOffline();

        titleText.gameObject.SetActive(false);
        imageTexture.gameObject.SetActive(false);
        topCount.SetActive(false);
        downHint.SetActive(false);
        rateImage.SetActive(false);
        alienImage.SetActive(false);
        enhanceCostLine.gameObject.SetActive(false);
        mainItem.gameObject.SetActive(false);
        lineHolder.SetActive(true);
        refillHolder.SetActive(false);
        costHolder1.SetActive(false);
        costholder2.SetActive(false);
        button3.SetActive(false);
        multiLine2.SetActive(false);
        mainText.gameObject.SetActive(false);
        hintText.gameObject.SetActive(false);

        line1Go.SetActive(!InGameSerializedSingleton<ClanManager>.Instance.savedData.anyInClan);

        setButtonsForLoginDialog();
    }

    void setButtonsForLoginDialog()
    {
        UnityEngine.Vector3 tempV3 = basePositionForB1;
        tempV3.y += 100;
        b1.localPosition = tempV3;

        tempV3 = orLine.transform.localPosition;
        tempV3.y = b1.localPosition.y - 136;
        orLine.transform.localPosition = tempV3;



        button1bg.enabled = true;
        button1Collider.enabled = true;

        button1bg.spriteName = buttonBigName1;
        button1bg.color = fbColor;
        button1bg.cachedTransform.localScale = buttonBigSize;
        button1Label.lineWidth = 600;
        button1Label.text = "login_fb";
        button1Label.pivot = UIWidget.Pivot.Center;
        button1Label.cachedTransform.localPosition = buttonBigFew2Right;
        button1Label.color = Color.white;
        button1LeftIco.cachedTransform.localPosition = buttonIcoFarPos;
        FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(button1LeftIco, "menu-fb-logo", 1f);
        button1LeftIco.gameObject.SetActive(true);
        button1PreIco.gameObject.SetActive(false);

        button1.SetActive(true);

        button2.SetActive(true);

        button2Label.text = "login_gpgs";
        button2Label.lineWidth = 600;
        button2Label.pivot = UIWidget.Pivot.Center;
        button2Label.cachedTransform.localScale = buttonBigTextSize;
        button2Label.cachedTransform.localPosition = buttonBigFew2Right;
        button2Label.color = Color.white;

        button2BG.spriteName = buttonBigName1;
        button2BG.color = gpgsColor;
        button2BG.cachedTransform.localScale = buttonBigSize;

        button2Collider.size = buttonBigBox;
        button2LeftIco.cachedTransform.localPosition = buttonIcoFarPos;
        FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(button2LeftIco, "menu-gplus-ico", 1f);
        button2LeftIco.gameObject.SetActive(true);

        button2PreIco.gameObject.SetActive(false);

        orLine.gameObject.SetActive(true);
    }

    /// <summary>
    /// Refills to the limit when lives are missing: the price comes from the number missing,
    /// crystals are taken, spending is recorded, state is saved and the dialog hides. If the
    /// crystals are not enough, nothing happens and the dialog stays open. With full lives it only
    /// hides.
    /// </summary>
    void refillClicked(GameObject go)
    {
        int lives = EnergyManagerWithBatteries.Instance.getLives();
        int deltaLives = EnergyManagerWithBatteries.Instance.livesLimit - lives;
        if (deltaLives > 0)
        {
            int cost = MenuEnergyMeter.GetSpeedupPrice(deltaLives);
            if (SpecialInvetory.Instance.canPayCrystals(cost))
            {
                SpecialInvetory.Instance.Add("energy-spent", cost);
                SpecialInvetory.Instance.Remove(SpecialInvetory.Instance.DiamondItem, cost, true);
                EnergyManagerWithBatteries.Instance.addLives(EnergyManagerWithBatteries.Instance.livesLimit);
                EnergyManagerWithBatteries.Instance.saveImmediately();
                SpecialInvetory.Instance.logSpendCrystals("refifl energy", cost);
                ParticlesPlayer.particlePlayer.playSound(ParticlesPlayer.particlePlayer.energyRefill, 1f);
                Hide();
            }
        }
        else
        {
            Hide();
        }
    }

    /// <summary>
    /// Starts the in-app purchase; the outcome is observed through the product's onChange event in
    /// energyInappChanged.
    /// </summary>
    void buyClicked(GameObject go)
    {
        FunSingleton<ShopControler>.Instance.tryBuy(FunSingleton<ShopControler>.Instance.addEnergy);
    }

    /// <summary>
    /// Refreshes the displayed price. A change in the lives limit since updateContentForRefill
    /// means the purchase took effect, so the dialog closes.
    /// </summary>
    void energyInappChanged()
    {
        cost2Text.text = FunSingleton<ShopControler>.Instance.addEnergy.formatedCost;
        if (liveLimit != EnergyManagerWithBatteries.Instance.livesLimit)
        {
            Hide();
        }
    }

    /// <summary>
    /// Hides before showing the refill ad.
    /// </summary>
    void watchRefillVideo(GameObject go)
    {
        Hide();
        FunSingleton<ShopControler>.Instance.showAds(ShopControler.AdType.Refill);
    }

    void setEventsForRefill()
    {
        UIEventListener.Get(button1).onClick += refillClicked;
        UIEventListener.Get(button2).onClick += buyClicked;
        UIEventListener.Get(button3).onClick += watchRefillVideo;
        FunSingleton<ShopControler>.Instance.addEnergy.onChange += energyInappChanged;
    }

    void unsetEventsForRefill()
    {
        UIEventListener.Get(button1).onClick -= refillClicked;
        UIEventListener.Get(button2).onClick -= buyClicked;
        UIEventListener.Get(button3).onClick -= watchRefillVideo;
        FunSingleton<ShopControler>.Instance.addEnergy.onChange -= energyInappChanged;
    }

    /// <summary>
    /// Pool of flying coins for the tap bonus, built once in showGifted and reused. Ten taps of 100
    /// coins each make 1000 in total. trapCoinEnd only fixes the direction of flight.
    /// </summary>
    public List<CoinInMineMap> trapCoins = new List<CoinInMineMap>();
    public CoinInMineMap coinPrefab;
    DateTime trapTime = DateTime.Now;
    int liveLimit = 5;
    int maxCoins = 10;
    int coinsEachT = 100;
    UnityEngine.Vector3 trapCoinBegin = Vector3.zero;
    UnityEngine.Vector3 trapCoinEnd = new UnityEngine.Vector3(240f, 850f, 0);

    /// <summary>
    /// Starts the timed tap bonus. On first use it creates maxCoins hidden coins parented to the
    /// dialog at depth 40 and scale 2, starting 80 below button4's position. Each show hides every
    /// coin, and removes the tap handler before adding it so repeated shows keep a single
    /// subscription. All other content is hidden and showTrap starts the countdown.
    /// </summary>
    public void showGifted()
    {
        if (trapCoins.Count == 0)
        {
            for (int i = 0; i < maxCoins; i++)
            {
                CoinInMineMap tempCoin = coinPrefab.PoolInstantiate() as CoinInMineMap;
                tempCoin.mySpritre.depth = 40;
                Transform cTransform = tempCoin.transform;
                cTransform.parent = this.transform;
                UnityEngine.Vector3 tempPos = button4.gameObject.transform.position;
                tempPos.z = 0;
                tempPos.y = tempPos.y - 80;
                trapCoinBegin = tempPos;
                cTransform.localPosition = tempPos;
                cTransform.localScale = new UnityEngine.Vector3(2, 2, 0);
                tempCoin.gameObject.SetActive(false);
                trapCoins.Add(tempCoin);
            }
        }
        foreach (CoinInMineMap c in trapCoins)
        {
            c.gameObject.SetActive(false);
        }

        Show();
        setSize(1350);

        trapCount = 0;
        UIEventListener.Get(button4).onClick -= trapClicked;
        UIEventListener.Get(button4).onClick += trapClicked;
        imageTexture.gameObject.SetActive(false);
        topCount.SetActive(false);
        rateImage.SetActive(false);
        alienImage.SetActive(false);
        downHint.SetActive(false);
        enhanceCostLine.gameObject.SetActive(false);
        mainItem.gameObject.SetActive(false);
        lineHolder.SetActive(false);
        mainText.gameObject.SetActive(false);
        hintText.gameObject.SetActive(false);
        titleText.gameObject.SetActive(false);

        button1.SetActive(false);
        button2.SetActive(false);
        button3.SetActive(false);
        showTrap();
        EgameStart.uploadEvent("BaoZang_Show");
    }
    /// <summary>
    /// Each tap up to maxCoins lowers the shown remaining reward (after the third tap, (10 - 3) *
    /// 100 = 700), plays a sound and launches the first idle coin. One more tap after the last coin
    /// closes the bonus.
    /// </summary>
    void trapClicked(GameObject go)
    {
        EgameStart.uploadEvent("BaoZang_Click");
        if (trapCount >= maxCoins)
        {
            closeTrap();
        }
        else
        {
            trapCount++;

            trapMsg.text = string.Format(Language.Get("BaoZang3"), ((maxCoins - trapCount) * coinsEachT).ToString());
            ParticlesPlayer.particlePlayer.playBuySound();
            foreach (CoinInMineMap cCoin in trapCoins)
            {
                if (!cCoin.gameObject.activeSelf)
                {
                    cCoin.gameObject.transform.localPosition = trapCoinBegin;
                    cCoin.moveToSp((trapCoinEnd - trapCoinBegin).normalized, 32, 35, moveOver);
                    cCoin.gameObject.SetActive(true);
                    return;
                }
            }

        }
    }
    /// <summary>
    /// Each coin that arrives credits coinsEachT coins and goes back to the pool; the inventory is
    /// saved in closeTrap.
    /// </summary>
    void moveOver(CoinInMineMap coin)
    {
        SpecialInvetory.Instance.Add(SpecialInvetory.Instance.CoinItem, coinsEachT);
        coin.gameObject.SetActive(false);
    }

    /// <summary>
    /// TimeSpan.Seconds is the whole-seconds part, truncated. Because the deadline is 11 seconds
    /// ahead, the display starts at 10 and the bonus closes when it reaches 0 or less.
    /// </summary>
    void Update()
    {
        if (trapActived)
        {
            int leftSeconds = (trapTime - DateTime.Now).Seconds;
            trapTick.text = string.Empty + string.Format(Language.Get("BaoZang4"), leftSeconds.ToString());
            if (leftSeconds <= 0)
            {
                closeTrap();
            }
        }
    }

    /// <summary>
    /// Shows the bonus widgets, hides the x button so it cannot be closed, shows the full 1000-coin
    /// reward, sets the deadline 11 seconds ahead and starts the tapping-hand animation near
    /// button4.
    /// </summary>
    void showTrap()
    {
        trapActived = true;
        trapBG_A.gameObject.SetActive(true);
        trapBG_B.gameObject.SetActive(true);
        xButton.gameObject.SetActive(false);
        trapBox.gameObject.SetActive(true);
        button4.SetActive(true);
        trapTick.gameObject.SetActive(true);
        trapTitle.gameObject.SetActive(true);
        trapTitle.text = Language.Get("BaoZang1");
        trapTitle.lineWidth = 850;
        trapMsg.gameObject.SetActive(true);
        trapMsg.text = string.Format(Language.Get("BaoZang3"), (maxCoins * coinsEachT).ToString());
        trapClock.gameObject.SetActive(true);
        trapTime = DateTime.Now.AddSeconds(11);
        trapTick.text = string.Empty + string.Format(Language.Get("BaoZang4"), (trapTime - DateTime.Now).Seconds.ToString());
        trapHand.startTappingInLocal(new Vector3(257, 15, 0), button4.gameObject.transform.parent.transform);
    }
    /// <summary>
    /// Reached when the timer runs out or on the extra tap. It hides, ends the trap state, brings
    /// the x button back, hides the bonus widgets, saves the credited coins and stops the hand.
    /// </summary>
    void closeTrap()
    {
        Hide();
        trapActived = false;
        trapBG_A.gameObject.SetActive(false);
        trapBG_B.gameObject.SetActive(false);
        xButton.gameObject.SetActive(true);
        trapBox.gameObject.SetActive(false);
        button4.SetActive(false);
        trapTick.gameObject.SetActive(false);
        trapTitle.gameObject.SetActive(false);
        trapMsg.gameObject.SetActive(false);
        trapClock.gameObject.SetActive(false);
        SpecialInvetory.Instance.SaveImmediately();
        trapHand.stopTapping();
    }

    /// <summary>
    /// Opens the refill mode without resizing. It records the current b1, b2 and refill positions
    /// as bases and asks the energy manager to fire its events; updateContentForRefill, which lays
    /// out this mode, starts from these bases.
    /// </summary>
    public void showRefill()
    {
        Show();

        setEventsForRefill();

        titleText.gameObject.SetActive(false);
        imageTexture.gameObject.SetActive(false);
        topCount.SetActive(false);
        rateImage.SetActive(false);
        alienImage.SetActive(false);
        downHint.SetActive(false);
        enhanceCostLine.gameObject.SetActive(false);
        mainItem.gameObject.SetActive(false);
        lineHolder.SetActive(false);
        mainText.gameObject.SetActive(false);
        hintText.gameObject.SetActive(false);

        costholder2.SetActive(true);

        FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(cost1Ico, "item-crystal", 0.5f);

        costHolder1.transform.localPosition = new Vector3(250, 0);

        button1bg.enabled = true;
        button1Collider.enabled = true;

        button1bg.spriteName = buttonBigName;
        button1bg.color = Color.white;
        button1bg.cachedTransform.localScale = buttonBigSize;

        button1Label.color = Color.black;

        button1LeftIco.gameObject.SetActive(false);
        button1PreIco.gameObject.SetActive(false);

        button1.SetActive(true);

        basePositionForB1 = b1.localPosition;
        basePositionForB2 = b2.localPosition;
        baseRefillPosition = refillHolder.transform.localPosition;

        refillHolder.SetActive(true);
        EnergyManagerWithBatteries.Instance.fireEvents();
    }

    /// <summary>
    /// Height is 920, plus 220 when the lives limit is 5 (the extra-energy purchase button), plus
    /// 220 when a refill is needed and an ad can refill. Limit 5 with an ad gives 1360. Positions
    /// go back to their bases first so repeated calls do not add up. setSize runs only when the
    /// height actually changes.
    /// </summary>
    public void updateContentForRefill(bool needRefill)
    {
        liveLimit = EnergyManagerWithBatteries.Instance.livesLimit;
        float size = 920;
        if (liveLimit == 5)
        {
            size += 220;
        }
        bool needshowAds = needRefill && FunSingleton<ShopControler>.Instance.canRefillVideo();
        if (needshowAds)
        {
            size += 220;
        }
        b1.localPosition = basePositionForB1;
        b2.localPosition = basePositionForB2;
        refillHolder.transform.localPosition = baseRefillPosition;

        // Any height of the refill title above 94 is added to the dialog and lowers the refill
        // group: a title 130 tall adds 36.
        int addHeight = Mathf.CeilToInt(refillTitle.cachedTransform.localScale.y * refillTitle.relativeSize.y) - 94;
        if (addHeight > 0)
        {
            size += addHeight;
        }
        if (bg.localScale.y != size)
        {
            setSize(size);
        }
        if (addHeight > 0)
        {
            UnityEngine.Vector3 tempV3 = baseRefillPosition;
            tempV3.y -= addHeight;
            refillHolder.transform.localPosition = tempV3;
        }

        if (liveLimit == 5)
        {
            button2.SetActive(true);
            multiLine2.SetActive(true);
            button2Label.text = "extra_energy";
            button2Label.color = Color.black;
            button2Label.pivot = UIWidget.Pivot.Center;
            button2Label.cachedTransform.localScale = buttonBigTextSize;
            // Label at (-300,10,-1)+(300,30,0) = (0,40,-1); icon at (-295,40,0). The background is
            // 40 taller than a normal big button.
            button2Label.cachedTransform.localPosition = buttonBilLeftTextPos + new UnityEngine.Vector3(-buttonBilLeftTextPos.x, 30, 0);

            button2BG.spriteName = buttonBigName1;
            button2BG.color = extraLightBlue;
            Vector3 temp = buttonBigSize;
            temp.y = temp.y + 40;
            button2BG.cachedTransform.localScale = temp;

            button2Collider.size = buttonBigBox;
            FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(button2LeftIco, "menu-energy-battery-big", 0.6f);
            button2LeftIco.cachedTransform.localPosition = buttonBilLeftTextPos + new UnityEngine.Vector3(5, 30, 1);
            button2LeftIco.gameObject.SetActive(true);

            button2PreIco.color = Color.white;
            FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(button2PreIco, "menu-energy-battery-big", 0.6f);
            UnityEngine.Vector3 tempV3 = button2PreIco.cachedTransform.localPosition;
            tempV3.y = 40;
            button2PreIco.cachedTransform.localPosition = tempV3;
            button2PreIco.gameObject.SetActive(true);

            FunSingleton<ShopControler>.Instance.UpdateIAPDescription(FunSingleton<ShopControler>.Instance.addEnergy, true);
            tempV3 = costholder2.transform.localPosition;
            tempV3.x = 0;
            tempV3.y = -35;
            costholder2.transform.localPosition = tempV3;
            cost2Text.text = FunSingleton<ShopControler>.Instance.addEnergy.formatedCost;

            tempV3 = b1.localPosition;
            tempV3.y += 40;
            b1.localPosition = tempV3;
            tempV3 = b2.localPosition;
            tempV3.y += 20;
            b2.localPosition = tempV3;
        }
        else
        {
            // Without the extra-energy button, button1 takes button2's slot.
            button2.SetActive(false);
            b1.localPosition = b2.localPosition;
        }
        if (needshowAds)
        {
            // Both buttons rise 220 to make room for the video refill button, which shows a
            // one-battery refill line.
            UnityEngine.Vector3 tempV3 = b1.localPosition;
            tempV3.y += 220;
            b1.localPosition = tempV3;
            tempV3 = b2.localPosition;
            tempV3.y += 220;
            b2.localPosition = tempV3;


            button3.SetActive(true);
            button3Line.SetActive(true);
            button3downLabel.text = "WATCH VIDEO";
            string[] topTexts = { "REFILL_ONE" };
            string[] bottomTexts = { "menu-energy-battery-big" };
            button3TopLine.setByText(topTexts, bottomTexts);
        }
        else
        {
            button3.SetActive(false);
        }




    }

    /// <summary>
    /// Moves the dialog by 10 on x and z when showing starts, and shows the dim background at the
    /// dialog's new z so it layers against it.
    /// </summary>
    public override void ShowStarted()
    {
        UnityEngine.Vector3 tempVector = transform.localPosition;
        tempVector.x += 10;
        tempVector.z += 10;
        transform.localPosition = tempVector;
        DialogBG.instance.showForZ(tempVector.z);
        base.ShowStarted();
    }
    /// <summary>
    /// Button2 closes through hideEvent, which also runs any hideSpecialCallback.
    /// </summary>
    void setEventsForSpecial()
    {
        UIEventListener.Get(button2).onClick += hideEvent;
    }

    void unsetEventsForSpecial()
    {
        UIEventListener.Get(button2).onClick -= hideEvent;
    }

    void setEventsForRate()
    {
        UIEventListener.Get(button2).onClick += rateApp;
    }

    void unsetEventsForRate()
    {
        UIEventListener.Get(button2).onClick -= rateApp;
    }

    /// <summary>
    /// Marks the app as rated, which makes showRateApp refuse from then on, adds the diamond reward
    /// and hides.
    /// </summary>
    void rateApp(GameObject go)
    {
        InGameSerializedSingleton<TutorialProgressManager>.Instance.appRated = true;
        SpecialInvetory.Instance.Add(SpecialInvetory.Instance.DiamondItem, rateAppReward, true);
        Hide();
    }

    public void showAlienUnlock()
    {
        if (IsShowed)
        {
            return;
        }
        Show();

        setEventsForSpecial();

        hintText.gameObject.SetActive(true);
        hintText.cachedTransform.localScale = DialogGui.smallTextSize;
        hintText.text = Language.Get("new_character_unlocked2");
        hintText.lineWidth = 700;
        hintText.color = Color.black;

        setSize(1600);

        topCount.SetActive(false);
        downHint.SetActive(false);
        rateImage.SetActive(false);
        enhanceCostLine.gameObject.SetActive(false);
        mainItem.gameObject.SetActive(false);
        lineHolder.SetActive(false);
        refillHolder.SetActive(false);
        costHolder1.SetActive(false);
        costholder2.SetActive(false);
        multiLine2.SetActive(false);
        button3.SetActive(false);
        mainText.gameObject.SetActive(false);
        imageTexture.gameObject.SetActive(false);
        alienImage.SetActive(true);
        hintText.gameObject.SetActive(true);
        titleText.gameObject.SetActive(true);
        titleText.text = Language.Get("new_character_unlocked");
        titleText.lineWidth = 850;

        button1.SetActive(false);
        button2Collider.size = buttonBigBox;

        button2BG.spriteName = buttonBigName;
        button2BG.color = Color.white;
        button2BG.cachedTransform.localScale = buttonBigSize;

        button2Label.text = "OK";
        button2Label.pivot = UIWidget.Pivot.Center;
        button2Label.cachedTransform.localPosition = buttonBigTextPos;
        button2Label.cachedTransform.localScale = buttonBigTextSize;
        button2Label.color = Color.black;

        button2LeftIco.gameObject.SetActive(false);
        button2PreIco.gameObject.SetActive(false);

        button2.SetActive(true);
    }

    /// <summary>
    /// Skipped while the dialog is showing or once the app is rated. localizeText is off because
    /// the label gets an already formatted translated string.
    /// </summary>
    public void showRateApp()
    {
        if (IsShowed || InGameSerializedSingleton<TutorialProgressManager>.Instance.appRated)
        {
            return;
        }
        Show();

        setEventsForRate();

        hintText.gameObject.SetActive(true);
        hintText.cachedTransform.localScale = DialogGui.smallTextSize;
        hintText.text = String.Format(Language.Get("rate_app_desc"), rateAppReward);
        hintText.lineWidth = 700;
        hintText.color = Color.black;

        setSize(1280);

        topCount.SetActive(false);
        downHint.SetActive(false);
        alienImage.SetActive(false);
        enhanceCostLine.gameObject.SetActive(false);
        mainItem.gameObject.SetActive(false);
        lineHolder.SetActive(false);
        refillHolder.SetActive(false);
        costHolder1.SetActive(false);
        costholder2.SetActive(false);
        multiLine2.SetActive(false);
        button3.SetActive(false);
        mainText.gameObject.SetActive(false);
        imageTexture.gameObject.SetActive(false);
        rateImage.SetActive(true);
        hintText.gameObject.SetActive(true);
        titleText.gameObject.SetActive(true);
        titleText.text = Language.Get("rate_app_label");
        titleText.lineWidth = 600;

        button1.SetActive(false);
        button2Collider.size = buttonBigBox;

        button2BG.spriteName = buttonBigName;
        button2BG.color = Color.white;
        button2BG.cachedTransform.localScale = buttonBigSize;

        button2Label.localizeText = false;
        button2Label.text = String.Format(Language.Get("rate_now"), rateAppReward);
        button2Label.pivot = UIWidget.Pivot.Center;
        button2Label.color = Color.black;
        button2Label.cachedTransform.localScale = buttonBigTextSize;

        FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(button2LeftIco, SpecialInvetory.Instance.DiamondItem, 0.5f);
        // Centres label and diamond as a pair: the label moves left by half the icon width plus 8,
        // and the icon moves right by half the label width plus 8, at z -2 to draw in front. Icon
        // 60 and label 300 give -38 and 158.
        UnityEngine.Vector3 tempV3 = buttonBigTextPos;
        tempV3.x = -button2LeftIco.cachedTransform.localScale.x * 0.5f - 8;
        button2Label.cachedTransform.localPosition = tempV3;
        tempV3.x = button2Label.cachedTransform.localScale.x * button2Label.relativeSize.x * 0.5f + 8;
        tempV3.z = -2;
        button2LeftIco.cachedTransform.localPosition = tempV3;
        button2LeftIco.gameObject.SetActive(true);

        button2PreIco.gameObject.SetActive(false);

        button2.SetActive(true);
    }

    /// <summary>
    /// Height is 1280 + round(-80 + hint height): a hint 200 tall gives 1400. sizeAdd is always
    /// -80, so the hint sits at y -110. The congratulation image is enabled after setSize hid it.
    /// Button2 closes and runs the callback. Clearing the flag means this message is offered only
    /// once.
    /// </summary>
    public void showAllMinesCompleted(Action hideCallback)
    {
        Show();

        float size = -80;

        hintText.gameObject.SetActive(true);
        hintText.cachedTransform.localScale = DialogGui.baseTextSize;
        hintText.text = Language.Get("finisg_all_3world_message");
        hintText.lineWidth = 700;
        hintText.color = Color.black;

        float sizeAdd = UnityEngine.Mathf.Round(size);

        size += hintText.cachedTransform.localScale.y * hintText.relativeSize.y;
        size = UnityEngine.Mathf.Round(size);

        setSize(1280 + size);

        congratulationImage.SetActive(true);

        setB2Hide();

        hideSpecialCallback = hideCallback;

        topCount.SetActive(false);
        downHint.SetActive(false);
        rateImage.SetActive(false);
        alienImage.SetActive(false);
        enhanceCostLine.gameObject.SetActive(false);
        mainItem.gameObject.SetActive(false);
        lineHolder.SetActive(false);
        refillHolder.SetActive(false);
        costHolder1.SetActive(false);
        costholder2.SetActive(false);
        multiLine2.SetActive(false);
        button3.SetActive(false);
        mainText.gameObject.SetActive(false);
        hintText.cachedTransform.localPosition = new UnityEngine.Vector3(0, -150 - sizeAdd * 0.5f, 0);
        titleText.gameObject.SetActive(true);
        titleText.text = Language.Get("finisg_all_3world_title");
        titleText.lineWidth = 850;
        titleText.cachedTransform.localScale = titleTextTextSize;
        imageTexture.gameObject.SetActive(false);

        button1.SetActive(false);
        button2Collider.size = buttonBigBox;

        button2BG.spriteName = buttonBigName;
        button2BG.color = Color.white;
        button2BG.cachedTransform.localScale = buttonBigSize;

        button2Label.text = "NICEEE!";
        button2Label.pivot = UIWidget.Pivot.Center;
        button2Label.cachedTransform.localPosition = buttonBigTextPos;
        button2Label.cachedTransform.localScale = buttonBigTextSize;
        button2Label.color = Color.black;

        button2LeftIco.gameObject.SetActive(false);
        button2PreIco.gameObject.SetActive(false);

        button2.SetActive(true);

        InGameSerializedSingleton<TutorialProgressManager>.Instance.canShowAllMines = false;
    }

    /// <summary>
    /// Returns false without changes while another mode is showing. Height starts at -400, adds the
    /// image height plus 50 and then the hint height, on top of 1280. An image 300 tall and a hint
    /// 150 tall give 1380 with the hint at y -125. With no image and the same hint, 1030 with the
    /// hint at y 50.
    /// </summary>
    public bool showSpecialAction(string title, string text, Texture2D img, string buttonText, Action hideCallback)
    {
        if (IsShowed)
        {
            return false;
        }
        Show();

        float size = -400;
        if (img != null)
        {
            size += img.height + 50;
        }

        hintText.gameObject.SetActive(true);
        hintText.cachedTransform.localScale = DialogGui.smallTextSize;
        hintText.text = text;
        hintText.lineWidth = 700;
        hintText.color = Color.black;

        float sizeAdd = UnityEngine.Mathf.Round(size);

        size += hintText.cachedTransform.localScale.y * hintText.relativeSize.y;
        size = UnityEngine.Mathf.Round(size);

        setSize(1280 + size);

        setEventsForSpecial();

        hideSpecialCallback = hideCallback;

        topCount.SetActive(false);
        downHint.SetActive(false);
        rateImage.SetActive(false);
        alienImage.SetActive(false);
        enhanceCostLine.gameObject.SetActive(false);
        mainItem.gameObject.SetActive(false);
        lineHolder.SetActive(false);
        refillHolder.SetActive(false);
        costHolder1.SetActive(false);
        costholder2.SetActive(false);
        multiLine2.SetActive(false);
        button3.SetActive(false);
        mainText.gameObject.SetActive(false);
        hintText.cachedTransform.localPosition = new UnityEngine.Vector3(0, -150 - sizeAdd * 0.5f, 0);
        titleText.gameObject.SetActive(true);
        titleText.text = title;
        titleText.lineWidth = 850;
        imageTexture.gameObject.SetActive(img != null);
        if (img != null)
        {
            imageTexture.mainTexture = img;
            // NGUI sizes the texture widget to the image's native pixel size.
            imageTexture.MakePixelPerfect();
        }
        button1.SetActive(false);
        button2Collider.size = buttonBigBox;

        button2BG.spriteName = buttonBigName;
        button2BG.color = Color.white;
        button2BG.cachedTransform.localScale = buttonBigSize;

        button2Label.text = buttonText;
        button2Label.pivot = UIWidget.Pivot.Center;
        button2Label.cachedTransform.localPosition = buttonBigTextPos;
        button2Label.cachedTransform.localScale = buttonBigTextSize;
        button2Label.color = Color.black;

        button2LeftIco.gameObject.SetActive(false);
        button2PreIco.gameObject.SetActive(false);

        button2.SetActive(true);

        return true;
    }

    #region IDialog implementation

    /// <summary>
    /// Explicit interface members that give the manager the component's transform and gameObject.
    /// </summary>
    UnityEngine.Transform IDialog.transform
    {
        get
        {
            return base.transform;
        }
    }

    GameObject IDialog.gameObject
    {
        get
        {
            return base.gameObject;
        }
    }

    #endregion
}
