/*
 * A recipe list entry whose button crafts the recipe into a free experiment slot, and whose area
 * toggles between a collapsed and an expanded height when clicked. LoadFromContent fills the
 * entry, highlights recipes not seen before, fits the legendary panel, colours the health and
 * magic modifiers against the equipped item, and adds an effect line that grows the area.
 * UpdateContent then lays out the labels and computes scaleSize, the height added on expanding.
 * The resize methods share tmpY, scaleSize and tmpAction, and effectLineY records how much height
 * the effect line added so FreeResources and the next load can take it back.
 */
using UnityEngine;

public class GuiRecipeCraftButton : GuiRecipeWithButton
{
    public UILabel skillSumNum;
    public GameObject showRollUp;
    public GameObject showRollDown;
    public GameObject levelRequiredObject;
    public UILabel levelRequiretLabel;

    public GameObject[] noSpecialGO;

    public Vector3[] guiItemPositionsNormal;
    public Vector3[] guiItemPositionsSpecial;

    public ScaleObjectsByGuiArea scaler;


    public UILabel legendaryChance;
    public UILabel legendarySkillAdd;
    public UISprite legendarySkillSprite;

    public UILabel legendaryAbilitys;

    public Transform legendaryBG;
    public Transform wholeLegendaryContainer;

    /// <summary>
    /// Set only while the loaded recipe has a default effect in range.
    /// </summary>
    EffectLine effectLine = null;
    float maxYeffectLine;

    public SelectionSwitch SelectionSwitch;

    protected override void OnButtonClicked()
    {
        base.OnButtonClicked();

        // A free slot is looked up first; a negative index opens the no-slots dialog and nothing
        // is crafted. Recipes that can't be crafted only show the missing-ingredients dialog.
        if (TypedContent.CanBeCrafted())
        {
            int slotNumber = InGameSerializedSingleton<ExperimentProgressManager>.Instance.getFreeSlot();
            if (slotNumber >= 0)
            {
                // The result sprite flies from its current position to this slot's mover target,
                // found by offsetting craft1 by the slot index, before Craft runs.
                ScreenGuiContainer.Instance.setSpriteAndMove(TypedContent.result.SpriteName, (ScreenGuiContainer.MoverSpriteTarget)(ScreenGuiContainer.MoverSpriteTarget.craft1 + slotNumber),
                                                             GuiItemResult.UIItemSprite.cachedTransform.position, 1.0f, true);

                TypedContent.Craft();
                FunSingleton<ExplanantionMarks>.Instance.craftingExplementionMark=false;
            }
            else
            {
                DialogGui.Instance.showNoSlotsAwailable(false, TypedContent,
                                                        InGameSerializedSingleton<ExperimentProgressManager>.Instance.getFirstId());
            }
        }
        else
        {
            DialogGui.Instance.showMissingIngredients(TypedContent);
        }

    }

    float effectLineY;

    public override void InitialiseObject()
    {
        base.InitialiseObject();

        // A switch that is already assigned is collapsed back to the default height; otherwise a
        // new unselected one is created.
        if (SelectionSwitch != null)
        {
            unScale();
        }
        else
        {
            SelectionSwitch = new SelectionSwitch();
            SelectionSwitch.IsSelected = false;
        }

        // FreeResources undoes these subscriptions, clearing the selection handlers by assigning
        // null and removing the inventory handlers.
        SelectionSwitch.OnSelectedState += OnSelectedGui;
        SelectionSwitch.OnDeselectedState += OnDeselectedGui;

        InventoryOfItems.Instance.OnItemAmountChanged += itemAmountChanged;
        SpecialInvetory.Instance.OnItemAmountChanged += itemAmountChanged;

        AreaSimple.setSoundStatus(true);
    }
    /// <summary>
    /// The item name and the amounts are ignored: any change in either inventory reruns the whole
    /// layout in UpdateContent.
    /// </summary>
    void itemAmountChanged(string name, int n1, int n2)
    {
        UpdateContent();
    }

