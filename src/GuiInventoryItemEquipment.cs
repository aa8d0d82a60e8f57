/*
 * Displays one equipment item as a list row that expands on click to show the full description and
 * up to three effect lines. SelectionSwitch drives OnSelectedGui and OnDeselectedGui, which tween
 * the row height by scaleSize and keep the opposite height in tmpY; unScale snaps the row back to
 * its collapsed height. LoadFromContent measures text and effects to compute scaleSize and marks
 * new items seen, and UpdateContent fills the equipped marker, price and market state. Rows are
 * pooled, so FreeResources resets selection, tweens and effect lines.
 */
using UnityEngine;

public class GuiInventoryItemEquipment : GuiElement, IGuiContainable
{
    /// <summary>
    /// Frame tint for items shown for the first time; the frame is tweened from it back to its own
    /// color. The ingredient row uses it too.
    /// </summary>
    public static Color unseeColor = new Color(0.8f,0.85f,1,1);

    private EquipmentItemData myContent;

    public UISprite itemSprite;
    public UILabel itemDescription;
    public GuiItemAttributes attributes;
    public StarSetter starSetter;
    public GameObject sellButton;

    public GameObject onMarket;
    public UILabel onTheMarketLabel;

    public UILabel costLabel;
    public GameObject equipSetter;
    public LevelRequiredLabel levelRequiredLabel;

    public SelectionSwitch selectionSwitch;

    public CountDownTimer timer;

    public Transform coinLine;

    /// <summary>
    /// Height the row returns to when the current or next tween reverses; it swaps between the
    /// collapsed and expanded values.
    /// </summary>
    private float tmpY;
    private TweenSimpleAreaSize tmpAction;
    private bool changeDescription;
    private TweenColor tCol;

    /// <summary>
    /// Extra height when expanded; LoadFromContent recomputes it from the description lines plus 75
    /// per effect line.
    /// </summary>
    private float scaleSize = 120;

    /// <summary>
    /// Effect rows are created on demand from the pool; the length of 3 caps how many effects are
    /// shown.
    /// </summary>
    private EffectLine[] effectLines = new EffectLine[3];



    public override void InitialiseObject()
    {
        base.InitialiseObject();

 
        // A preassigned switch may still be selected from an earlier use, so the row is collapsed
        // first; otherwise a fresh unselected switch is made.
        if (selectionSwitch != null)
        {
            unScale();
        }
        else
        {
            selectionSwitch = new SelectionSwitch();
            selectionSwitch.IsSelected = false;
        }
     
        selectionSwitch.OnSelectedState += OnSelectedGui;
        selectionSwitch.OnDeselectedState += OnDeselectedGui;
    }

    public override void FreeResources()
    {
        base.FreeResources();

        // Handlers are cleared so a later InitialiseObject adds them only once.
        selectionSwitch.OnSelectedState = null;
        selectionSwitch.OnDeselectedState = null;

        unScale();
        tmpAction = null;

        var alpha = GetComponent<TweenAlpha>();
        if(alpha != null)
            alpha.enabled = false;
         GetComponent<ScaleObjectsByGuiArea>().myPanel.alpha = 1;

        for (int i = 0; i < effectLines.Length;i++ )
        {
            if (effectLines[i] != null)
            {
                // Effect rows go back to the pool and their slots are nulled, so the next
                // LoadFromContent instantiates new ones.
                effectLines[i].MarkAsPoolFree();
                effectLines[i] = null;
            }
        }
    }

    /// <summary>
    /// Forces the collapsed height. An expanding tween's destination minus scaleSize gives it (200
    /// to 320 becomes 200), a collapsing tween's destination already is it; the tween is then
    /// finished and the switch cleared. An idle selected row returns to tmpY.
    /// </summary>
    protected void unScale()
    {
        if (tmpAction != null && tmpAction.IsRunning)
        {
            if (tmpAction.DestinationScale.y > Area.Size.y)
            {
                var v = tmpAction.DestinationScale;
                v.y -= scaleSize;
                Area.Size = v;
            }
            else
                Area.Size = tmpAction.DestinationScale;
            
            tmpAction.FinishAction();
            selectionSwitch.IsSelected = false;
        }


        if (selectionSwitch.IsSelected)
        {
            selectionSwitch.IsSelected = false;
            var v = Area.Size;
            v.y = tmpY;
            Area.Size = v;
         
        }
    }
    public override void ShowStarted()
    {
        base.ShowStarted();
        unScale();
    }
    protected override void OnGuiAreaClicked()
    {
        base.OnGuiAreaClicked();

        selectionSwitch.SwitchState();
    }
    /// <summary>
    /// Expands the row: at height 200 with scaleSize 120, tmpY becomes 200 and the tween targets
    /// 320. If a collapse is still running, tmpY holds the expanded height, so the tween reverses
    /// to it and tmpY drops to the collapsed value.
    /// </summary>
    public void OnSelectedGui()
    {

        if (tmpAction != null && tmpAction.IsRunning)
        {
            tmpAction = AreaSimple.TweenToYSize(tmpY, 0.3f, this) as TweenSimpleAreaSize;
            tmpY = tmpY-scaleSize ;
        }
        else
        {
            tmpY = Area.Size.y;
            tmpAction = AreaSimple.TweenToYSize(Area.Size.y + scaleSize, 0.3f, this) as TweenSimpleAreaSize;
        }
        itemDescription.skipLongTextByDots = false;

    }

