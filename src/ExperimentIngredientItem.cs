/*
 * Shows an ingredient slot of the experiment screen and lets its filled sprite be dragged onto
 * another slot. The press and drag listeners added in Awake share inDragg, dragAkcepted and
 * totalDrag. totalDrag is the sprite's offset while dragging, and it is reset to
 * ExperimentScreen.targetItemPos on load, on empty and on release. A drop on another ingredient
 * slot raises OnItemPosChanged. A drop on no slot goes through CancelSelection, which empties this
 * slot and raises OnCancelSelectedItem.
 */
using System;
using UnityEngine;

public class ExperimentIngredientItem : GuiElementItemWithButton
{
	public GameObject xButton;

	public TweenPosition posTween;

	public TweenScale scaleTween;

	public UILabel UnknownLabel;

	private bool inDragg;

	/// <summary>
	/// Set once the summed movement passes 20 units and cleared only when a new press starts, so
	/// after release it still tells OnItemClicked that the gesture was a drag.
	/// </summary>
	private bool dragAkcepted;

	private Vector3 totalDrag = new Vector3();

	public event Action<ExperimentIngredientItem, bool> OnCancelSelectedItem;

	public event Action<ExperimentIngredientItem, ExperimentIngredientItem> OnItemPosChanged;

	public override void LoadFromContent(object loadContent)
	{
		base.LoadFromContent(loadContent);
		if (UnknownLabel != null)
		{
			UnknownLabel.gameObject.SetActive(false);
		}
		// An empty slot hides its name and disables its collider, so it can't be pressed, dragged
		// or clicked.
		if (!ContainsEmptyItem())
		{
			UILabelName.enabled = true;
			if (ButtonCollider != null)
			{
				ButtonCollider.enabled = true;
			}
		}
		else
		{
			UILabelName.enabled = false;
			if (ButtonCollider != null)
			{
				ButtonCollider.enabled = false;
			}
		}
		totalDrag = ExperimentScreen.targetItemPos;
		UIItemSprite.cachedTransform.localPosition = totalDrag;
		if (ButtonCollider != null)
		{
			UIButtonScale component = ButtonCollider.GetComponent<UIButtonScale>();
			if (component != null)
			{
				component.enabled = true;
			}
		}
	}

	protected override void Awake()
	{
		base.Awake();
		if (ButtonCollider != null)
		{
			UIEventListener.Get(ButtonCollider.gameObject).onPress += pressed;
			UIEventListener.Get(ButtonCollider.gameObject).onDrag += dragged;
		}
	}

	private void dragged(GameObject go, Vector2 delta)
	{
		delta *= UIRoot.scale;
		if (!dragAkcepted || !inDragg)
		{
			if (!inDragg)
			{
				totalDrag.x = delta.x;
				totalDrag.y = delta.y;
				inDragg = true;
				dragAkcepted = false;
			}
			else
			{
				totalDrag.x += delta.x;
				totalDrag.y += delta.y;
			}
			// Example: deltas of (8,3), (9,4) and (5,2) sum to x = 22, which is past 20, so the
			// drag is accepted and the press-scale effect is turned off; from the next delta on,
			// the sprite follows totalDrag.
			if (Mathf.Abs(totalDrag.x) > 20f || Mathf.Abs(totalDrag.y) > 20f)
			{
				dragAkcepted = true;
				ButtonCollider.GetComponent<UIButtonScale>().enabled = false;
			}
		}
		else if (inDragg)
		{
			totalDrag.x += delta.x;
			totalDrag.y += delta.y;
			UIItemSprite.cachedTransform.localPosition = totalDrag;
		}
	}

	private void pressed(GameObject go, bool state)
	{
		if (!state && inDragg && dragAkcepted)
		{
			// On release of an accepted drag, the target is the ExperimentIngredientItem on the
			// collider under the pointer, or on that collider's parent when the collider sits on a
			// child.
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
					if (component != this)
					{
						// An enabled collider means the target slot holds an item, which is
						// cleared before OnItemPosChanged is raised.
						if (component.ButtonCollider.enabled)
						{
							component.CancelSelection();
						}
						if (this.OnItemPosChanged != null)
						{
							this.OnItemPosChanged(this, component);
						}
					}
				}
				else
				{
					// A drop on anything that is not an ingredient slot, or on nothing, clears
					// this slot; a drop on the slot itself changes nothing.
					CancelSelection();
				}
			}
			else
			{
				CancelSelection();
			}
			totalDrag = ExperimentScreen.targetItemPos;
			UIItemSprite.cachedTransform.localPosition = totalDrag;
			ButtonCollider.GetComponent<UIButtonScale>().enabled = true;
		}
		if (state)
		{
			dragAkcepted = false;
		}
		inDragg = false;
	}

	protected override void OnItemClicked(GuiElementItemWithButton go)
	{
		base.OnItemClicked(go);
		if (!dragAkcepted)
		{
			CancelSelection();
		}
	}

	public override void LoadEmptyItem()
	{
		base.LoadEmptyItem();
		disableTweens();
		totalDrag = ExperimentScreen.targetItemPos;
		UIItemSprite.cachedTransform.localPosition = totalDrag;
		if (ButtonCollider != null)
		{
			UIButtonScale component = ButtonCollider.GetComponent<UIButtonScale>();
			if (component != null)
			{
				component.enabled = true;
			}
		}
	}

	public void CancelSelection()
	{
		if (!ContainsEmptyItem())
		{
			// Read before LoadEmptyItem disables the tweens; the flag is true when there is no
			// scale tween or it is not running.
			bool obj = scaleTween == null || !scaleTween.enabled;
			LoadEmptyItem();
			if (this.OnCancelSelectedItem != null)
			{
				this.OnCancelSelectedItem(this, obj);
			}
		}
	}

	public void disableTweens()
	{
		if (posTween != null)
		{
			posTween.enabled = false;
		}
		if (scaleTween != null)
		{
			scaleTween.enabled = false;
		}
		if (xButton != null)
		{
			xButton.SetActive(false);
		}
	}

	public void DisplayUnknown(bool exist)
	{
		UnknownLabel.gameObject.SetActive(true);
		UILabelName.enabled = true;
		if (exist)
		{
			UnknownLabel.text = "?";
			UILabelName.text = "Unknown_Item";
		}
		else
		{
			UnknownLabel.text = "X";
			UILabelName.text = "wrong_combination";
		}
	}
}
