/*
 * Shows one market ingredient as a row that expands on click to reveal description lines beyond
 * the first two, and handles buying it. Expansion works through selectionSwitch and height tweens,
 * with tmpY and tmpAction tracking the collapsed height and the running tween. Buying starts at
 * buyClick, which checks inventory room and then either buys one unit or opens a count dialog.
 * realBuy pays and moves the goods, and reshowBuyDialog reopens the dialog with the last count
 * after a payment callback.
 */
using UnityEngine;

public class GuiMarketItemIngredient : GuiElement, IGuiContainable {

	private InventoryItemIngredient myContent;

	public UISprite itemSprite;

	public UILabel itemDescription;
    
    public UILabel itemName;

    public GameObject buyButton;
    
    public UILabel costLabel;
    public UISprite costSprite;

    public UISprite buttonBG;

    public StarSetter starSetter;

	public SelectionSwitch selectionSwitch;

    public UILabel contentCount;

	private float tmpY;

	private float scaleSize = 120;
	TweenSimpleAreaSize tmpAction;

	public override void InitialiseObject()
	{
		base.InitialiseObject();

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
		selectionSwitch.OnSelectedState = null;
		selectionSwitch.OnDeselectedState = null;
		unScale();
		tmpAction = null;

		TweenAlpha ta = GetComponent<TweenAlpha>();
		if (ta != null)
		{
			ta.enabled = false;
		}

		GetComponent<UIPanel>().alpha = 1;
	}

