/*
 * Shows one crafting slot: either an experiment whose recipe is not yet known (a flask with two
 * ingredient sprites) or a known recipe's resulting item. LoadParameters sets Recipe, slotId,
 * resultEquipment and Experiment. UpdateContent lays out the sprite, description, stars and effect
 * lines, then puts the main button into one of three modes (finish now, see result, collect/OK) by
 * storing a handler in clickHandler, which the button's click runs. While the slot's data is in
 * progress, Update refreshes the progress bar, the time and the speed-up cost every frame. The
 * first time a finished item is shown, a chain of tweens reveals its name, stars, attributes and
 * effect lines. HideStarted then returns the pooled lines and sets slotId to -1.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GuiSubScreenExperimentInProgress : GuiRoot {
    
    public const string FlaskSpriteName = "menu-crafting-experiment-flask";
    
    #region Inspector
    
    public GameObject collectButton;
    public UISprite ico;
    public UILabel buttonText;
    public UISprite buttonBG;
    /// <summary>
    /// Ping-pong alpha blink on the button background. UpdateContent stops it through canContinue,
    /// and HideFinished rewinds and disables it.
    /// </summary>
    TweenAlpha buttonBGTween;
    
    public GameObject secondButton;
    
    public UIProgressBar ExperimentProgressBar;
    public UILabelTime UILabelTimeLeft;
    public UILabel speedUpDiamonds;
    
    /// <summary>
    /// Holds one handler at a time, because the set...Button methods assign it with = from inside
    /// the class and so replace any earlier one.
    /// </summary>
    public event System.Action clickHandler;
    
    public static Vector3 FlaskShadowScale = new Vector3(680,76, 1);
    /// <summary>
    /// Base shadow size under an item; UpdateContent scales it by a factor derived from the big
    /// sprite's width.
    /// </summary>
    public static Vector3 FlaskShadowItemScale = new Vector3(380,60, 1);

    /// <summary>
    /// A negative value means there is no running slot: Update skips polling, and the OK and second
    /// buttons look up slotId + 10 instead, e.g. -1 looks up 9.
    /// </summary>
    public int slotId;
    
    public InventoryItemRecipe Recipe;
    public EquipmentItemData resultEquipment;
    
    public UISprite itemInTheBottle1;
    public UISprite itemInTheBottle2;
    public UISprite bigSprite;
    public UISprite shadow;
    /// <summary>
    /// True when the recipe's state is anything other than IS_KNOWN (set in LoadParameters); the
    /// flask layout is used instead of the item layout.
    /// </summary>
    public bool Experiment;
    public UILabel Description;
    public GuiItemAttributes Attributes;
    
    public UILabel completeLabel;
    public static Color WronCombinationColor = new Color(222f/255f,39f/255f,20f/255f);
    public static Color GoodColor = Color.white;
    public GameObject progressbar;
    public TabContainer tabs;
    public Transform completeChacker;
    
    public StarSetter stars;
    /// <summary>
    /// Scale tween that pops the completion check mark; UpdateContent disables it and restores the
    /// sprite's pixel-perfect size on the next call.
    /// </summary>
    UITweener markTween;
    public GuiScreen_TreasureChestItemFound foundScreen;
    
    public LevelRequiredLabel levelLabel;
    
    public EffectLine effectPrefab;
    /// <summary>
    /// Pooled effect rows reused across UpdateContent calls. They are added when an item has more
    /// effects than rows, and are released only in HideStarted.
    /// </summary>
    List<EffectLine> effectLines= new List<EffectLine>();
    public static Vector3 baseOnleLineSize = new Vector3(90, 90, 1);
    /// <summary>
    /// Smaller label scale used when the label's half width passes 400.
    /// </summary>
    public static Vector3 smallOnleLineSize = new Vector3(80, 80, 1);
    public AnimationCurve animCurve;
    /// <summary>
    /// Tweens of the reveal animation. Index 0 is always the label fade that starts the chain, and
    /// resetShowCraftingEffects finishes and clears all of them.
    /// </summary>
    List<UITweener> tweens = new List<UITweener>();
    
    public FBshareButton shareButton;
    #endregion
    
    public static Vector3 inventoryIcoPos = new Vector3(-155.5f,-16,0);
    public static Vector3 collectButtonPos = new Vector3(55, -16, -1);
    
    public static Vector3 seeButtonPos = new Vector3(0, -16, -1);
    
    public static Vector3 speedUpTextPos = new Vector3(-360, -16, -1);
    public static Vector3 speedUpIcoPos = new Vector3(300.5f, -16f, 0f);
    
    /// <summary>
    /// The collect button does not call a fixed method: its click goes through onButtonClick, which
    /// runs whatever handler the current button mode stored.
    /// </summary>
    public override void InitialiseObject() {
        base.InitialiseObject();
        UIEventListener.Get( collectButton ).onClick = onButtonClick;
        UIEventListener.Get( secondButton ).onClick = secondButtonClicked;
    }
    
    /// <summary>
    /// Second button: in the slot-less case it equips and saves the result, then opens the detail
    /// for slotId + 10 or goes back to the recipe list. Otherwise it collects the slot and, only if
    /// that succeeds, equips the item, saves and returns.
    /// </summary>
    void secondButtonClicked( GameObject go ) {
        
        // The imbue hint shows only for an item with quality below 0.4, once the last started mine
        // is 9 or higher, and only if no imbue hint has been shown. The same test appears in all
        // three result handlers.
        if (resultEquipment != null && resultEquipment.myQuality < 0.4f && InGameSerializedSingleton<MineManager>.Instance.lastStartedMine >= 9 && !InGameSerializedSingleton<TutorialProgressManager>.Instance.anyImbueShowed) {
            DialogGui.Instance.showImbueHint(resultEquipment);
        }
        if (slotId < 0) {
            if (resultEquipment != null) {
                EquipmentInventory.Instance.SetEquippedItem(resultEquipment.Category, resultEquipment);
                EquipmentInventory.Instance.SaveImmediately();
            }
            int mustBeId = slotId + 10;
            ExperimentProgressManager.ExperimentData data = InGameSerializedSingleton<ExperimentProgressManager>.Instance.getExperimentData(mustBeId);
            if (data != null) {
                if (data.isExperiment) {
                    ExperimentSwitchingContainer.Instance.SwitchToGui(ExperimentSwitchingContainer.Instance.ExperimentDetail, data.recipe, mustBeId);
                } else {
                    // The trailing arguments follow the recipe, slot id, equipment order that
                    // LoadParameters reads; a non-experiment also passes its finished equipment.
                    ExperimentSwitchingContainer.Instance.SwitchToGui(ExperimentSwitchingContainer.Instance.ExperimentDetail, data.recipe, mustBeId, data.equipmentResult);
                }
                ExperimentSwitchingContainer.Instance.slots.reselect(mustBeId);
            }else {
                // With no data at the next id, falls back to the recipe list.
                OnReturnButtonPressed();
            }
        } else if (InGameSerializedSingleton<ExperimentProgressManager>.Instance.collectExperiment(slotId) >= 0) {
            resultEquipment.isShowInSelect = 2;
            EquipmentInventory.Instance.SetEquippedItem( resultEquipment.Category, resultEquipment );
            EquipmentInventory.Instance.SaveImmediately();
            OnReturnButtonPressed();
        }
    }
    
    void onButtonClick( GameObject go ) {
        if( clickHandler != null ) {
            clickHandler();
        }
    }
    
    /// <summary>
    /// The third argument to the found screen is true only when slot data exists and its isFirst
    /// flag is set.
    /// </summary>
    void onSeeButtonPresed() {
        bool showedBefore = false;
        ExperimentProgressManager.ExperimentData data = InGameSerializedSingleton<ExperimentProgressManager>.Instance.getExperimentData(slotId);
        if (data != null && data.isFirst) {
            showedBefore = true;
        }
        foundScreen.ShowWithParam(Recipe, true, showedBefore);
    }
    
    /// <summary>
    /// OK handler for the slot-less case. It is the same as the second button's slot-less branch,
    /// but it does not equip or save.
    /// </summary>
    void onShowNextAfterFakeCollect() {
        
        if (resultEquipment != null && resultEquipment.myQuality < 0.4f && InGameSerializedSingleton<MineManager>.Instance.lastStartedMine >= 9 && !InGameSerializedSingleton<TutorialProgressManager>.Instance.anyImbueShowed) {
            DialogGui.Instance.showImbueHint(resultEquipment);
        }
        
        int mustBeId = slotId + 10;
        ExperimentProgressManager.ExperimentData data = InGameSerializedSingleton<ExperimentProgressManager>.Instance.getExperimentData(mustBeId);
        if (data != null) {
            if (data.isExperiment) {
                ExperimentSwitchingContainer.Instance.SwitchToGui(ExperimentSwitchingContainer.Instance.ExperimentDetail, data.recipe, mustBeId);
            } else {
                ExperimentSwitchingContainer.Instance.SwitchToGui(ExperimentSwitchingContainer.Instance.ExperimentDetail, data.recipe, mustBeId, data.equipmentResult);
            }
            ExperimentSwitchingContainer.Instance.slots.reselect(mustBeId);
        }else {
            OnReturnButtonPressed();
        }
    }
    
    public void onCollectButtonPressed() {
        
        if (resultEquipment != null && resultEquipment.myQuality < 0.4f && InGameSerializedSingleton<MineManager>.Instance.lastStartedMine >= 9 && !InGameSerializedSingleton<TutorialProgressManager>.Instance.anyImbueShowed) {
            DialogGui.Instance.showImbueHint(resultEquipment);
        }
        if (InGameSerializedSingleton<ExperimentProgressManager>.Instance.collectExperiment(slotId) >= 0) {
            OnReturnButtonPressed();
        }
    }
    
    /// <summary>
    /// Reports the analytics event, then asks the manager to speed up this slot; Update shows the
    /// new state on the next frame.
    /// </summary>
    private void OnSpeedUpButtonPressed() {
        EgameStart.uploadEvent("Made_FinishNow");
        InGameSerializedSingleton<ExperimentProgressManager>.Instance.speedUp(slotId, null);
    }
    
    /// <summary>
    /// Returns to the recipe list filtered by the result's category (-1 when there is no recipe),
    /// selects tab 1 and clears the crafting explanation mark.
    /// </summary>
    private void OnReturnButtonPressed() {
        int recipeResultCatId = -1;
        if (Recipe != null) {
            recipeResultCatId = (int)Recipe.result.Category;
        }
        ExperimentSwitchingContainer.Instance.SwitchToGui(ExperimentSwitchingContainer.Instance.Recipes, recipeResultCatId);
        tabs.switchToNum(1);
        FunSingleton<ExplanantionMarks>.Instance.craftingExplementionMark = false;
    }

    public override void UpdateContent() {
        base.UpdateContent();
        
        // The share button starts hidden; later steps may move it or hide it again.
        shareButton.gameObject.SetActive(false);
        
        // Stops any reveal tweens left from an earlier call so they cannot overwrite the layout
        // built below.
        resetShowCraftingEffects();
        // Undoes the label shrink and the x shift that earlier layouts or the reveal may have
        // applied.
        completeLabel.cachedTransform.localScale = baseOnleLineSize;
        Vector3 namePos = completeLabel.cachedTransform.localPosition;
        namePos.x = 0;
        completeLabel.cachedTransform.localPosition = namePos;
        if (markTween != null) {
            markTween.enabled = false;
            // Brings the check mark back to its real size in case the 15x pop was cut off partway.
            completeChacker.GetComponent<UISprite>().MakePixelPerfect();
        }
        
        // Ingredient sprites are hidden first and shown again only for an experiment, so a known
        // recipe never shows the previous slot's ingredients.
        if (itemInTheBottle1 != null && itemInTheBottle2 != null) {
            itemInTheBottle1.enabled = false;
            itemInTheBottle2.enabled = false;
            if (Experiment) {
                itemInTheBottle1.spriteName = Recipe.item1.SpriteName;
                itemInTheBottle2.spriteName = Recipe.item2.SpriteName;
                itemInTheBottle1.MakePixelPerfect();
                itemInTheBottle2.MakePixelPerfect();
                itemInTheBottle1.enabled = true;
                itemInTheBottle2.enabled = true;
            }
        }
        Description.enabled = !Experiment;
        Attributes.gameObject.SetActive(!Experiment);
        
        // Blinks the button's alpha from 1 to 0 over 0.5 s in ping-pong. Otherwise, an existing
        // blink is told not to continue rather than being destroyed.
        if (InGameSerializedSingleton<TutorialProgressManager>.Instance.canBlickSpeedup(Experiment)) {
            buttonBGTween = TweenAlpha.Begin(buttonBG.gameObject, 0.5f, 0, 0);
            buttonBGTween.from = 1;
            buttonBGTween.alpha = 1;
            buttonBGTween.style = UITweener.Style.PingPong;
        } else if (buttonBGTween != null) {
            buttonBGTween.canContinue = false;
        }
        
        Vector3 bigSpritePos = bigSprite.cachedTransform.localPosition;
        // Default height for the big sprite; category 0 uses 270 instead. It is written back at
        // the end of the method.
        bigSpritePos.y = 400;
        
        if (!Experiment) {
            stars.gameObject.SetActive(true);
            if (resultEquipment != null) {
                FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(bigSprite, resultEquipment.SpriteName, 2.5f * EquipmentInventory.spriteScale[ (int)resultEquipment.Category ]);
                if ((int)resultEquipment.Category == 0) {
                    bigSpritePos.y = 270;
                }
                
                Description.text = resultEquipment.Description;
                Description.firstLineBeginChange = Mathf.CeilToInt(levelLabel.setLabel(resultEquipment.LevelLimit) );
                shareButton.preset("description", string.Format(Language.Get("open_graph_craft"), resultEquipment.IngameName), false);
                ExperimentProgressManager.ExperimentData data = InGameSerializedSingleton<ExperimentProgressManager>.Instance.getExperimentData(slotId);
                // While the item is still in progress, or has finished but was never shown, the
                // base item's name, attributes and rating are shown and the effect rows stay
                // hidden. The reveal in nameHidden later swaps in the real item.
                if (data != null && (data.state == ExperimentProgressManager.ExperimentState.inProgress || !data.anyTimeShowed)) {
                    Description.maxLineCount = 3;
                    Attributes.LoadFromContent(Language.Get(resultEquipment.baseItem.IngameName) );
                    stars.setStars(resultEquipment.baseItem.Rating);
                    
                    // The null check runs on each pass, so an item without effects adds no rows.
                    // effectsSubvalues is indexed in step with effects and must be at least as
                    // long.
                    for (int i = 0; resultEquipment.effects != null && i < resultEquipment.effects.Length; i++) {
                        if (i >= effectLines.Count) {
                            effectLines.Add(effectPrefab.PoolInstantiate() as EffectLine);
                        }
                        
                        // Rows are spaced 80 apart here, starting at -200 (-200, -280, -360…).
                        // They are the slide targets for the reveal.
                        Vector3 endPos = new Vector3(0, -200 - 80 * i, 0);
                        effectLines[i].transform.parent = Description.cachedTransform.parent;
                        effectLines[i].transform.localScale = Vector3.one;
                        effectLines[i].transform.localPosition = endPos;
                        
                        effectLines[i].setContent(ItemsEffects.isPositive[ resultEquipment.effects[i] ] ? 1 : 0,
                                                  ItemsEffects.getEffectString( resultEquipment.effects[i], resultEquipment.effectsSubvalues[i] ) );
                        effectLines[i].text.lineWidth = 1000;
                        // Kept inactive until nameHidden slides them in.
                        effectLines[i].gameObject.SetActive(false);
                    }
                } else {
                    shareButton.gameObject.SetActive(false);
                    Description.maxLineCount = 1;
                    Attributes.LoadFromContent(resultEquipment );
                    stars.setStars(resultEquipment.Rating);
                    
                    for (int i = 0; resultEquipment.effects != null && i < resultEquipment.effects.Length; i++) {
                        if (i >= effectLines.Count) {
                            effectLines.Add(effectPrefab.PoolInstantiate() as EffectLine);
                        }
                        
                        Vector3 endPos = new Vector3(0, -200 - 50 * i, 0);
                        effectLines[i].transform.parent = Description.cachedTransform.parent;
                        effectLines[i].transform.localScale = Vector3.one;
                        effectLines[i].transform.localPosition = endPos;
                        
                        effectLines[i].setContent(ItemsEffects.isPositive[ resultEquipment.effects[i] ] ? 1 : 0,
                                                  ItemsEffects.getEffectString( resultEquipment.effects[i], resultEquipment.effectsSubvalues[i] ) );
                        effectLines[i].text.lineWidth = 1000;
                        effectLines[i].gameObject.SetActive(true);
                    }
                }
                
            } else {
                // Without finished equipment, the recipe's result item is shown. There are no
                // effect rows, and the level label is set with -10.
                FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(bigSprite, Recipe.result.SpriteName, 2.5f * EquipmentInventory.spriteScale[ (int)Recipe.result.Category ]);
                if ((int)Recipe.result.Category == 0) {
                    bigSpritePos.y = 270;
                }
                
                Description.text = Recipe.result.Description;
                Description.firstLineBeginChange = Mathf.CeilToInt(levelLabel.setLabel(-10) );
                Attributes.LoadFromContent( Recipe.result );
                stars.setStars(Recipe.result.Rating);
            }
            
            // Shadow factor = (sprite width + 140) / 380; e.g. a 240-wide sprite gives 1, so the
            // shadow stays at 380×60.
            float scaleShadowCoef = (bigSprite.cachedTransform.localScale.x + 140) / FlaskShadowItemScale.x;
            shadow.cachedTransform.localScale = FlaskShadowItemScale * scaleShadowCoef;
            
            // Half of the label's rendered width; anything over 400 means a full width over 800,
            // so the smaller scale is used.
            float width = completeLabel.cachedTransform.localScale.x * completeLabel.relativeSize.x * 0.5f;
            if (width > 400) {
                completeLabel.cachedTransform.localScale = smallOnleLineSize;
            }
            
            if (shareButton.gameObject.activeSelf) {
                Vector3 pos = shareButton.transform.localPosition;
                pos.x = 340;
                shareButton.transform.localPosition = pos;
            }
            
            Vector3 starsPos = stars.transform.localPosition;
            // Shifts the stars left by (count - 1) × 17, half of a 34-unit spacing; e.g. 3 stars
            // move to -34 and 5 stars to -68.
            starsPos.x = - ((stars.settedStars - 1) * 17);
            stars.transform.localPosition = starsPos;
        } else {
            // Flask layout: fixed sprite and shadow, no stars, and the level label is set with -1.
            FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(bigSprite, FlaskSpriteName, 1);
            shadow.cachedTransform.localScale = FlaskShadowScale;
            stars.gameObject.SetActive(false);
            Description.firstLineBeginChange = Mathf.CeilToInt(levelLabel.setLabel(-1) );
        }
        
        // A running slot gets the progress bar and the speed-up button. A finished one gets the
        // see-result button (experiment) or the collect button (item).
        if (InGameSerializedSingleton<ExperimentProgressManager>.Instance.stillRun(slotId)) {
            if (Experiment) {
                completeLabel.text = Language.Get("Research in progress");
                completeLabel.color = GoodColor;
            }
            progressbar.SetActive(true);
            setSpeedUpButton();
            completeChacker.gameObject.SetActive(false);
        } else {
            if (Experiment) {
                completeLabel.text = Language.Get("Research complete");
                completeLabel.color = GoodColor;
                Vector3 pos = completeChacker.localPosition;
                // Places the check mark 65 right of the label's half width; e.g. a rendered label
                // width of 600 gives 300 + 65 = 365.
                pos.x = Mathf.Ceil( completeLabel.relativeSize.x * completeLabel.cachedTransform.localScale.x * 0.5f) + 65;
                completeChacker.localPosition = pos;
                completeChacker.gameObject.SetActive(true);
                // The pop plays only while the screen is on show. The mark starts 15× larger and
                // shrinks back to its stored scale in 0.4 s.
                if( IsShowed ) {
                    Vector3 scale = completeChacker.localScale;
                    completeChacker.localScale = scale * 15;
                    markTween = TweenScale.Begin( completeChacker.gameObject, 0.4f, scale, 0 );
                }

                progressbar.SetActive(false);
                setSeeButton();
            } else {
                completeChacker.gameObject.SetActive(false);
                progressbar.SetActive(false);
                setCollectButton();
                
                ExperimentProgressManager.ExperimentData data = InGameSerializedSingleton<ExperimentProgressManager>.Instance.getExperimentData(slotId);
                // The first display of a finished item parks the share button off screen at x 2500
                // and starts the reveal. The reveal slides the button back to 340.
                if (data != null && !data.anyTimeShowed) {
                    Vector3 pos = shareButton.transform.localPosition;
                    pos.x = 2500;
                    shareButton.transform.localPosition = pos;
                    
                    startShowCraftingEffects();
                }
            }
        }
        bigSprite.cachedTransform.localPosition = bigSpritePos;
    }

    #region Animations
    
    /// <summary>
    /// Runs when the label has faded out. It swaps in the real item name, fades the label back in
    /// over 0.25 s, and then slides the share button in over 0.3 s after 0.1 s.
    /// </summary>
    void nameHidden( UITweener tw ) {
        completeLabel.text = resultEquipment.IngameName;
        completeLabel.cachedTransform.localScale = baseOnleLineSize;
        Vector3 namePos = completeLabel.cachedTransform.localPosition;
        namePos.x = 0;
        completeLabel.cachedTransform.localPosition = namePos;
        
        Vector3 sharePos = shareButton.transform.localPosition;
        sharePos.x = 340;
        shareButton.gameObject.SetActive(false);
        
        // Overwrites slot 0, which held the finished fade-out, so the list keeps one entry per
        // live tween.
        tweens[0] = TweenAlpha.Begin( completeLabel.gameObject, 0.25f, 1, 0);
        tweens[0].onFinished = (UITweener o ) => {
            tweens.Add(TweenPosition.Begin( shareButton.gameObject, 0.3f, sharePos, 0.1f) );
        };
        
        stars.setStars(resultEquipment.Rating);
        Vector3 starsPos = stars.transform.localPosition;
        starsPos.x = - ((stars.settedStars - 1) * 17);
        stars.transform.localPosition = starsPos;
        // Uses the first star's current scale as the grow target, so Stars must not be empty.
        Vector3 scale = stars.Stars[0].transform.localScale;
        
        for (int q = 0; q < stars.Stars.Length; q++) {
            
            stars.Stars[q].transform.localScale = new Vector3( 0.001f, 0.001f, 0.001f );
            // Stars grow one after another from near zero over 0.15 s each, with delays of 0.1,
            // 0.2, 0.3 s…
            tweens.Add( TweenScale.Begin( stars.Stars[q], 0.15f, scale, (q+1)*0.1f ) );
        }
         
        // Attributes start after all the stars; e.g. rating 3 gives (3 + 1) × 0.1 + 0.1 = 0.5 s.
        Attributes.setByItemAndCrossShow( resultEquipment, (resultEquipment.Rating + 1) * 0.1f + 0.1f, animCurve );
        
        for (int q = 0; q < effectLines.Count; q++) {
            starsPos = effectLines[q].transform.localPosition;
            namePos = starsPos;
            
            namePos.x = 1500;
            effectLines[q].transform.localPosition = namePos;
            // Each row slides in from x 1500 to the position UpdateContent gave it. With rating 3,
            // row 0 starts at 0.8 s and row 1 at 0.9 s.
            tweens.Add(TweenPosition.Begin( effectLines[q].gameObject, 0.2f, starsPos, (resultEquipment.Rating + 1 + q) * 0.1f + 0.4f ) );
            tweens[tweens.Count-1].animationCurve = animCurve;
            effectLines[q].gameObject.SetActive(true);
        }
        
        // A multi-line description fades out after the stars start, and descHidden then shows it
        // again as a single line.
        if (Description.getLineCount() > 1) {
            TweenAlpha disapear = TweenAlpha.Begin( Description.gameObject, 0.25f, 0, (resultEquipment.Rating + 1) * 0.1f );
            disapear.onFinished = descHidden;
            tweens.Add(disapear);
        }
        // Tells the manager this slot's result has been seen.
        InGameSerializedSingleton<ExperimentProgressManager>.Instance.setSeen(slotId);
    }
    
    /// <summary>
    /// Second half of the description swap: clamps to one line and fades back in over 0.25 s.
    /// </summary>
    void descHidden( UITweener tw ) {
        Description.maxLineCount = 1;
        TweenAlpha.Begin( Description.gameObject, 0.25f, 1, 0);
    }
    
    void startShowCraftingEffects() {
        tweens.Clear();
        // After a 0.55 s pause the label fades out over 0.35 s. Its finish runs nameHidden, which
        // starts every later reveal step.
        tweens.Add(TweenAlpha.Begin( completeLabel.gameObject, 0.35f, 0, 0.55f));
        tweens[0].onFinished = nameHidden;
    }
    
    /// <summary>
    /// Brings each tween to its end state and turns it off. It then restores label and description
    /// alpha and stops the attribute tweens, so a new layout starts fully visible.
    /// </summary>
    void resetShowCraftingEffects() {
        for (int i = 0; i < tweens.Count; i++) {
            tweens[i].setCompleteAndDisable();
        }
        completeLabel.alpha = 1;
        Description.alpha = 1;
        Attributes.stopTweens();
        tweens.Clear();
    }
    
    #endregion
    
    /// <summary>
    /// Widens the main button to fill the row (background 820, collider 850, centred at x 0) and
    /// drops the second button to y -200. This happens at once, or through a 0.25 s slide that
    /// deactivates the button when it finishes.
    /// </summary>
    void hideSecondButton(bool immediately) {
        Debug.Log("hide second button");
        Vector3 bgScale = buttonBG.cachedTransform.localScale;
        bgScale.x = 820;
        
        Vector3 buttonPos = collectButton.transform.localPosition;
        buttonPos.x = 0;
        
        BoxCollider coll = collectButton.GetComponent<BoxCollider>();
        Vector3 collSize = coll.size;
        collSize.x = 850;
        coll.size = collSize;
        collectButton.transform.localPosition = buttonPos;
        buttonBG.cachedTransform.localScale = bgScale;
        
        Vector3 secondButtonPos = secondButton.transform.localPosition;
        secondButtonPos.y = -200;
        if (immediately) {
            // The slide tween is shared with showSecondButton, so an immediate change cancels any
            // slide still running.
            if (tp != null) {
                tp.enabled = false;
            }
            secondButton.SetActive(false);
            secondButton.transform.localPosition = secondButtonPos;
        } else {
            tp = TweenPosition.Begin(secondButton, 0.25f, secondButtonPos, 0);
            tp.onFinished += ( UITweener tw ) => {
                secondButton.SetActive(false);
            };
        }
    }
    
    /// <summary>
    /// Narrows the main button to the left half (background 500, collider 550, x -345) and raises
    /// the second button to y 129.
    /// </summary>
    void showSecondButton(bool immediately) {
        Debug.Log("show second button");
        Vector3 bgScale = buttonBG.cachedTransform.localScale;
        bgScale.x = 500;
        
        Vector3 buttonPos = collectButton.transform.localPosition;
        buttonPos.x = -345;
        
        BoxCollider coll = collectButton.GetComponent<BoxCollider>();
        Vector3 collSize = coll.size;
        collSize.x = 550;
        coll.size = collSize;
        collectButton.transform.localPosition = buttonPos;
        buttonBG.cachedTransform.localScale = bgScale;
        
        Vector3 secondButtonPos = secondButton.transform.localPosition;
        // An inactive button is first put at the hidden height, so the animated case slides it up
        // from there.
        if (!secondButton.activeSelf && !immediately)  {
            secondButtonPos.y = -200;
            secondButton.transform.localPosition = secondButtonPos;
        }
        
        secondButtonPos.y = 129;
        if (immediately) {
            if (tp != null) {
                tp.enabled = false;
            }
            secondButton.transform.localPosition = secondButtonPos;
        } else {
            tp = TweenPosition.Begin(secondButton, 0.25f, secondButtonPos, 0);
        }
        // Activated straight away so the slide can be seen.
        secondButton.SetActive(true);
    }
    
    TweenPosition tp;
    
    void setCollectButton() {
        // Every mode starts with the second button hidden and then resets the button's colour,
        // text, pivot and icon.
        hideSecondButton(!IsShowed);
        
        if (slotId < 0) {
            clickHandler = onShowNextAfterFakeCollect;
            buttonBG.color = DialogGui.yellow;
            speedUpDiamonds.gameObject.SetActive(false);
            buttonText.cachedTransform.localScale = DialogGui.bigTextSize;
            buttonText.text = "OK";
            buttonText.pivot = UIWidget.Pivot.Center;
            buttonText.cachedTransform.localPosition = seeButtonPos;
            ico.gameObject.SetActive(false);
        } else {
            clickHandler = onCollectButtonPressed;
            buttonBG.color = DialogGui.lightBlue;
            speedUpDiamonds.gameObject.SetActive(false);
            buttonText.cachedTransform.localScale = DialogGui.bigTextSize;
            buttonText.text = "COLLECT";
            buttonText.pivot = UIWidget.Pivot.Center;
            buttonText.cachedTransform.localPosition = collectButtonPos;
            FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(ico,"menu-ico-inventory",1);
            ico.cachedTransform.localPosition = inventoryIcoPos;
            ico.color = Color.black;
            ico.gameObject.SetActive(true);
        }
        // The second button is offered only past craft tutorial state 5, and only for an item
        // whose level limit the player has already reached.
        if ((int)InGameSerializedSingleton<TutorialProgressManager>.Instance.craftTutorialState > 5 && resultEquipment != null && resultEquipment.LevelLimit <= InGameSerializedSingleton<LevelManager>.Instance.CurrentLevel) {
            showSecondButton(!IsShowed);
        } else {
            hideSecondButton(!IsShowed);
        }
        // Must run after the show/hide call, because it reads the background width those calls
        // set.
        updateButtonTextSize();
    }
    
    /// <summary>
    /// Shrinks the button text when it does not fit. The space is background width - 108, minus the
    /// icon (its width + 19) and, in speed-up mode, 60 more for the diamonds.
    /// </summary>
    void updateButtonTextSize() {
        float totalTextWidth = Mathf.Ceil(buttonText.relativeSize.x * buttonText.cachedTransform.localScale.x);
        float allowSize = buttonBG.cachedTransform.localScale.x - 108;
        float iconSpace = 0;
        float costcurrencySize = 0;
        float currencyScale = 0;
        if (ico.gameObject.activeSelf) {
            iconSpace = ico.cachedTransform.localScale.x + 19;
        }
        if (speedUpDiamonds.gameObject.activeSelf) {
            currencyScale = 1.4f;
            // The cost label is sized as 1.4 × the text scale. For that reason, the scale below
            // divides by relativeSize.x + 1.4, so the text and the cost fit together.
            costcurrencySize = Mathf.Ceil((1.4f) * buttonText.cachedTransform.localScale.x);
            iconSpace += 60;
        }
        
        // E.g. background 820 gives 712 of space. A text of relative width 10 at scale 80 needs
        // 800, so with no icon the scale drops to floor(712 / 10) = 71.
        if (totalTextWidth + iconSpace + costcurrencySize > allowSize) {
            float newAllowSize = allowSize - iconSpace;
            Debug.LogFormat("allowSize {0}, BG {1}, ico {2}, cost {3}", newAllowSize, allowSize, iconSpace, costcurrencySize);
            Vector3 newScale = buttonText.cachedTransform.localScale;
            newScale.y = newScale.x = Mathf.Floor(newAllowSize / (buttonText.relativeSize.x + currencyScale));
            buttonText.cachedTransform.localScale = newScale;
        }
        // The cost label always follows the text's final scale.
        speedUpDiamonds.cachedTransform.localScale = buttonText.cachedTransform.localScale;
    }
    
    /// <summary>
    /// Running-slot mode: white background, left-aligned text with the diamond cost, and a diamond
    /// icon at 0.6 scale.
    /// </summary>
    void setSpeedUpButton() {
        hideSecondButton(!IsShowed);
        
        clickHandler = OnSpeedUpButtonPressed;
        buttonBG.color = Color.white;
        speedUpDiamonds.gameObject.SetActive(true);
        buttonText.cachedTransform.localScale = DialogGui.realyBigButtonTextSize;
        buttonText.text = "FINISH NOW";
        buttonText.pivot = UIWidget.Pivot.Left;
        buttonText.cachedTransform.localPosition = speedUpTextPos;
        FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(ico, SpecialInvetory.Instance.DiamondItem, 0.6f);
        ico.cachedTransform.localPosition = speedUpIcoPos;
        ico.color = Color.white;
        ico.gameObject.SetActive(true);
        updateButtonTextSize();
    }
    
    /// <summary>
    /// Finished-experiment mode: yellow background, centred text, no icon, opens the found screen.
    /// </summary>
    void setSeeButton() {
        hideSecondButton(!IsShowed);

        clickHandler = onSeeButtonPresed;
        buttonBG.color = DialogGui.yellow;
        speedUpDiamonds.gameObject.SetActive(false);
        buttonText.cachedTransform.localScale = DialogGui.realyBigButtonTextSize;
        buttonText.text = "SEE RESULT";
        buttonText.pivot = UIWidget.Pivot.Center;
        buttonText.cachedTransform.localPosition = seeButtonPos;
        ico.gameObject.SetActive(false);
        
        updateButtonTextSize();
    }
    
    public override void Show() {
        base.Show();
    }
    
    public override void HideFinished() {
        base.HideFinished();
        if (buttonBGTween != null) {
            // Rewinds the blink so the next show does not start partway through it.
            buttonBGTween.setBeforStartAndDisable();
        }
    }
    
    /// <summary>
    /// Stops any row slide still running before its row goes back to the pool. It then empties the
    /// list and sets slotId to -1, so Update stops polling once hiding begins.
    /// </summary>
    public override void HideStarted() {
        base.HideStarted();
        for (int i = 0; i < effectLines.Count; i++) {
            TweenPosition ten = effectLines[i].GetComponent<TweenPosition>() as TweenPosition;
            if (ten != null) {
                ten.enabled = false;
            }
            effectLines[i].MarkAsPoolFree();
        }
        effectLines.Clear();
        slotId = - 1;
    }
    
    public override void LoadParameters( params object[] Parameters ) {
        base.LoadParameters( Parameters );
        // Parameters[0] must be a recipe, because Recipe is read a few lines below. When present,
        // Parameters[1] must be a boxed int, or the cast throws.
        Recipe = Parameters[ 0 ] as InventoryItemRecipe;
        if (Parameters.Length > 1) {
            slotId = (int)Parameters[ 1 ];
        } else {
            slotId = -1;
        }
        if (Parameters.Length > 2) {
            resultEquipment = Parameters[ 2 ] as EquipmentItemData;
        } else {
            resultEquipment = null;
        }
        
        this.Experiment = Recipe.RecipeGameState != InventoryItemRecipe.RECIPE_EXPERIMENTAL_STATE.IS_KNOWN;
    }
    
    /// <summary>
    /// Polls the manager every frame while a real slot is shown; only an in-progress slot updates
    /// the bar, the time left and the speed-up cost.
    /// </summary>
    void Update() {
        if (slotId < 0) {
            return;
        }
        
        ExperimentProgressManager.ExperimentData data = InGameSerializedSingleton<ExperimentProgressManager>.Instance.getExperimentData(slotId);
        if (data != null && data.state == ExperimentProgressManager.ExperimentState.inProgress) {
            ExperimentProgressBar.SetProgress(data.CompleteFract);
            UILabelTimeLeft.SetTimeInSeconds(data.timeToFinish);
            speedUpDiamonds.text = InGameSerializedSingleton<ExperimentProgressManager>.Instance.getSpeedupCost(data.timeToFinish).ToString();
        }
    }
}
