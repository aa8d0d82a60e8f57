/*
 * Draws one store offer button and buys that offer when it is clicked. loadDescription binds an
 * InAppDescription and its ShopControler and subscribes reDraw to the description's onChange.
 * reDraw then fills the reward line, the cost line, the save and best-value badges and the sprite.
 * For offers that are not regular, it also fetches an end time that Update turns into a countdown
 * every frame. show parents and positions the pooled button and redraws it before activating it,
 * and FreeResources drops the subscription when the button goes back to the pool.
 */
using UnityEngine;
using System;
using System.Text;


public class ShopButton : PoolableObject
{
    public LineWithSprites firstLine;

	public LineWithSprites costLine;
	
	public UILabel ramainingTime;

	public GameObject button;
	
	public UISprite mainSprite;

	public GameObject bestValue;
	
	public GameObject savebadge;

	public UILabel saveText;

    public UISprite saveBG;

	public InAppDescription myDesc;
	
	protected ShopControler shop;

	/// <summary>
	/// Anchor and pivot of the cost line; subclasses change them in Awake.
	/// </summary>
	protected Vector3 pivotPoin = Vector3.zero;
	
	protected UIWidget.Pivot pivot = UIWidget.Pivot.Center;

    /// <summary>
    /// For offers that are not regular, this is replaced by MarketManager's end time for the offer.
    /// </summary>
    private DateTime myTime = DateTime.UtcNow;
	public static TimeSpan minuteTimespan = new TimeSpan(0, 1, 0);

	protected override void Awake ()
	{
		base.Awake();
        // The handler reads myDesc and shop when it runs, so a reused button always buys the
        // description it was last loaded with.
        UIEventListener.Get(button).onClick +=
						  delegate(GameObject go)
							{
								shop.tryBuy(myDesc);
								ShopPackPopupper.instance.Hide();
							};
	}

    public override void FreeResources()
    {
        base.FreeResources();
        // Clearing onChange stops a description from redrawing a button that has returned to the
        // pool.
        if (myDesc != null)
        {
            myDesc.onChange = null;
            myDesc = null;
        }
    }

	public void loadDescription(InAppDescription desc, ShopControler controler)
	{
		myDesc = desc;
		shop = controler;
		myDesc.onChange = reDraw;
	}

	public virtual void reDraw()
	{
        if (firstLine != null)
		{
			// Arrays are sized to the non-zero currencies, so 500 coins and 0 crystals give one
			// coin entry formatted with Language.usedCultureInfo.
			int count = 0;
			if (myDesc.coins > 0) count++;
			if (myDesc.crystals > 0) count++;
			string[] texts = new string[count];
			string[] spriteNames = new string[count];
			count = 0;
			if (myDesc.coins > 0)
			{
				spriteNames[count] = SpecialInvetory.Instance.CoinItem;
				texts[count] = myDesc.coins.ToString("N0", Language.usedCultureInfo);
				count++;
			}
			if (myDesc.crystals > 0)
			{
				spriteNames[count] = SpecialInvetory.Instance.DiamondItem;
				texts[count] = myDesc.crystals.ToString("N0", Language.usedCultureInfo);
			}
            firstLine.setByText(texts, spriteNames, new Vector3(0, 35, -1), UIWidget.Pivot.Center);
		}
        //set cost
		if (myDesc.id[1] == '.')
		{
            string[] costs = myDesc.formatedCost.Split('|');
            string[] spriteNames = new string[costs.Length];
            string[] texts = new string[costs.Length];
            for (int i = 0; i < costs.Length; i++)
            {
                var tmp = costs[i].Split(' ');
                if (tmp.Length < 2)
                {
                    spriteNames[i] = null;
                    texts[i] = null;
                }
                else
                {
                    spriteNames[i] = tmp[0];
                    texts[i] = tmp[1];
                }
            }
            costLine.setByText(spriteNames, texts, pivotPoin, pivot);
		}
		else
		{
            string[] texts = new string[] { myDesc.formatedCost };
            string[] spriteNames = new string[0];
            costLine.setByText(texts, spriteNames, pivotPoin, pivot);
		}
		if (saveText != null)
		{
			saveText.text = string.Format(Language.Get("save%"), myDesc.save);
			// savebadge must be assigned whenever saveText is, and it shows only for a save above
			// 0.
			savebadge.SetActive(myDesc.save > 0);
		}
		if (bestValue != null)
		{
			bestValue.SetActive(myDesc.bestDeal);
		}
		mainSprite.spriteName = myDesc.spriteName;
        mainSprite.MakePixelPerfect();
        if (ramainingTime != null)
        {
            ramainingTime.enabled = !myDesc.regular;
        }
        if (!myDesc.regular)
        {
            myTime = InGameSerializedSingleton<MarketManager>.Instance.endOfferTime(myDesc.id);
            // Update runs at once so the label is correct before the next frame.
            Update();
        }
	}

    private void Update()
    {
        if (!myDesc.regular)
        {
            if (ramainingTime != null)
            {
                // The countdown never shows less than one minute, even after the offer has ended.
                TimeSpan time = myTime - DateTime.UtcNow;
                if (time < minuteTimespan)
                    time = minuteTimespan;
                StringBuilder temp = new StringBuilder();
                // Days are folded into hours: 1 day, 2 hours and 5 minutes shows as " 26" plus the
                // hour symbol and " 5" plus the minutes symbol. The hours part is left out when it
                // is zero.
                int hours = time.Hours + time.Days * 24;
                if (hours > 0)
                    temp.AppendFormat(" {0}{1}", hours, Language.Get("hour_symbol"));
                temp.AppendFormat(" {0}{1}", time.Minutes, Language.Get("minutes_symbol"));
                ramainingTime.text = string.Format(Language.Get("remaining_time"), temp);
            }
        }
    }

	public void show(Transform parent, Vector3 position)
	{
		// The scale is reset to one after reparenting, then the button is redrawn before it
		// becomes visible.
		transform.parent = parent;
		transform.localScale = Vector3.one;
		transform.localPosition = position;
		reDraw();
		gameObject.SetActive(true);
	}
}
