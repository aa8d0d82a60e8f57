/*
 * Displays one ingredient stack as a list row, or an empty slot showing the free slot count, and
 * expands on click to show the full description. Expanding and collapsing work as in the equipment
 * row, except that two description lines stay visible when collapsed. LoadFromContent fills the
 * row and computes scaleSize, UpdateContent refreshes name, amount and price, and the sell button
 * sells either through a count dialog or one unit at a time.
 */
using UnityEngine;

public class GuiInventoryItemIngredient : GuiElement, IGuiContainable
{
    private InventoryItemIngredient myContent;

    public UISprite itemSprite;
    public UILabel itemDescription;
    public UILabel itemCount;
    public UILabel itemName;
    public StarSetter starSetter;
    public GameObject emptyString;
    public GameObject sellButton;

    public UILabel costLabel;

    public SelectionSwitch selectionSwitch;

    private float tmpY;
    private TweenSimpleAreaSize tmpAction;
    private TweenColor tCol;

    /// <summary>
    /// Extra height when expanded; zero for empty slots so they cannot expand.
    /// </summary>
    private float scaleSize = 120;



    public override void InitialiseObject()
    {
        base.InitialiseObject();


        // A preassigned switch may still be selected from an earlier use, so the row is collapsed;
        // otherwise a fresh unselected switch is made.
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

        // Clearing handlers keeps each later InitialiseObject from adding a second copy.
        selectionSwitch.OnSelectedState = null;
        selectionSwitch.OnDeselectedState = null;

        unScale();
        tmpAction = null;

        var alpha = GetComponent<TweenAlpha>();
        if (alpha != null)
            alpha.enabled = false;
        GetComponent<UIPanel>().alpha = 1;
    }

    /// <summary>
    /// Snaps to collapsed height: a running expansion is undone by subtracting scaleSize from its
    /// destination, a running collapse jumps to its destination, and an idle selected row returns
    /// to tmpY.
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
    /// Expands by scaleSize, or reverses a running collapse back to tmpY; tmpY then holds the
    /// opposite height, e.g. 150 expanding to 210 with scaleSize 60 leaves tmpY at 150.
    /// </summary>
    public void OnSelectedGui()
    {

        if (tmpAction != null && tmpAction.IsRunning)
        {
            tmpAction = AreaSimple.TweenToYSize(tmpY, 0.3f, this) as TweenSimpleAreaSize;
            tmpY = tmpY - scaleSize;
        }
        else
        {
            tmpY = Area.Size.y;
            tmpAction = AreaSimple.TweenToYSize(Area.Size.y + scaleSize, 0.3f, this) as TweenSimpleAreaSize;
        }
        itemDescription.skipLongTextByDots = false;

    }

