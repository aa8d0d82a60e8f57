/*
 * Keeps the end-of-dig summary state so the after-dig screens can resume where the player left
 * off. digEnded snapshots the session bags, the regular chest and the heroic chest into a
 * serialized DataToSend. switchTo records which summary screen comes next, and presetSavedData
 * later copies the snapshot back into the inventories and TreasureChestManager and opens the
 * matching screen. The two treasure-adding methods hand the chest reward to the inventories and
 * set the chest's added flag on both the saved copy and the live TreasureChestManager. In-app
 * validation counters and the trophy dialog value are persisted here as well.
 */
using System;

public class EndGameProgressManager : InGameSerializedSingleton<EndGameProgressManager>
{
 	public class DataToSend
	{
		/// <summary>
		/// Snapshots of the session bags' contents, taken by digEnded and written back into the
		/// bags by presetSavedData.
		/// </summary>
		public SerializableDictionary<string, int> foundItems, foundSpecials, foundRecipes;
		public enum SeeNextEndLevel{
			TreasureChest,
			TreasureItemFound,
			Recipes,
			Items,
			Food,
			Repair,
			Complete
		}

		/// <summary>
		/// The summary screen to reopen. Complete, the default, means nothing is pending, so
		/// presetSavedData restores nothing and shows the main screen.
		/// </summary>
		public SeeNextEndLevel endLevelState;
		public TreasureChestManager.TreasureChestData chestData, heroicChestData;

		public EquipmentItemData savedData;

		public bool anyBuy, anyTreasureChestInMine;

		public long trophyDialogShowed;
		public int mineNumber;

		/// <summary>
		/// setInappValidation increments inappValidationFailed when a purchase is flagged as a
		/// cheat and inappValidationUnknown otherwise.
		/// </summary>
		public int inappValidationFailed, inappValidationUnknown;

		public DataToSend ()
		{
			endLevelState = SeeNextEndLevel.Complete;
			mineNumber = 0;
			anyBuy = false;
			anyTreasureChestInMine = false;
			trophyDialogShowed = 0;
			inappValidationFailed = inappValidationUnknown = 0;
		}
	}
	public bool sendLog;

	public BuildDetails buildData;

	public MinerChooseScreen chooseScreen;

	private DataToSend _data ;

	/// <summary>
	/// Saves only when the value actually changes, so repeated assignments cost no writes.
	/// </summary>
	public bool anyBuy
	{
		get{ return _data.anyBuy;}
		set{ 
			if(_data.anyBuy != value){
				_data.anyBuy = value;
				Save ();
			}
		}
	}

	/// <summary>
	/// Unlike anyBuy, this setter does not call Save; the value is only written by a later save.
	/// </summary>
	public bool anyTreasurechestInMine
	{
		get{ return _data.anyTreasureChestInMine;}
		set{ _data.anyTreasureChestInMine = value;}
	}

	public DataToSend data
	{
		get{return _data;}
	}

	public override Type SerializeType {
		get {
			return typeof(DataToSend);
		}
	}
	public override object SerializedObject {
		get {
			return _data;
		}
		// A null value is replaced by a fresh default DataToSend, so the members below can
		// dereference _data without checks.
		set {
			if(value==null){
				_data = (DataToSend)EmptySerializedObject;
			}else{
				_data = (DataToSend)value;
			}
		}
	}
	public override object  EmptySerializedObject {
		get {
			return new DataToSend ();
		}
		// Assignments are ignored; the getter builds a new default instance on each read.
		set {
		}
	}

	/// <summary>
	/// Chooses the first summary screen: TreasureChest if a chest was taken, otherwise Items. The
	/// heroic chest is kept only when the mine is heroic and now complete. mineNumber grows by one
	/// on each call, and nothing here calls Save.
	/// </summary>
	public void digEnded()
	{
		if (FunSingleton<TreasureChestManager>.Instance.WasTreasureChestTaken)
		{
			_data.endLevelState = DataToSend.SeeNextEndLevel.TreasureChest;
			_data.chestData = FunSingleton<TreasureChestManager>.Instance.chestData;
		}
		else
		{
			_data.chestData = null;
			_data.endLevelState = DataToSend.SeeNextEndLevel.Items;
		}
		if (InGameSerializedSingleton<MineManager>.Instance.isHeroic && InGameSerializedSingleton<MineManager>.Instance.isNowComplete) {
			_data.heroicChestData = FunSingleton<TreasureChestManager>.Instance.heroicChest;
		} else {
			_data.heroicChestData = null;
		}
		// The session contents are kept so presetSavedData can restore them while the summary is
		// still pending.
		_data.foundItems = InventoryOfItems.Instance.SessionBag.Content;
		_data.foundSpecials = SpecialInvetory.Instance.SessionBag.Content;
		_data.foundRecipes = InventoryOfRecipes.Instance.SessionBag.Content;

		_data.mineNumber++;
	}

	public int fakeInapps
	{
		get{ return _data.inappValidationFailed; }
	}

	public int notvalidateInapps
	{
		get{ return _data.inappValidationUnknown; }
	}

