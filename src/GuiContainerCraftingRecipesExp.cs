/*
 * Keeps the owned-recipe table in step with the recipe inventory and explains why a category shows
 * nothing. Inventory changes only set a flag, which Update turns into at most one table refresh
 * per frame. The table's content-updated event then drives the empty-state message. LoadParameters
 * can preselect a category for the next ShowStarted; otherwise ShowStarted picks the first
 * category with a non-zero count.
 */
using System.Collections.Generic;
using UnityEngine;

public class GuiContainerCraftingRecipesExp : GuiRootWithScrollPanel
{
	public RecipeFilter filter;

	public GameObject noRecipeHolder;

	public GameObject experimentButton;

	public UILabel noRecipeLabel;

	public GuiContentHandlerOwnedRecipes recipeHandler;

	private bool haveSetRecipeNum;

	private bool canUpdate;

	protected override void Awake()
	{
		base.Awake();
		// Many amount changes in one frame collapse into a single refresh in Update.
		InventoryOfRecipes.Instance.OnItemAmountChanged += delegate(string arg1, int arg2, int arg3)
		{
			this.canUpdate = true;
		};
		this.filter.pooledTable.contentUpdated += this.showedDataChanged;
		UIEventListener.Get(this.experimentButton).onClick += delegate(GameObject o)
		{
			ExperimentSwitchingContainer.Instance.SwitchToGui(ExperimentSwitchingContainer.Instance.GeneralScreen);
			ExperimentSwitchingContainer.Instance.tabs.switchToNum(0);
		};
	}

	public override void LoadParameters(params object[] Parameters)
	{
		base.LoadParameters(Parameters);
		this.haveSetRecipeNum = false;
		if (Parameters.Length > 0 && Parameters[0] is int)
		{
			int num = (int)Parameters[0];
			// A negative index leaves the flag false, so ShowStarted searches for a category
			// instead.
			if (num < 0)
			{
				return;
			}
			this.filter.numToSet = num;
			this.haveSetRecipeNum = true;
		}
	}

	public override void ShowStarted()
	{
		FunSingleton<GameController>.Instance.setMenu("menu - recipes", true);
		base.ShowStarted();
		if (!this.haveSetRecipeNum)
		{
			// If every count is zero, numToSet keeps its previous value.
			List<int> contentCounts = this.filter.contentHandler.getContentCounts();
			for (int i = 0; i < contentCounts.Count; i++)
			{
				if (contentCounts[i] > 0)
				{
					this.filter.numToSet = i;
					break;
				}
			}
		}
		this.filter.reloadButtons();
		this.canUpdate = false;
		// Reset so a preselected category applies to this show only.
		this.haveSetRecipeNum = false;
	}

	private void showedDataChanged(int count)
	{
		this.noRecipeHolder.SetActive((count == 0));
		// The shown count can be zero while the full count is not, e.g. full 3 and shown 0 gives
		// the no-ingredients message.
		int num = this.recipeHandler.fullCounts[this.filter.numToSet];
		if (num == 0)
		{
			if (this.filter.numToSet == 6)
			{
				this.experimentButton.SetActive(false);
				this.noRecipeLabel.text = "NO_SPECIAL_RECIPES";
			}
			else
			{
				this.experimentButton.SetActive(true);
				this.noRecipeLabel.text = "NO_RECIPES";
			}
		}
		else
		{
			this.experimentButton.SetActive(false);
			this.noRecipeLabel.text = "NO_INGREDIENTS_FOR_RECIPES";
		}
	}

	public void updateAllContentInTable()
	{
		this.filter.filterButtonClick(null);
	}

	private void Update()
	{
		if (this.canUpdate)
		{
			this.updateAllContentInTable();
		}
		this.canUpdate = false;
	}
}
