/*
 * Holds the player's tutorial progress and one-off flags in a TutorialData object and exposes them
 * to the game through the singleton. The serialization overrides load and store that object. The
 * crafting tutorial is a chain of states, and each call advances it only from the state just
 * before it: finishing mine number 2, then experimentStarted, experimentFinished, craftingStarted
 * and craftingCollected, then equipping a skilled item, then startMine. Passing certain states
 * unlocks crafting, equipment and the market. Their menu buttons are drawn at alpha 0.4 while
 * locked.
 */
using System;
using System.Collections.Generic;

public class TutorialProgressManager : InGameSerializedSingleton<TutorialProgressManager>
{
    /// <summary>
    /// The order matters because code compares states with &lt; and &gt;. notStarted is 0, so "&gt;
    /// 0" means the chain has begun.
    /// </summary>
    public enum CraftingTutorialState
    {
        notStarted, alreadyStarted, experimentStarted, experimentCollected, craftingStarted, craftingCollected, prefinish, finished
    }

    /// <summary>
    /// Compared with the selected mine's mineIndex in trySendMineStartInTutorial.
    /// </summary>
    const int gmSalon_id = 3;

	/// <summary>
	/// All properties read and write this object. The SerializedObject setter replaces it, and a
	/// null value gets a fresh default instance.
	/// </summary>
	private TutorialData myData;

	public IcoFlashing craftingIco;
	public IcoFlashing equipmentIco;

	public IcoFlashing experimentButton;
	public IcoFlashing craftingButton;

	public UISpriteOnOff missions; 
	public UISpriteOnOff equipment; 
	public UISpriteOnOff crafting; 
	public UISpriteOnOff inventory; 
	public UISpriteOnOff clan; 


    public bool canPause = true;

    /// <summary>
    /// lastMineIndex is compared with mineIndex and is also the value stored in allMinesShowed.
    /// lastMineNum is compared with finishedMine, and lastMineIn3worldNumber is the finishedMine
    /// threshold for the heroic reminder.
    /// </summary>
    public const int lastMineIndex = 82;
    public const int lastMineNum = 79;
    public const int lastMineIn3worldNumber = 59;

   /// <summary>
   /// checkSpecialOfferInApp reads these by position, using num - 1.
   /// </summary>
   private string[] bundleNames = new string[] { ".limitedoffer1", "..limitedCrystals", ".limitedoffer2" };

	/// <summary>
	/// This setter does not Save, so the value is persisted on the next Save from elsewhere.
	/// </summary>
	public bool waitForQuestFinished 
	{
		get {return myData.waitForQuestFinished;}
		set {myData.waitForQuestFinished = value;}
	}

    /// <summary>
    /// Saves only when the value actually changes.
    /// </summary>
    public bool appRated
    {
        get { return myData.appRated; }
        set { if (myData.appRated != value) { myData.appRated = value; Save(); } }
    }

    // Use this for initialization
    protected override void Start()
    {

		// The crafting icon flashes from alreadyStarted through craftingStarted. The equipment
		// icon flashes only at exactly craftingCollected.
		if (myData.craftingState > 0 && myData.craftingState < CraftingTutorialState.craftingCollected)
		{
			craftingIco.enabled = true;
		}
        else if (myData.craftingState == CraftingTutorialState.craftingCollected)
        {
            equipmentIco.enabled = true;
        }

        // Once past craftingCollected, equipment is forced on, and this setter saves.
        if (myData.craftingState > CraftingTutorialState.craftingCollected)
        {
            equipmentAllowed = true;
        }

		missions.updateAlpha(allowMissions ? 1.0f : 0.4f);
        equipment.updateAlpha(equipmentAllowed ? 1.0f : 0.4f);
        crafting.updateAlpha(craftingAllowed ? 1.0f : 0.4f);
        inventory.updateAlpha(marketAllowed ? 1.0f : 0.4f);
        clan.updateAlpha(clanAllowed ? 1.0f : 0.4f);
    }

	public bool canBlickLetsDig
	{
		get
		{
            // finishedMine starts at -1, so the first two mines (numbers 0 and 1) still qualify,
            // and so does the prefinish state. With the defaults (waitForQuestFinished true,
            // equipmentAllowed false), the last term is true. It turns false once both flags have
            // the same value.
            return (myData.finishedMine < 2 || myData.craftingState == CraftingTutorialState.prefinish) && !ScreenGuiContainer.Instance.BoosterScreen.IsShowed && (!waitForQuestFinished || !ScreenGuiContainer.Instance.MainScreenInstance.MainScreenSwitchableContainer.GuiSubscreen_Missions.isMissionUpdating) && waitForQuestFinished != equipmentAllowed;
		}
	}

