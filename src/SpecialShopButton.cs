/*
 * Shop row for a special in-app offer, taken from an object pool. loadData binds an
 * InAppDescription and the ShopControler, and it subscribes reDraw to the offer's onChange so the
 * row redraws whenever the offer changes. show parents and positions the row, redraws it and
 * activates it. FreeResources drops that subscription before the row returns to the pool. reDraw
 * sets the icon, title and cost for the coin-doubler or free-crystals offer, then stretches the
 * background, collider and labels to fit the description's height.
 */
using System;
using UnityEngine;

public class SpecialShopButton : PoolableObject
{
	public UISprite ico;

	public UILabel title;

	public UILabel desc;

	public GameObject x2;

	public GameObject costButton;

	public GameObject checker;

	public GameObject button;

	public UILabel cost;

	public BoxCollider buttonCollider;

	private InAppDescription myDesc;

	private ShopControler shop;

	public Transform bg;

	public Transform buttonBG;

	public Transform[] toMoveUp;

	/// <summary>
	/// Description height the current layout is sized for; reDraw shifts every element by the
	/// difference between the new height and this value.
	/// </summary>
	private float forSize = 47f;

	protected override void Awake()
	{
		base.Awake();
		// The handler reads myDesc and shop at click time, so it uses whatever loadData set last.
		UIEventListener.Get(button).onClick = delegate(GameObject o)
		{
			shop.tryBuy(myDesc);
		};
	}

	public override void FreeResources()
	{
		base.FreeResources();
		if (myDesc != null)
		{
			myDesc.onChange = null;
			myDesc = null;
		}
	}

	public void reDraw()
	{
		if (myDesc != null)
		{
			// First the row is returned to the 47 baseline, undoing any earlier stretch, so that
			// the fixed title positions set below start from the base layout. For example, forSize
			// 71 gives num2 = -24.
			float num = 47f;
			if (forSize != num)
			{
				float num2 = num - forSize;
				Vector3 localScale = bg.localScale;
				localScale.y += num2;
				bg.localScale = localScale;
				localScale = buttonBG.localScale;
				localScale.y += num2;
				buttonBG.localScale = localScale;
				localScale = buttonCollider.size;
				localScale.y += num2;
				buttonCollider.size = localScale;
				localScale = desc.cachedTransform.localPosition;
				localScale.y += num2;
				desc.cachedTransform.localPosition = localScale;
				localScale = title.cachedTransform.localPosition;
				localScale.y += num2;
				title.cachedTransform.localPosition = localScale;
				// The toMoveUp items and the collider centre move by half the change, which keeps
				// them centred in the stretched background.
				num2 *= 0.5f;
				for (int i = 0; i < toMoveUp.Length; i++)
				{
					localScale = toMoveUp[i].localPosition;
					localScale.y += num2;
					toMoveUp[i].localPosition = localScale;
				}
				localScale = buttonCollider.center;
				localScale.y += num2;
				buttonCollider.center = localScale;
				forSize = num;
			}
			if (myDesc.type == ShopControler.OtherInApp.CoinDoubler)
			{
				ico.spriteName = SpecialInvetory.Instance.CoinItem;
				ico.MakePixelPerfect();
				// The buy button shows only while none is owned; once one is owned, the checkmark
				// replaces it and clicks are disabled.
				this.costButton.SetActive(SpecialInvetory.Instance.GetAmount(myDesc.id) < 1);
				this.checker.SetActive(!this.costButton.activeSelf);
				buttonCollider.enabled = this.costButton.activeSelf;
				x2.SetActive(true);
				desc.enabled = true;
				title.text = "coin_doubler";
				title.color = Color.white;
				Vector3 localPosition = title.cachedTransform.localPosition;
				localPosition.y = 40f;
				title.cachedTransform.localPosition = localPosition;
				this.cost.text = myDesc.formatedCost;
			}
			if (myDesc.type == ShopControler.OtherInApp.FreeCrystals)
			{
				ico.spriteName = SpecialInvetory.Instance.DiamondItem;
				ico.MakePixelPerfect();
				// Free crystals have no price or checkmark but stay clickable. The description is
				// hidden, so the row keeps the 47 baseline height.
				this.costButton.SetActive(false);
				this.checker.SetActive(false);
				buttonCollider.enabled = true;
				x2.SetActive(false);
				desc.enabled = false;
				title.text = "GET_FREE_CRYSTALS";
				title.color = shop.baseSaveColor;
				Vector3 localPosition2 = title.cachedTransform.localPosition;
				localPosition2.y = 15f;
				title.cachedTransform.localPosition = localPosition2;
			}
			if (desc.enabled)
			{
				// Height of the wrapped description in local units, rounded up. For example, a
				// scale of 24 with relativeSize.y 3 gives 72.
				num = Mathf.Ceil(desc.cachedTransform.localScale.y * desc.relativeSize.y);
			}
			Debug.LogFormat(" desc height {0}, but for {1}", new object[]
			{
				num,
				forSize
			});
			if (forSize != num)
			{
				// For example, a height of 72 gives 72 - 47 = 25, which adds 25 to the background
				// and collider heights and 12.5 to the centred items.
				float num3 = num - forSize;
				Vector3 localScale2 = bg.localScale;
				localScale2.y += num3;
				bg.localScale = localScale2;
				localScale2 = buttonBG.localScale;
				localScale2.y += num3;
				buttonBG.localScale = localScale2;
				localScale2 = buttonCollider.size;
				localScale2.y += num3;
				buttonCollider.size = localScale2;
				localScale2 = desc.cachedTransform.localPosition;
				localScale2.y += num3;
				desc.cachedTransform.localPosition = localScale2;
				localScale2 = title.cachedTransform.localPosition;
				localScale2.y += num3;
				title.cachedTransform.localPosition = localScale2;
				num3 *= 0.5f;
				for (int j = 0; j < this.toMoveUp.Length; j++)
				{
					localScale2 = this.toMoveUp[j].localPosition;
					localScale2.y += num3;
					this.toMoveUp[j].localPosition = localScale2;
				}
				localScale2 = buttonCollider.center;
				localScale2.y += num3;
				buttonCollider.center = localScale2;
				forSize = num;
			}
		}
	}

	public void loadData(InAppDescription desc, ShopControler controler)
	{
		this.myDesc = desc;
		if (this.myDesc != null)
		{
			this.myDesc.onChange = new Action(this.reDraw);
		}
		this.shop = controler;
	}

	public void show(Transform parent, Vector3 position)
	{
		base.transform.parent = parent;
		base.transform.localScale = Vector3.one;
		base.transform.localPosition = position;
		this.reDraw();
		base.gameObject.SetActive(true);
	}
}
