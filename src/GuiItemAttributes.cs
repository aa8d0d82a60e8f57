/*
 * Fills health, magic, name and durability labels for an equipment record, an inventory equipment
 * entry or a plain name string. Each modifier is coloured against the item equipped in the same
 * category. It can also animate the labels in two ways. startTweens scales them all in at once,
 * staggered. setByItemAndCrossShow arms Update, which reveals them one by one and writes the
 * numbers as it goes. stopTweens cancels a pending reveal and completes every tween.
 */
using System;
using UnityEngine;

public class GuiItemAttributes : Gui, IGuiContainable
{
	public UILabel Health;
	public UILabel Magic;
	public UILabel Name;
	public UILabel Durability;
    public Color BuffColor;
    public Color DebuffColor;
    public Color Neutral;
	public EquipmentItemData Item;
	public InventoryItemEquipment Inventory;
	public Transform[] animTransforms;
	public bool showMaxDurability;
    public bool showSum;
    public bool translateNotConcreteName;
	private UITweener[] tw;
	private int nextShow;
	/// <summary>
	/// float.MinValue means no reveal is pending, because Update acts only while this is positive.
	/// </summary>
	private float toStart = float.MinValue;
	/// <summary>
	/// The indexes match animTransforms: 0 is durability, 1 is magic and 2 is health.
	/// </summary>
	private int[] attributeNums = new int[3]; 
	private object loadedContent;

	private AnimationCurve curve;

    /// <summary>
    /// The sum is signed and has no padding, so name "Sword" with a sum of 3 gives "Sword
    /// [FFFFFF](+3)[-]".
    /// </summary>
    public string sumString = "{0}  [FFFFFF]({1:+0;-0;0})[-]";

	public void LoadFromContent(object loadContent)
	{
		loadedContent = loadContent;
		// A string shows the name with "?" placeholders and returns early, so Item and Inventory
		// keep whatever they held before.
		if(loadContent is String){
			Name.text = loadContent as string;
			Durability.text = "?";
			Durability.color = Neutral;
			Health.text = "?";
			Health.color = Neutral;
			Magic.text = "?";
			Magic.color = Neutral;
			return;
		}
		Item = loadContent as EquipmentItemData;
		Inventory = loadContent as InventoryItemEquipment;
		EquipmentItemData currentlyEquipped = null;
		// If the content is neither type, the labels are hidden and the method returns at the else
		// branch below, leaving their old texts.
		Health.gameObject.SetActive(Item != null || Inventory != null);
		Magic.gameObject.SetActive(Item != null || Inventory != null);
		Name.gameObject.SetActive(Item != null || Inventory != null);
		Durability.gameObject.SetActive(Item != null || Inventory != null);
		int HealthMod, MagicMod, Dur;
		string ElementName;
		int MaxDur;
		if(Item != null) {
			currentlyEquipped = EquipmentInventory.Instance.GetEquippedItem(Item.Category);
			HealthMod = Item.HealthModifier;
			MagicMod = Item.MagicModifier;
			Dur = Item.Durability;
			MaxDur = Item.MaxDurability;
			ElementName = Item.IngameName;

		}
		else if(Inventory != null){
			currentlyEquipped = EquipmentInventory.Instance.GetEquippedItem(Inventory.Category);
			HealthMod = Inventory.HealthModifier;
			MagicMod = Inventory.MagicModifier;
			// Inventory entries have no current durability here, so both numbers come from
			// MaxDurability.
			Dur = Inventory.MaxDurability;
			MaxDur = Inventory.MaxDurability;
            if (translateNotConcreteName)
            {
                ElementName = Language.Get(Inventory.IngameName);
            }
            else
            {
                ElementName = Inventory.IngameName;
            }
			
		}else{
			return;
		}
		int HealthModOf = 0;
		int MagicModOf = 0;
		// If nothing is equipped, the comparison baseline stays 0.
		if(currentlyEquipped != null){
			HealthModOf = currentlyEquipped.HealthModifier;
			MagicModOf = currentlyEquipped.MagicModifier;
		}
		// The format gives 5 → "+5", -2 → "-2" and 0 → " 0".
		Health.text = HealthMod.ToString("+0;-0; 0");
		Magic.text = MagicMod.ToString("+0;-0; 0");
		// Health 4 against an equipped 6 gives DebuffColor, 8 gives BuffColor, and 6 gives
		// Neutral.
		if(HealthMod < HealthModOf){
			Health.color = DebuffColor;
		}else if(HealthMod > HealthModOf){
			Health.color = BuffColor;
		}
		else{
			Health.color = Neutral;
		}
		
		if(MagicMod < MagicModOf){
			Magic.color = DebuffColor;
		}else if(MagicMod > MagicModOf){
			Magic.color = BuffColor;
		}
		else{
			Magic.color = Neutral;
		}
		if(showSum){
			Name.text = string.Format(sumString, ElementName, HealthMod + MagicMod);
		}else{
			Name.text = ElementName;
		}
		if(showMaxDurability){
			Durability.text = string.Format("{0} / {1}", Dur, MaxDur);
		}else{
			Durability.text = Dur.ToString();
		}
		// Durability turns DebuffColor only in the "cur / max" mode, and only when it is exactly
		// 0.
		if(showMaxDurability){
			if(Dur == 0){
				Durability.color = DebuffColor;
			}
			else{
				Durability.color = Neutral;
			}
		}else{
			Durability.color = Neutral;
		}
		
	}