	/// <summary>
	/// Both branches save, so each validation result is persisted at once.
	/// </summary>
	public void setInappValidation(bool cheat)
	{
		if(cheat)
			_data.inappValidationFailed++;
		else
			_data.inappValidationUnknown++;
		Save ();
	}

	public bool canShowHeroicDecision
	{
		get {
			// A treasureType above 0 means the heroic chest is still unopened; openHeroicChest
			// sets it to 0, which turns this off.
			return _data.heroicChestData != null && _data.heroicChestData.treasureType > 0;
		}
	}

	public bool canShowHeroicContent
	{
		get {
			return _data.heroicChestData != null && !_data.heroicChestData.added;
		}
	}

	public void openHeroicChest(bool save = true)
	{
		// heroicChestData is dereferenced without a null check, so callers should first confirm it
		// exists, for example through canShowHeroicDecision.
		_data.heroicChestData.treasureType = 0;
		FunSingleton<TreasureChestManager>.Instance.heroicChest.treasureType = 0;
		if(save)
			Save ();
	}

	/// <summary>
	/// Sets the added flag on both copies and saves, without putting anything into the inventory.
	/// </summary>
	public void onlySetHeroicAdded()
	{
		if (_data.heroicChestData != null && 
		    FunSingleton<TreasureChestManager>.Instance.heroicChest != null)
		{
			_data.heroicChestData.added = true;
			FunSingleton<TreasureChestManager>.Instance.heroicChest.added = true;
			Save ();
		}
	}

	/// <summary>
	/// Tries to add founded  treasure. Showing dialog is not done.
	/// </summary>
	public bool setHeroicTreasureAsAdded(EquipmentItemData foundEquipment,
	                              Action addedCb,
	                              Action notAddedCb,
	                              bool withoutExpandInventory)
	{
		// Returns false only when the full-inventory dialog or addTreasurechestItem takes over;
		// added then stays false, so a later call can retry. If there is no chest or it was
		// already added, the method returns true without acting. With no free slot and
		// withoutExpandInventory true, the equipment is skipped but the chest is still marked
		// added.
		if (_data.heroicChestData != null && 
		    FunSingleton<TreasureChestManager>.Instance.heroicChest != null && 
		    !_data.heroicChestData.added)
		{
			if (foundEquipment != null)
			{
				if (InGameSerializedSingleton<InventoryControler>.Instance.haveFreeSlot())
				{
					EquipmentInventory.Instance.Add(foundEquipment, true);
				}
				else if (!withoutExpandInventory)
				{
					FullInventoryDialog.instance.addTreasure(addedCb, notAddedCb);
					return false;
				}
			}
			else
			{
				// A name with the "recipe_" prefix is looked up without it, so "recipe_x" looks up
				// "x". If no recipe is found, nothing is added, yet the chest is still marked
				// added.
				string foundName = FunSingleton<TreasureChestManager>.Instance.getFoundItemName(true);
				if (foundName.StartsWith("recipe_")) { // Recipe
					InventoryItemRecipe r = ResourcesManager.Instance.getRecipeByName(foundName.Substring("recipe_".Length));
					if (r != null) {
						InventoryOfRecipes.Instance.Add(r.name, 1, true);
					}
				} else { // Is Item
					InventoryItem item = FunSingleton<TreasureChestManager>.Instance.GetFoundItem(true);
					if (item != null &&
					    !FunSingleton<TreasureChestManager>.Instance.addTreasurechestItem(item, 
					                                                                      FunSingleton<TreasureChestManager>.Instance.heroicChest.contentCount, 
					                                                                      addedCb, 
					                                                                      notAddedCb, 
					                                                                      withoutExpandInventory))
						return false;
				}
			}
			
			_data.heroicChestData.added = true;
			FunSingleton<TreasureChestManager>.Instance.heroicChest.added = true;
			Save ();
		}
		return true;
	}

	public bool haveTreasureChestGained
	{
		get{ return !(_data.chestData == null);}
	}

	/// <summary>
	/// Tries to add founded chest treasure. Showing dialog is not done.
	/// </summary>
	public bool setTrasureAsAdded(EquipmentItemData foundEquipment,
	                              Action addedCb,
	                              Action notAddedCb,
	                              bool withoutExpandInventory)
	{
		// Follows the same rules as the heroic version, but uses the regular chest data (false)
		// and the manager's own contentCount.
		if (_data.chestData != null && 
		    FunSingleton<TreasureChestManager>.Instance.chestData != null && 
		    !_data.chestData.added)
		{
			if (foundEquipment != null)
			{
				if (InGameSerializedSingleton<InventoryControler>.Instance.haveFreeSlot())
				{
					EquipmentInventory.Instance.Add(foundEquipment, true);
				}
				else if (!withoutExpandInventory)
				{
					FullInventoryDialog.instance.addTreasure(addedCb, notAddedCb);
					return false;
				}
			}
			else
			{
				string foundName = FunSingleton<TreasureChestManager>.Instance.getFoundItemName(false);
				if (foundName.StartsWith("recipe_")) { // Recipe
					InventoryItemRecipe r = ResourcesManager.Instance.getRecipeByName(foundName.Substring("recipe_".Length));
					if (r != null) {
						InventoryOfRecipes.Instance.Add(r.name, 1, true);
					}
				} else { // Is Item
					InventoryItem item = FunSingleton<TreasureChestManager>.Instance.GetFoundItem(false);
					
					if (item != null &&
						!FunSingleton<TreasureChestManager>.Instance.addTreasurechestItem(item, 
						                                                                  FunSingleton<TreasureChestManager>.Instance.contentCount, 
						                                                                  addedCb, 
						                                                                  notAddedCb, 
						                                                                  withoutExpandInventory))
						return false;
				}
			}

			_data.chestData.added = true;
			FunSingleton<TreasureChestManager>.Instance.chestData.added = true;
			Save ();
		}
		return true;
	}