    /// <summary>
    /// Collapses by scaleSize, or reverses a running expansion; tmpY rises by scaleSize so it stays
    /// the opposite height.
    /// </summary>
    public void OnDeselectedGui()
    {
        if (tmpAction != null && tmpAction.IsRunning)
        {
            tmpAction = AreaSimple.TweenToYSize(tmpY, 0.3f, this) as TweenSimpleAreaSize;
            tmpY = tmpY + scaleSize;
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
        // Clearing tmpAction lets the next toggle take the not-running branch.
        if (finishedHideAction == tmpAction)
        {
            tmpAction = null;
        }





    }


    public override void OnAreaYSizeChanged_ToBiggerThanDefault(Vector3 ActualSize)
    {
        base.OnAreaYSizeChanged_ToBiggerThanDefault(ActualSize);
        itemDescription.maxLineCount = 99;
        itemDescription.skipLongTextByDots = false;
    }

    public override void AreaYSizeChanged_ToDefault(Vector3 ActualSize)
    {
        base.AreaYSizeChanged_ToDefault(ActualSize);
        // Collapsed rows show two lines, matching the two lines left out of scaleSize.
        itemDescription.maxLineCount = 2;
        itemDescription.skipLongTextByDots = true;
    }

    public object GetContent()
    {
        return myContent;
    }

    public void LoadFromContent(object content)
    {
        // Finishing an earlier unseen flash first means the frame color read below is its resting
        // color.
        if (tCol != null)
        {
            tCol.setCompleteAndDisable();
        }
        // Null, non-ingredient content and the shared nullInventoryItem all produce an empty slot:
        // widgets hidden, stars cleared and scaleSize zero.
        if (content == null || !(content is InventoryItemIngredient) || content == InventoryItem.nullInventoryItem)
        {
            myContent = null;
            starSetter.setStars(0);
            sellButton.SetActive(false);
            itemDescription.gameObject.SetActive(false);
            itemName.gameObject.SetActive(false);
            itemSprite.gameObject.SetActive(false);
            emptyString.SetActive(true);
            // unScale runs before scaleSize is zeroed so it can undo a running expansion with the
            // old value.
            unScale();
            scaleSize = 0;
            return;
        }
        emptyString.SetActive(false);
        sellButton.SetActive(true);
        itemDescription.gameObject.SetActive(true);
        itemName.gameObject.SetActive(true);
        itemSprite.gameObject.SetActive(true);
        myContent = (InventoryItemIngredient)content;

        starSetter.setStars(myContent.Rating);
       
        // Collapse while the old scaleSize still matches the current height, before it is
        // recomputed below.
        unScale();

        itemDescription.text = myContent.Description;

        int lines = itemDescription.getLineCount();

        if (lines < 2)
            lines = 2;
        // Two lines show when collapsed, so only the rest add height: 5 lines at a line scale of
        // 30 give 90.
        scaleSize  = (lines-2) * itemDescription.cachedTransform.localScale.y;
        // The first time an ingredient name is shown it is marked seen, saved on the next frame,
        // and the frame flashes from unseeColor back to its color.
        if (!InGameSerializedSingleton<InventoryControler>.Instance.isSee(myContent.name))
        {
            InGameSerializedSingleton<InventoryControler>.Instance.setSee(myContent.name, InventoryControler.SaveMetod.SaveNextFrame, true);
            var col = UISpriteFrame.color;
            UISpriteFrame.color = GuiInventoryItemEquipment.unseeColor;
           tCol = TweenColor.Begin(UISpriteFrame.gameObject, 0.5f, col, 3.25f);
        }
        // Passes whether expanding adds any height.
        AreaSimple.setSoundStatus(scaleSize > 0.001f);
    }

    public override void UpdateContent()
    {
        base.UpdateContent();
        if (myContent == null)
        {
        	// An empty slot shows free capacity instead of an amount: 40 slots with 33 used shows
        	// 7.
        	itemCount.text =(InGameSerializedSingleton<InventoryControler>.Instance.slotsAll-
                             InGameSerializedSingleton<InventoryControler>.Instance.usedSlots).ToString("0");

            return;
        }
        if(myContent == InventoryItem.nullInventoryItem)
        {
            return;
        }
        itemSprite.enabled = false;
        FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(itemSprite, myContent.SpriteName, 0.8f);
        itemSprite.enabled = true;
        
        itemName.text = myContent.IngameName;
        // The count is read from the inventory by name, so it reflects the current stack rather
        // than the loaded object.
        itemCount.text = InventoryOfItems.Instance.GetAmount(myContent.name).ToString("0");
        costLabel.text = myContent.sellCost.ToString("N0", Language.usedCultureInfo);
    }

    public void sellClick(GameObject go)
    {
	    // Nothing happens with zero items. More than 3 opens a count dialog defaulting to half (10
	    // gives 5) with range 1 to all; 1 to 3 items sell a single unit at once.
	    int has = InventoryOfItems.Instance.GetAmount(myContent.name);
	    if (has > 0)
	    {
		    if (has > 3)
		    {
			    InputDialog.Instance.showCountInput(realySell, has / 2, 1, has, myContent.sellCost,
				    Language.Get(myContent.IngameName), Language.Get("SELL"), SpecialInvetory.Instance.CoinItem);
		    }
		    else
		    {
			    realySell(1);
		    }



	    }
    }

	/// <summary>
	/// The amount is read again and num clamped to it, since the stock may change while the dialog
	/// is open; selling 4 at sellCost 15 removes 4 and adds 60 coins, then the row refreshes.
	/// </summary>
	private void realySell(int num)
	{
		int has = InventoryOfItems.Instance.GetAmount(myContent.name);
		if (num > has)
			num = has;
		if (num > 0)
		{
			ParticlesPlayer.particlePlayer.playBuySound();
			InventoryOfItems.Instance.Remove(myContent.name, num, true);
			int earned = myContent.sellCost * num;
			SpecialInvetory.Instance.Add(SpecialInvetory.Instance.CoinItem, earned, true);
			UpdateContent();
		}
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
    /// Shows the row expanded at once: tmpY keeps the collapsed height, the switch is marked
    /// selected and the expanded layout applied.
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