	public object GetContent(){
		return loadedContent;
	}

	/// <summary>
	/// Each transform shrinks to almost zero and tweens back to its own scale over 0.15 s, with
	/// each one 0.15 s later than the one before. The return value is the start delay of the last
	/// tween: 3 transforms with a base of 0.5 return 0.8. Only the last tween gets the finish
	/// callback.
	/// </summary>
	public float startTweens(AnimationCurve withCurve, UITweener.OnFinished lastTweenSet, float baseDalay){
		if(animTransforms == null || animTransforms.Length <= 0) return 0;
		if(tw == null || tw.Length < animTransforms.Length){
			tw = new UITweener[animTransforms.Length];
		}
		Vector3 def;
		Vector3 start;
		for(int i = 0; i < animTransforms.Length; i++){
			def = animTransforms[i].localScale;
			start = def * 0.0001f;
			animTransforms[i].localScale = start;
			tw[i] = TweenScale.Begin(animTransforms[i].gameObject, 0.15f, def, 0.15f * i + baseDalay);
			tw[i].animationCurve = withCurve;
		}
		tw[animTransforms.Length-1].onFinished = lastTweenSet;
		return 0.15f * (animTransforms.Length - 1) + baseDalay;
	}

	/// <summary>
	/// A firstDelay of 0 or less never starts the reveal, because Update only counts down positive
	/// values. Update reads attributeNums by transform index, so animTransforms holds at most 3
	/// entries here.
	/// </summary>
	public void setByItemAndCrossShow(EquipmentItemData item, float firstDelay, AnimationCurve animCurve){
		curve = animCurve;
		if(tw == null || tw.Length < animTransforms.Length){
			tw = new UITweener[animTransforms.Length];
		}
		toStart = firstDelay;
		nextShow = 0;
		attributeNums[0] = item.Durability;
		attributeNums[1] = item.MagicModifier;
		attributeNums[2] = item.HealthModifier;
	}

	/// <summary>
	/// When the countdown hits 0, the next transform jumps to 5× its scale, gets its number and
	/// tweens back over 0.2 s. The rest follow 0.1 s apart. Index 0 shows plain durability. The
	/// others are signed and coloured against 0, not against the equipped item.
	/// </summary>
	void Update(){
		if(toStart > 0){
			toStart -= Time.deltaTime;
			if(toStart <= 0){
				Vector3 def = animTransforms[nextShow].localScale;
				animTransforms[nextShow].localScale = def * 5;
				if(nextShow != 0){
					UILabel lab = animTransforms[nextShow].GetComponent<UILabel>();
					lab.text = attributeNums[nextShow].ToString("+0;-0; 0");
					if(attributeNums[nextShow] < 0){
						lab.color = DebuffColor;
					}else if(attributeNums[nextShow] > 0){
						lab.color = BuffColor;
					}
					else{
						lab.color = Neutral;
					}
				}else{
					animTransforms[nextShow].GetComponent<UILabel>().text = attributeNums[nextShow].ToString();
				}
				tw[nextShow] = TweenScale.Begin(animTransforms[nextShow].gameObject, 0.2f, def, 0);
				tw[nextShow].animationCurve = curve;
				nextShow++;
				if(nextShow >= animTransforms.Length){
					toStart = float.MinValue;
				}
				else{
					toStart = 0.1f;
				}
			}
		}
	}

	public void stopTweens(){
		toStart = float.MinValue;
		if(tw != null){
			for(int i = 0; i < tw.Length; i++){
				if(tw[i] != null){
					tw[i].setCompleteAndDisable();
				}
			}
        }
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