    public bool canBlickSlotItem
    {
        get 
        {
            // True at craftingCollected, or whenever the two flags are equal.
            return myData.craftingState == CraftingTutorialState.craftingCollected || equipmentAllowed == waitForQuestFinished;
        }
    }

    public CraftingTutorialState craftTutorialState
    {
        get { return myData.craftingState; }   
    }

    public bool craftingTutorialInProgress
    {
        // True for alreadyStarted, experimentStarted, experimentCollected and craftingStarted.
        get  { return InGameSerializedSingleton<TutorialProgressManager>.Instance.craftTutorialState < CraftingTutorialState.craftingCollected && InGameSerializedSingleton<TutorialProgressManager>.Instance.craftTutorialState > 0;}
    }

    public bool equipmentAllowed
    {
        get {return myData.equipmentAllowed;}
        // Unlike waitForQuestFinished, this setter always saves.
        set {myData.equipmentAllowed = value; Save(); }
    }

    public bool craftingAllowed
    {
        // Crafting unlocks as soon as finishMine moves the state to alreadyStarted. The market
        // unlocks only at finished.
        get { return myData.craftingState > CraftingTutorialState.notStarted; }
    }

    public bool marketAllowed
    {
        get { return myData.craftingState >= CraftingTutorialState.finished; }
    }

    public bool clanAllowed
    {
        get { return false;}
    }
    public bool canShowHeroicReminder
    {
        get
        {
            // Returns false once the reminder has been shown, once any heroic mine has been
            // played, or while finishedMine is below 59. Otherwise it returns true if any
            // unlimited mine has at least 4 stars.
            if (myData.heroicReminderShowed > 0 || InGameSerializedSingleton<MineManager>.Instance.anyheroicPlayed || myData.finishedMine < lastMineIn3worldNumber)
                return false;
            List<DataForMine> intlist = FunSingleton<MinesInstanceManager>.Instance.GetAllReferences();
            for (int a = 0; a < intlist.Count; ++a)
                if (intlist[a].mineLimitedType == DataForMine.MineLimitType.Unlimited && InGameSerializedSingleton<MineManager>.Instance.starsForMine(intlist[a].name) >= 4.0f)
                    return true;
            return false;
        }
        // Only setting false has an effect: it marks the reminder as shown. Setting true is
        // ignored, and nothing is saved here.
        set { if (!value) myData.heroicReminderShowed = 1; }
    }
    public bool canShowAllMines
    {
        get
        {
            // True only on the selected mine at lastMineIndex, with finishedMine at lastMineNum,
            // and only until the setter records it.
            return myData.allMinesShowed < lastMineIndex && myData.finishedMine == lastMineNum && InGameSerializedSingleton<MineManager>.Instance.selectedMineData.mineIndex == lastMineIndex;
        }
        // Storing lastMineIndex makes the first condition false from then on.
        set { if (!value) myData.allMinesShowed = lastMineIndex; }
    }

    public void checkSpecialOfferInApp(int num, bool force = false)
    {
        // num 1 and 3 start a one-day offer only after more than 6 or 8 finished mines, and only
        // if that offer is not already started or planned. num 2 starts its offer unconditionally
        // for two hours. Any other num does nothing. force is passed through to offerStart.
        switch (num)
        {
            case 1:
                if (myData.finishedMine > 6 && !InGameSerializedSingleton<MarketManager>.Instance.offerStartedOrPlanned(bundleNames[0]))
                    InGameSerializedSingleton<MarketManager>.Instance.offerStart(bundleNames[0], new TimeSpan(1, 0, 0, 0), force);
                break;
            case 2:
                InGameSerializedSingleton<MarketManager>.Instance.offerStart(bundleNames[1], new TimeSpan(0, 2, 0, 0), force);
                break;
            case 3:
                if (myData.finishedMine > 8 && !InGameSerializedSingleton<MarketManager>.Instance.offerStartedOrPlanned(bundleNames[2]))
                    InGameSerializedSingleton<MarketManager>.Instance.offerStart(bundleNames[2], new TimeSpan(1, 0, 0, 0), force);
                break;
        }
    }

