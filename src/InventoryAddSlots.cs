/*
 * Shows an offer to buy one inventory slot, with its price taken from the inventory singleton.
 * LoadFromContent stores the inventory given by the container, and UpdateContent refreshes
 * anything only after that. The layout depends on whether a free slot exists: with one, the panel
 * is 200 high and the message sits at y 10; without one, the panel is 280 high, the message sits
 * at y -30 and the full notice is shown.
 */
using UnityEngine;

public class InventoryAddSlots : Gui, IGuiContainable
{
	public GameObject button;

	public GuiAreaSimple area;

	public UILabel message;

	public TextSizeChanger messageSizeChanger;

	public UILabel cost;

	public GameObject fullText;

	public Transform bgTransform;

	private InventoryControler inventory;

	public GameObject badge;

	protected override void Awake()
	{
		base.Awake();
		// A click always buys exactly one slot through the singleton, not through the stored
		// field.
		UIEventListener.Get(button).onClick += delegate
		{
			InGameSerializedSingleton<InventoryControler>.Instance.addSlotsAndPay(1);
		};
	}

	public override void UpdateContent()
	{
		if (inventory != null)
		{
			message.text = string.Format(Language.Get("ADD_SLOTS_INVENTORY"), 10);
			message.cachedTransform.localScale = BigDialog.buttonBigTextSize;
			cost.text = InGameSerializedSingleton<InventoryControler>.Instance.addNextCost(1).ToString();
			Vector3 localScale = bgTransform.localScale;
			Vector3 localPosition = message.cachedTransform.localPosition;
			if (InGameSerializedSingleton<InventoryControler>.Instance.haveFreeSlot())
			{
				localPosition.y = 10f;
				localScale.y = 200f;
				fullText.SetActive(false);
			}
			else
			{
				localScale.y = 280f;
				localPosition.y = -30f;
				fullText.SetActive(true);
			}
			bgTransform.localScale = localScale;
			message.cachedTransform.localPosition = localPosition;
			// Any nonzero mark count shows the badge.
			if (FunSingleton<ExplanantionMarks>.Instance.inventoryExplementionMark == 0)
			{
				badge.SetActive(false);
			}
			else
			{
				badge.SetActive(true);
			}
			// This runs last so that the size changer works on the new text and scale.
			messageSizeChanger.Start();
		}
	}

	public object GetContent()
	{
		return inventory;
	}

	public void LoadFromContent(object content)
	{
		if (content is InventoryControler)
		{
			inventory = content as InventoryControler;
		}
		else
		{
			Debug.LogError("WRONG CONTENT FOR InventoryAddSlots " + base.name);
		}
		// The layout is applied even when the content was rejected, since it only reads the
		// singleton.
		Vector3 localScale = bgTransform.localScale;
		Vector3 localPosition = message.cachedTransform.localPosition;
		if (InGameSerializedSingleton<InventoryControler>.Instance.haveFreeSlot())
		{
			localPosition.y = 10f;
			localScale.y = 200f;
			fullText.SetActive(false);
		}
		else
		{
			localScale.y = 280f;
			localPosition.y = -30f;
			fullText.SetActive(true);
		}
		bgTransform.localScale = localScale;
		message.cachedTransform.localPosition = localPosition;
	}

	public void returnToPool()
	{
		MarkAsPoolFree();
	}

	/// <summary>
	/// Gives the height the layout uses, 200 or 280, and keeps the current width. The Vector3 is
	/// cut down to its x and y.
	/// </summary>
	public Vector2 getMySize()
	{
		Vector3 localScale = bgTransform.localScale;
		if (InGameSerializedSingleton<InventoryControler>.Instance.haveFreeSlot())
		{
			localScale.y = 200f;
		}
		else
		{
			localScale.y = 280f;
		}
		return localScale;
	}

	public void setRolledUp()
	{
	}
}