    public override void FreeResources()
    {
        base.FreeResources();


        SelectionSwitch.OnSelectedState = null;
        SelectionSwitch.OnDeselectedState = null;

        // Collapsing first means the effect-line height below is taken off the collapsed height.
        unScale();

        // Stops any alpha tween on the scaler panel and forces full opacity, so the next use
        // starts visible.
        TweenAlpha ta = scaler.myPanel.GetComponent<TweenAlpha>();
        if (ta != null)
        {
            ta.enabled = false;
        }
        scaler.myPanel.alpha = 1.0f;

        InventoryOfItems.Instance.OnItemAmountChanged -= itemAmountChanged;
        SpecialInvetory.Instance.OnItemAmountChanged -= itemAmountChanged;

        if (attentioner != null)
        {
            attentioner.MarkAsPoolFree();
            attentioner = null;
        }

        // Reverses the growth that LoadFromContent applied: e.g. an area 300 tall with effectLineY
        // 60 becomes 240 and the default size drops by 60. The line then goes back to its pool,
        // and effectLineY is reset so the next load doesn't subtract it again.
        if (effectLine != null)
        {
            Vector2 po = Area.Size;
            tmpY = po.y;
            po.y -= effectLineY;

            Vector2 ch = new Vector2(0, -effectLineY);

            Area.updateDefaultSize(ch);

            Area.Size = po;
            effectLine.PoolDestroy();
            effectLine = null;
            effectLineY = 0;
        }
    }

    /// <summary>
    /// Brings the area straight back to its collapsed height from any state and shows the collapsed
    /// markers.
    /// </summary>
    protected void unScale()
    {
        if (tmpAction != null && tmpAction.IsRunning)
        {
            // A running tween is cut short. If it was expanding, the collapsed height is its
            // destination minus scaleSize, e.g. 415 − 215 = 200; if it was collapsing, its
            // destination already is that height.
            if (tmpAction.DestinationScale.y > Area.Size.y)
            {
                Vector2 newSIze = tmpAction.DestinationScale;
                newSIze.y -= scaleSize;
                Area.Size = newSIze;
            }
            else
            {
                Area.Size = tmpAction.DestinationScale;
            }

            tmpAction.FinishAction();

            SelectionSwitch.IsSelected = false;
        }

        // Expanded with no tween running: tmpY still holds the height saved before expanding.
        if (SelectionSwitch.IsSelected)
        {
            SelectionSwitch.IsSelected = false;
            Vector2 po = Area.Size;
            po.y = tmpY;
            Area.Size = po;
        }

        showDefault();
    }

    public override void ShowStarted()
    {
        base.ShowStarted();
        unScale();

        if (effectLine != null)
        {
            // Turning the object off and on makes its components run their disable and enable
            // handling again.
            effectLine.gameObject.SetActive(false);
            effectLine.gameObject.SetActive(true);
        }
    }
    protected override void OnGuiAreaClicked()
    {
        base.OnGuiAreaClicked();
        SelectionSwitch.SwitchState();
    }


    /// <summary>
    /// While a collapse is running, tmpY holds the expanded height H + scaleSize it started from,
    /// so the tween reverses to it and tmpY becomes H. The idle branch stores H too, so either way
    /// tmpY ends as the collapsed height. Expanded entries show the full description instead of
    /// cutting it off with dots.
    /// </summary>
    public void OnSelectedGui()
    {
        if (tmpAction != null && tmpAction.IsRunning)
        {
            tmpAction = AreaSimple.TweenToYSize(tmpY, 0.3f, this) as TweenSimpleAreaSize;
            tmpY -= scaleSize;
        }
        else
        {
            tmpY = Area.Size.y;
            tmpAction = AreaSimple.TweenToYSize(Area.Size.y + scaleSize, 0.3f, this) as TweenSimpleAreaSize;
        }

        GuiItemResult.UILabelDescription.skipLongTextByDots = false;
    }
    public void OnDeselectedGui()
    {
        // Mirror of OnSelectedGui: reversing a running expansion tweens back to the collapsed
        // height in tmpY, and either branch leaves tmpY at the expanded height.
        if (tmpAction != null && tmpAction.IsRunning)
        {
            tmpAction = AreaSimple.TweenToYSize(tmpY, 0.3f, this) as TweenSimpleAreaSize;
            tmpY += scaleSize;
        }
        else
        {
            tmpY = Area.Size.y;
            tmpAction = AreaSimple.TweenToYSize(Area.Size.y - scaleSize, 0.3f, this) as TweenSimpleAreaSize;
        }

        GuiItemResult.UILabelDescription.skipLongTextByDots = true;
    }


