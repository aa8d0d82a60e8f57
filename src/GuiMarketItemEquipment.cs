/*
 * Shows one equipment offer in the market list as a row that a click expands or collapses by
 * scaleSize, the extra height for the full description plus 75 units per item effect.
 * LoadFromContent takes plain item data or an online offer, measures the description and builds
 * effect lines, and UpdateContent fills sprite, attributes, skill sum and price. selectionSwitch
 * drives the height tweens, while tmpY and tmpAction track the collapsed height and the running
 * tween. FreeResources clears handlers and returns effect lines to the pool.
 */
using UnityEngine;

public class GuiMarketItemEquipment : GuiElement, IGuiContainable {

	private EquipmentItemData myContent;

	public UISprite itemSprite;

	public UILabel itemDescription;

	public GuiItemAttributes attributes;

	public GameObject buyButton;

	public UISprite buttonBG;

	public UILabel costLabel;

	public UILabel skillSum;

	public StarSetter starSetter;

	public SelectionSwitch selectionSwitch;

	public LevelRequiredLabel levelRequiredLabel;

	private float tmpY;

	private float scaleSize = 120;

	EffectLine[] effectLines = new EffectLine[3];
	TweenSimpleAreaSize tmpAction;

	OnlineMarket.OnlineItemToBuy onlineData;

	/// <summary>
	/// True when the description fits on one line but effects exist; a trailing dot is then shown
	/// while collapsed.
	/// </summary>
	bool changeDescription;

	public int compare(GuiMarketItemEquipment with)
	{
		if (this == with) return 0;
		if (myContent == with.myContent) return 0;

		return myContent.CompareTo(with.myContent);
	}

	public override void InitialiseObject()
	{
		base.InitialiseObject();

		// A switch that is already set means this pooled row is being reused, so any expansion
		// left over from before is undone first.
		if (selectionSwitch != null)
		{
			unScale();
		}
		else
		{
			selectionSwitch = new SelectionSwitch();
			selectionSwitch.IsSelected = false;
		}



		// FreeResources nulls both events, so subscriptions do not pile up across reuse as long as
		// the two calls alternate.
		selectionSwitch.OnSelectedState += OnSelectedGui;
		selectionSwitch.OnDeselectedState += OnDeselectedGui;
	}

	public override void FreeResources() {
		base.FreeResources();
		selectionSwitch.OnSelectedState = null;
		selectionSwitch.OnDeselectedState = null;
		unScale();
		tmpAction = null;

		TweenAlpha ta = GetComponent<TweenAlpha>();

		if (ta != null) {
			ta.enabled = false;
		}

		GetComponent<ScaleObjectsByGuiArea>().myPanel.alpha = 1;

		for (int a = 0; a < effectLines.Length; a++)
        {
            if (effectLines[a] != null)
            {
				effectLines[a].MarkAsPoolFree();
				effectLines[a] = null;
			}
        }
	}