	protected void unScale()
	{
		// A running tween is jumped to the collapsed height: a growing tween's target minus
		// scaleSize, or a shrinking tween's own target.
		if (tmpAction != null && tmpAction.IsRunning)
		{
			if (tmpAction.DestinationScale.y > Area.Size.y)
			{
				Vector2 v = tmpAction.DestinationScale;
				v.y -= scaleSize;
				Area.Size = v;
			}
			else
			{
				Area.Size = tmpAction.DestinationScale;
			}
			tmpAction.FinishAction();
			selectionSwitch.IsSelected = false;
		}

		if (selectionSwitch.IsSelected)
		{
			selectionSwitch.IsSelected = false;
			Vector2 v = Area.Size;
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

	public void OnSelectedGui()
	{

		// Reversing a running collapse heads back to the expanded tmpY and leaves the collapsed
		// height in tmpY. Normally, at 100 high with scaleSize 48, the row opens to 148 with tmpY
		// 100.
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
		itemDescription.skipLongTextByDots = false;
	}

	public void OnDeselectedGui()
	{

		// Reversing a running expansion returns to the collapsed tmpY and sets tmpY to the
		// expanded height.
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

		itemDescription.skipLongTextByDots = true;
	}

	public override void OnSomeActionFinished(ActionBasic finishedHideAction)
	{
		base.OnSomeActionFinished(finishedHideAction);

		// Forgetting the finished tween stops later IsRunning checks from acting on it.
		if (finishedHideAction == tmpAction) tmpAction = null;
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
		if (content == null || !(content is InventoryItemIngredient))
		{
			Debug.LogError("GuiMarketItemIngredient::LoadFromContent() - wrong object: " + ((content == null) ? "NULL" : content.GetType().ToString()));
			myContent = null;
			return;
		}

		myContent = content as InventoryItemIngredient;
        itemDescription.text = myContent.Description;
		// Collapse with the old scaleSize before it is replaced.
		unScale();
		int lineCount = itemDescription.getLineCount();
		if (lineCount < 2) lineCount = 2;
		// Extra height for lines past the second, e.g. 4 lines at scale 24 give 48; one or two
		// lines give 0, leaving nothing to expand.
		scaleSize = (lineCount-2) * itemDescription.cachedTransform.localScale.y;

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

		itemSprite.enabled = false;
		FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(itemSprite, myContent.SpriteName, 0.8f);
		itemSprite.enabled = true;

		itemName.text = myContent.IngameName;
		itemDescription.text = myContent.Description;
        
        starSetter.setStars(myContent.Rating);
		costLabel.text = myContent.getCost.ToString("N0", Language.usedCultureInfo);
		// Light blue marks a crystal price and yellow a coin price.
		costLabel.color = myContent.buyCrystalCost > 0 ? DialogGui.lightBlue : DialogGui.yellow;
		FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(costSprite, myContent.costSprite, 0.4f);

		// Shows the count MarketManager still holds for this ingredient.
		contentCount.text = InGameSerializedSingleton<MarketManager>.Instance.getIngredientCount(myContent.name).ToString("0");
    }

	void realBuy(int num)
    {
		int inIventory = InGameSerializedSingleton<MarketManager>.Instance.getIngredientCount(myContent.name);
		
		// The amount is clamped to the market count; at 0 nothing happens.
		if (inIventory < num) { num = inIventory; }

		if (num > 0)
		{
			int totalCost = myContent.getCost * num;

			// Kept so reshowBuyDialog can reopen the dialog with this amount when the pay check
			// calls back.
			lastToBuy = num;
			System.Action<object> callbackReshow = reshowBuyDialog;

			// Coins pay when buyCrystalCost is 0 and crystals pay otherwise; reshowBuyDialog is
			// passed as the callback.
			if ((myContent.buyCrystalCost == 0 && SpecialInvetory.Instance.canPayCoins(totalCost, true, callbackReshow)) ||
				(myContent.buyCrystalCost > 0 && SpecialInvetory.Instance.canPayCrystals(totalCost, true, callbackReshow)))
			{
				ParticlesPlayer.particlePlayer.playBuySound();

				// The cost is taken from the currency named by costSprite, then the goods are
				// added and the sprite flies to the shop target.
				SpecialInvetory.Instance.Remove(myContent.costSprite, totalCost);
				InventoryOfItems.Instance.Add(myContent.name, num);
				ScreenGuiContainer.Instance.setSpriteAndMove(myContent.SpriteName,
												 ScreenGuiContainer.MoverSpriteTarget.Shop, itemSprite.transform.position, 0.8f);
				if (myContent.buyCrystalCost > 0)
                {
					SpecialInvetory.Instance.logSpendCrystals("buy-ingredients", myContent.buyCrystalCost);
				}

				// The row refreshes its count only when removeIngredient reports true.
				if (InGameSerializedSingleton<MarketManager>.Instance.removeIngredient(myContent.name, num)) UpdateContent();
			}
		}
    }
    
	



    void addedSlots()
    {
		buyClick(null);
    }

    int lastToBuy;
	public void reshowBuyDialog(object o)
	{
		int inIventory = InGameSerializedSingleton<MarketManager>.Instance.getIngredientCount(myContent.name);

		InputDialog.Instance.showCountInput(realBuy, lastToBuy, 1, inIventory, myContent.getCost, Language.Get(myContent.IngameName), Language.Get("BUY"), myContent.costSprite);
    }


    public void buyClick(GameObject go)
	{
		int inIventory = InGameSerializedSingleton<MarketManager>.Instance.getIngredientCount(myContent.name);
		int owned = InventoryOfItems.Instance.GetAmount(myContent.name);

		// Owning some already skips the free-slot check; otherwise canAdd gets addedSlots, which
		// reruns this click.
		if ((owned > 0 || InGameSerializedSingleton<InventoryControler>.Instance.canAdd(true, addedSlots)))
        {
            // With fewer than 3 in the market, one unit is bought without asking.
            if (inIventory < 3)
            {
				realBuy(1);
            }
            else
            {
				// The default amount is half the market count, or what the checked recipe still
				// needs. E.g. market 10, recipe needs 4, owned 1: amount 3. Owned 5 gives -1, so
				// it falls back to 5.
				int num = inIventory/2;

				InventoryItemRecipe ir = InGameSerializedSingleton<MarketManager>.Instance.checkedRecipe;

				if (ir != null)
				{
					if (ir.item1 == myContent)
					{ num = ir.item1Count - owned; }
				
					if (ir.item2 == myContent)
					{ num = ir.item2Count - owned; }

					if (ir is InventoryItemSpecialRecipe)
					{
						InventoryItemSpecialRecipe isr = ir as InventoryItemSpecialRecipe;
						if (isr.item3 == myContent)
						{ num = isr.item3Count - owned; }
					}
				}


				if (num< 1)
                {
					num = inIventory / 2;
				}

				InputDialog.Instance.showCountInput(realBuy, num, 1, inIventory, myContent.getCost, Language.Get(myContent.IngameName), Language.Get("BUY"), myContent.costSprite);
			}
        }
    }
	


    protected override void Awake() {
		base.Awake();
		UIEventListener.Get(buyButton).onClick += buyClick;
	}

    public void returnToPool() { MarkAsPoolFree(); }

	public Vector2 getMySize() { return Area.Size; }
	
	/// <summary>
	/// Opens instantly without tweening, saving the collapsed height and calling the expanded-state
	/// handler directly.
	/// </summary>
	public virtual void setRolledUp()
    {
		Vector2 v = Area.Size;
		tmpY = v.y;
		v.y += scaleSize;
		Area.Size = v;
		selectionSwitch.IsSelected = true;
		OnAreaYSizeChanged_ToBiggerThanDefault(v);
	}
}