    float tmpY;
    float scaleSize = 215;
    TweenSimpleAreaSize tmpAction;

    public override void OnSomeActionFinished(ActionBasic finishedHideAction)
    {
        base.OnSomeActionFinished(finishedHideAction);

        // Clearing tmpAction when its own tween finishes lets the resize methods take their idle
        // branches.
        if (finishedHideAction == tmpAction)
        {
            tmpAction = null;
        }
    }

    private void showDefault()
    {
        showRollUp.SetActive(false);
        showRollDown.SetActive(true);
        GuiItem1.UILabelName.gameObject.SetActive(false);
        GuiItem2.UILabelName.gameObject.SetActive(false);
        GuiItem3.UILabelName.gameObject.SetActive(false);
    }

    public override void OnAreaYSizeChanged_ToBiggerThanDefault(Vector3 ActualSize)
    {
        base.OnAreaYSizeChanged_ToBiggerThanDefault(ActualSize);
        showRollUp.SetActive(true);
        showRollDown.SetActive(false);

        GuiItem1.UILabelName.gameObject.SetActive(true);
        GuiItem2.UILabelName.gameObject.SetActive(true);
        // The third ingredient name is shown only for special recipes, as in UpdateContent.
        GuiItem3.UILabelName.gameObject.SetActive(isSpecial);

        // Restarts the frame colour tween toward baseColor with hideCurve when the entry expands.
        tCol = TweenColor.Begin(UISpriteFrame.gameObject, 0.5f, baseColor, 0.5f);
        tCol.animationCurve = hideCurve;
    }

    public override void AreaYSizeChanged_ToDefault(Vector3 ActualSize)
    {
        base.AreaYSizeChanged_ToDefault(ActualSize);
        showDefault();

    }

    public AnimationCurve blickCurve;
    public AnimationCurve hideCurve;

    Color baseColor;
    TweenColor tCol;
    ButtonAttentioner attentioner;