    public void finishMine()
    {
        // Milestones fire only the first time a higher mine number is finished. Because
        // finishedMine starts at -1, finishing mine 0 for the first time triggers the login.
        int curentMineNum = InGameSerializedSingleton<MineManager>.Instance.getMineNum(InGameSerializedSingleton<MineManager>.Instance.selectedMineData.mineIndex);

        inventory.updateAlpha(marketAllowed ? 1.0f : 0.4f);

        if (myData.finishedMine < curentMineNum)
        {
            // Mine number 2 starts the crafting tutorial by moving to alreadyStarted.
            if (curentMineNum == 0)
                InGameSerializedSingleton<OnlineFeatures>.Instance.loginToGC();
            if (curentMineNum == 2)
            {
                craftingIco.enabled = true;
                myData.craftingState = CraftingTutorialState.alreadyStarted;
                crafting.updateAlpha(1.0f);
            }
		    if (curentMineNum == 5)
		    {
			    clan.updateAlpha(1.0f);
            }
            // Fires when a jump crosses 10, even when it skips it. For example, finishedMine 8 and
            // current 12 asks once.
            if (curentMineNum >= 10 && myData.finishedMine < 10)
            {
                InGameSerializedSingleton<Settings>.Instance.tryAskForNotifications(Settings.NotificationAskType.General, false);
            }
            
            myData.finishedMine = curentMineNum;
            Save();
        }

        // This is outside the progress check, so replaying a heroic mine also sets the flag.
        if (InGameSerializedSingleton<MineManager>.Instance.isHeroic)
            InGameSerializedSingleton<MineManager>.Instance.anyheroicPlayed = true;
    }

    public bool experimentTutorialFullyFinished
    { get { return myData.experimentTutorialFullyFinished; } }

    public void trySendMineStartInTutorial(int mineNum, int mineTry)
    {
        // Acts only on the mine with index gmSalon_id while the experiment tutorial is unfinished.
        // An equipped pickaxe with HealthModifier above zero ends that tutorial for good.
        if (InGameSerializedSingleton<MineManager>.Instance.selectedMineData.mineIndex == gmSalon_id && !myData.experimentTutorialFullyFinished)
        {
            var pickaxe = EquipmentInventory.Instance.GetEquippedItem(EquipmentInventory.CATEGORIES.PICKAXE);
            if (pickaxe != null && pickaxe.HealthModifier > 0)
            {
                myData.experimentTutorialFullyFinished = true;
                Save();
            }
            else if (!myData.experimentStarted)
            {        
                // Clearing this lets experimentScreenShowed record the screen again on this run.
                myData.experimentScreenShowed = false;
                Save();
            }
        }
    }

    public void experimentStarted()
    {
        // Calls made out of order leave the state unchanged. The sub-flag is recorded only while
        // experimentTutorialFullyFinished is false.
        if (myData.craftingState == CraftingTutorialState.alreadyStarted)
        {
            myData.craftingState = CraftingTutorialState.experimentStarted;
            if (!myData.experimentTutorialFullyFinished && !myData.experimentStarted)
            {
                myData.experimentStarted = true;
                Save();
            }
            Save();
        }
    }

     public void experimentFinished()
    {
        if (myData.craftingState == CraftingTutorialState.experimentStarted)
        {
            myData.craftingState = CraftingTutorialState.experimentCollected;
            if (!myData.experimentTutorialFullyFinished && !myData.experimentCollected)
            {
                myData.experimentCollected = true;
                Save();
            }
            Save();
        }
        // The trophy check runs whatever the tutorial state is.
        FunSingleton<TrophyManager>.Instance.checkTrophy(34);
    }

     public void craftingStarted()
     {
         // Advances only from experimentCollected. The sub-flag change is written by the Save
         // below it.
         if (myData.craftingState == CraftingTutorialState.experimentCollected)
         {
             myData.craftingState = CraftingTutorialState.craftingStarted;

             if (!myData.experimentTutorialFullyFinished && !myData.craftingStarted)
             {
                 myData.craftingStarted = true;
             }
             Save();
         }
     }

