/*
 * Table row for a destroyed equipment item that shows its stars, sprite, repair costs, and a
 * repair button or a repaired mark. Rows come from a pool: LoadFromContent resets the state, and
 * moveTo animates the row, locking further moves once a move without delay has started.
 */
using UnityEngine;

public class DestroyedItemTableItem : Gui, IGuiContainable{

	private EquipmentItemData contentData;
	public GuiItemAttributes attributeSetter;
	public StarSetter starSetter;
	public UISprite itemSprite;
	public UILabel description;
	public GameObject repairButton;
	public UILabel repairCost;
	public UILabel repairCoins;
	public UISprite coinIco;
	public UISprite crystalIco;
	public GameObject repaired;
	bool isRepairUse;
	public TweenPosition tp;

	public bool isRepaired{
		// An item counts as repaired only if its durability is positive and no move without delay
		// has begun since the last load.
		get{ return contentData.Durability > 0 && !isRepairUse;}
	}

	protected override void Awake(){
		base.Awake();

		UIEventListener.Get(repairButton).onClick = repaiClic;
	}

	public object GetContent(){
		return contentData;
	}

	public void LoadFromContent(object content){
		if (content == null || !(content is EquipmentItemData)) {
			content = null;
			Debug.LogError ("try load null or wrong content for: " + name +" - "+ 
				(content == null ? "null" : content.GetType ().ToString ()));
			return;
		}
		if (tp != null) {
			tp.enabled = false;
		}
		// Clearing the tween and the lock lets a reused pooled row move again.
		isRepairUse = false;

		contentData = content as EquipmentItemData;
		starSetter.setStars(contentData.Rating);
		FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(itemSprite, contentData.SpriteName, EquipmentInventory.spriteScale[(int)contentData.Category]);
		description.text = contentData.Description;
		repairCost.text = contentData.repaiCost.ToString();
		repairCoins.text = contentData.repairCoisn.ToString();
		// Without a crystal cost, the crystal label is hidden and the coin icon and amount move to
		// y = -21 to sit alone; otherwise both sit at y = 1.
		if (contentData.repaiCost < 1) {
			crystalIco.enabled = false;
			repairCost.enabled = false;

			Vector3 v = coinIco.cachedTransform.localPosition;
			v.y = -21;
			coinIco.cachedTransform.localPosition = v;
			v = repairCoins.cachedTransform.localPosition;
			v.y = -21;
			repairCoins.cachedTransform.localPosition = v;
		} else {
			crystalIco.enabled = true;
			repairCost.enabled = true;
			
			Vector3 v = coinIco.cachedTransform.localPosition;
			v.y = 1;
			coinIco.cachedTransform.localPosition = v;
			v = repairCoins.cachedTransform.localPosition;
			v.y = 1;
			repairCoins.cachedTransform.localPosition = v;
		}
	}

	public override void UpdateContent(){
		base.UpdateContent();
		if(contentData == null) {
			return;
		}
		attributeSetter.LoadFromContent(contentData);
		// Exactly one of the repaired mark and the repair button is active, chosen by whether
		// durability is above zero.
		repaired.SetActive(contentData.Durability > 0);
		repairButton.SetActive(contentData.Durability <= 0);
	}

	public void repaiClic(GameObject go){
		EquipmentInventory.Instance.tryRepair (contentData);
	}

	public bool moveTo(Vector3 p, bool delay){
		// A move starts only if the row is not locked and the tween is missing, idle, or aimed at
		// a different target.
		if(!isRepairUse)
		if (tp == null || tp.to != p || !tp.enabled) {
			float delayTime = 0f;
			float needTime = 0.5f;
			if(delay == false){
				// An immediate move takes 0.5 s and locks the row until the next LoadFromContent.
				isRepairUse = true;
			} else {
				if(tp == null || !tp.enabled){
					delayTime = 0.15f;
				}
				if(tp != null && tp.enabled){
					// A delayed move retargets a running tween with a duration of (2 -
					// tweenFactor) * 0.3, so it takes 0.45 s at factor 0.5; a fresh delayed move
					// takes 0.3 s after 0.15 s.
					needTime = (1 + (1 - tp.tweenFactor))*0.3f;
				} else {
					needTime = 0.3f;
				}
			}
			tp = TweenPosition.Begin(gameObject, needTime, p, delayTime);
			// Returns true only when a new tween was started.
			return true;
		}
		return false;
	}

	public void returnToPool(){
		MarkAsPoolFree();
	}

	public Vector2 getMySize(){
		return Area.Size;
	}

	public void setRolledUp(){
	}
}
