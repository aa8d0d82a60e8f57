/*
 * Runs the shop dialog: it slides the panel in and out with position tweens, opens the tab for a
 * requested ShopType, shows pack details, and turns a purchase into granted goods. Items whose id
 * has '.' as its second character are paid for with in-game crystals or coins, parsed from
 * formatedCost. Other ids go through IAPManager: they are bought at once if their store data is
 * loaded, or queued in dataToBuy and retried when the data arrives. Every successful path ends in
 * buyDo, which grants content by OtherInApp type. isShowed and inProgress decide when input is
 * locked and unlocked around each tween, and closeCallback is fired when the shop hides.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class ShopControler : FunSingleton<ShopControler>, IDialog
{

	/// <summary>
	/// Pivot point handed to detailCostLine.setByText when the details popup lays out its cost
	/// line.
	/// </summary>
	public Vector3 pivotPoin = new Vector3(355,12,-3);

	/// <summary>
	/// Parks the hidden panel at topPos, so the first showShop tween slides it down from above to
	/// showPos.
	/// </summary>
	protected override void Start()
	{
		gameObject.SetActive(false);
		isShowed = false;
		transform.localPosition = topPos;
	}

	/// <summary>
	/// showPos is the tween target when the shop opens and hidePos is the target when it closes, so
	/// the panel leaves downward and re-enters from topPos.
	/// </summary>
	private Vector3 showPos = new Vector3(0, 85, -350);
	private Vector3 hidePos = new Vector3(0, -3500, -350);
	private Vector3 topPos = new Vector3(0, 3500, -350);
	
	public GameObject waitObject;
	
	public Color baseSaveColor;
	public Color bestSaveColor;
	
	public UIPanel myPanel;
	public SwitchingGuiContainer switcher;
	public UIDraggablePanel dragPanel;
	public TabContainer tabs;
	public Transform topHelper;
	public Transform downHelper;
	
	public GameObject xButton;
	public GameObject closeHelper;
	
	/// <summary>
	/// Set on every showShop call and invoked with null by hideShop; purchase paths clear it when
	/// they hand it on elsewhere.
	/// </summary>
	Action<object> closeCallback;
//shop lines
	
	public ShopPackContentLine packContentLine;
	
	public ShopButton buttonPrefab;
	public List<ShopButton> showedButtons;
	
	public SpecialShopButton specialButtonPrefab;
	public List<SpecialShopButton> showedSpecialButtons;
	
	public ShopPackButton packButtonPrefab;
	public List<ShopPackButton> showedPackButtons;
	
	public ShopChestButton chestButtonPrefab;
	public List<ShopChestButton> showedChestButtons;
//detial
	
	public ItemToFoundInChest inChestItemPrefab;
	
	public GuiRoot contentDetail;
	public ShopPackDetailsContentHandler contentHandler;
	public GameObject detailBuyButton;
	public LineWithSprites detailCostLine;
	public UILabel detailName;
	
	public TweenAlpha ta;
	
	public GameObject[] closeDialogButton;
	
	/// <summary>
	/// isShowed stays true from showShop until hideShop; inProgress is true while a show or hide
	/// tween runs, and input stays locked for that time.
	/// </summary>
	bool isShowed;
	bool inProgress;
	
	TweenPosition tp;
	
	TreasureChestManager.TreasureChestData chest;
	
	bool preloadedVideoRefill;
	bool preloadedVideoMap;
	
	public Action mineMapOfferPreloaded;	
	public Action refillAdPreloaded;
	
	int lastPreloading;
	
	IAPManager iapManager;
	/// <summary>
	/// Set when a store purchase starts; the data-load callback reads it to decide whether to
	/// resume buying or report a failure.
	/// </summary>
	bool purchaseInProgres;
	
	/// <summary>
	/// Ids for which buyDo ends the matching market offer; only the first and third also upload a
	/// click event.
	/// </summary>
	string[] bundleNames = { ".limitedoffer1", "..limitedCrystals", ".limitedoffer2" };
	
	/// <summary>
	/// Store purchases requested before their data was loaded; iapManagerOnIAPDataLoaded retries
	/// them and then empties the list.
	/// </summary>
	List<InAppDescription> dataToBuy = new List<InAppDescription>();
	
	private static string mineMapZone = "MINE_MAP_ZONE_ID";
	private static string refillZone = "REFILL_ZONE_ID";
	
	protected override void Awake()
	{
		base.Awake();
		
		// The close buttons add to their click handlers with +=, while the detail and dialog
		// buttons below replace theirs with =.
		UIEventListener.Get(xButton).onClick += hideShop;
		UIEventListener.Get(closeHelper).onClick += hideShop;
		
		// Buys whatever pack showDetails last stored in contentHandler.forButton, then closes the
		// popup.
		UIEventListener.Get(detailBuyButton).onClick = delegate(GameObject go) {
			tryBuy(contentHandler.forButton.myDesc);
			closeDetails(go);
		};
		
		for (int i = 0; i < closeDialogButton.Length; ++i)
		{
			UIEventListener.Get(closeDialogButton[i]).onClick = closeDetails;
		}
		
		// Handlers are subscribed before Init, so any event Init raises already reaches this
		// class.
		InitIAPs();
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
		ReleaseIAPs();
		unregisterFuseSDK();
	}
	
	private int mapOfferBetweenWait = 12;
	private int mapOfferAvailability = 144;
	
	/// <summary>
	/// Fills the details popup for a pack and registers it as an open dialog; the pack id must have
	/// at least two characters or the check below throws.
	/// </summary>
	public void showDetails(ShopPackButton pack)
	{
		contentHandler.forButton = pack;
		
		detailName.text = string.Format(Language.Get("included_gear"), Language.Get(pack.myDesc.id));
		
		if (pack.myDesc.id[1] == '.')
		{
			// formatedCost holds '|'-separated "value name" pairs, so "120 X" gives value "120"
			// and name "X"; an entry without a space gives a null pair.
			string[]  resValue   = pack.myDesc.formatedCost.Split('|');
			string[] newResValue = new string[resValue.Length];
			string[] resName     = new string[resValue.Length];
			
			for (int i = 0; i < resValue.Length; ++i)
			{
				string[] split = resValue[i].Split(' ');
				if (split.Length < 2)
				{
					newResValue[i] = null;
					resName[i] = null;
				}
				else
				{
					newResValue[i] = split[0];
					resName[i] = split[1];
				}
			}
		
			detailCostLine.setByText(newResValue, resName, pivotPoin, UIWidget.Pivot.Right);
		}
		else
		{
			// Store items show their formatted price as one value with no resource name.
			string[] newResValue = new string[] { pack.myDesc.formatedCost };
			string[] resName	 = new string[0];
			detailCostLine.setByText(newResValue, resName, pivotPoin, UIWidget.Pivot.Right);
		}
		
		// When the shop itself is hidden, the popup takes a z 8 below ShopPackPopupper.myZ; the
		// dim background is always placed 50 below the dialog's z.
		if (!isShowed)
		{
			Vector3 pos = transform.localPosition;
			pos.z = ShopPackPopupper.myZ - 8;
			transform.localPosition = pos;
		}
		
		DialogBG.instance.showForZ(transform.localPosition.z-50);
		
		FunSingleton<GuiManager>.Instance.dialogManager.RegisterOpen(this);
		contentDetail.Show();
	}
	
	/// <summary>
	/// Unregisters the dialog and then registers it again if the shop is still open, so the dialog
	/// manager keeps tracking the shop after the popup closes.
	/// </summary>
	void closeDetails(GameObject go)
	{
		contentDetail.Hide();
		
		DialogBG.instance.hide();
		
		FunSingleton<GuiManager>.Instance.dialogManager.RegisterHide(this);
		
		if (isShowed)
		{
			FunSingleton<GuiManager>.Instance.dialogManager.RegisterOpen(this);
		}
	}
	
	/// <summary>
	/// Closes one layer per call: the details popup if it is open, otherwise the whole shop.
	/// </summary>
	public void DoClose()
	{
		if (contentDetail.IsShowed)
		{
			closeDetails(null);
		}
		else
		{
			hideShop(null);
		}
	}
	
	public enum ShopType { Coin = 0, Crystal, Pack, Chests }
	public string mapAdSprite
	{ 
		get
		{
			// Both map-ad getters pass mapOfferAvailability (144) to MarketManager.
			return InGameSerializedSingleton<MarketManager>.Instance.getAdButtonSprite(mapOfferAvailability);
		}
	}
	public SpinnerItem.SpinnerItemData mapAdReward
	{
		get
		{
			return InGameSerializedSingleton<MarketManager>.Instance.getMapAdReward(mapOfferAvailability);
		}
	}
	
	public enum AdType { Refill = 0, Offer }
	public enum OtherInApp
	{ 
		Basic = 0, 
		CoinDoubler = 1, 
		FreeCrystals = 2, 
		OtherInApps = 3, 
		recipePack = 4,
		dustPack = 5,
		equipmentPack = 6,
		equipmentAndIngredient = 7,
		treasurechest = 8,
	}
	
	public InAppDescription addEnergy;
	
	private void HandleGameConfigurationReceived()
	{
	}
	
	/// <summary>
	/// Works only while active: it redraws the visible ShopScreen and forces a refresh of the
	/// addEnergy description.
	/// </summary>
	public void refresh()
	{
		if (gameObject.activeSelf)
		{
			ShopScreen screen = switcher.CurrentDisplayedInstance as ShopScreen;
			if (screen != null)
			{
				screen.reDraw(true);
			}
			UpdateIAPDescription(addEnergy, false, true);
		}
	}
	
	/// <summary>
	/// The cast of ShopType to int indexes both AllSwitchingGuis and Tabs, so their order must
	/// match the enum; Pack, for example, selects index 2.
	/// </summary>
	public void showShop(ShopType shop, Action<object> closeAction = null)
	{
		closeCallback = closeAction;
		
		// Input is locked only when the shop is hidden and no tween runs, so each lock is matched
		// by exactly one unlock in showComplete or hideComplete.
		if (!inProgress)
		{
			if (!isShowed)
				FunSingleton<GuiManager>.Instance.LockInput();
			for (int i = 0; i < switcher.AllSwitchingGuis.Count; ++i)
			{

				if (switcher.AllSwitchingGuis[i] is ShopScreen)
				{
					ShopScreen scr = switcher.AllSwitchingGuis[i] as ShopScreen;
					for (int j = 0; j < scr.myInapps.Count; ++j)
					{
						scr.myInapps[j].checkContent();
					}
					
					for (int j = 0; j < scr.specialInapps.Count; ++j)
					{
						scr.specialInapps[j].checkContent();
					}
				}
			}
		}
		
		// An already visible or moving shop only switches tab; if a hide tween is running, a new
		// show tween replaces it, and the lock hideShop took is still in place.
		if (isShowed || inProgress)
		{
			Debug.Log("reshow");
			
			switcher.SwitchToGui(switcher.AllSwitchingGuis[(int)shop]);
			tabs.switchToNum((int)shop);
		
			if (inProgress)
			{
				tp = TweenPosition.Begin(gameObject, 0.35f, showPos, 0);
				tp.onFinished = showComplete;
			}
		}
		else
		{
			Debug.Log("real show");
			
			// Defaults are set before Show so the containers open directly on the requested tab.
			switcher.DefaultGui = switcher.AllSwitchingGuis[(int)shop];
			tabs.DefaultTab = tabs.Tabs[(int)shop];
			
			switcher.Show();
			tabs.Show();
			
			transform.localPosition = topPos;
			inProgress = true;
			
			tp = TweenPosition.Begin(gameObject, 0.35f, showPos, 0);
			tp.onFinished = showComplete;
		}
		
		gameObject.SetActive(true);
		
		FunSingleton<GuiManager>.Instance.dialogManager.RegisterOpen(this);
		isShowed = true;
	}
	
	
	void showComplete(UITweener tw)
	{
		inProgress = false;
		
		FunSingleton<GuiManager>.Instance.UnlockInput();
	}
	
	/// <summary>
	/// The object is deactivated and the containers hidden only after the slide-out ends, so the
	/// panel stays visible while it moves.
	/// </summary>
	void hideComplete(UITweener tw)
	{
		inProgress = false;
		FunSingleton<GuiManager>.Instance.UnlockInput();
		
		gameObject.SetActive(false);
		switcher.Hide();
		tabs.Hide();
	}
	
	/// <summary>
	/// closeCallback is invoked but not cleared here; the next showShop overwrites it.
	/// </summary>
	public void hideShop(GameObject go = null)
	{
		FunSingleton<GuiManager>.Instance.dialogManager.RegisterHide(this);
		
		
		if (closeCallback != null)
		{
			closeCallback(null);
		}
		
		isShowed = false;
		// Skips a second lock when a tween is already running, because that tween's completion
		// unlocks only once.
		if (!inProgress)
		{
			FunSingleton<GuiManager>.Instance.LockInput();
		}
		
		inProgress = true;
		
		
		tp = TweenPosition.Begin(gameObject, 0.35f, hidePos, 0);
		tp.onFinished = hideComplete;
	}
	
	/// <summary>
	/// Reports the charge and buy events, then grants content by desc.type; the type branches
	/// cannot overlap, and only a treasure chest returns early.
	/// </summary>
	void buyDo(InAppDescription desc)
	{
		EgameStart.Instance.uploadChargeEvent(desc.costInUSD, desc.id);
		EgameStart.Instance.uploadBuyEvent(desc.costInUSD, desc.id);
		AttributeManager.Instance.setMinerAttributesForStartGame();
		
		if (desc.type == ShopControler.OtherInApp.Basic)
		{
			//coins
			SpecialInvetory.Instance.Add(SpecialInvetory.Instance.CoinItem,    desc.coins,    false);
			//diamonds
			SpecialInvetory.Instance.Add(SpecialInvetory.Instance.DiamondItem, desc.crystals, false);
			
			//all resources added - save in any case
			SpecialInvetory.Instance.SaveImmediately();
			
			ParticlesPlayer.particlePlayer.playBuySound();
		}
		
		if (desc.type == OtherInApp.CoinDoubler) 
		{
			SpecialInvetory.Instance.Add(desc.id, 1, true);
			
			if (desc.onChange != null)
			{
				desc.onChange();
			}
			
			ParticlesPlayer.particlePlayer.playBuySound();
		}
		
		// Among OtherInApps, only the id of addEnergy raises the energy limit.
		if (desc.type == OtherInApp.OtherInApps && desc.id == addEnergy.id) 
		{
			EnergyManagerWithBatteries.Instance.increaseLivelimit();
			
			if (desc.onChange != null)
			{
				desc.onChange();
			}
			
			ParticlesPlayer.particlePlayer.playBuySound();
		}
		
		// Packs grant their extra content plus coins, crystals and magic dust, save at once, then
		// refresh their own content state and UI.
		if ((desc.type == OtherInApp.recipePack
		    ||   desc.type == OtherInApp.dustPack
		    ||   desc.type == OtherInApp.equipmentPack
		    ||   desc.type == OtherInApp.equipmentAndIngredient))
		{
			desc.addOthercontent();
			
			//coins
			SpecialInvetory.Instance.Add(SpecialInvetory.Instance.CoinItem,    desc.coins,      false);
			//diamonds
			SpecialInvetory.Instance.Add(SpecialInvetory.Instance.DiamondItem, desc.crystals,   false);
			//magic dust
			SpecialInvetory.Instance.Add(SpecialInvetory.magicDustName,        desc.magicDust,  false);
			
			//all resources added - save in any case
			SpecialInvetory.Instance.SaveImmediately();
			
			desc.checkContent();
			
			if (desc.onChange != null)
			{
				desc.onChange();
			}
			
			ParticlesPlayer.particlePlayer.playBuySound();
			
			foreach (string bundle in bundleNames)
			{
				if (desc.id == bundle)
				{
					InGameSerializedSingleton<MarketManager>.Instance.offerEnd(bundle);
					
					if (bundle == bundleNames[0])
					{
						EgameStart.uploadEvent("Click_SpOffer1");
					}
					else if (bundle == bundleNames[2])
					{
						EgameStart.uploadEvent("Click_SpOffer2");
					}
				}
			}
		}
		
		// The chest screen takes over closeCallback, and it is cleared before hideShop so it is
		// not fired twice.
		if (desc.type == OtherInApp.treasurechest)
		{
			Debug.LogError("treasure chest bought " + desc.id);
			
			InGameSerializedSingleton<MarketManager>.Instance.buyChest(getTreasurechestTypeByInappId(desc.id));
			ScreenGuiContainer.Instance.GuiScreen_TreasureChestItemFoundInstance.showBuy(closeCallback);
			closeCallback = null;
			hideShop(null);
			return;
		}
		
		// Only store purchases, whose id has no '.' as its second character, mark anyBuy.
		if (desc.id[1] != '.')
		{
			InGameSerializedSingleton<EndGameProgressManager>.Instance.anyBuy = true;
		}
		
	}
	
	/// <summary>
	/// The integer Random.Range excludes its maximum, so Range(1, 41) rolls 1 to 40 and each value
	/// has a 1/40 chance; an unknown id returns 0.
	/// </summary>
	public int getTreasurechestTypeByInappId(string id)
	{
		int type = 0;
		int rand = 0;
		switch (id)
		{
			case "..WoodenChest":
				// Range(0, 2) gives 0 or 1, a 50/50 split between coins and equipment.
				rand = UnityEngine.Random.Range(0, 2);
				if (rand == 0)
				{
					type = TreasureChestManager.TreasureChestData.TYPE_COINS;
				}
				else
				{
					type = TreasureChestManager.TreasureChestData.TYPE_EQUIPMENT;
				}
			break;
			case "..BronzeChest":
				// Bronze: 40 gives crystals (1/40), 31 to 39 coins (9/40), 16 to 30 pure
				// coins/equipment (15/40), and 1 to 15 equipment.
				rand = UnityEngine.Random.Range(1, 41);
				if (rand <= 40 && rand > 39)
				{
					type = TreasureChestManager.TreasureChestData.TYPE_CRYSTALS;
				}
				else if (rand <= 39 && rand > 30)
				{
					type = TreasureChestManager.TreasureChestData.TYPE_COINS;
				}
				else if (rand <= 30 && rand > 15)
				{
					type = TreasureChestManager.TreasureChestData.TYPE_PURE_COINS_EQ ;
				}
				else if (rand <= 15 && rand > 5)
				{
					type = TreasureChestManager.TreasureChestData.TYPE_EQUIPMENT;
				}
				else
				{
					type = TreasureChestManager.TreasureChestData.TYPE_EQUIPMENT;
				}
			break;
			case "..SilverChest":
				// Silver: 36 to 40 crystals, 31 to 35 and 6 to 15 coins, 16 to 30 pure
				// coins/equipment, and 1 to 5 equipment.
				rand = UnityEngine.Random.Range(1, 41);
				if (rand <= 40 && rand > 35)
				{
					type = TreasureChestManager.TreasureChestData.TYPE_CRYSTALS;
				}
				else if (rand <= 35 && rand > 30)
				{
					type = TreasureChestManager.TreasureChestData.TYPE_COINS;
				}
				else if (rand <= 30 && rand > 15)
				{
					type = TreasureChestManager.TreasureChestData.TYPE_PURE_COINS_EQ ;
				}
				else if (rand <= 15 && rand > 5)
				{
					type = TreasureChestManager.TreasureChestData.TYPE_COINS;
				}
				else
				{
					type = TreasureChestManager.TreasureChestData.TYPE_EQUIPMENT;
				}
			break;
			case "..GoldenChest":
				// Golden: 36 to 40 equipment/crystals, 16 to 30 pure coins/equipment, 6 to 15
				// crystals, and coins for the rest. Crystal chest below: 36 to 40 coins, 16 to 35
				// equipment/crystals, 6 to 15 crystals, and 1 to 5 pure coins/equipment.
				rand = UnityEngine.Random.Range(1, 41);
				if (rand <= 40 && rand > 35)
				{
					type = TreasureChestManager.TreasureChestData.TYPE_EQUIPMENT_CRS_EQ;
				}
				else if (rand <= 35 && rand > 30)
				{
					type = TreasureChestManager.TreasureChestData.TYPE_COINS;
				}
				else if (rand <= 30 && rand > 15)
				{
					type = TreasureChestManager.TreasureChestData.TYPE_PURE_COINS_EQ ;
				}
				else if (rand <= 15 && rand > 5)
				{
					type = TreasureChestManager.TreasureChestData.TYPE_CRYSTALS;
				}
				else
				{
					type = TreasureChestManager.TreasureChestData.TYPE_COINS;
				}
			break;
			case "..CrystalChest":
				rand = UnityEngine.Random.Range(1, 41);
				if (rand <= 40 && rand > 35)
				{
					type = TreasureChestManager.TreasureChestData.TYPE_COINS;
				}
				else if (rand <= 35 && rand > 30)
				{
					type = TreasureChestManager.TreasureChestData.TYPE_EQUIPMENT_CRS_EQ;
				}
				else if (rand <= 30 && rand > 15)
				{
					type = TreasureChestManager.TreasureChestData.TYPE_EQUIPMENT_CRS_EQ;
				}
				else if (rand <= 15 && rand > 5)
				{
					type = TreasureChestManager.TreasureChestData.TYPE_CRYSTALS;
				}
				else
				{
					type = TreasureChestManager.TreasureChestData.TYPE_PURE_COINS_EQ;
				}
			break;
		}
			
		return type;
	}
	
	/// <summary>
	/// The wait overlay shown here is hidden in iapManagerOnRestorePurchases.
	/// </summary>
	public void restorePurchased()
	{
		waitObject.SetActive(true);
		iapManager.RestorePurchases();
	}
	
	/// <summary>
	/// In-game items can be paid for only with a single crystal or coin cost; multi-part costs show
	/// showNotInAlpha, and a value that does not parse as an integer does nothing.
	/// </summary>
	public void tryBuy(InAppDescription desc)
	{
		EgameStart.uploadShopEvent(desc);
		
		if (desc.id[1] == '.')
		{
			string[]  resValue   = desc.formatedCost.Split('|');
			string[]  newResValue = new string[resValue.Length];
			string[]  resName     = new string[resValue.Length];
			
			for (int i = 0; i < resValue.Length; ++i)
			{
				string[] split = resValue[i].Split(' ');
				if (split.Length < 2)
				{
					newResValue[i] = null;
					resName[i] = null;
				}
				else
				{
					newResValue[i] = split[0];
					resName[i] = split[1];
				}
			}
			
			if (resValue.Length == 1 && !string.IsNullOrEmpty(newResValue[0]) && resName[0] == SpecialInvetory.Instance.DiamondItem)
			{
				//info
				int val = 0;
				if (int.TryParse(newResValue[0], out val))
				{
					// Payment is checked before anything is removed or granted; canPay gets
					// closeCallback, and the field is cleared before hideShop so hideShop does not
					// fire it as well.
					if (SpecialInvetory.Instance.canPayCrystals(val, true, closeCallback, closeCallback))
					{
						SpecialInvetory.Instance.logSpendCrystals(string.Format("buy pack - {0}", desc.id), val);

						//pay
						SpecialInvetory.Instance.Remove(SpecialInvetory.Instance.DiamondItem, val, true);
						
						//call buy
						buyDo(desc);
					}
					else
					{
						closeCallback = null;
						hideShop(null);
					}
				}
			}
			else
			if (resValue.Length == 1 && !string.IsNullOrEmpty(newResValue[0]) && resName[0] == SpecialInvetory.Instance.CoinItem)
			{
				//info
				int val = 0;
				if (int.TryParse(newResValue[0], out val))
				{
					if (SpecialInvetory.Instance.canPayCoins(val, true, closeCallback))
					{
						//pay
						SpecialInvetory.Instance.Remove(SpecialInvetory.Instance.CoinItem, val, true);
						
						//call buy
						buyDo(desc);
					}
					else
					{
						closeCallback = null;
						hideShop(null);
					}
				}
			}
			
			else
			{
				DialogGui.Instance.showNotInAlpha();
			}
		}
		else
		{
			// Store path: the overlay stays up until a buy or load callback arrives, and an
			// unloaded item is queued and its data loaded for a retry.
			purchaseInProgres = true;
			
			waitObject.SetActive(true);
			
			if (iapManager.IsIAPLoaded(desc))
			{
				iapManager.Buy(desc);
			}
			else
			{
				dataToBuy.Add(desc);
				iapManager.LoadIAPData();
			}
		}
	}
	
	#region PluginStubs
	private void initFuseSDK()
	{
	}
	
	private void unregisterFuseSDK()
	{
	}
	
	#endregion
	
	public bool canShowMinemapVideo
	{
		get
		{
			return (InGameSerializedSingleton<MineManager>.Instance.lastStartedMine >= 8) && false;
		}
	}
	
	public void showAds(AdType type)
	{
	}
	
	public bool canRefillVideo()
	{	
		return false;
	}
	
	void InitIAPs()
	{
		iapManager = IAPManager.GetInstance();
		
		iapManager.onIAPDataLoaded += iapManagerOnIAPDataLoaded;
		iapManager.onBuy += iapManagerOnBuy;
		iapManager.onRestorePurchases += iapManagerOnRestorePurchases;
		
		iapManager.Init();
	}
	
	void ReleaseIAPs()
	{
		iapManager.Release();
	}
	
	
	/// <summary>
	/// In-game items have no store data, so only ids without '.' as their second character are
	/// forwarded.
	/// </summary>
	public void UpdateIAPDescription(InAppDescription description, bool allowReload, bool force = false)
	{
		if(description.id[1] == '.')
			return;
		
		iapManager.UpdateIAPDescription(description, allowReload, force);
	}
	
	
	/// <summary>
	/// On success it refreshes and retries each queued item that is now loaded through tryBuy,
	/// which then calls Buy directly; items still unloaded are dropped when the list is cleared.
	/// </summary>
	void iapManagerOnIAPDataLoaded(bool success)
	{
		if (success)
		{
			refresh();
			
			if (purchaseInProgres)
			{
				waitObject.SetActive(false);
				
				for (int i = 0; i < dataToBuy.Count; i++)
				{
					if (iapManager.IsIAPLoaded(dataToBuy[i]))
					{
						tryBuy(dataToBuy[i]);
					}
				}
			}

			dataToBuy.Clear();
		}
		else
		{
			dataToBuy.Clear();
			
			if (purchaseInProgres)
			{
				DialogGui.Instance.showPurchaseFailed();
				purchaseInProgres = false;
				waitObject.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Success grants the description looked up by productId; Cancel only hides the overlay and
	/// shows no error.
	/// </summary>
	void iapManagerOnBuy(IAPManager.BuyResult result, string productId, string transactionId)
	{
		switch (result) 
		{
			case IAPManager.BuyResult.Success:
				buyDo(iapManager.GetIAPDescription(productId));
				waitObject.SetActive(false);
				break;
			case IAPManager.BuyResult.Fail:
				purchaseInProgres = false;
				waitObject.SetActive(false);
				DialogGui.Instance.showPurchaseFailed();
				break;
			case IAPManager.BuyResult.Cancel:
				waitObject.SetActive(false);
				break;
			default:
				break;
		}
	}
	
	void iapManagerOnRestorePurchases(bool success)
	{
		if (!success)
		{
			DialogGui.Instance.showPurchaseFailed();
		}
		else
		{
			DialogGui.Instance.showTextAndOneButtons(Language.Get("Restore_succes_title"), true, Language.Get("Restore_succes_text"), Language.Get("OK"), false, null, null);
		}
		waitObject.SetActive(false);
	}
	
	static Dictionary<string, int> adt;
	
	/// <summary>
	/// Posts the bundle and base64 receipt through OnlineFeatures, which answers in
	/// validationCallback.
	/// </summary>
	public void validateInapp(string bundle, string base64Receipt, string transactionIdentifier)
	{
		WWWForm	form = new WWWForm();
		form.AddField("bundle",  bundle);
		form.AddField("receipt", base64Receipt);
		
		InGameSerializedSingleton<OnlineFeatures>.Instance.validateInapp(form, validationCallback, bundle, transactionIdentifier);
	}
	
	Dictionary<string,string> finishedTransactions = new Dictionary<string, string>();
	
	/// <summary>
	/// Code 1 means success: the product id is the trimmed text before the first '-', so "abc -
	/// 123" gives "abc"; with no '-', or one at index 0, the whole data is used.
	/// </summary>
	void validationCallback(int code, string data, string bundle, string transactionId)
	{
		
		if (code == 1)
		{
			int cutEndIndex = data.IndexOf('-');
			
			string cutStr;
			
			if (cutEndIndex > 0)
			{
				cutStr = data.Substring(0, cutEndIndex);
			}
			else
			{
				cutStr = data;
			}
			
			cutStr = cutStr.Trim();
			
			// A mismatch is only logged, and the grant below uses the id taken from the response.
			if (cutStr != bundle)
			{
				Debug.Log("wtf something wrong - inapp name does not match bundle!!!");
			}
			
			InAppDescription desc = iapManager.GetIAPDescription(cutStr);
			if (desc != null)
			{
				Debug.Log( string.Format("inapp OK {0}\n{1}", code, data) );
				buyDo(desc);
			}
			else
			{
				Debug.LogError( string.Format("unexist inapp {0}\n\"{2}\"\n{1}", code, data, cutStr) );
				
				DialogGui.Instance.showPurchaseFailed();
			}
		}
		else
		{
			Debug.LogError( string.Format("validation failed {0}\n{1}", code, data) );
				
			DialogGui.Instance.showPurchaseFailed();
		}
		
		// Every outcome clears the purchase flag and hides the overlay.
		purchaseInProgres = false;
		waitObject.SetActive(false);
	}
	
	public void initAppsFlyer()
	{
		
	}

	/// <summary>
	/// Explicit IDialog members return this component's own transform and gameObject.
	/// </summary>
	Transform IDialog.transform
	{
		get
		{
			return transform;
		}
	}

	GameObject IDialog.gameObject
	{
		get
		{
			return gameObject;
		}
	}
}