     public void craftingCollected()
     {
         if (myData.craftingState == CraftingTutorialState.craftingStarted)
         {
             // Reaching craftingCollected unlocks equipment. The equipmentAllowed setter saves
             // again.
             myData.craftingState = CraftingTutorialState.craftingCollected;

             if (!myData.experimentTutorialFullyFinished && !myData.craftingCollected)
             {
                 myData.craftingCollected = true;
                 Save();
             }
             Save();

		equipmentIco.enabled = true;
		equipmentAllowed = true;
		equipment.updateAlpha(1.0f);
         }
     }

     public bool canBlickSpeedup(bool isExperiment)
     {
         // Speed-up hints apply only in the started state of the matching step.
         if (isExperiment)
             return myData.craftingState == CraftingTutorialState.experimentStarted;
         else
             return myData.craftingState == CraftingTutorialState.craftingStarted;
     }

     public void craftinfSpeedup()
     {
         // These trackers (craftinfSpeedup, experimentScreenShowed, experimentSpeedup) each record
         // their flag once. They do so only after the crafting chain has begun and while the
         // experiment tutorial is unfinished.
         if (!myData.experimentTutorialFullyFinished && myData.craftingState > TutorialProgressManager.CraftingTutorialState.notStarted && !myData.craftinfSpeedup)
         {
             myData.craftinfSpeedup = true;
             Save();
         }
     }

     public void pickaxeUsed()
     {
         if (!myData.pickAxeEquipped)
         { 
             myData.pickAxeEquipped = true;
             Save();
         }
     }

     public void itemEquipped(EquipmentItemData newEquipped, EquipmentInventory.CATEGORIES category)
     {
         // Equipping any item with positive skill at craftingCollected moves the state to
         // prefinish.
         if (myData.craftingState == CraftingTutorialState.craftingCollected && newEquipped != null && newEquipped.skillSumWithoutEffects > 0)
         {
             myData.craftingState = CraftingTutorialState.prefinish;
             Save();
             FunSingleton<TrophyManager>.Instance.checkTrophy(0);
             ScreenGuiContainer.Instance.MainScreenInstance.checkBlickLetsDig(false);
         }
         else if (myData.craftingState == CraftingTutorialState.prefinish &&( newEquipped == null || newEquipped.skillSumWithoutEffects < 1) && category == EquipmentInventory.CATEGORIES.PICKAXE)
         {
             // At prefinish, clearing the pickaxe slot or equipping a pickaxe without skill moves
             // back to craftingCollected. Changes to other slots do not undo the step.
             myData.craftingState = CraftingTutorialState.craftingCollected;
             Save();
             ScreenGuiContainer.Instance.MainScreenInstance.checkBlickLetsDig(false);
         }
     }

     public void startMine()
     {
         // Starting a mine at prefinish completes the chain, which makes marketAllowed true.
         if (myData.craftingState == TutorialProgressManager.CraftingTutorialState.prefinish)
         {
             myData.craftingState = CraftingTutorialState.finished;
             Save();
         }
     }

     public void experimentScreenShowed()
     {
         if (!myData.experimentTutorialFullyFinished && myData.craftingState > TutorialProgressManager.CraftingTutorialState.notStarted && !myData.experimentScreenShowed)
         {
             myData.experimentScreenShowed = true;
             Save();
         }
     }

     public void experimentSpeedup()
     {
         if (!myData.experimentTutorialFullyFinished && myData.craftingState > TutorialProgressManager.CraftingTutorialState.notStarted && !myData.experimentSpeedUp)
         {
             myData.experimentSpeedUp = true;
             Save();
         }
     }

     public void trySendGearTutorial()
     {
         // The flag is set here without a Save.
         if (!myData.gearTutorialSended)
         {
             myData.gearTutorialSended = true;
         }
     }

     public void equipmentSlotClicked(EquipmentInventory.CATEGORIES category)
     {
         // Records a click on a slot other than the helmet, but only until a helmet has been
         // equipped.
         if (category != EquipmentInventory.CATEGORIES.HELMET && !myData.anyHelmetUsed)
         {
             myData.differentSlotClicked = true;
             Save();
         }
     }

     public void helmetEquipped()
     {
         if (!myData.anyHelmetUsed)
         {
             myData.anyHelmetUsed = true;
             Save();
         }
     }

    /// <summary>
    /// Returns -1 until the first mine is finished.
    /// </summary>
    public int getFinishedMine
    {
        get {return myData.finishedMine;}
    }


    public bool drillTutorialShowed
    {
        get { return myData.drillTutorialShowed; }
        set
        {
            myData.drillTutorialShowed = value;
            Save();
        }
    }