    public override void LoadFromContent(object loadContent)
    {
        // Settles any colour tween left from the previous content before loading the new content.
        if (tCol != null)
        {
            tCol.animationCurve = hideCurve;
            tCol.setCompleteAndDisable();
        }
        base.LoadFromContent(loadContent);

        // baseColor is read after the base load and before any unseen highlight, so the blink and
        // the expand fade both return to it.
        baseColor = UISpriteFrame.color;


        unScale();


        for (int i = 0; i < noSpecialGO.Length; i++)
        {
            noSpecialGO[i].SetActive(!isSpecial);
        }

        // Both position arrays need at least two entries; only the first two ingredient items are
        // moved.
        Vector3[] set = isSpecial ? guiItemPositionsSpecial : guiItemPositionsNormal;
        GuiItem1.transform.localPosition = set[0];
        GuiItem2.transform.localPosition = set[1];

        // On the first showing of a recipe, it is marked seen (saved on the next frame) and its
        // frame starts at the unseen colour, blinking back to baseColor over 2.2 seconds. An
        // attentioner is also attached to the button, and FreeResources returns it to its pool.
        if (!InGameSerializedSingleton<InventoryControler>.Instance.isSeeRecipe(TypedContent.name))
        {
            InGameSerializedSingleton<InventoryControler>.Instance.setSeeRecipe(TypedContent.name, InventoryControler.SaveMetod.SaveNextFrame, true);

            UISpriteFrame.color = GuiInventoryItemEquipment.unseeColor;


            tCol = TweenColor.Begin(UISpriteFrame.gameObject, 2.2f, baseColor, 0.5f);
            tCol.animationCurve = blickCurve;

            attentioner = FunSingleton<GuiManager>.Instance.buttonAttentionerPrefab.InstantiateAsChildAtLocal(
                    new Vector3(0, 3, -3), Quaternion.identity, ButtonCollider.transform) as ButtonAttentioner;


            // The attentioner's base size is the craft button background's scale plus 20 by 14,
            // and it may grow up to 200 more on each axis.
            attentioner.baseSize = craftButtonBg.transform.localScale + new Vector3(20, 14, 0);
            attentioner.maxSize = attentioner.baseSize + new Vector3(200, 200, 0);

        }

        // The chance label gets text before its width is measured; when skillSumNum is set, the
        // real chance replaces it below.
        legendaryChance.text = 0.99f.ToString(Language.Get("Legendary_chance"));

        float size1 = legendaryChance.relativeSize.x * legendaryChance.cachedTransform.localScale.x;
        float size2 = legendaryAbilitys.relativeSize.x * legendaryAbilitys.cachedTransform.localScale.x;

        // Example: a chance label 300 wide and an abilities label 250 wide give max(400, 440) =
        // 440. With the background at 380, it grows by 60 and the container shifts left by the 50
        // cap. The background only grows.
        float fullSize = Mathf.Floor(Mathf.Max(size1 + 100, size2 + 190));


        float needed = fullSize - legendaryBG.localScale.x;
        if (needed > 0)
        {
            Vector3 scale = legendaryBG.localScale;

            scale.x += needed;
            legendaryBG.localScale = scale;

            if (needed > 50)
            {
                needed = 50;
            }

            Vector3 pos = wholeLegendaryContainer.localPosition;
            pos.x -= needed;
            wholeLegendaryContainer.localPosition = pos;

        }



        if (skillSumNum != null)
        {
            int newH = TypedContent.result.HealthModifier;
            int newM = TypedContent.result.MagicModifier;

            int currentH = 0;
            int currentM = 0;


            // With nothing equipped in the result's category, both current values stay 0, so any
            // positive modifier shows in the buff colour.
            var equipmentToCompare = EquipmentInventory.Instance.GetEquippedItem(TypedContent.result.Category);
            if (equipmentToCompare != null)
            {
                currentH = equipmentToCompare.HealthModifier;
                currentM = equipmentToCompare.MagicModifier;
            }

            GuiItemAttributes attrs = (GuiItemResult as GuiEquipment).attributes;

            // Each modifier is printed with an explicit sign and coloured neutral when equal to
            // the equipped item's value, buff when higher and debuff when lower.
            skillSumNum.text = string.Format("[{2}]{0:+0;-0;0} [999999]/ [{3}]{1:+0;-0;0}",
                                             newH, newM,
                                             NGUITools.EncodeColor(newH == currentH ? attrs.Neutral : (newH > currentH ? attrs.BuffColor : attrs.DebuffColor)),
                                             NGUITools.EncodeColor(newM == currentM ? attrs.Neutral : (newM > currentM ? attrs.BuffColor : attrs.DebuffColor)));


            legendaryChance.text = EquipmentInventory.findLegendaryChance(InGameSerializedSingleton<LevelManager>.Instance.CurrentLevel, TypedContent.result.LevelLimit).ToString(Language.Get("Legendary_chance"));
            Color c = attrs.Neutral;
            int v = 2;

            // The legendary bonus applies to the larger modifier, or health on a tie. v is that
            // modifier plus computeAdd of it, compared with the equipped item's same stat to pick
            // the colour.
            if (TypedContent.result.MagicModifier > TypedContent.result.HealthModifier)
            {
                v = EquipmentItemData.computeAdd(TypedContent.result.MagicModifier) + TypedContent.result.MagicModifier;
                if (v > currentM)
                {
                    c = attrs.BuffColor;
                }
                if (v < currentM)
                {
                    c = attrs.DebuffColor;
                }


                legendarySkillSprite.spriteName = EquipmentItemData.magicSpriteName;

            }
            else
            {
                v = EquipmentItemData.computeAdd(TypedContent.result.HealthModifier) + TypedContent.result.HealthModifier;
                if (v > currentH)
                {
                    c = attrs.BuffColor;
                }
                if (v < currentH)
                {
                    c = attrs.DebuffColor;
                }

                legendarySkillSprite.spriteName = EquipmentItemData.healthSpriteName;
            }

            legendarySkillSprite.MakePixelPerfect();

            // Positive values get a plus sign, and zero prints as " 0".
            legendarySkillAdd.text = v.ToString("+0;-0; 0");
            legendarySkillAdd.color = c;

        }

        {
            // The area height and default size change by the difference between the new and
            // previous effect-line heights: old 0 and new 60 grow both by 60, while old 60 and new
            // 0 shrink both by 60. tmpY takes the height before the change.
            Vector2 pos = Area.Size;
            tmpY = pos.y;
            pos.y -= effectLineY;

            Vector2 ch = new Vector2(0, -effectLineY);

            // Only effect indices from 0 up to 37 get an effect line.
            if (TypedContent.result.defaultEffect >= 0 && TypedContent.result.defaultEffect < 38)
            {
                effectLine = FunSingleton<GuiManager>.Instance.effectLinePrefab.InstantiateGui(ContentParent.transform) as EffectLine;
                effectLine.transform.localPosition = Vector3.zero;
                effectLine.setContent(3, ItemsEffects.getAutoEffectString(TypedContent.result.defaultEffect));
                effectLine.text.lineWidth = 1000;

                // The text is laid out at line width 1000, and its rendered height plus 40 becomes
                // the height added to the area.
                effectLineY = Mathf.Ceil(effectLine.text.cachedTransform.localScale.y * effectLine.text.relativeSize.y) + 40;
            }
            else
            {
                effectLineY = 0;
            }


            pos.y += effectLineY;
            ch.y += effectLineY;


            Area.updateDefaultSize(ch);
            Area.Size = pos;
        }

    }

