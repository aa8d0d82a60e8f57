/*
 * Displays a recipe's ingredients and result through GuiItem children, and can show a third
 * ingredient. Each item property falls back to GuiManager's ItemStub when nothing is assigned, so
 * callers can use the items without null checks. LoadFromContent casts the content to
 * InventoryItemRecipe, sets the count formats and loads the items, enabling the third slot only
 * for InventoryItemSpecialRecipe. UpdateContent reads the TypedContent stored by LoadFromContent,
 * so it must run after it; it refreshes inventory amounts, colours the counters and formats the
 * craft time.
 */
using UnityEngine;

public class GuiRecipe : GuiElementWithContent {

	public GuiItem _GuiItem1;

	public GuiItem GuiItem1 {
		get { return _GuiItem1 == null ? FunSingleton<GuiManager>.Instance.ItemStub : _GuiItem1; }
		set { _GuiItem1 = value; }
	}

	public GuiItem _GuiItem2;

	public GuiItem GuiItem2 {
		get { return _GuiItem2 == null ? FunSingleton<GuiManager>.Instance.ItemStub : _GuiItem2; }
		set { _GuiItem2 = value; }
	}

	public GuiItem _GuiItem3;

	public GuiItem GuiItem3 {
		get { return _GuiItem3 == null ? FunSingleton<GuiManager>.Instance.ItemStub : _GuiItem3; }
		set { _GuiItem3 = value; }
	}

	protected bool isSpecial;

	public GuiItem _GuiItemResult;

	public GuiItem GuiItemResult {
		get { return _GuiItemResult == null ? FunSingleton<GuiManager>.Instance.ItemStub : _GuiItemResult; }
		set { _GuiItemResult = value; }
	}
	
	public UILabel craftTime;
	
	public InventoryItemRecipe TypedContent;
	
	public GuiItem[] AllGuiItemsUsed;
	public bool showAllItems = true;
	public bool alwaysShowItemCount;

	public override void InitialiseObject ()
	{
		base.InitialiseObject ();
	}

	public override void LoadFromContent (object loadContent)
	{
		base.LoadFromContent (loadContent);
		TypedContent = (InventoryItemRecipe)ElementContent;
		if (showAllItems) {
			// Uses custom numeric formats with quoted literals: with showAllItems, a count of 3
			// becomes 0 "/3", otherwise "3".
			GuiItem1.formateString = TypedContent.item1Count.ToString ("'0 \"/' 0'\"'");
			GuiItem2.formateString = TypedContent.item2Count.ToString ("'0 \"/' 0'\"'");
		} else {
			GuiItem1.formateString = TypedContent.item1Count.ToString ("'\"'0'\"'");
			GuiItem2.formateString = TypedContent.item2Count.ToString ("'\"'0'\"'");
		}
		GuiItem1.LoadFromContent (TypedContent.item1);
		GuiItem2.LoadFromContent (TypedContent.item2);

		isSpecial = TypedContent is InventoryItemSpecialRecipe;
		if (isSpecial) 
		{
			var tempRecipe = TypedContent as InventoryItemSpecialRecipe;
			GuiItem3.formateString = tempRecipe.item3Count.ToString ("'0 \"/' 0'\"'");
			// A special recipe with no third item falls back to the diamond item while keeping
			// item3Count.
			if (tempRecipe.item3 != null) 
			{
				GuiItem3.LoadFromContent (tempRecipe.item3);
			}
			else 
			{
				GuiItem3.LoadFromContent (SpecialInvetory.Instance.DiamondItem);
			}

			GuiItem3.gameObject.SetActive (true);
		} 
		else 
		{
			GuiItem3.gameObject.SetActive (false);
		}

		GuiItemResult.LoadFromContent (TypedContent.result);
	}
	
	public override void UpdateContent ()
	{
		base.UpdateContent ();
		GuiItem1.UpdateAmountByInventory ();
		GuiItem2.UpdateAmountByInventory ();
		GuiItem3.UpdateAmountByInventory ();
		// A counter stays white when the owned amount covers the requirement and turns red when
		// short; for example, owning 2 of a required 3 turns it red.
		GuiItem1.UILabelCounter.color = GuiItem1.RepresentedItemAmount () >= TypedContent.item1Count ? Color.white : DialogGui.red;
		GuiItem2.UILabelCounter.color = GuiItem2.RepresentedItemAmount () >= TypedContent.item2Count ? Color.white : DialogGui.red;

		if (isSpecial) 
		{
			var tempRecipe = TypedContent as InventoryItemSpecialRecipe;
			GuiItem3.UILabelCounter.color = GuiItem3.RepresentedItemAmount () >= tempRecipe.item3Count ? Color.white : DialogGui.red;
		}

		// Counts are shown only for known recipes unless alwaysShowItemCount overrides this.
		bool show = TypedContent.RecipeGameState == InventoryItemRecipe.RECIPE_EXPERIMENTAL_STATE.IS_KNOWN || alwaysShowItemCount;

		this.GuiItem1.canShowCount = show;
		this.GuiItem2.canShowCount = show;
		this.GuiItem3.canShowCount = show;


		this.GuiItem1.UILabelCounter.enabled = show;
		this.GuiItem2.UILabelCounter.enabled = show;
		this.GuiItem3.UILabelCounter.enabled = show;

		GuiItemResult.UpdateAmountByInventory ();
		
		if (craftTime != null)
		{
			// The time is rounded up to whole seconds and then split into parts. For example,
			// 3725.2 rounds to 3726, giving 1 hour, a remainder of 126, 2 minutes and 6 seconds,
			// and displays only hours and minutes. 95 seconds shows minutes and seconds, and 120
			// seconds shows 2 minutes alone.
			float time = Mathf.Ceil(TypedContent.CraftingTimeSeconds);
			int hours = Mathf.FloorToInt(time / 3600);
			time -= hours * 3600;
			int minutes = Mathf.FloorToInt(time / 60);
			time -= minutes * 60;
			int seconds = Mathf.CeilToInt(time);
			if (hours > 0)
			{
				craftTime.text = string.Format("{0:0}" + Language.Get("hour_symbol") + "{1:0}" + Language.Get("minutes_symbol"), hours, minutes);
			}
			else if (minutes > 0)
			{
				if (seconds > 0)
				{
					craftTime.text = string.Format("{0:0}" + Language.Get("minutes_symbol") + "{1:0}" + Language.Get("seconds_symbol"), minutes, seconds);
				}
				else
				{
					craftTime.text = string.Format("{0:0}" + Language.Get("minutes_symbol"), minutes, seconds);
				}
			}
			else
			{
				craftTime.text = string.Format("{0:0}" + Language.Get("seconds_symbol"), seconds);
			}
		}
	}
}