    public bool haveMinerChoose	
	{
		set
		{
			myData.haveMinerChoosed = value;
			Save();
		}
		get
		{
            return myData.haveMinerChoosed;
		}
	}

    public bool allowMissions
    {
        get
        {
            return myData.allowMissions;
        }
        set
        {
			// Updates the menu button at once, then saves.
			missions.updateAlpha(value ? 1.0f : 0.4f);
            myData.allowMissions = value;
            Save();
        }
    }

    public bool isFireUnlocked
    {
        get
        {
            // Each booster uses one bit of seeBoosterUnlockedDialog: 1 here, 2 for shield and 4
            // for magnet. The getter is true while the mine is unlocked and the bit is clear.
            // Setting false sets the bit, so it stays false from then on. Setting true does
            // nothing.
            return InGameSerializedSingleton<MineManager>.Instance.isMineUnlocked(InGameSerializedSingleton<MineManager>.Instance.getMineDataByNum(7))&& (myData.seeBoosterUnlockedDialog & 1) == 0;
        }
        set 
        { 
            if (!value && (myData.seeBoosterUnlockedDialog & 1) == 0)
            {
                myData.seeBoosterUnlockedDialog = myData.seeBoosterUnlockedDialog | 1;
                Save();
            }
        }
    }

    public bool isShieldUnlocked
    {
        get
        {
            return InGameSerializedSingleton<MineManager>.Instance.isMineUnlocked(InGameSerializedSingleton<MineManager>.Instance.getMineDataByNum(20)) && (myData.seeBoosterUnlockedDialog & 2) == 0;
        }
        set 
        { 
            if (!value && (myData.seeBoosterUnlockedDialog & 2)==0)
            {
                myData.seeBoosterUnlockedDialog = myData.seeBoosterUnlockedDialog | 2;
                Save();
            }
        }
    }

    public bool isMagnetUnlocked
    {
        get
        {
            return InGameSerializedSingleton<MineManager>.Instance.isMineUnlocked(InGameSerializedSingleton<MineManager>.Instance.getMineDataByNum(11)) && (myData.seeBoosterUnlockedDialog & 4) == 0;
        }
        set 
        {
            if (!value && (myData.seeBoosterUnlockedDialog &4)==0)
            {
                myData.seeBoosterUnlockedDialog = myData.seeBoosterUnlockedDialog | 4;
                Save();
            }
        }
    }

     public bool isBoosterAllowed(int boosterNum)
	 {
         // Boosters 0, 1 and 2 check the same mine numbers as the fire, magnet and shield
         // properties. Any other number returns false.
         switch (boosterNum)
         {
             case 0:
                 return InGameSerializedSingleton<MineManager>.Instance.isMineUnlocked(InGameSerializedSingleton<MineManager>.Instance.getMineDataByNum(7));
             case 1:
                 return InGameSerializedSingleton<MineManager>.Instance.isMineUnlocked(InGameSerializedSingleton<MineManager>.Instance.getMineDataByNum(11));
             case 2:
                 return InGameSerializedSingleton<MineManager>.Instance.isMineUnlocked(InGameSerializedSingleton<MineManager>.Instance.getMineDataByNum(20));
         }
         return false;
	 }

     public bool canDailyRewards
     {
         get
         {
             // Daily rewards become available once lastStartedMine is at least 1.
             return InGameSerializedSingleton<MineManager>.Instance.lastStartedMine >= 1;
         }
     }

     public bool isSlotmachineAllowed
     {
         get
         {
             // Unlocks with the same mine as isMagnetUnlocked.
             return InGameSerializedSingleton<MineManager>.Instance.isMineUnlocked(InGameSerializedSingleton<MineManager>.Instance.getMineDataByNum(11));
         }
     }

    #region trophy
    // хуки анимаций 
    public bool anyBoosterUse
        { get{return myData.anyBoosterUse;}  set{ myData.anyBoosterUse = value;} }

    /// <summary>
    /// These three setters do not Save. The setters that follow save only when the value changes.
    /// </summary>
    public bool nearmissedBomb
        { get{ return myData.nearmissedBomb;}  set{ myData.nearmissedBomb = value;} }
     
