/*
 * Runs a fixed pool of work slots over real time. Each slot holds either an experiment, which is
 * an unknown recipe that teaches the recipe when collected, or a crafting job, which is a known
 * recipe that uses up ingredients and yields an equipment item. The slot list moves in and out of
 * storage through SerializedObject, and Save() is called after every state change. startExperiment
 * fills an empty slot, Update marks slots finished from UTC wall-clock time, and collectExperiment
 * pays out the result and empties the slot, with an Action raised at each step. speedUp and
 * finishAndShowSlot build on these steps, and pausing schedules a local notification for the slot
 * that finishes next.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ExperimentProgressManager : InGameSerializedSingleton<ExperimentProgressManager>
{
    public ExperimentProgressManager() { }

	/// <summary>
	/// Sizes only the default slot list; a loaded list keeps its own length, which is why every
	/// loop and bounds check uses experimentsSlots.Count.
	/// </summary>
	public const int MaxExperimenSlots = 3;
	

	/// <summary>
	/// Raised from Update with the slot index on the frame that slot becomes finished.
	/// </summary>
	public Action<int> someExperimentFinish;
	/// <summary>
	/// Raised with the slot index after the slot has been loaded and saved.
	/// </summary>
	public Action<int> someExperimentStart;
    /// <summary>
    /// Raised with the slot index after a finished slot has been collected, emptied and saved.
    /// </summary>
    public Action<int> someExperimentAccepted;

	public GuiSubScreenExperimentInProgress experimentResultScreen;
	public ExperimentScreen experimentScreen;

	/// <summary>
	/// Slot lifecycle: empty, then inProgress (startExperiment), then finished (updateProgress),
	/// then empty again (collectExperiment).
	/// </summary>
	public enum ExperimentState
	{
		empty = 0,
		inProgress,
		finished
	}

	/// <summary>
	/// The index in this list is the slot id taken by every public method; the list is assigned
	/// only by the SerializedObject setter, so that must run before any other member touches it.
	/// </summary>
	SerializableList<ExperimentData> experimentsSlots;

	public override Type SerializeType
	{
		get
		{
			return typeof(SerializableList<ExperimentData>);
		}
	}

	public override object EmptySerializedObject
	{
		get
		{
			// Builds a new list of MaxExperimenSlots empty slots on each read; the setter below
			// discards whatever is assigned.
			SerializableList<ExperimentData> sl = new SerializableList<ExperimentData>(MaxExperimenSlots);
			for (int i = 0; i < MaxExperimenSlots; i++)
			{
				sl.Add(new ExperimentData());
			}
			return sl;
		}
		set
		{
		}
	}

	public override object SerializedObject
	{
		get
		{
			return experimentsSlots;
		}
		set
		{
			// Null or wrongly typed stored data is replaced by the all-empty default list.
			if (value == null || !(value is SerializableList<ExperimentData>))
			{
				experimentsSlots = (SerializableList<ExperimentData>)EmptySerializedObject;
			}
			else
			{
				experimentsSlots = (SerializableList<ExperimentData>)value;
				for (int i = 0; i < experimentsSlots.Count; i++)
				{
					// A stored crafting slot that has no pre-built item gets one rebuilt from its
					// recipe result as a plain byCrafting item, so collecting it still yields
					// equipment.
					if (experimentsSlots[i] != null 
					    && experimentsSlots[i].state != ExperimentState.empty 
					    && !experimentsSlots[i].isExperiment
					    && experimentsSlots[i].equipmentResult == null)
					{						
						experimentsSlots[i].equipmentResult = new EquipmentItemData(experimentsSlots[i].recipe.result, EquipmentItemData.EquipmentGenerateType.byCrafting);
					}
				}
			}
		}
	}

	/// <summary>
	/// Update advances slots only in the inMenu state; because progress is computed from the stored
	/// start time, time spent inGame is still counted once the menu state returns.
	/// </summary>
	EnergyManagerWithBatteries.GameState gameState = EnergyManagerWithBatteries.GameState.inMenu;

	public void startMenu()
	{
		this.gameState = EnergyManagerWithBatteries.GameState.inMenu;
	}

	public void startGame()
	{
		this.gameState = EnergyManagerWithBatteries.GameState.inGame;
	}

	/// <summary>
	/// Returns null for an out-of-range index and also for an empty slot, so a non-null result is
	/// always a running or finished slot.
	/// </summary>
	public ExperimentData getExperimentData(int id)
	{
		if (id < 0 || id >= experimentsSlots.Count || experimentsSlots[id].state == ExperimentState.empty)
		{
			return null;
		}
		return experimentsSlots[id];
	}

	public bool inUse(int id)
	{
		if (id < 0 || id >= experimentsSlots.Count)
		{
			return false;
		}
		return experimentsSlots[id].state != ExperimentState.empty;
	}

	/// <summary>
	/// Returns the lowest empty index, or -1 when every slot is occupied.
	/// </summary>
	public int getFreeSlot()
	{
		for (int i = 0; i < experimentsSlots.Count; i++)
		{
			if (experimentsSlots[i].state == ExperimentState.empty)
			{
				return i;
			}
		}
		return -1;
	}

	public bool startExperiment(InventoryItemRecipe recipeToTry, int slot)
	{
		// Refuses IS_CRAP recipes, invalid slots and occupied slots before anything is spent.
		if (recipeToTry.RecipeGameState == InventoryItemRecipe.RECIPE_EXPERIMENTAL_STATE.IS_CRAP 
			|| slot < 0 || slot >= experimentsSlots.Count 
			|| experimentsSlots[slot].state != ExperimentState.empty)
		{
			return false;
		}
		bool refreshEquipment = false;
		bool firstCrafting = false;
		// A known recipe is crafted; ingredients are checked first so a failed start leaves both
		// inventory and slot untouched.
		if (recipeToTry.RecipeGameState == InventoryItemRecipe.RECIPE_EXPERIMENTAL_STATE.IS_KNOWN)
		{
			if (!recipeToTry.CanBeCrafted())
			{
				DialogGui.Instance.showMissingIngredients(recipeToTry);
				return false;
			}

			// Tutorial state is read before craftingStarted() is called, so it reflects the state
			// before this start.
			firstCrafting = TutorialProgressManager.Instance.craftTutorialState == TutorialProgressManager.CraftingTutorialState.experimentCollected;
			TutorialProgressManager.Instance.craftingStarted();

			refreshEquipment = refreshEquipment || !InventoryOfItems.Instance.Remove(recipeToTry.item1, recipeToTry.item1Count);
			// The Remove call comes first so the second ingredient is always removed; with the
			// flag first, a true flag would short-circuit the removal.
			refreshEquipment = !InventoryOfItems.Instance.Remove(recipeToTry.item2, recipeToTry.item2Count) || refreshEquipment;
			if (recipeToTry is InventoryItemSpecialRecipe)
			{
				InventoryItemSpecialRecipe recipe = recipeToTry as InventoryItemSpecialRecipe;
                // A special recipe with no third item charges crystals instead: the spend is
                // logged, recorded under "gear-spent", and then the diamonds are removed.
                if (recipe.item3 == null)
                {
                    SpecialInvetory.Instance.logSpendCrystals("special recipe part", recipe.item3Count);
                    SpecialInvetory.Instance.Add("gear-spent", recipe.item3Count, false);
                    SpecialInvetory.Instance.Remove(SpecialInvetory.Instance.DiamondItem, recipe.item3Count);
                }
                else if (recipe.item3.IsEquipment)
				{
					EquipmentInventory.Instance.Remove(recipe.item3 as InventoryItemEquipment, recipe.item3Count);
					refreshEquipment = true;
				}
				else
				{
					InventoryOfItems.Instance.Remove(recipe.item3, recipe.item3Count);
				}

			}
            // The equipment inventory is saved only when its contents may have changed, while the
            // item inventory is always saved.
            if (refreshEquipment)
            {
                EquipmentInventory.Instance.SaveImmediately();
            }
            InventoryOfItems.Instance.SaveImmediately();
            ParticlesPlayer.particlePlayer.playSound(craftSound);
        }
		else
		{
			// Any state other than IS_KNOWN or IS_CRAP runs as an experiment, which uses up
			// nothing.
			firstCrafting = TutorialProgressManager.Instance.craftTutorialState == TutorialProgressManager.CraftingTutorialState.alreadyStarted;
            TutorialProgressManager.Instance.experimentStarted();
            ParticlesPlayer.particlePlayer.playSound(experimentSound);
        }

        // load() switches the slot to inProgress and starts its clock; saving before the event
        // means listeners see persisted data.
        experimentsSlots[slot].load(recipeToTry, firstCrafting);
		Save();
        if (someExperimentStart != null)
        {
            someExperimentStart(slot);
        }
        return true;
	}

    /// <summary>
    /// Returns the result category as an int, -1 when the slot is invalid or not finished, or -2
    /// when a crafted item has no inventory room, in which case the slot stays finished so it can
    /// be collected later.
    /// </summary>
    public int collectExperiment(int id)
    {
        int res = -1;
        if (id < 0 || id >= experimentsSlots.Count || experimentsSlots[id].state != ExperimentState.finished)
        {
            Debug.LogError("Error collect experiment " + id);
            return res;
        }
        bool bestCraftingItem = true;

		List<string> existingRecipes = InventoryOfRecipes.Instance.GetAllOwnedItems();
		for (int i = 0; i < existingRecipes.Count && bestCraftingItem; i++)
		{
			InventoryItemRecipe checkingRecipe = ResourcesManager.Instance.getRecipeByName(existingRecipes[i]);
			if (checkingRecipe.result.Category == experimentsSlots[id].recipe.result.Category
			    && checkingRecipe.result.MagicModifier + checkingRecipe.result.HealthModifier > experimentsSlots[id].recipe.result.MagicModifier + experimentsSlots[id].recipe.result.HealthModifier)
			{
				bestCraftingItem = false;
			}
		}

		var invintoryEquipCat = EquipmentInventory.Instance.GetEquipmentInCategory(experimentsSlots[id].recipe.result.Category);
		for (int i = 0; i < invintoryEquipCat.Count && bestCraftingItem; i++)
		{
			EquipmentItemData checkingItemData = invintoryEquipCat[i];
			if (checkingItemData.baseItem.MagicModifier + checkingItemData.baseItem.HealthModifier > experimentsSlots[id].recipe.result.MagicModifier + experimentsSlots[id].recipe.result.HealthModifier)
			{
				bestCraftingItem = false;
			}
		}

        // An experiment pays out by adding its recipe to the known recipes.
        if (experimentsSlots[id].isExperiment)
        {
            InventoryOfRecipes.Instance.Add(experimentsSlots[id].recipeName, 1, true);
            TutorialProgressManager.Instance.experimentFinished();
        }
        else if (InventoryControler.Instance.canAdd())
        {
			// The item built when crafting started is used; if it is missing, a new one is made
			// from the base equipment of the same name.
			EquipmentItemData newItem = experimentsSlots[id].equipmentResult;
			if (newItem != null)
			{
				EquipmentInventory.Instance.Add(newItem);
			}
			else
			{
				newItem = EquipmentInventory.Instance.Add(ResourcesManager.Instance.getEquipmentByName(experimentsSlots[id].recipe.result.name), EquipmentItemData.EquipmentGenerateType.byCrafting);
			}
            if (newItem.isLegendary)
            {
                TutorialProgressManager.Instance.craftedLegendary = true;
                TrophyManager.Instance.checkTrophy(28);
            }
            if (newItem.baseItem.name == "Hipster swag")
            {
                TutorialProgressManager.Instance.craftHipster = true;
                TrophyManager.Instance.checkTrophy(35);
            }
            TutorialProgressManager.Instance.craftingCollected();
        }
        else
        {
            // Returns before the slot is reset or saved.
            return -2;
        }
		
        res = (int)experimentsSlots[id].recipe.result.Category;
		
		// Clearing equipmentResult stops a stale item from being restored by the SerializedObject
		// setter on the next load.
		experimentsSlots[id].state = ExperimentState.empty;
        experimentsSlots[id].equipmentResult = null;
        Save();
        if (someExperimentAccepted != null)
        {
            someExperimentAccepted(id);
        }
        return res;
    }

    /// <summary>
    /// Counts every finished slot; anyTimeShowed is not consulted.
    /// </summary>
    public int unseenSlots
    {
        get
        {
            int newSlots = 0;
            for (int i = 0; i < experimentsSlots.Count; i++)
            {
                if (experimentsSlots[i].state == ExperimentState.finished)
                {
                    newSlots++;
                }
            }
            return newSlots;
        }
    }

    public bool stillRun(int id)
    {
        if (id < 0 || id >= experimentsSlots.Count || experimentsSlots[id].state != ExperimentState.inProgress)
        {
            return false;
        }
        return true;
    }

    public bool speedUp(int id, Action<object> callback)
    {
        if (id < 0 || id >= experimentsSlots.Count || experimentsSlots[id].state != ExperimentState.inProgress)
        {
            Debug.LogError("Error collect experiment " + id);
            return false;
        }
        // Cost is based on the remaining seconds last computed by updateProgress.
        int cost = ExperimentProgressManager.Instance.getSpeedupCost(experimentsSlots[id].timeToFinish);
        if (SpecialInvetory.Instance.canPayCrystals(cost, true, callback, null))
        {
            if (experimentsSlots[id].isExperiment)
            {
                // Spending is logged and recorded only past the given tutorial stage, but the
                // diamonds below are removed in every case.
                if (TutorialProgressManager.Instance.craftTutorialState >= TutorialProgressManager.CraftingTutorialState.experimentCollected)
                {
                    SpecialInvetory.Instance.logSpendCrystals("speedup - experiment", cost);
                    SpecialInvetory.Instance.Add("speedup - experiment", cost, false);
                }
            }
            else
            {
                if (TutorialProgressManager.Instance.craftTutorialState >= TutorialProgressManager.CraftingTutorialState.craftingCollected)
                {
                    SpecialInvetory.Instance.logSpendCrystals("speedup - crafting", cost);
                    SpecialInvetory.Instance.Add("speedup - crafting", cost, false);
                }
            }
            SpecialInvetory.Instance.Remove(SpecialInvetory.Instance.DiamondItem, cost);
            if (experimentsSlots[id].isExperiment)
            {
                TutorialProgressManager.Instance.experimentSpeedup();
            }
            else
            {
                TutorialProgressManager.Instance.craftinfSpeedup();
            }
            // Moving the start time back ten years makes elapsed time far exceed any target, so
            // the next updateProgress marks the slot finished; calling Update here does that at
            // once only while in the inMenu state.
            experimentsSlots[id].startProgressTime = experimentsSlots[id].startProgressTime.AddYears(-10);
            // Records the crystals paid for this slot.
            experimentsSlots[id].speedup = cost;
            Save();
            Update();
            return true;
        }
        return false;
    }

    /// <summary>
    /// True when any occupied slot, running or finished, holds a recipe with the same ingredients
    /// as toTry.
    /// </summary>
    public bool experimenting(InventoryItemRecipe toTry)
    {
        for (int i = 0; i < experimentsSlots.Count; i++)
        {
            if (experimentsSlots[i].state != ExperimentState.empty 
                && experimentsSlots[i].recipe.HasSameIngredients(toTry))
            {
                return true;
            }
        }
        return false;
    }
    
    /// <summary>
    /// Only a finished slot can be marked seen; doing so also clears the crafting mark.
    /// </summary>
    public void setSeen(int id)
    {
        if (id >= 0 && id < experimentsSlots.Count && experimentsSlots[id].state == ExperimentState.finished)
        {
            experimentsSlots[id].anyTimeShowed = true;
            Save();
            FunSingleton<ExplanantionMarks>.Instance.craftingExplementionMark = false;
        }
    }
        

    /// <summary>
    /// Returns the first slot that is not in progress; while every earlier slot is running, it
    /// keeps the one with the smallest remaining time. Example: running slots with 30, 10 and 50
    /// seconds left give 1, and running then empty gives 1. An empty list gives 0.
    /// </summary>
    public int getFirstId()
    {
        int res = 0;
        float res_val = float.MaxValue;
        for (int i = 0; i < experimentsSlots.Count; i++)
        {
            if (experimentsSlots[i].state == ExperimentState.inProgress)
            {
                if (res_val > experimentsSlots[i].timeToFinish)
                {
                    res_val = experimentsSlots[i].timeToFinish;
                    res = i;
                }
            }
            else
            {
                return i;
            }
        }
        return res;
    }

    /// <summary>
    /// A request to start recipe in slot inSlot while that slot is still occupied; experiment
    /// decides whether the experiment screen's ingredient slots are cleared afterwards.
    /// </summary>
    public class NoSlotRecipeContent
    {
        public bool experiment;
        public InventoryItemRecipe recipe;
        public int inSlot;
    }

    /// <summary>
    /// Holds the last request so the callbacks below can retry it or show its dialog again.
    /// </summary>
    private NoSlotRecipeContent reAddObj;
    
    /// <summary>
    /// Given to InventoryControler.canAdd as the callback that retries the stored request.
    /// </summary>
    private void gainFreeSpace()
    {
        finishAndShowSlot(reAddObj);
    }

    /// <summary>
    /// Given to speedUp as the crystal-payment callback; it reopens the no-free-slots dialog for
    /// the stored request.
    /// </summary>
    private void speedUpGetCrystals(object o)
    {
        DialogGui.Instance.showNoSlotsAwailable(reAddObj.experiment, reAddObj.recipe, reAddObj.inSlot);
    }
	
    public void finishAndShowSlot(object sl)
    {
        Debug.Log("finish show");
        if (!(sl is NoSlotRecipeContent))
        {
            Debug.LogError("wrong parametr type");
            return;
        }
        NoSlotRecipeContent par = sl as NoSlotRecipeContent;
        int inSlot = par.inSlot;
        if (experimentResultScreen.IsShowed)
        {
            Debug.Log("error, experiment screen showed, but can't be!!!");
        }
        reAddObj = par;
        // The slot must be occupied, and && binds tighter than ||: a running slot goes ahead only
        // if speedUp succeeds, while a finished slot goes ahead at once.
        if (experimentsSlots[inSlot] != null && experimentsSlots[inSlot].state != ExperimentState.empty)
        {
            if (experimentsSlots[inSlot].state == ExperimentState.inProgress && speedUp(inSlot, speedUpGetCrystals)
                || experimentsSlots[inSlot].state == ExperimentState.finished)
            {
                // For an experiment, the result screen is shown before collecting, and the new
                // recipe is started in the slot that was just emptied.
                if (experimentsSlots[inSlot].isExperiment)
                {
                    this.experimentResultScreen.foundScreen.ShowWithParam(experimentsSlots[inSlot].recipe, false, experimentsSlots[inSlot].isFirst);
                    collectExperiment(inSlot);
                    if (startExperiment(par.recipe, inSlot))
                    {
                        if (experimentsSlots[inSlot].isExperiment)
                        {
                            experimentScreen.SwitchingContainer.SwitchToGui(experimentScreen.SwitchingContainer.ExperimentDetail, par.recipe, par.inSlot);
                        }
                        else
                        {
                            experimentScreen.SwitchingContainer.SwitchToGui(experimentScreen.SwitchingContainer.ExperimentDetail, par.recipe, par.inSlot, experimentsSlots[inSlot].equipmentResult);
                        }
                        experimentScreen.CraftingSlotsGui.reselect(par.inSlot);
                        ExperimentSwitchingContainer.Instance.tabs.switchToNum(inSlot + 2);
                        if (par.experiment)
                        {
                            this.experimentScreen.EmptySlots();
                        }
                    }
                }
                else if (InventoryControler.Instance.canAdd(false, this.gainFreeSpace))
                {
                    collectExperiment(inSlot);
                    startExperiment(par.recipe, inSlot);
                    if (par.experiment)
                    {
                        this.experimentScreen.EmptySlots();
                    }
                    ExperimentSwitchingContainer.Instance.tabs.switchToNum(inSlot + 2);
					experimentScreen.SwitchingContainer.SwitchToGui(experimentScreen.SwitchingContainer.ExperimentDetail, experimentsSlots[inSlot].recipe, inSlot);
                }
                FunSingleton<ExplanantionMarks>.Instance.craftingExplementionMark = false;
            }
        }
        else
        {
            Debug.LogError("try load experiment to full slot, but slot is empty");
        }
    }

    /// <summary>
    /// After base setup, any occupied slot whose recipe name no longer resolves is reset to empty,
    /// so later code can dereference recipe without checking it.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        for (int i = 0; i < experimentsSlots.Count; i++)
        {
            if (experimentsSlots[i].state != ExperimentState.empty && experimentsSlots[i].recipe == null)
            {
                experimentsSlots[i].state = ExperimentState.empty;
            }
        }
    }

    #region checkOnEndProgress

    const float baseMult = 0.99919f;
    const float expMult = -0.2047f;

    /// <summary>
    /// Under 0.2 seconds the cost is free; otherwise t = minutes and cost = ceil(baseMult * t^(1 +
    /// expMult)), which is about t^0.7953. Example: 60 s gives t = 1, then 0.99919, so 1; 3600 s
    /// gives t = 60, about 25.93, so 26.
    /// </summary>
    public int getSpeedupCost(float time)
    {
        if (time < 0.2f)
        {
            return 0;
        }
        float t = time / 60;
        int res = Mathf.CeilToInt(Mathf.Pow(t, expMult) * baseMult * t);
        if (res < 1)
        {
            res = 1;
        }
        return res;
    }

    /// <summary>
    /// Per-slot state; the private fields are caches and derived values refreshed by the recipe
    /// getter and by updateProgress.
    /// </summary>
    public class ExperimentData
    {
        public ExperimentState state;
        public DateTime startProgressTime;
        public bool isExperiment;
        public string recipeName;
        public EquipmentItemData equipmentResult;
        public bool anyTimeShowed;
        public bool isFirst;
        public bool isBestStart;
        public int speedup;

        private InventoryItemRecipe recipeProgress;
        private float fract;
        private float missingTime;

		/// <summary>
		/// A value of -1 means not yet known; updateProgress then fills it from the recipe.
		/// </summary>
		public float targetTime = -1;

        public ExperimentData()
        {
            state = ExperimentState.empty;
            fract = 0;
            // -1 until the first updateProgress call computes the remaining seconds.
            missingTime = -1;
        }

        /// <summary>
        /// Resolved by name on first use and then cached.
        /// </summary>
        public InventoryItemRecipe recipe
        {
            get
            {

                if (recipeProgress == null)
                {
                    recipeProgress = ResourcesManager.Instance.getRecipeByName(this.recipeName);
                }
                return recipeProgress;
            }
        }

        public float CompleteFract
        {
            get
            {
                return fract;
            }
        }

        public float timeToFinish
        {
            get
            {
                return missingTime;
            }
        }

        /// <summary>
        /// Name, kind and duration come from the game recipe, but a crafting item is built from
        /// recipeLoaded's result. isBestStart ends up false if any owned recipe or owned equipment
        /// in the same category has a higher MagicModifier plus HealthModifier. Example: a result
        /// sum of 5 against an owned recipe with 7 gives false.
        /// </summary>
        public void load(InventoryItemRecipe recipeLoaded, bool first)
        {
            isFirst = first;
            anyTimeShowed = false;
            InventoryItemRecipe recipe = recipeLoaded.AsGameRecipe;
            fract = 0;
            this.isExperiment = recipe.RecipeGameState == InventoryItemRecipe.RECIPE_EXPERIMENTAL_STATE.IS_UNKNOWN;
            recipeName = recipe.name;
            state = ExperimentState.inProgress;
            startProgressTime = DateTime.UtcNow;
            recipeProgress = recipe;
			targetTime = isExperiment ? recipe.ExperimentTime : recipe.CraftingTimeSeconds;
            missingTime = targetTime;
            if (!isExperiment)
            {
                equipmentResult = new EquipmentItemData(recipeLoaded.result, first ? EquipmentItemData.EquipmentGenerateType.byFirstCrafting : EquipmentItemData.EquipmentGenerateType.byCrafting);
            }
            else
            {
                equipmentResult = null;
            }
            speedup = 0;

			isBestStart = true;
			List<string> existingRecipes = InventoryOfRecipes.Instance.GetAllOwnedItems();
			for (int i = 0; i < existingRecipes.Count && isBestStart; i++)
			{
				InventoryItemRecipe checkingRecipe = ResourcesManager.Instance.getRecipeByName(existingRecipes[i]);
				if (checkingRecipe.result.Category == recipe.result.Category
				    && checkingRecipe.result.MagicModifier + checkingRecipe.result.HealthModifier > recipe.result.MagicModifier + recipe.result.HealthModifier)
				{
					isBestStart = false;
				}
			}
			
			var invintoryEquipCat = EquipmentInventory.Instance.GetEquipmentInCategory(recipe.result.Category);
			for (int i = 0; i < invintoryEquipCat.Count && isBestStart; i++)
			{
				EquipmentItemData checkingItemData = invintoryEquipCat[i];
				if (checkingItemData.baseItem.MagicModifier + checkingItemData.baseItem.HealthModifier > recipe.result.MagicModifier + recipe.result.HealthModifier)
				{
					isBestStart = false;
				}
			}
        }

        /// <summary>
        /// Returns true only on the call that switches the slot from inProgress to finished.
        /// Example: with a 120 s target, 60 s elapsed gives fract 0.5 and 60 s left; 130 s gives
        /// fract 1, finished, and 0 left. Exactly 120 s does not finish yet because the test is
        /// strictly greater than.
        /// </summary>
        public bool updateProgress(DateTime now)
        {
            if (state == ExperimentState.empty)
            {
                return false;
            }
            if (state == ExperimentState.finished)
            {
                missingTime = 0;
                fract = 1;
                return false;
            }
            bool res = false;
			float dif = (float)(now - startProgressTime).TotalSeconds;
			if (targetTime < 0)
			{
				targetTime = isExperiment ? recipe.ExperimentTime : recipe.CraftingTimeSeconds;
			}
			fract = dif / targetTime;
            if (fract > 1)
            {
                fract = 1;
                state = ExperimentState.finished;
                res = true;
            }
            missingTime = targetTime - dif;
            if (missingTime < 0)
            {
                missingTime = 0;
            }
            return res;
        }
    };

    /// <summary>
    /// Sound plays only after the first completed pass, so slots found already finished on the
    /// first menu-state frame raise events without a sound.
    /// </summary>
    void Update()
    {
        if (gameState == EnergyManagerWithBatteries.GameState.inMenu)
        {
            DateTime now = DateTime.UtcNow;
			
            for (int i = 0; i < experimentsSlots.Count; i++)
            {
				if (experimentsSlots[i].updateProgress(now))
				{
					if (someExperimentFinish != null)
					    someExperimentFinish(i);
					FunSingleton<ExplanantionMarks>.Instance.craftingExplementionMark = true;
					if (anyUpdated)
						ParticlesPlayer.particlePlayer.playSound(finishSound, 0.75f);
				}
            }
            anyUpdated = true;
        }
    }

	public AudioClip craftSound;
	public AudioClip experimentSound;
	public AudioClip finishSound;

	/// <summary>
	/// Stays false until the first inMenu Update finishes its loop.
	/// </summary>
	bool anyUpdated = false;
    #endregion

    #region quitNotifications
    /// <summary>
    /// On pause, picks the running slot with the smallest positive remaining time, as last computed
    /// by updateProgress, and schedules one localized notification. The parameter key tells whether
    /// it is an experiment or crafting.
    /// </summary>
    public void HandleApplicationPause(bool pause)
    {
        if (pause)
        {
            ExperimentData newestSlot = null;
            for (int i = 0; i < experimentsSlots.Count; i++)
            {
                ExperimentData ed = experimentsSlots[i];
                if (ed.state == ExperimentState.inProgress && ed.timeToFinish > 0)
                {
                    if (newestSlot == null)
                    {
                        newestSlot = ed;
                    }
                    else
                    {
                        if (ed.timeToFinish < newestSlot.timeToFinish)
                        {
                            newestSlot = ed;
                        }
                    }
                }
            }
            if (newestSlot != null)
            {
                Dictionary<string, string> param = new Dictionary<string, string>();
                param.Add(newestSlot.isExperiment ? "experiment" : "crafting", "1");
                NotificationsManager.Instance.setLocalNotification(newestSlot.timeToFinish, newestSlot.isExperiment ? string.Format(Language.Get("EXPERIMENT_FINISH_NOTIFICATION"), Language.Get(newestSlot.recipe.item1.IngameName), Language.Get(newestSlot.recipe.item2.IngameName)) : string.Format(Language.Get("CRAFTING_FINISH_NOTIFICATION"), Language.Get(newestSlot.recipe.result.IngameName)), 
                                                            Language.Get(newestSlot.isExperiment ? "EXPERIMENT_FINISH_NOTIFICATION_android_title" : "CRAFTING_FINISH_NOTIFICATION_android_title"), newestSlot.isExperiment ? string.Format(Language.Get("EXPERIMENT_FINISH_NOTIFICATION_android_description"), Language.Get(newestSlot.recipe.item1.IngameName), Language.Get(newestSlot.recipe.item2.IngameName)) : 
                                                            string.Format(Language.Get("CRAFTING_FINISH_NOTIFICATION_android_description"), Language.Get(newestSlot.recipe.result.IngameName)), param);
            }
        }
    }

    /// <summary>
    /// Quitting schedules the same notification as pausing.
    /// </summary>
    public void HandleQuit()
    {
        HandleApplicationPause(true);
    }

    #endregion
}
