/*
 * Drives the market screen, which has an online equipment offer and an inventory list, each shown
 * through its own RecipeFilter. Inventory, equipment, market and social-login events only set
 * dirty flags (canUpdate, updateMarket). Update then rebuilds each visible table at most once per
 * frame, and drops a flag while its table is hidden. Update also rewrites the refresh countdown
 * and cost, and picks between the server message and the offline notice. ShowStarted and
 * HideStarted subscribe and unsubscribe the inventory explanation-mark handler, so the two calls
 * must stay paired or the handler would be registered more than once.
 */
using UnityEngine;

public class MarketScreen : SwitchingGuiContainer
{
	public RecipeFilter marketFilter;
	public RecipeFilter inventoryFilter;

	bool canUpdate;
	bool updateMarket;
	bool showError;

	public UILabel marketMessage;
	public GameObject noOnline;
	public GameObject fbLogin;
	public GameObject gcText;
	public GameObject gpgsLogin;

	public UILabel resetCounter;
	public GameObject refreshButton;
	public UILabel refreshCost;
	public ShowHideItem inventoryExplanationMark;

	/// <summary>
	/// Starts at -2 so that, unless the first count read is -2, the first non-zero count is treated
	/// as a change.
	/// </summary>
	int lastInventoryNum = -2;

	/// <summary>
	/// Handler for InventoryControler.SlotsCountChanged. It refreshes the inventory table right
	/// away, but only while that table is shown, then updates the scrollbars and pulls the content
	/// back inside the panel bounds.
	/// </summary>
	void slotsChanged ()
	{
		if ( inventoryFilter.pooledTable.IsShowed )
		{
			inventoryFilter.pooledTable.UpdateContent();
			if ( inventoryFilter.pooledTable.dragPanel != null )
			{
				inventoryFilter.pooledTable.dragPanel.UpdateScrollbars(true);
				inventoryFilter.pooledTable.dragPanel.RestrictWithinBounds(false);
			}
		}
	}

	void updateOfferClicked (GameObject go)
	{
		// The crystals are removed only when canPayCrystals succeeds. After that the offer is
		// forced to refresh and the spend is logged with the same cost.
		int c = MarketManager.Instance.getRefreshCost;
		bool enoghCry = SpecialInvetory.Instance.canPayCrystals( c, true, null, null );

		if ( enoghCry )
		{
			SpecialInvetory.Instance.Remove( SpecialInvetory.Instance.DiamondItem, c, true );
			MarketManager.Instance.forceUpdateOffer();
			SpecialInvetory.Instance.logSpendCrystals("refresh market offer", c);
		}
	}

	protected override void Awake ()
	{
		base.Awake ();
		InventoryOfItems.Instance.OnItemAmountChanged += (string arg1, int arg2, int arg3) => {
			canUpdate = true;
		};
		EquipmentInventory.Instance.ItemAmountChanged += (EquipmentItemData arg1, int arg2, int arg3) => {
			canUpdate = true;
		};
		MarketManager.Instance.marketOfferChanged += () => {
			updateMarket = true;
		};
		// The bool from the market sets showError, which Update uses to decide whether
		// marketMessage is visible.
		MarketManager.Instance.changeMessage += (bool b, string s) => {
			updateMarket = true;
			showError = b;
			marketMessage.text = s;
		};
		OnlineFeatures.Instance.someFBchanged += () => {
			updateMarket = true;
		};
		OnlineFeatures.Instance.someSocialSitechanged += () => {
			updateMarket = true;
		};


		UIEventListener.Get( fbLogin ).onClick += OnlineFeatures.Instance.tryLoginFB;

		gpgsLogin.SetActive( false );
		gcText.SetActive( true );

		InventoryControler.Instance.SlotsCountChanged += slotsChanged;
		UIEventListener.Get( refreshButton ).onClick += updateOfferClicked;
	}

	public void showInventoryExplanationMark ()
	{
		int n = ExplanantionMarks.Instance.inventoryExplementionMark;
		if ( n == 0 )
		{
			inventoryExplanationMark.hide();
		}
		else
		{
			// Passes true as the first argument only when the count has changed since the last
			// call and no show transition is running.
			inventoryExplanationMark.show( (n != lastInventoryNum) && !showInProgres, n );
		}

		lastInventoryNum = n;
	}