    public bool anySuperdrill
        { get{return myData.anySuperdrill;} set{ myData.anySuperdrill = value;} }
    // флаги, чтобы не выполнять это много раз
    public bool craftedLegendary
    {  get{return myData.craftLegendary;}  set{if (myData.craftLegendary!=value){myData.craftLegendary = value; Save();} }}

    public bool craftHipster
    {  get{return myData.craftHipser;} set{ if (myData.craftHipser!=value){myData.craftHipser = value; Save();} }}

    public bool foundLegendary
    {  get{return myData.foundLegendary;}  set{if (myData.foundLegendary!=value){myData.foundLegendary = value; Save();} }}

    public bool anyImbueShowed
    {  get{return myData.anyImbueShowed;}  set{if (myData.anyImbueShowed!=value){myData.anyImbueShowed = value; Save();} }}

    public bool anyRepairShowed
    {  get{return myData.anyRepairShowed;}  set{if (myData.anyRepairShowed!=value){myData.anyRepairShowed = value; Save();} }}
    #endregion


     public override Type SerializeType
     {
         get { return typeof(TutorialData); }
     }

     /// <summary>
     /// The persistence layer reads and writes myData through this property.
     /// </summary>
     public override object SerializedObject
     {
         get
         {
             return myData;
         }

         set
         {
             // A null value starts from TutorialData's defaults.
             if (value == null)
                 myData = EmptySerializedObject as TutorialData;
             else
                 myData = value as TutorialData;
         }
     }


     /// <summary>
     /// Returns a new default instance on each read. The setter ignores its value.
     /// </summary>
     public override object EmptySerializedObject
     {
         get
         {
             return new TutorialData();
         }
         set
		{
		}
     }
    

    /// <summary>
    /// Plain public fields that are saved as a whole by the persistence layer.
    /// </summary>
    public class TutorialData
    {
        public int finishedMine;

        public bool haveMinerChoosed;
        public bool allowMissions;
        public bool drillTutorialShowed;

        public CraftingTutorialState craftingState;
        public bool waitForQuestFinished;
        public bool equipmentAllowed;

        public bool appRated;

        public int allMinesShowed;
        public int heroicReminderShowed;

        public bool anyImbueShowed;
        public bool anyRepairShowed;
        /// <summary>
        /// Bit flags for the booster unlock dialogs, as read by the isFireUnlocked,
        /// isShieldUnlocked and isMagnetUnlocked properties.
        /// </summary>
        public int seeBoosterUnlockedDialog;

        #region Equip minigame
        // ковыряние инвентаря
        public bool gearTutorialSended;
        public bool differentSlotClicked;
        public bool anyHelmetUsed;

        public bool experimentTutorialFullyFinished;
        public bool experimentScreenShowed;
        public bool experimentStarted;
        public bool experimentSpeedUp;
        public bool experimentCollected;
        public bool craftingStarted;
        public bool craftinfSpeedup;
        public bool craftingCollected;
        public bool pickAxeEquipped;
        #endregion

        #region trophies

        // хуки анимаций 
        public bool anyBoosterUse;
        public bool anySuperdrill;
        public bool nearmissedBomb;
        // флаги, чтобы не выполнять это много раз
        public bool craftLegendary;
        public bool craftHipser;
        public bool foundLegendary;
        #endregion

        public TutorialData()
        {
            // -1 means no mine is finished yet, so finishing mine number 0 counts as progress in
            // finishMine.
            finishedMine = -1;
            haveMinerChoosed = false;
            allowMissions = false;
            drillTutorialShowed = false;
            this.craftingState = CraftingTutorialState.notStarted;
            // Starts true, the opposite of equipmentAllowed. canBlickLetsDig depends on the two
            // flags differing.
            this.waitForQuestFinished = true;
            this.equipmentAllowed = false;
            this.appRated = false;
            this.allMinesShowed = 0;
			this.seeBoosterUnlockedDialog = 0;
            gearTutorialSended = differentSlotClicked  = anyHelmetUsed = false;
            experimentTutorialFullyFinished  = experimentScreenShowed  = experimentStarted = experimentSpeedUp  = experimentCollected  = craftingStarted  = craftinfSpeedup  = craftingCollected  = pickAxeEquipped = false;
            anyBoosterUse = anySuperdrill =nearmissedBomb = false;
            craftLegendary =craftHipser = foundLegendary = false;
            anyImbueShowed = anyRepairShowed = false;
            heroicReminderShowed = 0;
        }
    }  
}