    /// <summary>
    /// Mirror of OnSelectedGui: from 320 it stores tmpY 320 and tweens to 200; interrupting an
    /// expansion tweens back to tmpY and raises tmpY by scaleSize so the pair stays consistent.
    /// </summary>
    public void OnDeselectedGui()
    {
        if (tmpAction != null && tmpAction.IsRunning)
        {
            tmpAction = AreaSimple.TweenToYSize(tmpY, 0.3f, this) as TweenSimpleAreaSize;
            tmpY = tmpY+scaleSize;
        }
        else
        {
            tmpY = Area.Size.y;
            tmpAction = AreaSimple.TweenToYSize(Area.Size.y - scaleSize, 0.3f, this) as TweenSimpleAreaSize;
        }
        itemDescription.skipLongTextByDots = true;
    }

    public override void OnSomeActionFinished(ActionBasic finishedHideAction)
    {

        base.OnSomeActionFinished(finishedHideAction);
        // Clearing tmpAction on completion lets the next toggle take the not-running branch.
        if (finishedHideAction == tmpAction)
        {
            tmpAction = null;
        }





    }


    /// <summary>
    /// Expanded layout: unlimited lines, effect rows visible and no trailing dots.
    /// </summary>
    public override void OnAreaYSizeChanged_ToBiggerThanDefault(Vector3 ActualSize)
    {
        base.OnAreaYSizeChanged_ToBiggerThanDefault(ActualSize);
        itemDescription.maxLineCount = 99;

        for (int i = 0; i < effectLines.Length; i++)
        {
            if (effectLines[i] != null)
            {
                effectLines[i].gameObject.SetActive(true);
            }
        }
        itemDescription.addDotToEnd = false;
        itemDescription.skipLongTextByDots = false;
    }

    public override void AreaYSizeChanged_ToDefault(Vector3 ActualSize)
    {
        base.AreaYSizeChanged_ToDefault(ActualSize);
        itemDescription.maxLineCount = 1;
        for (int i = 0; i < effectLines.Length; i++)
        {
            if (effectLines[i] != null)
            {
                effectLines[i].gameObject.SetActive(false);
            }
        }
        // In the collapsed one-line view a trailing dot is shown only when LoadFromContent set
        // changeDescription.
        itemDescription.addDotToEnd = changeDescription;
        itemDescription.skipLongTextByDots = true;
    }

    public object GetContent()
    {
        return myContent;
    }

    public void LoadFromContent(object content)
    {
        // Wrong or null content clears myContent, so UpdateContent logs and returns instead of
        // showing the previous item.
        if (content == null || !(content is EquipmentItemData))
        {
            Debug.LogError("GuiInventoryItemEquipment::LoadFromContent() - wrong object: " + (content == null ? "NULL" : content.GetType().ToString()));
            myContent = null;
            return;
        }
       
        myContent = (EquipmentItemData)content;

        starSetter.setStars(myContent.Rating);

        // The description's first line is offset by the value setLabel returns for the level
        // requirement, rounded to an integer.
        itemDescription.firstLineBeginChange = Mathf.RoundToInt(levelRequiredLabel.setLabel(myContent.LevelLimit));
        itemDescription.text = myContent.Description;

        // The line limit is lifted before measuring so getLineCount counts the whole text.
        itemDescription.maxLineCount = 99;
        int lines = itemDescription.getLineCount();

        if (lines < 1)
            lines = 1;
        // Collapse before scaleSize is recomputed, because unScale subtracts the old scaleSize
        // that matches the current expanded height.
        unScale();
        // One line stays visible when collapsed, so only the remaining lines add height: 3 lines
        // at a line scale of 30 give 60.
        scaleSize = (lines - 1) * itemDescription.cachedTransform.localScale.y;

        starSetter.setStars(myContent.Rating);
        // A running unseen flash is completed first, so the color read below is the frame's
        // resting color, not a mid-tween tint.
        if (tCol != null)
        {
            tCol.setCompleteAndDisable();
        }
        if (!myContent.wasSee)
        {
            myContent.wasSee = true;
          
            // Seen state is stored on the item and saved at once.
            EquipmentInventory.Instance.SaveImmediately();
            var col = UISpriteFrame.color;
            UISpriteFrame.color = unseeColor;
            tCol = TweenColor.Begin(UISpriteFrame.gameObject, 0.5f, col, 3.25f);
        }
        // Set when effects exist but the description fits one line; AreaYSizeChanged_ToDefault
        // reuses it to add a trailing dot in the collapsed view.
        changeDescription = myContent.effects != null && myContent.effects.Length > 0 && lines ==1;
        itemDescription.addDotToEnd = changeDescription;

        // At most three effects are shown; effectsSubvalues is indexed in step with effects.
        for (int i = 0; myContent.effects != null && i < myContent.effects.Length && i < effectLines.Length; i++)
        {
            if (effectLines[i] == null)
            {
                effectLines[i] = FunSingleton<GuiManager>.Instance.effectLinePrefab.PoolInstantiate() as EffectLine;
                effectLines[i].transform.parent = itemDescription.cachedTransform.parent;
                effectLines[i].transform.localScale = Vector3.one;
            }
            effectLines[i].setContent(ItemsEffects.isPositive[myContent.effects[i]] ? 1 : 0,
                ItemsEffects.getEffectString(myContent.effects[i], myContent.effectsSubvalues[i]));
            effectLines[i].text.lineWidth = 860;

            // Each row sits below the description's extra lines and earlier rows: with scaleSize
            // 60 the first row is 165 below the description, and the next 75 lower as scaleSize
            // grows by 75.
            effectLines[i].transform.localPosition = new Vector3(190,itemDescription.cachedTransform.localPosition.y-scaleSize- 105, 0);

            scaleSize += 75;
            effectLines[i].gameObject.SetActive(false);
        }
        // Passes whether expanding adds any height at all.
        AreaSimple.setSoundStatus(scaleSize > 0.001f);
       
    }

