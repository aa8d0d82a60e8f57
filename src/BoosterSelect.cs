/*
 * Manages one selectable booster slot whose state lives in a serialized BoosterSelectData. A click
 * toggles selection, and changeCoins then charges or refunds the price, using up a free use before
 * any currency. putBackCoins undoes a recorded charge, and clearTemporaryData resets the per-round
 * flags, first recording the spend for paid diamond boosters. updateHower redraws the highlight,
 * free badge, price line, glow and lock overlay from that same data. Diamond boosters cost the
 * flat base cost, while coin boosters go through recomputedCost, which scales with the current
 * mine.
 */
using System;
using UnityEngine;

public class BoosterSelect : InGameSerializedObject
{
	public int		index;
	public bool		coinCost;
	/// <summary>
	/// Base price: used unchanged for diamond boosters, and multiplied in recomputedCost for coin
	/// boosters.
	/// </summary>
	public int		cost = 100;

	public BoosterSelectData	data;
	public	GameObject			selectHower;
	public	UISprite			bgSprite;
	public static string 		selectedSpriteName = "menu-mine-lightbox-booster-bg-selected-2";
	public static string 		deselectedSpriteName = "menu-mine-lightbox-booster-bg-2";
	public 	GameObject	locked;
	public 	UILabel		freeCount;
	public	GameObject	freeBadge;
	public	LineWithSprites	costLine;
	public	UIReflectionEffect	glow;


	public void addFreeUse(int num)
	{
		data.freeUse += num;
		Save();
	}


	// reset these stats before recalculation
	public void clearTemporaryData()
	{
		// Only a diamond charge that took currency counts as spent; coin charges and free uses are
		// not recorded. Resetting the flags afterwards means a later putBackCoins finds nothing to
		// refund.
		if (coinCost == false && data.decreased == true && !data.freeUseUsed)
		{
			SpecialInvetory.Instance.Add( "booster-spent", cost, false );
			SpecialInvetory.Instance.logSpendCrystals( string.Format("booster - {0}", BoosterSelectScreen.boosteNames[index] ), cost );
		}

		data.decreased = false;
		data.freeUseUsed = false;
	}

	public void putBackCoins()
	{
		// A refund needs both a selected booster and a recorded charge. If a free use paid for it,
		// that use is returned instead of currency.
		if (data.selected == true && data.decreased == true)
		{
			if (data.freeUseUsed == true)
			{
				data.freeUse++;
				data.freeUseUsed = false;
			}
			else
			{
				SpecialInvetory.Instance.Add( coinCost ? SpecialInvetory.Instance.CoinItem : SpecialInvetory.Instance.DiamondItem, recomputedCost, showAdd: true );
			}
			data.decreased = false;

			Save();
		}
	}

	public void changeCoins(bool onlyDecrease)
	{
		// In decrease-only mode a booster that is already charged is skipped, so repeated calls
		// never charge twice.
		if (onlyDecrease == true && data.decreased == true) return;


		int addValue = recomputedCost;
				
		if (data.selected == true)
		{
			addValue *= -1;
			data.decreased = true;
		}
		else
		{
			data.decreased = false;
		}

		// In decrease-only mode a positive addValue (deselected booster) is ignored, so only
		// charges go through.
		if (addValue < 0 || onlyDecrease == false)
		{
			// Example: cost 100, selected, freeUse 1 gives addValue -100, so freeUse drops to 0
			// and freeUseUsed is set, with no currency taken. Deselecting then gives +100 with
			// freeUseUsed set, so freeUse goes back to 1.
			if ((data.freeUse > 0 && addValue < 0) || (data.freeUseUsed == true && addValue > 0))
			{
				if (addValue < 0)
				{
					data.freeUse--;
					data.freeUseUsed = true;
				}
				else
				{
					data.freeUse++;
					data.freeUseUsed = false;
				}
			}
			else
			{
				SpecialInvetory.Instance.Add( coinCost ? SpecialInvetory.Instance.CoinItem : SpecialInvetory.Instance.DiamondItem, addValue, showAdd: true );
			}
		}	

		Save();
	}

	public int recomputedCost
	{
		get{ 
			if (coinCost == false) return cost;

			DataForMine mineData		 = MineManager.Instance.selectedMineData;
			int mineType				 = (int)mineData.mineBGType;

			// multiply by current boosterMultiplier = if multiplier improve, booster cost improve too
			int boosterMultiplier		 = MineManager.Instance.getActualMineMultiplier;
			// Example: cost 100 with multiplier 3 gives 300.
			int mineSpecificCostMultiple = cost * boosterMultiplier;

			// if mine is cave mine, increase preis by 50%
			if (mineType < 1)
			{
				// A mine type below 1 raises the price by half, truncated by the int cast: 300
				// becomes 450.
				mineSpecificCostMultiple = (int)(mineSpecificCostMultiple * 1.5f);
			}

			return mineSpecificCostMultiple;
		}
	}
		
