/*
 * Singleton that runs each dig from start to end. PrepareStart pushes equipment effects and the
 * selected mine's data into the miner, energy, gem, size and recipe managers. StartGame then
 * checks energy, saves, reports analytics and switches to the HUD, and resetMine and
 * prepareFlawless chain those two calls. When the miner's death particles disappear, EndDig
 * records success or failure, broadcasts OnGameEnd, saves, and may show a gear or skip-mine hint
 * before continueShow opens the next results screen. EndGame commits or discards the session
 * inventories.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

internal class GameController : FunSingleton<GameController>
{
    public event Action GameStarted;
    public float SceneWidth = 20;
    public float SceneHeight = 25;
    public Vector3 StartCenterPosition;
    public Generator GeneratorItemsStyle2;
    public bool paused = false;
    public List<string> availableSpecialRecipes;
    public TutorialGameController tutorialControler;
    public bool isInGame = false;
    /// <summary>
    /// Records whether the tap checker was active when pausing, so that unpausing restores only
    /// that state.
    /// </summary>
    private bool lastActivate;
    public CircleShadow circleShadow;
    public RecipeObject generatedRecipe;

    /// <summary>
    /// Holds the main menu name and an optional submenu, which menuString joins.
    /// </summary>
    private string lastShowMenu = string.Empty;
    private string subMenu = string.Empty;

    protected override void Awake()
    {
        base.Awake();

    }

    /// <summary>
    /// Converts the left scene edge into generation space: with StartCenterPosition.x 0, SceneWidth
    /// 20, offset 0 and scale 2, it returns -5.
    /// </summary>
    public float GetLeftBoundX()
    {
        return (StartCenterPosition.x - SceneWidth*0.5f - FunSingleton<SizeManagerForGeneratig>.Instance.myOffset) / FunSingleton<SizeManagerForGeneratig>.Instance.myScale;
    }

    /// <summary>
    /// Mirror of GetLeftBoundX; the same numbers give 5.
    /// </summary>
    public float GetRightBoundX()
    {
        return (StartCenterPosition.x + SceneWidth * 0.5f - FunSingleton<SizeManagerForGeneratig>.Instance.myOffset) / FunSingleton<SizeManagerForGeneratig>.Instance.myScale;
    }

    public override void Init()
    {
        Application.targetFrameRate = 60;
        // EndDig runs when the miner raises this event after its particles disappear.
        Miner.Instance.MinerKilledAfterParticlesDissapeared += EndDig;
    }

    protected override void Start()
    {
        base.Start();
        // A negative finished-mine count sends the player straight into mine 1 as a tutorial dig
        // without spending energy. Otherwise, saved end-of-game progress is restored instead.
        if (TutorialProgressManager.Instance.getFinishedMine < 0)
        {
            MineManager.Instance.forceSetSelectedMine(MineManager.Instance.getMineDataByNum(1));
            MineManager.Instance.setDatasBySelectedMine(false);
            Miner.Instance.setBoosters(false, false, false);
            PrepareStart(false);
            StartGame(true,false);
            TutorialProgressManager.Instance.allowMissions = true;
        }
        else
        {
            EndGameProgressManager.Instance.presetSavedData();
        }
    }

    public void setPause(bool pause)
    {
        // Acts only when the state changes, so repeated calls do not overwrite lastActivate;
        // paused is still assigned below in every case.
        if (pause != paused)
        {
            Time.timeScale = pause ? 0 : 1;

            if (pause)
            {
                // Remembers the activation state before disabling input and clearing queued
                // swipes.
                lastActivate = Miner.Instance.MinerTapChecker.isActivated;
                Miner.Instance.MinerTapChecker.Deactivate();
                Miner.Instance.MinerTapChecker.swipeDirs.Clear();
                Miner.Instance.fromNearMiss = float.MaxValue;
            }
            else
            {
                // Input comes back only if it was active when the game was paused.
                if (lastActivate)
                {
                    Miner.Instance.MinerTapChecker.Activate();
                }
            }
        }
        paused = pause;
    }

    public void PrepareStart(bool flawless)
    {
        // Unpauses first so that Time.timeScale is 1 before the dig is set up.
        setPause(false);

        // Equipment effects set the immunities in Enemy's static table keyed by enemy name, the
        // obstacle replacement chance, the energy multipliers and regeneration for this dig.
        ItemsEffects ef = EquipmentInventory.Instance.getUpdatedItemsEffect();

        Enemy.isImuneThisDig["spider"] = ef.wormAndSpiderImunity;
        Enemy.isImuneThisDig["worm"] = ef.wormAndSpiderImunity;
        Enemy.isImuneThisDig["spiderNet"] = ef.spiderWebImunity;
        Enemy.replaceChance = ef.replaceObstacles;

        EnergyManagerWithBatteries.Instance.poisonStreangeMultiplayer = ef.poisonStreange;
        EnergyManagerWithBatteries.Instance.fireStreangeMultiplayer = ef.fireStreange;
        EnergyManagerWithBatteries.Instance.regeneration = ef.regenerationStreange;

        Miner.Instance.canSmallFree = false;

        // Uses a base of three gems, shifted by at most one: manaToGainDiff 5 gives 4, and -3
        // gives 2.
        int gemsToSpawn = 3 + Mathf.Clamp(ef.manaToGainDiff, -1, 1);
        if (gemsToSpawn <= 1)
            gemsToSpawn = 1;
        GemSetManager.Instance.GemsToCollect = gemsToSpawn;
        GemSetManager.Instance.magicDisplayer.gamePreset(gemsToSpawn);

        MineManager.Instance.digPreset(flawless);

        DataForMine currentMine = MineManager.Instance.selectedMineData;

        // The UpUpUp flag is shared by the miner and the depth controller; EndMineLine reads it
        // from the miner to flip itself.
        bool isUpUpUp = currentMine.mineSpecial == DataForMine.MineType.UpUpUp;

        Miner.Instance.isUpUpUp = isUpUpUp;
        DepthController.Instance.isUpUpUp = isUpUpUp;

        // Speed mode never applies to flawless runs.
        if (currentMine.mineSpecial == DataForMine.MineType.Speed && !flawless)
        {
            Miner.Instance.isSpeed = true;
        }
        else
        {
            Miner.Instance.isSpeed = false;
        }

        //items
        Miner.Instance.liveTime = currentMine.mineTime;

        //size 
        if(flawless)
            FunSingleton<SizeManagerForGeneratig>.Instance.prepareStartGame(MinesInstanceManager.Instance.flawlessMine.baseLineCoun);
        else
            FunSingleton<SizeManagerForGeneratig>.Instance.prepareStartGame(currentMine.baseLineCoun);


        // Flawless runs register no collectable items.
        if (!flawless)
        {
            //added items to collect
            currentMine.registerAllItems();
        }
        //miner speed
        AttributeManager.Instance.setMinerAttributesForStartGame();
        MinerSpeedData speedData = new MinerSpeedData(currentMine, MineManager.Instance.isHeroic);

        EquipmentItemData pickaxe = EquipmentInventory.Instance.GetEquippedItem(EquipmentInventory.CATEGORIES.PICKAXE);

        Miner.Instance.drillAllowed = true;

        // magicTime and usedDrillDuration below are computed after TurnMinerOn, using the miner's
        // drillingDuration as it stands at that point.
        Miner.Instance.TurnMinerOn(speedData, ef);
        

        Miner.Instance.magicTime = AttributeManager.Instance.getMagicDuration(currentMine.baseMagicDuration);
        // Example: drillingDuration 4 and drillMultiplay 1.5 give 6.
        Miner.Instance.usedDrillDuration = Miner.Instance.drillingDuration * currentMine.drillMultiplay;
        //shadow
        circleShadow.setByDatas(currentMine);

        // Clears the already-generated set before the loop below refills it from this mine's
        // special recipes.
        InventoryOfRecipes.Instance.clearAlreadyGenerated();

        if(TutorialProgressManager.Instance.equipmentAllowed)
        { 
            TutorialProgressManager.Instance.waitForQuestFinished = false;
        }

        // Listeners receive OnPrepareStart with the flawless flag before the special recipes and
        // recipe probability are set.
        ToolsGameObject.BroadcastAll("OnPrepareStart", flawless);

        // The list is reused between digs, and recipeGainetInGame removes entries as they are
        // taken.
        if (availableSpecialRecipes == null)
            availableSpecialRecipes = new List<string>();
        else
            availableSpecialRecipes.Clear();

        for (int i = 0; i < currentMine.specialRecipesAvailable.Count; i++)
        {
            // Each recipe that can still be generated is offered and immediately marked as
            // generated.
            if(InventoryOfRecipes.Instance.canGenerate(currentMine.specialRecipesAvailable[i]))
            {
                availableSpecialRecipes.Add(currentMine.specialRecipesAvailable[i]);
                InventoryOfRecipes.Instance.addAlreadyGenerated(currentMine.specialRecipesAvailable[i]);
            }
        }
        RecipeObject.generatedProbabilityD = currentMine.specialRecipeProbability;
        // Probabilities below 1, including 0, are replaced with int.MaxValue.
        if (RecipeObject.generatedProbabilityD < 1)
        {
            RecipeObject.generatedProbabilityD = int.MaxValue;
        }

        generatedRecipe.MaxActiveObjects = 1;

        // OnPregenerate is sent last, once every value above is in place.
        ToolsGameObject.BroadcastAll("OnPregenerate", null);
    }

    public void recipeGainetInGame(string recipeName)
    {
        availableSpecialRecipes.Remove(recipeName);
    }

    public void StartGame(bool tutorial,bool useEnergy, bool flawless=false)
    {
        // Starts only if energy allows it, for tutorial digs, or when useEnergy is false;
        // otherwise it just logs a message.
        if (EnergyManagerWithBatteries.Instance.canStart() || tutorial || !useEnergy)
        {
            TutorialProgressManager.Instance.startMine();
            // Flawless runs skip the save here. Further down they also skip the menu change, the
            // OnGameStart broadcast and the tutorial, and lock the miner's mouth in the good state
            // instead.
            if (!flawless)
            {
                InGameSerializedObject.SaveObjects(false);
            }

            // Reports the level start, plus named events for mine indices 3 and 4.
            EgameStart.uploadLevel(MineManager.Instance.selectedMineData.mineIndex, EgameStart.GAMESTATE.START);

            if (MineManager.Instance.selectedMineData.mineIndex == 3)
            {
                EgameStart.uploadEvent("mission3_start");
            }
            if (MineManager.Instance.selectedMineData.mineIndex == 4)
            {
                EgameStart.uploadEvent("mission4_start");
            }

            isInGame = true;

            Miner.Instance.DigStarted();
            ScreenGuiContainer.Instance.SwitchToGui(ScreenGuiContainer.Instance.HudInstance);
            EnergyManagerWithBatteries.Instance.startGame(useEnergy);
            // Tutorial digs clear isFlawless after the energy manager has started.
            if (tutorial)
            {
                EnergyManagerWithBatteries.Instance.isFlawless = false;
            }

            if (!flawless)
            {
                setMenu("in game",true);
                ToolsGameObject.BroadcastAll("OnGameStart", null);

                // Mine index 3 gets the gear tutorial. Other mines pass their index and total dig
                // count to the mine-start tutorial check.
                if(MineManager.Instance.selectedMineData.mineIndex == 3)
                    TutorialProgressManager.Instance.trySendGearTutorial();
                else
                {
                    int mineIndex = MineManager.Instance.selectedMineData.mineIndex;
                    int mineDigs = MineManager.Instance.totaliDiggedInMine(MineManager.Instance.selectedMineName);
                    TutorialProgressManager.Instance.trySendMineStartInTutorial(mineIndex, mineDigs);
                }
                
                tutorialControler.startTutorial();
            }
            else
            {
                Miner.Instance.mouth.lockInState(MinerMouthInGame.MouthState.good);
            }
        }
        else
        {
            Debug.Log("not enough energy");
        }
    }

    /// <summary>
    /// Restarts the selected mine with boosters off and heroic mode kept, without spending energy.
    /// The restart counts as a tutorial only while getFinishedMine is negative.
    /// </summary>
    public void resetMine()
    {
        ToolsGameObject.BroadcastAll("OnClearGame", null);
        MineManager.Instance.setDatasBySelectedMine(MineManager.Instance.isHeroic);
        Miner.Instance.setBoosters(false, false, false);
        FunSingleton<GameController>.Instance.PrepareStart(false);
        FunSingleton<GameController>.Instance.StartGame(TutorialProgressManager.Instance.getFinishedMine < 0,false);
    }

    /// <summary>
    /// Runs the same chain for the flawless mine data, then clears isFlawless after StartGame.
    /// </summary>
    public void prepareFlawless()
    {
        ToolsGameObject.BroadcastAll("OnClearGame", null);
        MineManager.Instance.setDataByFlawlessMine();
        Miner.Instance.setBoosters(false, false, false);
        FunSingleton<GameController>.Instance.PrepareStart(true);
        FunSingleton<GameController>.Instance.StartGame(TutorialProgressManager.Instance.getFinishedMine < 0,false,true);
        EnergyManagerWithBatteries.Instance.isFlawless = false;
    }

    public void setMenu(string menuName,bool isMain = true)
    {
        // Choosing a main menu drops any submenu, while choosing a submenu keeps the main name.
        if (isMain)
        {
            subMenu = string.Empty;
            lastShowMenu = menuName;
        }
        else
            subMenu = menuName;
    }

    public string menuString()
    {
        // For example, setMenu("in game") makes this return "in game " with a trailing space.
        return lastShowMenu + " " + subMenu;
    }

    /// <summary>
    /// Forwards pause and resume to the managers. On pause it also saves with true, lets
    /// notifications handle quitting, and restarts the digBeforeExit count.
    /// </summary>
    private void OnApplicationPause(bool pause)
    {
        EnergyManagerWithBatteries.Instance.HandleApplicationPause(pause);
        ExperimentProgressManager.Instance.HandleApplicationPause(pause);
        ExplanantionMarks.Instance.HandleApplicationPause(pause);
        Settings.Instance.HandleApplicationPause(pause);
        if (pause)
        {
            InGameSerializedObject.SaveObjects(true);
            NotificationsManager.Instance.HandleQuit();
            digBeforeExit = 0;
        }
    }

    /// <summary>
    /// Counts digs since the app was last paused.
    /// </summary>
    int digBeforeExit=0;

    /// <summary>
    /// Counts failed digs not yet answered by a hint; it is reset on success and when the gear
    /// hints run.
    /// </summary>
    int dieInRowCheck = 0;
    /// <summary>
    /// Consecutive fails in dieMine, counted only while that mine has no stars and its next mine's
    /// lock type is not mineQuestAndStars.
    /// </summary>
    int dieInSameMine = 0;
    DataForMine dieMine = null;

    /// <summary>
    /// Total digs ended; nothing in this class resets it.
    /// </summary>
    public int digPerformed = 0;

    private void EndDig()
    {
        // Marks the dig as over first, then stops in-game sounds and wears down equipment.
        isInGame = false;
        ObjectPoolsManager.Instance.ingameSoundObject.clearAllSounds();
        EquipmentInventory.Instance.removeDurability();
        // Completing mine index 3 tops plastic and wood up to two each: a bag holding 1 wood gets
        // 1 more, and one holding 0 gets 2.
        if (MineManager.Instance.selectedMineData.mineIndex == 3 && MineManager.Instance.isNowComplete)
        {
            int count;
            count = InventoryOfItems.Instance.GetAmountInSessionBag("plastic");
            if (count < 2)
            {
                InventoryOfItems.Instance.AddSession("plastic", 2 - count);
            }
            count = InventoryOfItems.Instance.GetAmountInSessionBag("wood");
            if (count < 2)
            {
                InventoryOfItems.Instance.AddSession("wood", 2 - count);
            }
        }

        if(GemSetManager.Instance.magicUsedInDig > 0)
        {
            TutorialProgressManager.Instance.anySuperdrill = true;
        }

        Miner.Instance.gameObject.SetActive(false);
        // A dig counts as finished when the mine is complete, when fewer than 3 mines are
        // finished, or for PerTime mines; anything else is a fail.
        if (MineManager.Instance.isNowComplete || TutorialProgressManager.Instance.getFinishedMine < 3
            || MineManager.Instance.selectedMineData.mineLimitedType == DataForMine.MineLimitType.PerTime
            )
        {
            //finished
            EgameStart.uploadLevel(MineManager.Instance.selectedMineData.mineIndex, EgameStart.GAMESTATE.FINISH);

            if(MineManager.Instance.selectedMineData.mineIndex == 0)
            {
                EgameStart.uploadEvent("mission1_finish");
            }
            if (MineManager.Instance.selectedMineData.mineIndex == 1)
            {
                EgameStart.uploadEvent("mission2_finish");
            }
            if (MineManager.Instance.selectedMineData.mineIndex == 3)
            {
                EgameStart.uploadEvent("mission3_finish");
            }
            if (MineManager.Instance.selectedMineData.mineIndex == 4)
            {
                EgameStart.uploadEvent("mission4_finish");
            }

            // Success clears all failure tracking.
            dieInRowCheck = 0;
            dieInSameMine = 0;
            dieMine = null;
        }
        else
        {
            EgameStart.uploadLevel(MineManager.Instance.selectedMineData.mineIndex, EgameStart.GAMESTATE.FAIL);
            dieInRowCheck++;
            // Same-mine tracking applies only to a mine with no stars.
            if (MineManager.Instance.starsForMine(MineManager.Instance.selectedMineData.name) < 1)
            {
                //on first star check if this is mine to skip this
                DataForMine nextMineData = MineManager.Instance.getnextMine(MineManager.Instance.selectedMineData);
                if (nextMineData != null)
                {
                    if(nextMineData.lockType != DataForMine.LockType.mineQuestAndStars)
                    {
                        //can ignore, because this is not auto complete mine
                        if (dieMine == MineManager.Instance.selectedMineData)
                        {
                            dieInSameMine++;
                        }
                        else
                        {
                            dieInSameMine = 1;
                            dieMine = MineManager.Instance.selectedMineData;
                        }
                    }
                }
            }
        }
        digPerformed++;
        digBeforeExit++;

        ToolsGameObject.BroadcastAll("OnGameEnd", null);
        // Heroic completion adds twice SessionCoins to the session coin item.
        if(MineManager.Instance.isHeroic && MineManager.Instance.isNowComplete)
        {
            SpecialInvetory.Instance.AddSession(SpecialInvetory.Instance.CoinItem, SpecialInvetory.Instance.SessionCoins*2);
        }
        EndGameProgressManager.Instance.digEnded();

        GameSaver.UpdateIcoudCheckObject();

        // The save happens only after the OnGameEnd listeners and digEnded have run.
        InGameSerializedObject.SaveObjects(false);

        // Two fails in a row in the same mine show the skip-mine hint, with continueShow as its
        // callback, and reset that tracking.
        if (dieInSameMine >= 2)
        {
            DialogGui.Instance.showWithMineDialog(Language.Get("hint_gear_title"), Language.Get("HINT_MINE_SKIP"), Language.Get("OK"), continueShow, null, null, null, MinemapSetter.mineSpriteNames[0], string.Empty, -1, 2);

            dieMine = null;
            dieInSameMine = 0;

        }
        else if (dieInRowCheck >= 1)
        {
            // Reached after a fail. Each step below either shows one dialog and returns, or raises
            // helths and falls through to the next step. Level limits are compared with
            // LevelManager.CurrentLevel.
            int mineIndex = LevelManager.Instance.CurrentLevel;
            dieInRowCheck = 0;

            // Best known health per category, indexed by casting 0 to 5 to CATEGORIES; later steps
            // only suggest items above these values.
            int[] helths = new int[6];

            for (int i = 0; i < 6; i++)
            {
                EquipmentItemData eq = EquipmentInventory.Instance.GetEquippedItem((EquipmentInventory.CATEGORIES)i);
                if (eq == null)
                {
                    // Falls back to the last destroyed item in the category, so an empty slot can
                    // still set the baseline.
                    eq = EquipmentInventory.Instance.getAlredyDestroyedInCategory((EquipmentInventory.CATEGORIES)i);
                }
                List<EquipmentItemData> eqs = EquipmentInventory.Instance.GetEquipmentInCategory((EquipmentInventory.CATEGORIES)i);
                EquipmentItemData better = null;
                int currentMax = 0;
                if (eq != null)
                {
                    currentMax = eq.HealthModifier;
                }
                // The baseline is stored before the scan, so helths keeps the current item's value
                // even when a better item is found.
                helths[i] = currentMax;
                for (int j = 0; j < eqs.Count; j++)
                {
                    // Candidates are items in this category whose LevelLimit is within the level
                    // and whose market state is not OnMarket.
                    if (eqs[j].LevelLimit <= mineIndex && eqs[j].onMarket != EquipmentItemData.MarketState.OnMarket)
                    {
                        int hNow = eqs[j].HealthModifier;
                        if (hNow > currentMax)
                        {
                            currentMax = hNow;
                            better = eqs[j];
                        }
                    }
                }
                // The first category, in index order, that has a better item shows the equip hint
                // and ends EndDig.
                if (better != null)
                {
                    DialogGui.Instance.showStruglingtypeOne(Language.Get("hint_gear_title"), Language.Get("hint_strugling_text"),
                            string.Format(Language.Get("hint_gear_equip"), better.IngameName), Language.Get("hint_increase_health"), Language.Get("OK"), better.SpriteName,
                            EquipmentInventory.spriteScale[(int)better.Category] * 1.5f, continueShow);
                    return;
                }
            }

            for (int i = 0; i < 3; i++)
            {
                ExperimentProgressManager.ExperimentData data = ExperimentProgressManager.Instance.getExperimentData(i);
                if (data != null)
                {
                    // Non-experiment slots only raise the baseline, so their results are not
                    // suggested by the steps that follow.
                    if (!data.isExperiment)
                    {
                        InventoryItemRecipe r = data.recipe;
                        if (r.result.LevelLimit <= mineIndex && helths[(int)r.result.Category] < r.result.HealthModifier)
                        {
                             helths[(int)r.result.Category] = r.result.HealthModifier;
                        }
                    }
                }
            }

            List<string> recipes = InventoryOfRecipes.Instance.GetAllOwnedItems();
            InventoryItemRecipe[] allR = new InventoryItemRecipe[6];
            // Owned recipes that beat the baseline are kept per category; a later recipe replaces
            // an earlier one only if it is healthier still.
            for (int i = 0; i < recipes.Count; i++)
            {
                InventoryItemRecipe r = ResourcesManager.Instance.getRecipeByName(recipes[i]);
                if (r.result.LevelLimit <= mineIndex && helths[(int)r.result.Category] < r.result.HealthModifier)
                {
                    allR[(int)r.result.Category] = r;
                    helths[(int)r.result.Category] = r.result.HealthModifier;
                }
            }

            // The lowest category index with a craftable upgrade shows the craft hint.
            for (int i = 0; i < allR.Length; i++)
            {
                if (allR[i] != null)
                {
                    DialogGui.Instance.showStruglingtypeOne(Language.Get("hint_gear_title"), Language.Get("hint_strugling_text"),
                        string.Format(Language.Get("hint_gear_craft"), Language.Get(allR[i].result.IngameName)), Language.Get("hint_increase_health"), Language.Get("OK"), allR[i].result.SpriteName,
                        EquipmentInventory.spriteScale[(int)allR[i].result.Category] * 1.5f, continueShow);
                    return; 
                }
            }

            for (int i = 0; i < 3; i++)
            {
                ExperimentProgressManager.ExperimentData data = ExperimentProgressManager.Instance.getExperimentData(i);
                if (data != null)
                {
                    // Experiment slots also raise the baseline before the experiment suggestion.
                    if (data.isExperiment)
                    {
                        InventoryItemRecipe r = data.recipe;
                        if (r.result.LevelLimit <= mineIndex && helths[(int)r.result.Category] < r.result.HealthModifier)
                        {
                            helths[(int)r.result.Category] = r.result.HealthModifier;
                        }
                    }
                }
            }

            // Suggests experimenting with a non-special recipe that is not yet owned, fits the
            // level, beats the baseline, and has both ingredients in stock; the first match in
            // enumeration order wins.
            foreach (InventoryItemRecipe r in ResourcesManager.Instance.recipes.Values)
            {
                if (r as InventoryItemSpecialRecipe == null)
                {
                    if (r.result.LevelLimit <= mineIndex && helths[(int)r.result.Category] < r.result.HealthModifier)
                    {
                        if (InventoryOfItems.Instance.GetAmount(r.item1.name) > 0 && InventoryOfItems.Instance.GetAmount(r.item2.name) > 0)
                        {
                            if (!recipes.Contains(r.name))
                            {
                                DialogGui.Instance.showStruglingTwo(Language.Get("hint_gear_title"), Language.Get("hint_strugling_text"), string.Format(Language.Get("hint_gear_health_experiment"),
                                     Language.Get(r.item1.IngameName),
                                     Language.Get(r.item2.IngameName)),
                                     r.item1.SpriteName, r.item2.SpriteName,  Language.Get("OK"), continueShow);

                                return;
                            }
                        }
                    }
                }
            }

            // No suggestion was found, so it goes straight to the next screen.
            continueShow(null);
        }
        else
        {
            continueShow(null);
        }
    }

    /// <summary>
    /// Callback for every hint dialog and for the direct path. It shows recipe discoveries first,
    /// then the chest decision, and otherwise the stats screen.
    /// </summary>
    private void continueShow(object obj)
    {
        List<string> items = InventoryOfRecipes.Instance.GetSessionTakenItems();
        if (items.Count > 0)
        {
            ScreenGuiContainer.Instance.GuiScreen_TreasureChestItemFoundInstance.showFoundRecipes(items, 0);
            ScreenGuiContainer.Instance.SwitchToGui(ScreenGuiContainer.Instance.GuiScreen_TreasureChestItemFoundInstance);
        }
        else if (TreasureChestManager.Instance.WasTreasureChestTaken)
        {
            ScreenGuiContainer.Instance.SwitchToGui(ScreenGuiContainer.Instance.GuiScreen_TreasureChestDecisionInstance, 0);
        }
        else
        {
            ScreenGuiContainer.Instance.SwitchToGui(ScreenGuiContainer.Instance.StatsScreenInstance);
        }
    }

    /// <summary>
    /// Commits the dig's session results: bonus coins, special items, recipes and max-taken counts.
    /// Dug items are kept only if the mine allows it, and are otherwise discarded.
    /// </summary>
    public void EndGame()
    {
        MineManager.Instance.saveBonusCoins();
        if (SpecialInvetory.Instance.haveCoinDoubler)
        {
            // Adding the session coin count again doubles it.
            SpecialInvetory.Instance.AddSessionNoCheck(SpecialInvetory.Instance.CoinItem, SpecialInvetory.Instance.GetAmountInSessionBag(SpecialInvetory.Instance.CoinItem));
        }
        SpecialInvetory.Instance.SaveSession();
        if (MineManager.Instance.canSaveDiggedItems)
        {
            InventoryOfItems.Instance.SaveSession();
        }
        else
        {
            InventoryOfItems.Instance.ResetSession();
        }
        InventoryOfRecipes.Instance.SaveSession();
        InventoryOfMaxTakenItems.Instance.updateBySession();
        // Listeners clear the scene, then the static laser pairing lists are emptied.
        ToolsGameObject.BroadcastAll("OnClearGame", null);

        LaserStart.unusedLaserEnds.Clear();
        LaserEnd.unusedStarts.Clear();
    }
}
