/*
 * Shows the reward revealed from a treasure chest, a megaquest, a bought chest or a discovered
 * recipe, and animates it in with staged NGUI tweens. The entry points (showMegaquest,
 * ShowWithParam, showBuy, showFoundRecipes, or LoadParameters with an int type) set source flags
 * and the recipe in loaded before Show runs. ShowStarted picks an item layout when loaded is null
 * and a recipe layout otherwise, then hides and positions every element. ShowFinished reveals the
 * elements through chained tweens kept in tw. OK and get-chest clicks hand the reward to the
 * owning manager and move to the next screen, and HideStarted clears the source flags, so they
 * must be set again before the next show.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class GuiScreen_TreasureChestItemFound : Gui, IDialog
{
	/// <summary>
	/// Base sprite scale for the revealed item; ShowStarted multiplies it per item kind, and the
	/// recipe sprite uses two thirds of it (2.0).
	/// </summary>
	public const float baseItemScale = 3.0f;
	public UISprite ItemFoundSpriteInstance;
	public UILabel itemCount;
	
	/// <summary>
	/// Position of the plus sign between recipe ingredients: centred for normal recipes, shifted
	/// left for special ones.
	/// </summary>
	public static Vector3 plusPosBase = new Vector3(0, 1, 0);
	public static Vector3 plusPosSpecial = new Vector3(-165, 1, 0);
	/// <summary>
	/// Ingredient name positions for normal recipes (left and right of the holders) and for special
	/// recipes (below the holder).
	/// </summary>
	public static Vector3 nameBasePos1 = new Vector3(-145, -1, -1);
	public static Vector3 nameBasePos2 = new Vector3(145, -1, -1);
	public static Vector3 nameSpecialPos = new Vector3(0, -125, -1);
	/// <summary>
	/// Ingredient holder positions: indices 0 and 1 give the two-side layout of normal recipes, and
	/// indices 2 and 3 give the special-recipe layout.
	/// </summary>
	public static Vector3[] holderPos = new Vector3[] {
		new Vector3(-180, 0, 0),
		new Vector3(180, 0, 0),
		new Vector3(-330, 0, 0),
		Vector3.zero
	};


    /// <summary>
    /// Prepares a megaquest reward: loaded is cleared so ShowStarted uses the item layout, and the
    /// equipment and item come from MissionManager and TreasureChestManager before Show is called.
    /// </summary>
    public void showMegaquest(System.Action cb, TreasureChestManager.TreasureChestData megaquestReward)
    {
        // The OK button blinks only when the megaquest count is exactly 2.
        canBlick = MissionManager.Instance.getMegaquest().count == 2;
        callback = cb;
        loaded = null;
        fromMegaquest = true;
        foundEquipment = MissionManager.Instance.getMegaquestEquipment();
        rewardName = megaquestReward.rewardName;
        foundItem = TreasureChestManager.Instance.GetFoundItemByName(rewardName);
        Show();
    }

    /// <summary>
    /// Prepares the recipe layout for a recipe given by the caller; fromResultScreen is kept in
    /// tmpBool, and isFirst decides whether the OK button blinks.
    /// </summary>
    public void ShowWithParam(InventoryItemRecipe param, bool fromResultScreen, bool isFirst)
    {
        fromHeroic = false;
        canBlick = isFirst;
        tmpBool = fromResultScreen;
        fromMegaquest = false;
        // The CRAFT button is offered only once the crafting tutorial has moved past
        // craftingCollected; ShowFinished copies this flag and then clears it.
        canShowSecondbutton = InGameSerializedSingleton<TutorialProgressManager>.Instance.craftTutorialState > TutorialProgressManager.CraftingTutorialState.craftingCollected;
        secondBUttonText.text = "CRAFT";
        updateSecondButtonTextSize();
        loaded = param;/////this is recipe
        Show();
    }

	/// <summary>
	/// Keeps the label at scale 140 unless its width would exceed 440, then shrinks it uniformly to
	/// fit. Example: relativeSize.x 4 gives 560 &gt; 440, so the scale becomes floor(440 / 4) = 110
	/// on both axes.
	/// </summary>
	private void updateSecondButtonTextSize()
	{
		var tmp = secondBUttonText.relativeSize.x * 140;
		var sc = secondBUttonText.cachedTransform.localScale;
		sc.x = 140;
		if (tmp > 440)
		{
			sc.x = Mathf.Floor(440 / secondBUttonText.relativeSize.x);
		}
		sc.y = sc.x;
		secondBUttonText.cachedTransform.localScale = sc;
	}
	
	/// <summary>
	/// Loads the recipe at index from a list found in a mine and asks EndGameProgressManager to
	/// switch to its Recipes view. Show is not called here. okClicked later walks through the rest
	/// of the list.
	/// </summary>
	public void showFoundRecipes(List<string> recipeNames, int index)
    {
        fromHeroic = false;
        canBlick = false;
        inMineFoundRecipes = recipeNames;
        inMineFoundRecipesProgress = index;
        loaded = ResourcesManager.Instance.getRecipeByName(inMineFoundRecipes[inMineFoundRecipesProgress]);
        InGameSerializedSingleton<EndGameProgressManager>.Instance.switchTo(EndGameProgressManager.DataToSend.SeeNextEndLevel.Recipes);
    }

    /// <summary>
    /// Runs the shop-close callback once with null and drops it so it cannot fire twice, then hides
    /// only if the screen is still shown.
    /// </summary>
    void hideBoughtTreasure()
    {
        if (afterBoughtCallback != null)
            afterBoughtCallback(null);
        afterBoughtCallback = null;
        if (IsShowed)
            Hide();
    }

    /// <summary>
    /// Hides any current content first so the bought-chest preset starts from a clean HideStarted
    /// reset, then stores the shop callback and shows.
    /// </summary>
    public void showBuy(Action<object> shopCloseCallback)
    {
        if (IsShowed)
            Hide();
        afterBoughtCallback = shopCloseCallback;
        presetForBought();
        Show();
    }

    /// <summary>
    /// Loads the bought chest's equipment and reward name from MarketManager. isBought makes
    /// ShowStarted and the click handlers take the market path.
    /// </summary>
    void presetForBought()
    {
        canBlick = false;
        loaded = null;
        isBought = true;
        foundEquipment = InGameSerializedSingleton<MarketManager>.Instance.getBoughtChestEquipment;
        rewardName = InGameSerializedSingleton<MarketManager>.Instance.getBoughtChest.rewardName;
        foundItem = TreasureChestManager.Instance.GetFoundItemByName(rewardName);
        Debug.LogFormat("reward name is: {0}", rewardName);
    }

	/// <summary>
	/// Decodes an int type from the first parameter. Types 2, 3 and 4 are bought-chest shows that
	/// differ only in the after-buy callback. Any other int is a chest opened from play, and type 1
	/// marks it heroic. A non-int or missing parameter leaves both isTreasure and fromHeroic false.
	/// </summary>
	public override void LoadParameters(params System.Object[] Parameters)
	{
		base.LoadParameters(Parameters);
		fromHeroic = false;
        isTreasure = false;
        if (Parameters != null && Parameters.Length > 0 && Parameters[0] is int)
        {
            int type = (int)Parameters[0];
            // Type 2 returns to the stats screen after the shop closes. Type 3 runs the mission
            // routine, which invokes callback and hides. Type 4 sets no callback.
            if (type > 1 && type < 5)
            {
                if (type == 2)
                    afterBoughtCallback = afterTreasureRutine;
                else if (type == 3)
                {
                    afterBoughtCallback = afterMissionRutine;
                    // Only type 3 reads a second Action parameter, which afterMissionRutine later
                    // invokes.
                    if (Parameters.Length > 1 && Parameters[1] is Action)
                    {
                        callback = Parameters[1] as Action;
                    }
                }
                else
                    afterBoughtCallback = null;
                presetForBought();
            }
            else
            {
                // Ints outside 2 to 4, such as 0, 1 or 5, are treated as a chest opened from play.
                fromHeroic = type == 1;
                isTreasure = true;
            }
        }
	}

    /// <summary>
    /// True once the OK button is visible and clickable and its slide-in tween (tw[7]) has run and
    /// disabled itself, so callers can tell when the reveal has finished.
    /// </summary>
    public bool okOnPosition
    {
        get { return UIButtom_OK.gameObject.activeSelf && UIButtom_OK.enabled && tw[7] != null && !tw[7].enabled;  }
    }
	
	/// <summary>
	/// Forces every tracked tween except tw[0] to its end state and disables it, stops the
	/// attribute tweens, and puts the main sprite back at x 0 in case a recipe slide was still
	/// running.
	/// </summary>
	private void resetTweens()
	{
		for (int i = 1; i < tw.Length; i++)
			if (tw[i] != null)
				tw[i].setCompleteAndDisable();
        attributes.stopTweens();
        // mainItemPos is shared with the recipe slide animation, which moves its x to -1500 or
        // 1500, so it is reset to 0 here before being written back.
        if (mainItemPositionTween != null)
        {
            mainItemPositionTween.enabled = false;
            mainItemPos.x = 0;
            mainItemPositionTween.cachedTransform.localPosition = mainItemPos;
        }
	}
	
	/// <summary>
	/// Registers this instance with ScreenGuiContainer and wires the three button handlers once,
	/// for the lifetime of the object.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		ScreenGuiContainer.Instance.GuiScreen_TreasureChestItemFoundInstance = this;
		
        // CRAFT button: tries to start crafting the shown recipe in a free experiment slot, opens
        // a dialog when crafting is not possible, and always hides the screen afterwards.
        UIEventListener.Get(secondButton).onClick += delegate(UnityEngine.GameObject o)
        {
            ScreenGuiContainer.Instance.setTopholder(ScreenGuiContainer.TopHolderState.visibleWithMain);
            // tmpBool holds the fromResultScreen argument of ShowWithParam, so the crafting
            // screen's collect action runs first when the recipe came from there.
            if (tmpBool)
            {
                ExperimentSwitchingContainer.Instance.ExperimentDetail.CraftingProgressSubscreen.onCollectButtonPressed();
            }
            if (loaded != null)
            {
                if (loaded.CanBeCrafted())
                {
                    int freeSlot = InGameSerializedSingleton<ExperimentProgressManager>.Instance.getFreeSlot();
                    // getFreeSlot returns a negative value when no slot is free, and that leads to
                    // the no-slots dialog instead of crafting.
                    if (freeSlot >= 0)
                    {
                        loaded.Craft();
                        ExperimentProgressManager.ExperimentData exData = InGameSerializedSingleton<ExperimentProgressManager>.Instance.getExperimentData(freeSlot);
                        ExperimentSwitchingContainer.Instance.SwitchToGui(ExperimentSwitchingContainer.Instance.ExperimentDetail,
                            loaded.AsGameRecipe, freeSlot, (exData != null ? exData.equipmentResult : null));
                        ExperimentSwitchingContainer.Instance.slots.reselect(freeSlot);
						// Tabs are offset by 2 from slot numbers, so slot 0 selects tab 2.
						ExperimentSwitchingContainer.Instance.tabs.switchToNum(freeSlot + 2);
						ExplanantionMarks.Instance.craftingExplementionMark = false;
                    }
					else
                        DialogGui.Instance.showNoSlotsAwailable(true, loaded, InGameSerializedSingleton<ExperimentProgressManager>.Instance.getFirstId());
                }
                else
                {
                    DialogGui.Instance.showMissingIngredients(loaded);
                }
            }
            // Runs on every path, including the missing-ingredients and no-slot dialogs.
            Hide();
        };
        UIEventListener.Get(UIButtom_OK.gameObject).onClick += okClicked;
        UIEventListener.Get(buttonGetChest.gameObject).onClick += getChestClicked;
	}
	
	/// <summary>
	/// init is guarded by started because ShowStarted may run before Start; whichever runs first
	/// caches the values.
	/// </summary>
	protected override void Start()
	{
		base.Start();
		if (!started)
			init();
	}
	
	/// <summary>
	/// Caches the rotating background colour and the base positions of description and attributes.
	/// ShowStarted and the recipe animation offset from these cached values.
	/// </summary>
	private void init()
	{
		col = rotateBG.col;
		started = true;
        basicDescriptionPosition = description.cachedTransform.localPosition;
        baseAttributePosition = attributes.transform.localPosition;
    }

    public BoxCollider UIButtom_OK;
	
	/// <summary>
	/// Starts true, so the crafting collect action runs on OK and CRAFT until ShowWithParam sets a
	/// different value.
	/// </summary>
	private bool tmpBool = true;
	/// <summary>
	/// mainItemPos is both the resting sprite position and the recipe slide target, so its x is
	/// changed during the animation and reset by resetTweens.
	/// </summary>
	private Vector3 mainItemPos = new Vector3(0, 50, -2),
						namePos = new Vector3(0, -240, -1),
						noItemPos = new Vector3(0, 0, -1);
    public BoxCollider buttonGetChest;
    public UISprite okButtonBg;
    public UISprite buttonGetChestBG;
    public TextSizeChanger buttonGetChestTextSizeChanger;
    /// <summary>
    /// Ping-pong alpha tween that makes the OK background blink when canBlick is set; it is rewound
    /// in ShowStarted or HideFinished when not needed.
    /// </summary>
    private TweenAlpha okButtonBgTween;
    public UILabel UILabel_ItemName;
	public InventoryItem foundItem;
	public EquipmentItemData foundEquipment;
	public StarSetter starSetter;
	public UILabel buttonText;
	public UIPanel panel;
	public RotateBG rotateBG;
	public GameObject x2;
	/// <summary>
	/// Rotating background colour cached in init; Update scales its alpha by the panel alpha while
	/// showing.
	/// </summary>
	private Color col;
	/// <summary>
	/// Tween slots: 0 main sprite scale, 1 name scale, from 2 one per star, 7 OK slide, 8 effect
	/// line and then description, 9 recipe items, 10 level requirement, from 11 name lines, 13
	/// count, 14 x2, 15 share, 16 CRAFT, 17 get chest. resetTweens finishes all of them except slot
	/// 0.
	/// </summary>
	private UITweener[] tw = new UITweener[18];
	/// <summary>
	/// Recipe being shown; null selects the item layout. HideStarted clears it.
	/// </summary>
	private InventoryItemRecipe loaded;
	private bool started;
    public GameObject secondButton;
    public UILabel secondBUttonText;
    /// <summary>
    /// Set only by ShowWithParam and cleared at the end of ShowFinished, so CRAFT appears only for
    /// that one show.
    /// </summary>
    private bool canShowSecondbutton;
    /// <summary>
    /// Recipe names found in a mine and the index being shown; okClicked steps through them. A
    /// non-null list makes OK go to the next recipe.
    /// </summary>
    private List<string> inMineFoundRecipes;
    private int inMineFoundRecipesProgress;
    public ParticleSystem leftparticles;
    public ParticleSystem rightParticles;
    public ParticleSystem topParticles;
    public GameObject topBG;
    public UILabel topText;

    public GuiItemAttributes attributes;
    public UILabel description;
    Vector3 basicDescriptionPosition = Vector3.zero;
    Vector3 baseAttributePosition = Vector3.zero;

	/// <summary>
	/// Pooled line showing the recipe result's default effect. It is created on demand under the
	/// description's parent and returned to the pool when not needed.
	/// </summary>
	EffectLine effectLine;

    public GameObject requiredGO;
    public LevelRequiredLabel requiredLabel;

    public GuiRecipe recipeItems;
    public UISprite[] nameLines;

    /// <summary>
    /// Source flags that pick the reward and click handling; HideStarted clears them.
    /// </summary>
    public bool fromMegaquest;
    public bool fromHeroic;
    public Action callback;
    public FBshareButton shareButton;

    string rewardName;
    /// <summary>
    /// When true, ShowStarted starts the blinking OK background.
    /// </summary>
    bool canBlick;

    /// <summary>
    /// isTreasure marks a chest opened from play (set in LoadParameters), and isBought marks a
    /// market chest (set by presetForBought).
    /// </summary>
    bool isTreasure;
    bool isBought;
    /// <summary>
    /// Invoked with null when a bought chest is closed or handed to the shop. It may be null for
    /// parameter type 4.
    /// </summary>
    Action<object> afterBoughtCallback;

    /// <summary>
    /// showing makes Update follow the panel alpha with the background. hiding makes Update fade
    /// the background out.
    /// </summary>
    private bool showing;
    private bool hiding;
    /// <summary>
    /// Slides the recipe sprite off screen and back in with the result sprite; resetTweens stops
    /// it.
    /// </summary>
    private TweenPosition mainItemPositionTween;

	public Transform plus;
	public AnimationCurve tweenMainItemCurve;
	public AnimationCurve tweenUniversalCurve;
	public AnimationCurve tweenTextCurve;
    public AudioClip nItemShowedSound;

	/// <summary>
	/// Prepares layout and content before the show animation. It restores sizes changed by the
	/// previous ShowFinished, chooses the item or recipe layout, and leaves every revealed element
	/// inactive and positioned for ShowFinished to animate.
	/// </summary>
	public override void ShowStarted()
	{
        x2.SetActive(false);
		// The top bar shows without the main bar when the main screen is visible underneath, and
		// shows only the top part otherwise.
		ScreenGuiContainer.Instance.setTopholder(ScreenGuiContainer.Instance.MainScreenInstance.IsShowed ? 
             ScreenGuiContainer.TopHolderState.visibleWithoutMain : 
             ScreenGuiContainer.TopHolderState.onlyTop);
		
		if (!started)
			init();
		
		base.ShowStarted();
		hiding = false;
		
		// Restores full-width colliders (1100) and backgrounds (780), because the two-button
		// layout in ShowFinished shrinks them to 650 and 550.
		Vector3 scale = UIButtom_OK.size;
		scale.x = 1100;
		UIButtom_OK.size = scale;
		scale = buttonGetChest.size;
		scale.x = 1100;
		buttonGetChest.size = scale;
	
        // ShowFinished switches the OK background to the no-colour sprite, so the coloured one is
        // set again here.
        this.okButtonBg.spriteName = DialogGui.bigButtonSpriteName;
		scale = okButtonBg.transform.localScale;
		scale.x = 780;
		okButtonBg.transform.localScale = scale;

		scale = buttonGetChestBG.transform.localScale;
		scale.x = 780;
		buttonGetChestBG.transform.localScale = scale;
		buttonGetChestTextSizeChanger.labelToChange.lineWidth = 0;
		buttonGetChestTextSizeChanger.labelToChange.cachedTransform.localScale = buttonText.cachedTransform.localScale;

		// The blink tween starts at full alpha and ping-pongs over 0.5 s. When blinking is not
		// wanted, an earlier blink tween is rewound and disabled.
		if (canBlick)
		{
			okButtonBgTween = TweenAlpha.Begin(okButtonBg.gameObject, 0.5f, 0.0f, 0.0f);
			okButtonBgTween.from = 1.0f;
			okButtonBgTween.alpha = 1.0f;
			okButtonBgTween.style = UITweener.Style.PingPong;
		}
		else if (okButtonBgTween != null)
		{
			okButtonBgTween.setBeforStartAndDisable();
		}
		// Local copies that the branches below change and that are written back to the transforms
		// at the end.
		Vector3 okBottonPos = UIButtom_OK.transform.localPosition;
		Vector3 panelPos = panel.transform.localPosition;
		Vector3 topTextScale = topText.cachedTransform.localScale;	
		
		// Stops any animation still running from the previous show before the positions are
		// rewritten.
		resetTweens();
		// The OK collider stays disabled until ShowFinished, so the reward cannot be confirmed
		// while it is hidden.
		UIButtom_OK.enabled = false;
        secondButton.SetActive(false);

		int star = 0;
		itemCount.enabled = false;

        shareButton.gameObject.SetActive(false);

        // Chest and megaquest sources may carry a recipe instead of an item, so they are resolved
        // before the layout is chosen.
        if (isTreasure || fromMegaquest || isBought)
        {
            if (isTreasure)
            {
                foundItem = TreasureChestManager.Instance.GetFoundItem(fromHeroic);
            }


            // The recipe placeholder item means the reward is a recipe. Its name comes from
            // rewardName for megaquest and bought chests, and from the chest manager otherwise.
            // Setting loaded switches to the recipe layout below.
            if (foundItem == TreasureChestManager.Instance.recipeItem)
            {
                string recipeName = null;
                if (fromMegaquest || isBought)
                {
                    recipeName = rewardName;
                }
                else
                {
                    recipeName = TreasureChestManager.Instance.getFoundItemName(fromHeroic);
                }
                // The first seven characters of the reward name are dropped before the recipe
                // lookup.
                loaded = ResourcesManager.Instance.getRecipeByName(recipeName.Substring(7));
                
            }
        }
        // Item layout: used for items, equipment and empty chests.
        if (loaded == null)
        {
            // The name label and attributes sit 200 units above their recipe-layout positions.
            Vector3 cachedPos = namePos;
            cachedPos.y += 200;
            UILabel_ItemName.cachedTransform.localPosition = cachedPos;

            cachedPos = baseAttributePosition;
            cachedPos.y += 200;
            attributes.transform.localPosition = cachedPos;
            // The item layout has no effect line, so any line kept from a recipe show goes back to
            // the pool.
            if (effectLine != null)
            {
                effectLine.MarkAsPoolFree();
                effectLine = null;
            }

            showing = true;
            // Megaquest rewards come either as prepared equipment or as a counted item whose
            // amount is in megaquestrewardData.
            if (fromMegaquest)
            {
                FunSingleton<GameController>.Instance.setMenu("magequest treasure open", false);
                
                string itemName = "error";
                float itemQuality = -5;
                float itemScale = baseItemScale;

                if (foundEquipment != null)
                {
                    itemScale *= EquipmentInventory.spriteScale[(int)foundEquipment.Category];
                    star = foundEquipment.Rating;
                    attributes.LoadFromContent(foundEquipment);
                    itemName = foundEquipment.baseItem.IngameName;
                    itemQuality = foundEquipment.myQuality;
                    shareButton.actionId = 8;
                    // The share button gets the "found" text with the equipment name.
                    shareButton.preset("description", string.Format(Language.Get("open_graph_found"), foundEquipment.IngameName), false);
                }
                else
                {
                    // N0 prints the count with group separators and no decimals in the active
                    // culture, for example 12500 as 12,500 in English.
                    itemCount.text = string.Format(Language.usedCultureInfo, "{0:N0}", MissionManager.Instance.megaquestrewardData.contentCount);
                    itemCount.enabled = true;
                    itemName = MineManager.adaptiveRound(MissionManager.Instance.megaquestrewardData.contentCount) + "x " + foundItem.IngameName;
                    if (foundItem == TreasureChestManager.Instance.crystalItem)
                        itemQuality = -2;
                    else
                        itemQuality = -1;
                    UILabel_ItemName.text = Language.Get(foundItem.IngameName);
                    star = foundItem.Rating;
                }

                // Example of the scale: an ingredient with rating -2 gets 3.0 × 0.8 × 0.5 = 1.2.
                // Equipment is first multiplied by its category's sprite scale.
                if (foundItem is InventoryItemIngredient)
                    itemScale *= 0.8f;
                if (foundItem.Rating == -2)
                    itemScale *= 0.5f;
                if (foundItem.Rating == -3)
                    itemScale *= 1.25f;
                FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(ItemFoundSpriteInstance, foundItem.SpriteName, itemScale);

                buttonText.text = "NICEEE!";
            }
            else
            {
                // Records the current menu name for a bought chest or for a chest opened from
                // play.
                if (isBought)
                {
                    FunSingleton<GameController>.Instance.setMenu("treasure chest bought", false);
                }
                else
                {
                    FunSingleton<GameController>.Instance.setMenu("treasure chest open", true);
                }
                
                string itemName = "error";
                float itemQuality = -5;

                if (foundItem != null)
                {
					if (foundItem.IsEquipment)
					{
                        if (!isBought)
                        {
                            // When the saved chest equipment has the same name as the found item,
                            // it is reused so the same piece is shown again. Otherwise a new piece
                            // is generated.
                            if (InGameSerializedSingleton<EndGameProgressManager>.Instance.treasureChestEq != null && InGameSerializedSingleton<EndGameProgressManager>.Instance.treasureChestEq.name == foundItem.name)
                            {
                                foundEquipment = (EquipmentItemData)InGameSerializedSingleton<EndGameProgressManager>.Instance.treasureChestEq;
                            }
                            else
                            {
                                // The generate type is offset from treasurechestWood by the chest
                                // type index, so index 0 gives treasurechestWood.
                                foundEquipment = new EquipmentItemData(foundItem as InventoryItemEquipment,
                                (EquipmentItemData.EquipmentGenerateType)EquipmentItemData.EquipmentGenerateType.treasurechestWood + TreasureChestManager.Instance.getTreasureChestType(fromHeroic));
                            }
                        }
                        shareButton.actionId = 8;
                        shareButton.preset("description", string.Format(Language.Get("open_graph_found"), foundEquipment.IngameName), false);
						itemName = foundEquipment.baseItem.IngameName;
						itemQuality = foundEquipment.myQuality;
						star = foundEquipment.Rating;
						attributes.LoadFromContent(foundEquipment);
                        // Generated chest equipment is saved at once so a later show of the same
                        // chest finds it by name. Bought equipment comes from MarketManager and is
                        // not saved here.
                        if (!isBought)
                        {
                            InGameSerializedSingleton<EndGameProgressManager>.Instance.treasureChestEq = foundEquipment;
                            InGameSerializedSingleton<EndGameProgressManager>.Instance.SaveImmediately();
                        }
					}
					else
					{
                        int count = 0;

                        // The count comes from the bought chest, the heroic chest or the normal
                        // chest, depending on the source.
                        if (isBought)
                        {
                            count = InGameSerializedSingleton<MarketManager>.Instance.getBoughtChest.contentCount;
                        }
                        else
                            count = fromHeroic ? TreasureChestManager.Instance.heroicChest.contentCount : TreasureChestManager.Instance.contentCount;

						itemName = MineManager.adaptiveRound(count) + "x " + foundItem.IngameName;
						if (foundItem == TreasureChestManager.Instance.crystalItem)
							itemQuality = -2;
						else
							itemQuality = -1;
                        // Shows the amount with group separators; foundEquipment is cleared so
                        // ShowFinished does not reveal attributes for a stack item.
                        itemCount.text = string.Format(Language.usedCultureInfo, "{0:N0}", count);
						itemCount.enabled = true;
						foundEquipment = null;
						UILabel_ItemName.text = Language.Get(foundItem.IngameName);

						star = foundItem.Rating;
					}
					buttonText.text = "NICEEE!";

					float itemScale = baseItemScale;
					if (foundEquipment != null)
						itemScale *= EquipmentInventory.spriteScale[(int)foundEquipment.Category];
					if (foundItem is InventoryItemIngredient)
						itemScale *= 0.8f;
					if (foundItem.Rating == -2)
						itemScale *= 0.5f;
					if (foundItem.Rating == -3)
						itemScale *= 1.25f;
                    FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(ItemFoundSpriteInstance, foundItem.SpriteName, itemScale);
				}
				else
				{
					// A null item means an empty chest: only the message is shown, at noItemPos,
					// with no sprite scaling.
					UILabel_ItemName.text = Language.Get("Treasure chest is empty");
					foundEquipment = null;
					UILabel_ItemName.cachedTransform.localPosition = noItemPos;
					buttonText.text = ":-(";
				}
			}

            //defaults
            topBG.SetActive(false);
			// Defaults for the item layout: every revealed element starts inactive and
			// ShowFinished turns them on during its tweens.
			topText.text = "You have found";
			topText.color = Color.white;
			topTextScale.x = 
			topTextScale.y = 180;
			attributes.gameObject.SetActive(false);
            description.gameObject.SetActive(false);
            requiredGO.SetActive(false);
            okBottonPos.y = 250;
            panelPos.y = 0;
			recipeItems.gameObject.SetActive(false);
			starSetter.gameObject.SetActive(false);
			ItemFoundSpriteInstance.gameObject.SetActive(false);
			UILabel_ItemName.gameObject.SetActive(false);
			UIButtom_OK.gameObject.SetActive(false);
            buttonGetChest.gameObject.SetActive(false);
			itemCount.gameObject.SetActive(false);	
			
			// The sprite rests 200 above mainItemPos. Its z is 0 for sprites from the main NGUI
			// atlas and -2 for any other atlas.
			cachedPos = mainItemPos;
			cachedPos.y += 200;
            if (ItemFoundSpriteInstance.atlas == NGUIManager.Instance.nguiAtlas)
            {
                cachedPos.z = 0;
            }
            else
            {
                cachedPos.z = -2;
            }
			ItemFoundSpriteInstance.cachedTransform.localPosition = cachedPos;
		}
		else
		{
			// Recipe layout: sprite, name and attributes return to their base positions.
			ItemFoundSpriteInstance.cachedTransform.localPosition = mainItemPos;
			UILabel_ItemName.cachedTransform.localPosition = namePos;
            attributes.transform.localPosition = baseAttributePosition;
				
			showing = true;

			// Stars, attributes, description and the later sprite swap all use the recipe's result
			// item.
			foundItem = loaded.result;
			if (foundItem != null)
				star = foundItem.Rating;
			
			buttonText.text = "OK!";
			
			topBG.SetActive(false);
			
			// Special recipes put the first ingredient at the left and the second at the centre,
			// with names below. Normal recipes put one on each side with names pivoted outward.
			if (loaded as InventoryItemSpecialRecipe)
			{
                FunSingleton<GameController>.Instance.setMenu("Special recipe found", true);
				topText.text = "special_recipe_found";
				plus.localPosition = plusPosSpecial;
				recipeItems.GuiItem1.transform.localPosition = holderPos[2];
				recipeItems.GuiItem2.transform.localPosition = holderPos[3];
				recipeItems.GuiItem1.UILabelName.pivot = UIWidget.Pivot.Top;
				recipeItems.GuiItem1.UILabelName.cachedTransform.localPosition = nameSpecialPos;
				recipeItems.GuiItem2.UILabelName.pivot = UIWidget.Pivot.Top;
				recipeItems.GuiItem2.UILabelName.cachedTransform.localPosition = nameSpecialPos;
			}
			else
			{
                FunSingleton<GameController>.Instance.setMenu("recipe discovered", false);
                topText.text = "New recipe available";
				plus.localPosition = plusPosBase;
				recipeItems.GuiItem1.transform.localPosition = holderPos[0];
				recipeItems.GuiItem2.transform.localPosition = holderPos[1];
				recipeItems.GuiItem1.UILabelName.pivot = UIWidget.Pivot.Right;
				recipeItems.GuiItem1.UILabelName.cachedTransform.localPosition = nameBasePos1;
				recipeItems.GuiItem2.UILabelName.pivot = UIWidget.Pivot.Left;
				recipeItems.GuiItem2.UILabelName.cachedTransform.localPosition = nameBasePos2;
			}
            // The share text names the recipe result, using action id 3 instead of the 8 used for
            // found equipment.
            shareButton.actionId = 3;
            shareButton.preset("description", string.Format(Language.Get("open_graph_experiment"), Language.Get(loaded.result.IngameName)), false);

			topText.color = Color.white;
			topTextScale.x = 
			topTextScale.y = 150;
			
			attributes.LoadFromContent(loaded.result);
            // requiredLabel returns a width that is rounded and used to shift the start of the
            // description's first line, so the level requirement and text share that line.
            description.firstLineBeginChange = Mathf.RoundToInt(requiredLabel.setLabel(loaded.result.LevelLimit));
            description.text = loaded.result.Description;
            requiredLabel.setPositionForCenterText(description);

            // An effect line is shown only when defaultEffect is a valid index into
            // ItemsEffects.isPositive. Otherwise any pooled line is released.
            if (loaded.result.defaultEffect >= 0 && loaded.result.defaultEffect < ItemsEffects.isPositive.Length)
            {
                if (effectLine == null)
                {
                    // The line is created once and reused on later recipe shows while it is still
                    // held.
                    effectLine = FunSingleton<GuiManager>.Instance.effectLinePrefab.InstantiateAsChildAtLocal(
                        Vector3.zero, Quaternion.identity, description.cachedTransform.parent) as EffectLine;
                }
                effectLine.setContent(3, ItemsEffects.getAutoEffectString(loaded.result.defaultEffect));
                // The line stays hidden until the recipe slide animation places it above the
                // description.
                effectLine.gameObject.SetActive(false);
            }
            else if(effectLine != null)
            {
                effectLine.MarkAsPoolFree();
                effectLine = null;
            }
            attributes.gameObject.SetActive(false);
            description.gameObject.SetActive(false);
            requiredGO.SetActive(false);
            okBottonPos.y = 250;
            panelPos.y = 80;

            recipeItems.gameObject.SetActive(false);
			// Ingredients are loaded now but stay hidden until the slide animation.
			recipeItems.LoadFromContent(loaded);
			recipeItems.UpdateContent();
			
			starSetter.gameObject.SetActive(false);
			ItemFoundSpriteInstance.gameObject.SetActive(false);
			UILabel_ItemName.gameObject.SetActive(false);
			UIButtom_OK.gameObject.SetActive(false);
		    buttonGetChest.gameObject.SetActive(false);
			itemCount.gameObject.SetActive(false);	
			// The recipe icon is shown first at 2.0 scale; the slide animation later swaps it for
			// the result's sprite.
			FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(ItemFoundSpriteInstance, "game-item-recipe", baseItemScale * 2 / 3);
		}

		// Stars sit 50 units below wherever the main sprite was placed.
		Vector3 cachedStarPos = starSetter.transform.localPosition;
		cachedStarPos.y = ItemFoundSpriteInstance.cachedTransform.localPosition.y - 50;
		starSetter.transform.localPosition = cachedStarPos;
		
		for (int i = 0; i < nameLines.Length; ++i)
			nameLines[i].gameObject.SetActive(false);
		
		// OK, CRAFT and get-chest share one start position; ShowFinished spreads them apart when
		// more than one is shown.
		okBottonPos.x = 0;
		UIButtom_OK.transform.localPosition = okBottonPos;
        secondButton.transform.localPosition = okBottonPos;
		buttonGetChest.transform.localPosition = okBottonPos;

		panel.transform.localPosition = panelPos;
		topText.cachedTransform.localScale = topTextScale;
		starSetter.setStars(star);
		cachedStarPos = starSetter.transform.localPosition;
		// Shifts the star row left by 20 per extra star. Example: 1 star gives x 80, 3 stars give
		// 40, and 0 stars give 100.
		cachedStarPos.x = 80 - 20 * (star - 1);
		starSetter.transform.localPosition = cachedStarPos;

        // The share button is parked off screen at x 2500 at attribute height; ShowFinished slides
        // it in.
        Vector3 chachedShareButtonPos = shareButton.transform.localPosition;
        chachedShareButtonPos.x = 2500;
        chachedShareButtonPos.y = attributes.transform.localPosition.y;
        shareButton.transform.localPosition = chachedShareButtonPos;
	}

    /// <summary>
    /// Starts the reveal animations for the layout chosen in ShowStarted. It enables the OK
    /// collider and chains tweens through onFinished callbacks so elements appear in sequence, then
    /// registers the dialog as open.
    /// </summary>
    public override void ShowFinished()
    {
        base.ShowFinished();
        
		showing = false;
		hiding = false;
        UIButtom_OK.enabled = true;
        ParticlesPlayer.particlePlayer.playSound(nItemShowedSound, 1);
        rotateBG.gameObject.SetActive(true);

        // The share button slides to x 340 only when its GameObject is active; otherwise its
        // target keeps the parked position.
        Vector3 targetSharePos = shareButton.transform.localPosition;
        if (shareButton.gameObject.activeSelf)
        {
            targetSharePos.x = 340;
        }

		if (loaded == null)
		{
			rotateBG.color = col;
			// Item or megaquest reward: the sprite scales up from 0.001, and when it finishes the
			// name, stars and buttons follow.
			if (foundItem != null || fromMegaquest)
			{
                leftparticles.Play();
                rightParticles.Play();
                ItemFoundSpriteInstance.gameObject.SetActive(true);
				Vector3 target = ItemFoundSpriteInstance.cachedTransform.localScale;
				Vector3 fromS = Vector3.one * 0.001f;
                ItemFoundSpriteInstance.cachedTransform.localScale = fromS;

				tw[0] = TweenScale.Begin(ItemFoundSpriteInstance.gameObject, 0.5f, target, 0f);
				tw[0].animationCurve = tweenMainItemCurve;
				// target and fromS are shared locals reused inside this callback, which runs after
				// the code below has already used them.
				tw[0].onFinished = delegate(UITweener twn)
				{
					UILabel_ItemName.gameObject.SetActive(true);
					target = UILabel_ItemName.cachedTransform.localScale;
					// The name starts at 15 times its size and shrinks into place.
					fromS = target * 15;
					UILabel_ItemName.cachedTransform.localScale = fromS;

					tw[1] = TweenScale.Begin(UILabel_ItemName.gameObject, 0.5f, target, 0f);
					tw[1].animationCurve = tweenTextCurve;
	
                    starSetter.gameObject.SetActive(true);
                    target = starSetter.Stars[0].transform.localScale;
                    fromS = target * 0.0001f;
                    for (int i = 0; i < starSetter.Stars.Length; i++)
                    {
                        starSetter.Stars[i].transform.localScale = fromS;
                        // Stars pop in 0.15 s apart after a 0.5 s delay. Example: the third star
                        // (i 2) starts at 0.8 s.
                        tw[2 + i] = TweenScale.Begin(starSetter.Stars[i], 0.15f, target, 0.5f + 0.15f * i);
                        tw[2 + i].animationCurve = tweenUniversalCurve;
                    }

                    this.okButtonBg.spriteName = DialogGui.bigButtonSpriteNameNoColor;
                    UIButtom_OK.gameObject.SetActive(true);
					// OK slides from y -250 to 50 below its start position after a 1 s delay.
					// okOnPosition watches this tween.
					target = UIButtom_OK.transform.localPosition;
					target.y += -50;
					fromS = target;
					fromS.y = -250;
					UIButtom_OK.transform.localPosition = fromS;

					tw[7] = TweenPosition.Begin(UIButtom_OK.gameObject, 0.3f, target, 1f);
					tw[7].animationCurve = tweenUniversalCurve;

                    // The get-chest label gets a line width when its scaled width is over 480, so
                    // it wraps instead of overflowing.
                    buttonGetChestTextSizeChanger.maxWidth = 480;
                    buttonGetChestTextSizeChanger.Start();
                    if (buttonGetChestTextSizeChanger.labelToChange.relativeSize.x * buttonGetChestTextSizeChanger.labelToChange.cachedTransform.localScale.x > buttonGetChestTextSizeChanger.maxWidth)
                    {
                        buttonGetChestTextSizeChanger.labelToChange.lineWidth = buttonGetChestTextSizeChanger.maxWidth;
                    }
                    this.buttonGetChest.gameObject.SetActive(true);
                    buttonGetChest.enabled = true;
                    target = buttonGetChest.transform.localPosition;
                    // Subtracting -200 places the get-chest button 200 above the shared start
                    // position.
                    target.y -= -200;
                    fromS = target;
                    fromS.y = -250;
                    buttonGetChest.transform.localPosition = fromS;

                    tw[17] = TweenPosition.Begin(buttonGetChest.gameObject, 0.3f, target, 1f);
                    tw[17].animationCurve = tweenUniversalCurve;
				};

                // The count pops in 0.2 s after the sprite starts scaling.
                itemCount.gameObject.SetActive(true);
				target = itemCount.cachedTransform.localScale;
				fromS = Vector3.one * 0.001f;
				itemCount.cachedTransform.localScale = fromS;
				tw[13] = TweenScale.Begin(itemCount.gameObject, 0.5f, target, 0.2f);
				tw[13].animationCurve = tweenMainItemCurve;
				
                // The x2 badge appears only for coins when the player owns the coin doubler.
                if (foundItem == TreasureChestManager.Instance.coinItem && SpecialInvetory.Instance.haveCoinDoubler)
                {
                    x2.SetActive(true);
                    target = x2.transform.localScale;
                    x2.transform.localScale = fromS;
                    tw[14] = TweenScale.Begin(x2, 0.5f, target, 0.2f);
                    tw[14].animationCurve = tweenMainItemCurve;
                }

				// Equipment shows its attribute tweens; the share button waits until they finish.
				if (foundEquipment != null)
				{
					attributes.gameObject.SetActive(true);
					float attributesShowtime = attributes.startTweens(tweenUniversalCurve, null, 2f);
                    tw[15] = TweenPosition.Begin(shareButton.gameObject, 0.3f, targetSharePos, attributesShowtime);
                    tw[15].animationCurve = tweenUniversalCurve;
                    // Legendary equipment sets the tutorial flag and checks trophy 27.
                    if (foundEquipment.isLegendary)
                    {
                        InGameSerializedSingleton<TutorialProgressManager>.Instance.foundLegendary = true;
                        TrophyManager.Instance.checkTrophy(27);
                    }
                }
			}
			else 
			{
                // Empty chest: only the message, the share button and OK are animated.
                UILabel_ItemName.gameObject.SetActive(true);

                Vector3 target = UILabel_ItemName.cachedTransform.localScale;
				Vector3 fromS = target * 0.00001f;
                UILabel_ItemName.cachedTransform.localScale = fromS;

				tw[1] = TweenScale.Begin(UILabel_ItemName.gameObject, 0.5f, target, 0f);
				tw[1].animationCurve = tweenMainItemCurve;
				
				
                // The share button moves in only after the message has grown to full size.
                tw[1].onFinished += delegate(UITweener t)
                {
                    tw[15] = TweenPosition.Begin(shareButton.gameObject, 0.3f, targetSharePos, 0.1f);
                    tw[15].animationCurve = tweenUniversalCurve;
                };

                UIButtom_OK.gameObject.SetActive(true);
				target = UIButtom_OK.transform.localPosition;
				fromS = target;
				fromS.y = -250;
				UIButtom_OK.transform.localPosition = fromS;

				// OK slides up from y -250 to its position after 0.4 s, with no offset.
				tw[7] = TweenPosition.Begin(UIButtom_OK.gameObject, 0.3f, target, 0.4f);
				tw[7].animationCurve = tweenUniversalCurve;
			}
		}
		else
		{
			// Recipe reveal: the recipe icon pops, then the name lines, stars and buttons follow.
			// Later the icon slides out and comes back as the result sprite.
			if (loaded as InventoryItemSpecialRecipe)
			{
			    TrophyManager.Instance.checkTrophy(14);
			}
			
            ItemFoundSpriteInstance.gameObject.SetActive(true);
			Vector3 target = ItemFoundSpriteInstance.cachedTransform.localScale;
			Vector3 fromS = Vector3.one * 0.001f;
			ItemFoundSpriteInstance.cachedTransform.localScale = fromS;
			leftparticles.Play();
			rightParticles.Play();
            topParticles.Play();

			tw[0] = TweenScale.Begin(ItemFoundSpriteInstance.gameObject, 0.5f, target, 0f);
			tw[0].animationCurve = tweenMainItemCurve;
			
			// Copied because canShowSecondbutton is cleared at the end of this method, before the
			// tween callback reads it.
			bool canSecondButtonCopy = canShowSecondbutton;
			tw[0].onFinished = delegate(UITweener twn)
			{
				
				UILabel_ItemName.gameObject.SetActive(true);
				target = UILabel_ItemName.cachedTransform.localScale;
				fromS = target * 15;
				UILabel_ItemName.cachedTransform.localScale = fromS;

				tw[1] = TweenScale.Begin(UILabel_ItemName.gameObject, 0.5f, target, 0f);
				tw[1].animationCurve = tweenTextCurve;

                // Name lines fade in from alpha 0 over 0.3 s.
                for (int i = 0; i < nameLines.Length; ++i)
                {
                    nameLines[i].alpha = 0;
                    nameLines[i].gameObject.SetActive(true);
                    tw[11 + i] = TweenAlpha.Begin(nameLines[i].gameObject, 0.3f, 1, 0);
                    tw[11 + i].animationCurve = tweenUniversalCurve;
                }


				starSetter.gameObject.SetActive(true);
                target = starSetter.Stars[0].transform.localScale;
                fromS = target * 0.0001f;
                for (int i = 0; i < starSetter.Stars.Length; i++)
                {
                    starSetter.Stars[i].transform.localScale = fromS;
                    // Stars start 0.3 s after the name and follow each other every 0.15 s.
                    tw[2 + i] = TweenScale.Begin(starSetter.Stars[i], 0.15f, target, 0.3f + 0.15f * i);
                    tw[2 + i].animationCurve = tweenUniversalCurve;
                }
						
                // Two-button layout: OK narrows to 650 and 550 and shares the row with CRAFT or
                // get-chest. ShowStarted restores the full width on the next show.
                if (canSecondButtonCopy || isTreasure || fromMegaquest || isBought)
                {
                    Vector3 buttonSize = UIButtom_OK.size;
                    buttonSize.x = 650;
                    UIButtom_OK.size = buttonSize;
                    buttonSize = okButtonBg.transform.localScale;
                    buttonSize.x = 550;
                    okButtonBg.transform.localScale = buttonSize;

                    if (canSecondButtonCopy)
                    {
                        this.secondButton.SetActive(true);
                        target = this.secondButton.transform.localPosition;
                        target.x = -325;
                        fromS = target;
                        fromS.y = -250;
                        this.secondButton.transform.localPosition = fromS;

                        // CRAFT slides into x -325, and negating target and fromS puts OK at +325.
                        tw[16] = TweenPosition.Begin(this.secondButton, 0.3f, target, 1f);
                        tw[16].animationCurve = tweenUniversalCurve;
                        target.x = -target.x;
                        fromS.x = -fromS.x;
                    }
                    else
                    {
                        // Without CRAFT, get-chest takes x +325 with a 460 wrap width, and OK is
                        // mirrored to -325.
                        buttonGetChestTextSizeChanger.maxWidth = 460;
                        buttonGetChestTextSizeChanger.Start();
                        if (buttonGetChestTextSizeChanger.labelToChange.relativeSize.x * buttonGetChestTextSizeChanger.labelToChange.cachedTransform.localScale.x > buttonGetChestTextSizeChanger.maxWidth)
                        {
                            buttonGetChestTextSizeChanger.labelToChange.lineWidth = buttonGetChestTextSizeChanger.maxWidth;
                        }
                        this.buttonGetChest.gameObject.SetActive(true);
                        buttonGetChest.enabled = true;
                        this.okButtonBg.spriteName = DialogGui.bigButtonSpriteNameNoColor;
                        buttonSize = buttonGetChest.size;
                        buttonSize.x = 650;
                        buttonGetChest.size = buttonSize;
                        buttonSize = buttonGetChestBG.transform.localScale;
                        buttonSize.x = 550;
                        buttonGetChestBG.transform.localScale = buttonSize;
                        target = buttonGetChest.transform.localPosition;
                        target.x = 325;
                        fromS = target;
                        fromS.y = -250;
                        buttonGetChest.transform.localPosition = fromS;

                        tw[17] = TweenPosition.Begin(buttonGetChest.gameObject, 0.3f, target, 1f);
                        tw[17].animationCurve = tweenUniversalCurve;
                        target.x = -target.x;
                        fromS.x = -fromS.x;
                    }
                }
                else
                {
                    // Single OK: it rises from -250 to its own position.
                    target = UIButtom_OK.transform.localPosition;
                    fromS = target;
                    fromS.y = -250;
                }
                this.UIButtom_OK.gameObject.SetActive(true);
                this.UIButtom_OK.transform.localPosition = fromS;

                tw[7] = TweenPosition.Begin(this.UIButtom_OK.gameObject, 0.3f, target, 1f);
                tw[7].animationCurve = tweenUniversalCurve;
			};

			attributes.gameObject.SetActive(true);
			// When the attribute tweens end, the background starts fading and the top particles
			// stop. The returned duration delays the share button.
			float attributesShowtime = attributes.startTweens(tweenUniversalCurve, delegate(UITweener obj)
			{
				hiding = true;
                topParticles.Stop();
			}, 1.5f);

            tw[15] = TweenPosition.Begin(shareButton.gameObject, 0.3f, targetSharePos, attributesShowtime);
            tw[15].animationCurve = tweenUniversalCurve;
			// After 1 s the recipe icon slides to x -1500.
			mainItemPos.x = -1500;
			mainItemPositionTween = TweenPosition.Begin(ItemFoundSpriteInstance.gameObject, 0.3f, mainItemPos, 1);
			mainItemPositionTween.animationCurve = tweenUniversalCurve;
			// Once off screen, the sprite jumps to x 1500, takes the result's sprite and slides
			// back to 0 while the description and ingredients come in from the right.
			mainItemPositionTween.onFinished = delegate(UITweener tween)
			{
				mainItemPos.x = 1500;
				mainItemPositionTween.cachedTransform.localPosition = mainItemPos;
                // The result is cast to equipment so its category can pick the sprite scale.
                FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(ItemFoundSpriteInstance, foundItem.SpriteName, baseItemScale * EquipmentInventory.spriteScale[(int)((InventoryItemEquipment) foundItem).Category]);
				mainItemPos.x = 0;
				mainItemPositionTween = TweenPosition.Begin(ItemFoundSpriteInstance.gameObject, 0.3f, mainItemPos, 0f);
				mainItemPositionTween.animationCurve = tweenUniversalCurve;

                ///DISPLAY ANIMATION
                description.gameObject.SetActive(true);
                Vector3 tmpVector = basicDescriptionPosition;
                if (effectLine != null)
                {
                    effectLine.gameObject.SetActive(true);
                    var height = Mathf.Ceil(effectLine.text.cachedTransform.localScale.y * effectLine.text.relativeSize.y);
                    tmpVector.y -= height * 0.5f;
                    // minX is the icon's left edge and maxX the text's right edge; subtracting
                    // their rounded midpoint centres the line horizontally.
                    float minX = effectLine.ico.cachedTransform.localPosition.x - effectLine.ico.cachedTransform.localScale.x * 0.5f;
                    float maxX = effectLine.text.cachedTransform.localPosition.x + effectLine.text.cachedTransform.localScale.x * effectLine.text.relativeSize.x;
                    tmpVector.x -= Mathf.Round((minX + maxX) / 2f);
                    fromS = tmpVector;
                    fromS.x = 3060;
                    effectLine.transform.localPosition = fromS;
                    tw[8] = TweenPosition.Begin(effectLine.gameObject, 0.5f, tmpVector, 0.2f);
                    tw[8].animationCurve = tweenUniversalCurve;
                    tmpVector.y -= height * 0.5f + 30;
                    tmpVector.x = basicDescriptionPosition.x;
                }
                fromS = tmpVector;
                fromS.x = 3060;
                description.cachedTransform.localPosition = fromS;
                tw[8] = TweenPosition.Begin(description.gameObject, 0.5f, tmpVector, 0.2f);
                tw[8].animationCurve = tweenUniversalCurve;

                // The level requirement uses the same start and target as the description, so the
                // two move together.
                requiredGO.SetActive(true);
                requiredGO.transform.localPosition = fromS;
                tw[10] = TweenPosition.Begin(requiredGO, 0.5f, tmpVector, 0.2f);
                tw[10].animationCurve = tweenUniversalCurve;

				recipeItems.gameObject.SetActive(true);
				// Ingredients slide in from x 2500 to their current position with only a 0.075 s
				// delay.
				tmpVector = recipeItems.transform.localPosition;
				fromS = tmpVector;
				fromS.x = 2500;
				recipeItems.transform.localPosition = fromS;
				tw[9] = TweenPosition.Begin(recipeItems.gameObject, 0.5f, tmpVector, 0.075f);
				tw[9].animationCurve = tweenUniversalCurve;
			};
		}
        // Clears the CRAFT permission so later shows do not offer it unless ShowWithParam grants
        // it again.
        canShowSecondbutton = false;
        FunSingleton<GuiManager>.Instance.dialogManager.RegisterOpen(this);
    }


    /// <summary>
    /// Offers the imbue hint for megaquest equipment with quality below 0.4, once mine 9 or later
    /// has been started, and only if no imbue hint has been shown yet. Then it clears the menu
    /// name, unregisters the dialog and resets all per-show state.
    /// </summary>
    public override void HideStarted()
    {
        if (fromMegaquest && foundEquipment != null && foundEquipment.myQuality < 0.4f && InGameSerializedSingleton<MineManager>.Instance.lastStartedMine >= 9 && !InGameSerializedSingleton<TutorialProgressManager>.Instance.anyImbueShowed)
        {
            DialogGui.Instance.showImbueHint(foundEquipment);
        }

        FunSingleton<GameController>.Instance.setMenu(String.Empty, false);
        FunSingleton<GuiManager>.Instance.dialogManager.RegisterHide(this);

        base.HideStarted();
		// The background keeps following the panel alpha during the hide only for the item layout
		// with the background active.
		showing = rotateBG.gameObject.activeSelf && loaded == null;
		loaded = null;
        inMineFoundRecipes = null;
		resetTweens();
		fromMegaquest = false;
        fromHeroic = false;
        isTreasure = false;
        isBought = false;
        leftparticles.Stop();
        rightParticles.Stop();
        topParticles.Stop();
        canBlick = false; 
    }

	/// <summary>
	/// Hides the background, clears the particles, rewinds the blink tween and returns the effect
	/// line to its pool, so the next show starts clean.
	/// </summary>
	public override void HideFinished()
	{
		base.HideFinished();
		showing = false;
		rotateBG.gameObject.SetActive(false);
        leftparticles.Clear();
        rightParticles.Clear();
        topParticles.Clear();

		if (okButtonBgTween != null)
		{
			okButtonBgTween.setBeforStartAndDisable();
		}

		if (effectLine != null)
		{
			effectLine.MarkAsPoolFree();
			effectLine = null;
		}
	}

    /// <summary>
    /// Dialog-close requests take the same path as pressing OK, so rewards are handed over the same
    /// way.
    /// </summary>
    public void DoClose()
    {
        okClicked(null);
	}

	/// <summary>
	/// While showing, the background alpha is the cached colour's alpha times the panel alpha.
	/// While hiding, alpha drops by 0.2 per second of frame time and stops at 0.
	/// </summary>
	private void Update()
	{
		if (showing)
		{
            Color color = col;
            color.a *= panel.alpha;
            rotateBG.color = color;
			rotateBG.gameObject.SetActive(true);
		}

		if (hiding)
		{
			Color color = rotateBG.col;
			color.a -= 0.2f * Time.deltaTime;

			if (color.a <= 0f)
			{
				color.a = 0f;
				hiding = false;
			}

			rotateBG.color = color;
		}
	}
	
    /// <summary>
    /// Shop-close callback for chests from play: returns to the stats screen and ignores the
    /// argument.
    /// </summary>
    public void afterTreasureRutine(object obj)
    {
        ScreenGuiContainer.Instance.SwitchToGui(ScreenGuiContainer.Instance.StatsScreenInstance);
    }

    /// <summary>
    /// Shop-close callback for megaquest and type 3 shows: runs callback, restores the top bar and
    /// hides.
    /// </summary>
    public void afterMissionRutine(object obj)
    {
        if (callback != null)
        {
            callback();
        }
        ScreenGuiContainer.Instance.setTopholder(ScreenGuiContainer.TopHolderState.visibleWithMain);
        Hide();
    }
	
	/// <summary>
	/// Hands the reward to the owning manager and moves on. Each manager call returns false when it
	/// cannot finish yet; the screen then stays open, and the two lambdas either re-run this
	/// handler or repeat the call with true and finish closing.
	/// </summary>
	private void okClicked(GameObject go)
	{
		if (fromMegaquest)
		{
            if (!MissionManager.Instance.addMegaquestReward(false, () => okClicked(null), () => { MissionManager.Instance.addMegaquestReward(true); if (callback != null) callback(); ScreenGuiContainer.Instance.setTopholder(ScreenGuiContainer.TopHolderState.visibleWithMain); Hide(); }))
                return;
            if (callback != null)
            {
                callback();
            }
            ScreenGuiContainer.Instance.setTopholder(ScreenGuiContainer.TopHolderState.visibleWithMain);
			Hide();
		}
		else
		{
            // A bought chest hides at once when the reward is added. This path returns before the
            // colliders are disabled below.
            if (isBought)
            {
                if (InGameSerializedSingleton<MarketManager>.Instance.addBoughtChestReward(false, () => okClicked(null), () => { InGameSerializedSingleton<MarketManager>.Instance.addBoughtChestReward(true); hideBoughtTreasure(); }))
                    hideBoughtTreasure();
                return;
            }
            // Heroic and normal chests report to their own EndGameProgressManager calls, then the
            // stats screen opens.
            if (isTreasure)
            {
                if (fromHeroic)
                {
                    if (!InGameSerializedSingleton<EndGameProgressManager>.Instance.setHeroicTreasureAsAdded(foundEquipment, () => okClicked(null), () => { InGameSerializedSingleton<EndGameProgressManager>.Instance.setHeroicTreasureAsAdded(foundEquipment, null, null, true); ScreenGuiContainer.Instance.SwitchToGui(ScreenGuiContainer.Instance.StatsScreenInstance); }, false))
                        return;
                }
                else if (!InGameSerializedSingleton<EndGameProgressManager>.Instance.setTrasureAsAdded(foundEquipment, () => okClicked(null), () => { InGameSerializedSingleton<EndGameProgressManager>.Instance.setTrasureAsAdded(foundEquipment, null, null, true); ScreenGuiContainer.Instance.SwitchToGui(ScreenGuiContainer.Instance.StatsScreenInstance); }, false))
                    return;
                ScreenGuiContainer.Instance.SwitchToGui(ScreenGuiContainer.Instance.StatsScreenInstance);
            }
            else if (inMineFoundRecipes != null)
            {
                // The index is increased before the comparison. Example: with 3 recipes and index
                // 2, the new index 3 is not below the count of 3, so the list ends.
                if (inMineFoundRecipes.Count > (inMineFoundRecipesProgress += 1))
                {
                    loaded = ResourcesManager.Instance.getRecipeByName(inMineFoundRecipes[inMineFoundRecipesProgress]);
                    // The next recipe is shown by re-running the show steps directly, without a
                    // hide animation in between.
                    ShowStarted();
                    ShowFinished();
                    return;
                }
                Hide();
                // After the last recipe, the chest decision screen opens if a chest was taken;
                // otherwise the stats screen opens.
                if (TreasureChestManager.Instance.WasTreasureChestTaken)
                {
                    ScreenGuiContainer.Instance.SwitchToGui(ScreenGuiContainer.Instance.GuiScreen_TreasureChestDecisionInstance, 0);
                }
                else
                    ScreenGuiContainer.Instance.SwitchToGui(ScreenGuiContainer.Instance.StatsScreenInstance);
            }
            else
            {
                // Recipe shown from crafting: hide first, then run the crafting collect action
                // when tmpBool is set.
                ScreenGuiContainer.Instance.setTopholder(ScreenGuiContainer.TopHolderState.visibleWithMain);
                Hide();
                if (tmpBool)
                {
                    ExperimentSwitchingContainer.Instance.ExperimentDetail.CraftingProgressSubscreen.onCollectButtonPressed();
                }
            }
		}
		
		// Disables both colliders so repeated clicks do nothing until the next ShowFinished
		// enables OK.
		UIButtom_OK.enabled = false;
        buttonGetChest.enabled = false;
	}

    /// <summary>
    /// Hands the reward over the same way as okClicked, then opens the chest shop instead of the
    /// next screen. Each source gets its own shop-close callback.
    /// </summary>
    private void getChestClicked(GameObject go)
    {
        if (fromMegaquest)
        {
            if (!MissionManager.Instance.addMegaquestReward(false, () => getChestClicked(null), () => { MissionManager.Instance.addMegaquestReward(true); FunSingleton<ShopControler>.Instance.showShop(ShopControler.ShopType.Chests, afterMissionRutine); }))
                return;
            FunSingleton<ShopControler>.Instance.showShop(ShopControler.ShopType.Chests, afterMissionRutine);
        }
        else
        {
            if (isTreasure)
            {
                if (fromHeroic)
                {
                    if (!InGameSerializedSingleton<EndGameProgressManager>.Instance.setHeroicTreasureAsAdded(foundEquipment, () => getChestClicked(null), () => { InGameSerializedSingleton<EndGameProgressManager>.Instance.setHeroicTreasureAsAdded(foundEquipment, null, null, true);  FunSingleton<ShopControler>.Instance.showShop(ShopControler.ShopType.Chests, afterTreasureRutine); }, false))
                        return;
                }
                else if (!InGameSerializedSingleton<EndGameProgressManager>.Instance.setTrasureAsAdded(foundEquipment, () => getChestClicked(null), () => { InGameSerializedSingleton<EndGameProgressManager>.Instance.setTrasureAsAdded(foundEquipment, null, null, true); FunSingleton<ShopControler>.Instance.showShop(ShopControler.ShopType.Chests, afterTreasureRutine); }, false))
                    return;
                FunSingleton<ShopControler>.Instance.showShop(ShopControler.ShopType.Chests, afterTreasureRutine);
            }
            else if (isBought)
            {
                // A bought chest reopens the shop with the stored callback and returns without
                // disabling the colliders.
                if (InGameSerializedSingleton<MarketManager>.Instance.addBoughtChestReward(false, () => getChestClicked(null), () => { InGameSerializedSingleton<MarketManager>.Instance.addBoughtChestReward(true); FunSingleton<ShopControler>.Instance.showShop(ShopControler.ShopType.Chests, afterBoughtCallback); }))
                    FunSingleton<ShopControler>.Instance.showShop(ShopControler.ShopType.Chests, afterBoughtCallback);
                return;
            }
        }

        // Recipe-only shows reach this point without an action; only the colliders are disabled.
        UIButtom_OK.enabled = false;
        buttonGetChest.enabled = false;
    }

    /// <summary>
    /// Explicit IDialog members that expose the component's own transform and GameObject.
    /// </summary>
    UnityEngine.Transform IDialog.transform
    {
        get { return transform; }
    }

    UnityEngine.GameObject IDialog.gameObject
    {
        get { return gameObject; }
    }
}