	private void showMainScreen()
	{
		ScreenGuiContainer.Instance.SwitchToGui(ScreenGuiContainer.Instance.MainScreenInstance);
	}

	public void switchTo(DataToSend.SeeNextEndLevel state)
	{
		// Complete ends the summary: it asks about energy notifications and saves all serialized
		// objects; any other state saves only this one.
		_data.endLevelState = state;
		if(state == DataToSend.SeeNextEndLevel.Complete)
		{
			InGameSerializedSingleton<Settings>.Instance.tryAskForNotifications(Settings.NotificationAskType.Energy, false);
			InGameSerializedObject.SaveObjects(false);
		}
		else
			Save ();
	}

	public void presetSavedData()
	{
		// Restores only while a summary is pending. Without chest data, found falls back to
		// Wooden.
		if (_data.endLevelState != DataToSend.SeeNextEndLevel.Complete)
		{
			InventoryOfItems.Instance.SessionBag.Content = _data.foundItems;
			SpecialInvetory.Instance.SessionBag.Content = _data.foundSpecials;
			InventoryOfRecipes.Instance.SessionBag.Content = _data.foundRecipes;
			FunSingleton<TreasureChestManager>.Instance.chestData = _data.chestData;
			FunSingleton<TreasureChestManager>.Instance.heroicChest = _data.heroicChestData;
			if (_data.chestData != null)
			{
				FunSingleton<TreasureChestManager>.Instance.found = (TreasureChestManager.TreasurechestType)_data.chestData.treasureType;
			}
			else
			{
				FunSingleton<TreasureChestManager>.Instance.found = TreasureChestManager.TreasurechestType.Wooden;
			}
		}
		switch(_data.endLevelState) 
		{
		case DataToSend.SeeNextEndLevel.TreasureChest:
			ScreenGuiContainer.Instance.SwitchToGui(ScreenGuiContainer.Instance.GuiScreen_TreasureChestDecisionInstance, 0);
			// The decision screen opens first; if a bought chest is waiting, the item-found screen
			// is shown over it with parameter 4.
			if (!InGameSerializedSingleton<MarketManager>.Instance.haveBoughtChestToShow) break;
			ScreenGuiContainer.Instance.GuiScreen_TreasureChestItemFoundInstance.LoadParameters(4);
			ScreenGuiContainer.Instance.GuiScreen_TreasureChestItemFoundInstance.Show();
			break;
		case DataToSend.SeeNextEndLevel.TreasureItemFound:
			ScreenGuiContainer.Instance.SwitchToGui(ScreenGuiContainer.Instance.GuiScreen_TreasureChestItemFoundInstance, 
			                        InGameSerializedSingleton<MarketManager>.Instance.haveBoughtChestToShow ? 2 : 0);
			break;
		case DataToSend.SeeNextEndLevel.Items:
			ScreenGuiContainer.Instance.StatsScreenInstance.noAnim = true;
			ScreenGuiContainer.Instance.SwitchToGui(ScreenGuiContainer.Instance.StatsScreenInstance);
			break;
		// Food and Repair share the destroyed-item screen.
		case DataToSend.SeeNextEndLevel.Food:
		case DataToSend.SeeNextEndLevel.Repair:
			ScreenGuiContainer.Instance.SwitchToGui(ScreenGuiContainer.Instance.DestroyedItemScreen);
			break;
		case DataToSend.SeeNextEndLevel.Recipes:
			ScreenGuiContainer.Instance.GuiScreen_TreasureChestItemFoundInstance.showFoundRecipes(
				InventoryOfRecipes.Instance.GetSessionTakenItems(), 0);
			ScreenGuiContainer.Instance.SwitchToGui(ScreenGuiContainer.Instance.GuiScreen_TreasureChestItemFoundInstance);
			break;
		// Complete lands here and returns to the main screen.
		default:
			showMainScreen();
			break;
		}
	}

	public EquipmentItemData treasureChestEq
	{
		// Unlike trophyDialogShowed, this setter does not save by itself.
		set{ _data.savedData = value;}
		get{ return _data.savedData;}
	}

	public long trophyDialogShowed
	{
		get {
			return _data.trophyDialogShowed;
		}
		set {
			// Saves only when the value actually changes.
			if(_data.trophyDialogShowed != value) {
				_data.trophyDialogShowed = value;
				Save();
			}
		}
	}

	public void SaveImmediately() {
		Save();
	}
}