    /// <summary>
    /// Lays the rows out from the current label sizes. The tallest ingredient name decides where
    /// the roll-up marker sits, the description's line count sizes its background, and together
    /// they set scaleSize.
    /// </summary>
    public override void UpdateContent()
    {
        base.UpdateContent();
        float num1 = GuiItem1.UILabelName.getLineCount();
        float lineHeight = GuiItem1.UILabelName.relativeSize.y * GuiItem1.UILabelName.cachedTransform.localScale.y;

        float l2size = GuiItem2.UILabelName.relativeSize.y * GuiItem2.UILabelName.cachedTransform.localScale.y;


        if (l2size > lineHeight)
        {
            lineHeight = l2size;
            num1 = GuiItem2.UILabelName.getLineCount();
        }

        if (isSpecial)
        {
            l2size = GuiItem3.UILabelName.relativeSize.y * GuiItem3.UILabelName.cachedTransform.localScale.y;

            if (l2size > lineHeight)
            {
                lineHeight = l2size;
                num1 = GuiItem3.UILabelName.getLineCount();
            }
        }


        // Example: a tallest name 30 high on one line gives extra = 20 − 30 − 20 = −30. A
        // three-line description with scale y 22 lowers extra to −74, so scaleSize becomes 309 and
        // the description background 170 high.
        float extra = 20 - lineHeight;
        if (num1 == 1)
        {
            extra -= 20;
        }

        showRollUp.transform.localPosition = new Vector3(0, extra, 0);

        float num = GuiItemResult.UILabelDescription.getLineCount();


        Vector3 scale = descBG.cachedTransform.localScale;

        if (num > 1)
        {
            extra -= (num - 1) * GuiItemResult.UILabelDescription.cachedTransform.localScale.y;
        }

        scale.y = 20 + num * 50;


        descBG.cachedTransform.localScale = scale;
        // Positions are reset from the prefab each time, so the effect-line offset below is
        // applied once rather than piling up across updates.
        descBG.cachedTransform.localPosition = (Prefab as GuiRecipeCraftButton).descBG.cachedTransform.localPosition;
        _GuiItemResult.UILabelDescription.cachedTransform.localPosition = (Prefab as GuiRecipeCraftButton)._GuiItemResult.UILabelDescription.cachedTransform.localPosition;



        if (effectLine != null)
        {
            Vector3 tt = descBG.cachedTransform.localPosition;
            tt.y -= effectLineY;
            descBG.cachedTransform.localPosition = tt;

            tt = _GuiItemResult.UILabelDescription.cachedTransform.localPosition;
            tt.y -= effectLineY;
            _GuiItemResult.UILabelDescription.cachedTransform.localPosition = tt;

            // maxYeffectLine is the lowest y that Update lets the effect line take.
            maxYeffectLine = descBG.cachedTransform.localPosition.y + effectLineY * 0.5f + showRollUp.transform.localPosition.y;

            effectLine.transform.localPosition = new Vector3(10, 120, 0);
        }

        scaleSize = 235 - extra;


        int lvlReq = TypedContent.result.LevelLimit;
        // The warning shows while the current level is below LevelLimit; the label shows
        // LevelLimit + 1.
        levelRequiredObject.SetActive(InGameSerializedSingleton<LevelManager>.Instance.CurrentLevel < lvlReq);
        levelRequiretLabel.text = string.Format(Language.Get("level_x"), lvlReq + 1);

        // During the experimentCollected tutorial step, the craft button background pulses its
        // alpha between 1 and 0 in ping-pong without restarting a pulse already running. In any
        // other step, the pulse is reset and disabled.
        if (InGameSerializedSingleton<TutorialProgressManager>.Instance.craftTutorialState == TutorialProgressManager.CraftingTutorialState.experimentCollected)
        {
            if (buttonBgTween == null || !buttonBgTween.enabled)
            {
                buttonBgTween = TweenAlpha.Begin(craftButtonBg,0.5f,0,0);
                buttonBgTween.from=1;
                buttonBgTween.alpha=1;
                buttonBgTween.style=UITweener.Style.PingPong;
            }
        }else if (buttonBgTween != null)
        {
            buttonBgTween.setBeforStartAndDisable();
        }
    }