	protected void unScale() {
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

	public override void ShowStarted() {
		base.ShowStarted();
		unScale();
	}


	protected override void OnGuiAreaClicked() {
		base.OnGuiAreaClicked();
		selectionSwitch.SwitchState();
	}

	public void OnSelectedGui()
	{

		// Reversing a running collapse: tmpY holds the expanded height, so the tween heads back
		// there and tmpY becomes the collapsed height. Normally, at 200 high with scaleSize 150,
		// select tweens to 350 and keeps 200 in tmpY.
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

		// Mirror of OnSelectedGui: reversing a growing tween returns to the collapsed tmpY and
		// leaves the expanded height in tmpY; otherwise tmpY records the expanded height before
		// shrinking.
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

		if (finishedHideAction == tmpAction) tmpAction = null;
	}

    public override void OnAreaYSizeChanged_ToBiggerThanDefault(Vector3 ActualSize)
    {
        base.OnAreaYSizeChanged_ToBiggerThanDefault(ActualSize);

        itemDescription.maxLineCount = 99;

		for (int a = 0; a < effectLines.Length; a++)
		{
			if (effectLines[a] != null)
			{
				effectLines[a].gameObject.SetActive(true);
			}
		}

		// The trailing dot for one-line descriptions is only wanted while the effect lines below
		// are hidden.
		if (changeDescription) { itemDescription.addDotToEnd = false; }

		itemDescription.skipLongTextByDots = false;
	}

    public override void AreaYSizeChanged_ToDefault(Vector3 ActualSize)
    {
        base.AreaYSizeChanged_ToDefault(ActualSize);

        itemDescription.maxLineCount = 1;

		for (int a = 0; a < effectLines.Length; a++)
		{
			if (effectLines[a] != null)
			{
				effectLines[a].gameObject.SetActive(false);
			}
		}

        if (changeDescription) { itemDescription.addDotToEnd = true; }

		itemDescription.skipLongTextByDots = true;
	}

    public object GetContent()
	{
		return myContent;
	}

	public void LoadFromContent(object content)
	{
		if (content == null || (!(content is EquipmentItemData) && !(content is OnlineMarket.OnlineItemToBuy)))
		{
			Debug.LogError("GuiMarketItemEquipment::LoadFromContent() - wrong object: " + ((content == null) ? "NULL" : content.GetType().ToString()));
			myContent = null;
			return;
		}

		if (content is EquipmentItemData)
		{
			onlineData = null;
			myContent = content as EquipmentItemData;
        }
		else
		{
			onlineData = content as OnlineMarket.OnlineItemToBuy;
			myContent = onlineData.item;

		}

		// The first description line starts at an offset taken from the level-requirement label's
		// setLabel result.
		itemDescription.firstLineBeginChange =
			Mathf.RoundToInt(levelRequiredLabel.setLabel(myContent.LevelLimit));
		itemDescription.text = myContent.Description;
		itemDescription.maxLineCount = 99;

		int lineCount = itemDescription.getLineCount();
		if (lineCount < 1) lineCount = 1;
		// Collapse with the old scaleSize before recomputing it, or a reused expanded row would
		// shrink by the wrong amount.
		unScale();
		// Height of each line beyond the first, e.g. 3 lines at scale 30 give 60.
		scaleSize = (lineCount-1) * itemDescription.cachedTransform.localScale.y;
		starSetter.setStars(myContent.Rating);

		Debug.LogFormat("item {0}\nline count {1}, scale size {2}", myContent.IngameName, lineCount, scaleSize);

		changeDescription = myContent.effects != null && myContent.effects.Length > 0 && lineCount == 1;

		itemDescription.addDotToEnd = changeDescription;

		// Custom format with quoted literals: 12 becomes [FFFFFF]([-]+12[FFFFFF])[-], NGUI colour
		// tags around the number.
		skillSum.text = myContent.skillSum.ToString("'[FFFFFF]([-]+'0'[FFFFFF])[-]'");

		if (myContent.effects != null)
        {
			for (int a = 0; a < myContent.effects.Length && a < effectLines.Length; a++)
            {
				// A prefab only needs scaleSize, so no pooled lines are created for it.
				if (!IsPrefab)
                {
					if (effectLines[a] == null)
                    {
						effectLines[a] = FunSingleton<GuiManager>.Instance.effectLinePrefab.PoolInstantiate() as EffectLine;
						effectLines[a].transform.parent = itemDescription.cachedTransform.parent;
						effectLines[a].transform.localScale = Vector3.one;
					}

					effectLines[a].setContent(ItemsEffects.isPositive[
						myContent.effects[a]] ? 1 : 0, ItemsEffects.getEffectString(myContent.effects[a], myContent.effectsSubvalues[a]));
					effectLines[a].text.lineWidth = 860;
					// Each line sits 105 below the description plus 75 per earlier effect, e.g.
					// with scaleSize 60 the first is at y-165 and the second at y-240.
					effectLines[a].transform.localPosition = new Vector3(190, itemDescription.cachedTransform.localPosition.y - scaleSize - 105, 0);
					effectLines[a].gameObject.SetActive(false);
				}

				scaleSize += 75;
			}
        }

		AreaSimple.setSoundStatus(scaleSize > 0.001f);
        
    }

	public Vector2 getScaledSize()
	{
		Vector2 ret = Area.Size;
		ret.y += scaleSize;
		return ret;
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
		FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(itemSprite, myContent.SpriteName, EquipmentInventory.spriteScale[(int)myContent.Category]);
		itemSprite.enabled = true;
		attributes.LoadFromContent(myContent);
        
		Vector3 skillPos = attributes.Name.cachedTransform.localPosition;
		// The skill sum is placed 10 units right of the name's rendered width.
		skillPos.x += attributes.Name.relativeSize.x * attributes.Name.cachedTransform.localScale.x;
        skillPos.x += 10;
		skillSum.cachedTransform.localPosition = skillPos;

		int equippedSkillSum = 0;
		EquipmentItemData equip = EquipmentInventory.Instance.GetEquippedItem(myContent.Category);
		// With no equipped item in this category the comparison uses 0, so any positive item shows
		// the buff colour.
		if (equip != null) { equippedSkillSum = equip.skillSum; }

		int newSkillSum = myContent.skillSum;
		if (equippedSkillSum == newSkillSum)
		{
			skillSum.color = attributes.Neutral;
		}
		else
		if (equippedSkillSum > newSkillSum)
		{
			skillSum.color = attributes.DebuffColor;
		}
		else
		{
			skillSum.color = attributes.BuffColor;
		}
		

		if (onlineData == null)
			costLabel.text = myContent.cost.ToString("N0", Language.usedCultureInfo);
		else costLabel.text = onlineData.cost.ToString("N0", Language.usedCultureInfo);
    }

    void addedSlots()
    {
		buyClick(null);
    }

	void buyClick(GameObject go)
	{
		if (onlineData == null)
		{
			Debug.LogError("offline buy");
		}
		else
        {
			// canAdd receives addedSlots, which simply repeats this purchase attempt.
			if (InGameSerializedSingleton<InventoryControler>.Instance.canAdd(true, addedSlots))
			{
				InGameSerializedSingleton<MarketManager>.Instance.buyEquipment(onlineData);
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
	/// Opens the row at once without a tween: the collapsed height is saved in tmpY, the size grows
	/// by scaleSize, and the expanded-state handler is called directly.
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