	public override Type SerializeType {
		get {
				return typeof(BoosterSelectData);
			}
	}

	// Property for serialized data
	public override object SerializedObject {
		get {
			return data;
		}
		set {
			// When there is no stored data, the defaults apply, and they start with one free use.
			if (value == null) {
				data = (BoosterSelectData)EmptySerializedObject;
			} else {
				data = (BoosterSelectData)value;
			}
		}
	}

	public override object EmptySerializedObject {
		get { return new BoosterSelectData(); }
		set { }
	}
	
	protected override void Awake()
	{
		base.Awake();
	}

	// mainly just updateing hower
	public	void	updateHower()
	{
		selectHower.SetActive(data.selected);

		if (data.selected == true)
		{
			bgSprite.spriteName = selectedSpriteName;
		}
		else
		{
			bgSprite.spriteName = deselectedSpriteName;
		}

		int freeCountt = data.freeUse;
		freeBadge.SetActive(freeCountt > 0);


		freeCount.text = freeCountt.ToString();


		// Index 0 and index 1 each pair a text with a sprite for costLine.setByText.
		string[]	spritesText	= new string[2];
		string[]	itemSprites	= new string[2];
		if (data.selected == true)
		{
			spritesText[0] = null;
			spritesText[1] = Language.Get("ACTIVE");

			itemSprites[0] = "menu-quests-completed";
			itemSprites[1] = null;

			costLine.sprites[0].color = Color.black;
			costLine.label[1].color = Color.black;
			costLine.spriteScale = 0.37f;
			ToolsGameObject.setTransformScaleXPositiveNegative(costLine.sprites[0].cachedTransform, true);
			glow.softlyOff();
		}
		else
		{
			// A booster the tutorial does not allow gets no glow and shows the locked text instead
			// of the activate text.
			bool allowed = TutorialProgressManager.Instance.isBoosterAllowed(index);

			// set also glow effect only for unused booster
			if (allowed == true)
			{
				glow.softlyOn();
			}
			else
			{
				glow.softlyOff();
			}

			if (freeCountt > 0)
			{
				spritesText[0] = null;

				if (allowed)
				{
					spritesText[1] = Language.Get("ACTIVATE");
				}
				else
				{
					spritesText[1] = Language.Get("tutorial_locked");
				}

				itemSprites[0] = "menu-mine-lightbox-booster-arrow"; // right arror
				itemSprites[1] = "menu-mine-lightbox-booster-arrow"; // right arror

				costLine.sprites[0].color = DialogGui.lightBlue;
				costLine.sprites[1].color = DialogGui.lightBlue;
				costLine.label[1].color = DialogGui.lightBlue;
				costLine.spriteScale = 1.0f;
				ToolsGameObject.setTransformScaleXPositiveNegative(costLine.sprites[0].cachedTransform, false);
			}
			else
			{
				spritesText[0] = null;
				// With no free uses left, the line shows the price formatted for the current
				// culture, next to the coin or diamond icon.
				spritesText[1] = recomputedCost.ToString("N0", Language.usedCultureInfo);

				itemSprites[0] = null;
				itemSprites[1] = coinCost ? SpecialInvetory.Instance.CoinItem : SpecialInvetory.Instance.DiamondItem;

				costLine.spriteScale = coinCost ? 0.37f : 0.32f;
				costLine.sprites[1].color = Color.white;
				costLine.label[1].color = coinCost ? DialogGui.yellow : DialogGui.lightBlue;
			}
		}

		costLine.setByText(spritesText, itemSprites, Vector3.zero, UIWidget.Pivot.Center);

		// The lock overlay follows the tutorial state on every refresh, whatever the selection.
		locked.SetActive(!TutorialProgressManager.Instance.isBoosterAllowed(index));
	}

	public	void	click(GameObject go)
	{
		// allow interaction only when the booster is unlocked by the tutorial
		if (TutorialProgressManager.Instance.isBoosterAllowed(index) == false)
		{
			DialogGui.Instance.showTextAndOneButtons(
				Language.Get("tutorial_locked"), 
				false, 
				Language.Get("tutorial_locked_content"),
				Language.Get("OK"));

			return;
		}


		// Toggling comes before changeCoins(false), so selecting charges and deselecting refunds,
		// both through the same path.
		data.selected = !data.selected;
		changeCoins(false);

		updateHower();
	}

	// Data structure
	public class BoosterSelectData
	{
		public	bool	selected;
		public	bool	decreased;
		public	int		freeUse;
		public	bool	freeUseUsed;
		public	bool	anySelected;

		public	BoosterSelectData()
		{
			anySelected = false;
			selected	= false;
			decreased	= false;
			freeUseUsed	= false;
			freeUse		= 1;
		}
	}
}