    TweenAlpha buttonBgTween;
    public GameObject craftButtonBg;
    public UISprite descBG;

    /// <summary>
    /// Returns the size an entry needs for recipe o without building one. The shared effect-line
    /// prefab is filled and measured as in LoadFromContent, its line width is set back to 0, and
    /// the result is added to this entry's current Area.Size.
    /// </summary>
    public Vector2 getSize(object o)
    {

        if (o is InventoryItemRecipe)
        {
            InventoryItemRecipe ii = o as InventoryItemRecipe;
            if (ii.result.defaultEffect >= 0 && ii.result.defaultEffect < 38)
            {
                FunSingleton<GuiManager>.Instance.effectLinePrefab.setContent(3, ItemsEffects.getAutoEffectString(ii.result.defaultEffect));
                FunSingleton<GuiManager>.Instance.effectLinePrefab.text.lineWidth = 1000;

                Vector2 s = Area.Size;
                s.y += Mathf.Ceil(FunSingleton<GuiManager>.Instance.effectLinePrefab.text.cachedTransform.localScale.y * FunSingleton<GuiManager>.Instance.effectLinePrefab.text.relativeSize.y) + 40;

                FunSingleton<GuiManager>.Instance.effectLinePrefab.text.lineWidth = 0;

                return s;
            }
        }


        return Area.Size;
    }

    public override void setRolledUp()
    {
        // Expands at once without a tween, saving the collapsed height in tmpY. It calls the grow
        // handler directly so the roll-up marker and names update.
        if (!SelectionSwitch.IsSelected)
        {
            Vector2 newSIze = Area.Size;

            tmpY = newSIze.y;

            newSIze.y += scaleSize;
            Area.Size = newSIze;
            SelectionSwitch.IsSelected = true;

            OnAreaYSizeChanged_ToBiggerThanDefault(newSIze);
        }
    }

    protected override void Update()
    {


        if (effectLine != null)
        {

            // Keeps the effect line at least 20 above the area's bottom plus half its height, in
            // ContentParent's space, and never lower than maxYeffectLine. Example: area 400 tall
            // and effectLineY 60 give minY = −200 + 30 + 20 = −150.
            float minY = -Area.Size.y * 0.5f + effectLineY * 0.5f + 20;

            Vector3 tmp = effectLine.transform.localPosition;

            tmp.y = Mathf.Max(minY - ContentParent.transform.localPosition.y, maxYeffectLine);


            effectLine.transform.localPosition = tmp;
        }
    }
}
