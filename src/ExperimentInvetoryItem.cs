/*
 * Shows an inventory item on the experiment screen that can be dragged onto an ingredient slot.
 * The drag listeners are added in InitialiseObject and removed in FreeResources, so a pooled item
 * is not subscribed twice. Only a vertical drag past 20 units is taken over. It reports
 * dragItemStarted, moves the sprite, and on a drop over an ExperimentIngredientItem hands the
 * content to parentControler. setUsable dims or highlights the item.
 */
using UnityEngine;

public class ExperimentInvetoryItem : GuiElementItemWithButton
{
	public UIButtonScale ButtonScale;

	public bool toUse;

	private TweenAlpha ta;

	public ExperimentScreen parentControler;

	private bool inDragg;

	private bool dragAkcepted;

	private Vector3 totalDrag = new Vector3();

	public override void FreeResources()
	{
		UIEventListener.Get(ButtonCollider.gameObject).onDrag -= itemDragged;
		UIEventListener.Get(ButtonCollider.gameObject).onPress -= itemPressed;
		base.FreeResources();
		parentControler = null;
	}

	public override void InitialiseObject()
	{
		base.InitialiseObject();
		UIEventListener.Get(ButtonCollider.gameObject).onDrag += itemDragged;
		UIEventListener.Get(ButtonCollider.gameObject).onPress += itemPressed;
		inDragg = false;
		totalDrag = ExperimentScreen.targetItemPos;
		UIItemSprite.cachedTransform.localPosition = totalDrag;
	}

	private void itemPressed(GameObject go, bool state)
	{
		if (!state && inDragg && dragAkcepted)
		{
			Collider lastHitCollider = UICamera.lastHit.collider;
			if (lastHitCollider != null)
			{
				ExperimentIngredientItem component = lastHitCollider.GetComponent<ExperimentIngredientItem>();
				if (component == null)
				{
					component = lastHitCollider.transform.parent.GetComponent<ExperimentIngredientItem>();
				}
				if (component != null)
				{
					// An occupied target slot is cleared before the new content is placed in it.
					if (component.ButtonCollider.enabled)
					{
						component.CancelSelection();
					}
					// The sprite's world position is read before the sprite snaps back, so
					// parentControler gets the drop point.
					parentControler.inventoryItemSelectedInSlot(this, TypedContent, component, UIItemSprite.cachedTransform.position);
				}
			}
			totalDrag = ExperimentScreen.targetItemPos;
			UIItemSprite.cachedTransform.localPosition = totalDrag;
			// Reached only for an accepted drag with inDragg still set, which matches the
			// dragItemStarted call made for a vertical drag.
			parentControler.dragItemFinished();
			ButtonScale.enabled = true;
		}
		// Both flags are cleared on press and on release, so every gesture starts its own
		// threshold check.
		inDragg = false;
		dragAkcepted = false;
	}

	private void itemDragged(GameObject go, Vector2 delta)
	{
		delta *= UIRoot.scale;
		if (!dragAkcepted)
		{
			if (!inDragg)
			{
				totalDrag.x = delta.x;
				totalDrag.y = delta.y;
				inDragg = true;
			}
			else
			{
				totalDrag.x += delta.x;
				totalDrag.y += delta.y;
			}
			// Horizontal movement is checked first. Past 20 units it sets dragAkcepted but clears
			// inDragg, so later deltas move nothing and release makes no drop.
			if (Mathf.Abs(totalDrag.x) > 20f)
			{
				inDragg = false;
				dragAkcepted = true;
			}
			else if (Mathf.Abs(totalDrag.y) > 20f)
			{
				dragAkcepted = true;
				parentControler.dragItemStarted();
				ButtonScale.enabled = false;
			}
		}
		else if (inDragg)
		{
			totalDrag.x += delta.x;
			totalDrag.y += delta.y;
			UIItemSprite.cachedTransform.localPosition = totalDrag;
		}
	}

	public void setUsable(bool canUse)
	{
		toUse = canUse;
		if (canUse)
		{
			UISpriteBackground.alpha = 0.25f;
			// During the crafting tutorial a usable item pulses: alpha is set to 1, then a
			// ping-pong tween toward 0 over 0.5 s starts, unless one is already running.
			if (InGameSerializedSingleton<TutorialProgressManager>.Instance.craftTutorialState == TutorialProgressManager.CraftingTutorialState.alreadyStarted)
			{
				if (ta == null || !ta.enabled)
				{
					UIItemSprite.alpha = 1f;
					ta = TweenAlpha.Begin(UIItemSprite.gameObject, 0.5f, 0f, 0f);
					ta.style = UITweener.Style.PingPong;
				}
			}
			else
			{
				UIItemSprite.alpha = 1f;
				if (ta != null)
				{
					ta.enabled = false;
				}
			}
			UILabelName.alpha = 1f;
		}
		else
		{
			if (ta != null)
			{
				ta.enabled = false;
			}
			UISpriteBackground.alpha = 0.095f;
			UIItemSprite.alpha = 0.35f;
			UILabelName.alpha = 0.35f;
		}
	}

	protected override void OnThisItemAmountChanged(int actualAmount, int change)
	{
		base.OnThisItemAmountChanged(actualAmount, change);
		if (actualAmount == 0)
		{
			// With zero left the press-scale effect is off. A positive amount turns it back on and
			// reactivates a pooled object that is in use but inactive.
			ButtonCollider.GetComponent<UIButtonScale>().enabled = false;
		}
		else
		{
			ButtonCollider.GetComponent<UIButtonScale>().enabled = true;
			if (base.StateInPool == PoolableObject.STATE_IN_POOL.USED && !base.gameObject.activeInHierarchy)
			{
				base.gameObject.SetActive(true);
			}
		}
	}
}
