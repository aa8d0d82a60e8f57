/*
 * Shows one pooled list item and reports taps on its button collider through ItemClicked. Null or
 * InventoryItem content goes to the base GuiItem loader, and an equipment record is written into
 * the labels, sprite and stars here. Awake hooks the collider click once. InitialiseObject
 * subscribes OnItemClicked, and FreeResources sets the event to null, which drops that
 * subscription along with any outside handlers.
 */
using System;
using UnityEngine;

public class GuiElementItemWithButton:GuiItem {
	public Collider ButtonCollider;
	public EquipmentItemData EquipmentContent;

	public event System.Action<GuiElementItemWithButton> ItemClicked;

	protected override void Awake(){
        base.Awake();
        if (ButtonCollider != null)
        {
            UIEventListener.Get(ButtonCollider.gameObject).onClick += InternalClickHandle;
        }
       
	}

	public override void InitialiseObject(){
		base.InitialiseObject();
		ItemClicked+=OnItemClicked;
	}

	public override void FreeResources(){
		base.FreeResources();
		ItemClicked = null;
	}

	public override void LoadFromContent (object loadContent)
	{
		// Null and InventoryItem content clear EquipmentContent so ContainsEmptyItem falls back to
		// the base check. Any other type is cast directly, and a non-EquipmentItemData value
		// throws InvalidCastException.
		if(loadContent == null || loadContent is InventoryItem){
			EquipmentContent = null;
			base.LoadFromContent(loadContent);
		}
		else{
			ElementContent = loadContent;
			EquipmentContent = (EquipmentItemData)loadContent;
			UILabelName.text = EquipmentContent.IngameName;
            TypedContent = null;
            UILabelDescription.text = EquipmentContent.Description;
			UpdateAmountByInventory();
			UIItemSprite.enabled = false;
			FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(UIItemSprite, EquipmentContent.SpriteName, ItemPictureSizeMultiplier);
			UIItemSprite.enabled = true;
			if(starSetter!=null)
			 	starSetter.setStars(EquipmentContent.Rating);
		}

	}

	void InternalClickHandle(GameObject go){
		if(ItemClicked!=null)ItemClicked(this);
	}

	public override bool ContainsEmptyItem ()
	{
		if(EquipmentContent == null){
			return base.ContainsEmptyItem();
		}
		return false;
	}

	protected virtual void OnItemClicked(GuiElementItemWithButton go){

	}
}