    public override void UpdateContent()
    {
        base.UpdateContent();
        if (myContent == null)
        {
            Debug.LogError("Try UpdateContent on " + name + " but no content loaded");
            return;
        }

        // The equipped marker shows only when this item is the one equipped in its category.
        equipSetter.SetActive(EquipmentInventory.Instance.GetEquippedItem(myContent.Category) == myContent);

        itemSprite.enabled = false;
        FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(itemSprite, myContent.SpriteName, EquipmentInventory.spriteScale[(int)myContent.Category]);
        itemSprite.enabled = true;

        attributes.LoadFromContent(myContent);

  

        coinLine.gameObject.SetActive(false);
        sellButton.SetActive(false);

        onMarket.SetActive(myContent.onMarket == EquipmentItemData.MarketState.OnMarket);
        if (myContent.onMarket == EquipmentItemData.MarketState.OnMarket)
        {
            costLabel.text = myContent.onlineCost.ToString("N0", Language.usedCultureInfo);
            timer.setTime(myContent.marketTime);
            // On the market the description narrows by how much the on-the-market label's scaled
            // width exceeds 170: a width of 250 gives 710 - 80 = 630; narrower labels keep 710.
            itemDescription.lineWidth = 710 - Mathf.Max(0, Mathf.CeilToInt(onTheMarketLabel.cachedTransform.localScale.x * onTheMarketLabel.relativeSize.x) - 170);
        }
        else
        {
            costLabel.text = myContent.cost.ToString("N0", Language.usedCultureInfo);
            itemDescription.lineWidth = 710;
        }
    }

    public void sellClick(GameObject go)
    {

        // Selling an equipped item first asks for confirmation, with realSell passed as a dialog
        // callback; other items go straight to the sell dialog.
        if (EquipmentInventory.Instance.GetEquippedItem(myContent.Category) == myContent)
        {
            DialogGui.Instance.showTextAndTwoButtons(Language.Get(
                "EQUIPED_SELL_TITLE"),
                Language.Get("EQUIPED_SELL"),
                Language.Get("Cancel"),
                Language.Get("Sell"),
                null, null, realSell, null, null, null);
        }
        else
        {
            realSell(null);
        }
    }

    private void realSell(object obj)
    {
        BigDialog.instance.showBigSellDialog(myContent);
    }




    protected override void Awake()
    {
        base.Awake();
        // Wired once per object in Awake, so pooled reuse adds no further click handlers.
        UIEventListener.Get(sellButton).onClick += sellClick;
    }


    public void returnToPool()
    {
        MarkAsPoolFree();
    }

    public Vector2 getMySize()
    {
        return Area.Size;
    }

    

    /// <summary>
    /// Shows the row expanded at once without a tween: tmpY keeps the collapsed height for unScale,
    /// the switch is marked selected and the expanded layout applied directly.
    /// </summary>
    public virtual void setRolledUp()
    {
      
        var v = Area.Size;
        tmpY = v.y;
        v.y += scaleSize;
        Area.Size = v;
        selectionSwitch.IsSelected = true;

        OnAreaYSizeChanged_ToBiggerThanDefault(v);
    }
}