	public override void LoadParameters (params object[] Parameters)
	{
		base.LoadParameters (Parameters);
		// Only a first parameter of type InventoryItemRecipe is used; it is stored on
		// MarketManager.checkedRecipe, and any other parameters are ignored.
		if ( Parameters != null && Parameters.Length > 0 && Parameters[0] is InventoryItemRecipe )
		{
			MarketManager.Instance.checkedRecipe = Parameters[0] as InventoryItemRecipe;
		}
	}

	public override void ShowStarted ()
	{
		base.ShowStarted ();
		AttributeManager.Instance.setMinerAttributesForStartGame();

		showInventoryExplanationMark();
		ExplanantionMarks.Instance.inventoryChanged += showInventoryExplanationMark;
	}

	void Update ()
	{
		if ( marketFilter.pooledTable != null && marketFilter.pooledTable.IsShowed )
		{
			System.TimeSpan t = MarketManager.Instance.timeToMarketRefresh();

			string s;

			// Rounds the remaining time up to whole minutes when more than 5 seconds are left
			// over. For example, 1h 59m 10s makes m 60, which carries into 2h 0m; 0h 3m 4s stays
			// at 3m.
			int m = t.Minutes, h = t.Hours;
			if ( t.Seconds > 5 )
				++m;
			if ( m > 59 )
			{
				m -= 60;
				++h;
			}

			if ( h > 0 )
			{
				s = string.Format( "{0}{2} {1}{3}", h, m, Language.Get( "hour_symbol" ), Language.Get( "minutes_symbol" ) );
			}
			else
			{
				s = string.Format( "{0}{1}", m, Language.Get( "minutes_symbol" ) );
			}

			resetCounter.text = string.Format( Language.Get("Stock_refresh"), s );
			refreshCost.text = MarketManager.Instance.getRefreshCost.ToString();
		}

		// Pending inventory changes are discarded while the table is hidden, so no rebuild runs
		// for a list nobody can see.
		if ( inventoryFilter.pooledTable != null && !inventoryFilter.pooledTable.IsShowed )
		{
			canUpdate = false;
		}
		if ( canUpdate )
		{
			inventoryFilter.reloadButtons();
			if ( inventoryFilter.pooledTable != null )
			{
				inventoryFilter.pooledTable.UpdateContent();
				if ( inventoryFilter.pooledTable.dragPanel != null )
				{
					inventoryFilter.pooledTable.dragPanel.UpdateScrollbars(true);
					inventoryFilter.pooledTable.dragPanel.RestrictWithinBounds(false);
				}
			}
			canUpdate = false;
		}
		
		if (  marketFilter.pooledTable != null && !marketFilter.pooledTable.IsShowed )
		{
			updateMarket = false;
		}
		if ( updateMarket )
		{
			marketFilter.reloadButtons();
			if ( marketFilter.pooledTable != null )
			{
				marketFilter.pooledTable.UpdateContent();
				if ( marketFilter.pooledTable.dragPanel != null )
				{
					marketFilter.pooledTable.dragPanel.UpdateScrollbars(true);
					marketFilter.pooledTable.dragPanel.RestrictWithinBounds(false);
				}
			}
			updateMarket = false;
		}
		// marketMessage appears only if the last changeMessage flagged an error and numToSet is
		// below 6. When offline, noOnline takes its place under the same numToSet condition.
		if ( marketFilter.pooledTable != null && marketFilter.pooledTable.IsShowed )
		{
			if ( OnlineFeatures.Instance.isOnline )
			{
				marketMessage.gameObject.SetActive( showError && marketFilter.numToSet < 6 );
				noOnline.SetActive( false );
			}
			else
			{
				marketMessage.gameObject.SetActive( false );
				noOnline.SetActive( marketFilter.numToSet < 6 );
			}
		}
	}

	public override void HideStarted ()
	{
		base.HideStarted ();
		ExplanantionMarks.Instance.inventoryChanged -= showInventoryExplanationMark;
	}
}
