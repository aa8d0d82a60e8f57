/*
 * Drives the main menu hub by wiring the menu buttons to subscreen switches in its switchable
 * container, gating each switch on tutorial progress and asking before a click leaves the crafting
 * tutorial. ShowStarted picks the opening subscreen, refreshes the badge marks and subscribes them
 * to their change events, then starts server syncs and offer checks. HideStarted removes the same
 * subscriptions, so the two must stay paired. Events from saving, clans and offers only set
 * pending fields here. Update runs only while the hub is shown and handles those pending items in
 * priority order, one branch per frame, once no other dialog, reward screen or mission animation
 * is in the way.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;
using System;

/// <summary>
/// Implements IDialog, so the dialog manager registers it in ShowFinished and unregisters it in
/// HideStarted, and DoClose is its close handling.
/// </summary>
public class EndScreen : GuiRoot, IDialog
{
    /// <summary>
    /// Clicking it runs letsDigButtonClick, which plays the selected mine when the map is up and
    /// opens the map otherwise.
    /// </summary>
    public GameObject DigMoreButton;
    /// <summary>
    /// Click targets for the menu buttons. Awake attaches a UIEventListener click handler to each
    /// collider's game object, so all of them must be assigned before Awake.
    /// </summary>
    public Collider CraftingButtonCollider;
    public Collider MarketButtonCollider;
    public Collider InventoryButtonCollider;
    public Collider MissionsButtonCollider;
    public Collider MineMapButtonCollider;
    public Collider ClanScreenButtonCollider;
    public Collider ShopButtonCollider;

    /// <summary>
    /// ShowStarted calls showInMenu on it every time the hub appears.
    /// </summary>
    public TutorialGameController tutorialLayer;

    /// <summary>
    /// Hosts the subscreens, and all navigation here goes through its SwitchToGui.
    /// </summary>
    public EndScreenMainContainer MainScreenSwitchableContainer;
    /// <summary>
    /// Bottom panel. Each navigation sets both its visibility and its button state: shown, all
    /// hidden, or near hidden.
    /// </summary>
    public DownPannel BottomAnchorGui;

    /// <summary>
    /// Main crafting badge. toExperiment and unseenRecipes are its sub-badges for the second and
    /// third values of craftingBadgeNum.
    /// </summary>
    public ShowHideItem craftingExplanationMark;
    public ShowHideItem toExperiment;
    public ShowHideItem unseenRecipes;

    public ShowHideItem equipmentExplanationMark;
    
    public ShowHideItem clanExplanationMark;

    public ShowHideItem inventoryExplanationMark;
    
    /// <summary>
    /// Its value from the previous showMapExplanationMark call is kept in lastMapExplanationmark,
    /// so the first argument to show is true only on a change from false to true.
    /// </summary>
    public ShowHideItem mapExplanationMark;
    bool lastMapExplanationmark;

    /// <summary>
    /// Opened by Update when the server reports a claimable daily reward. While it is showing,
    /// Update stops before any other dialog.
    /// </summary>
    public DailyRewardsScreen dailyRewardScreen;

    /// <summary>
    /// Crafting badge triple seen on the last call. The -100 start values make the first comparison
    /// count as a change.
    /// </summary>
    Tuple<int, int, int> lastExperimentData = new Tuple<int, int, int>(-100, -100, -100);

    /// <summary>
    /// Last badge counts seen. The -2 start lets the first nonzero count register as a change.
    /// </summary>
    int lastInventoryNum = -2;
    int lastClanNum = -2;

    public void showCraftingExplanationMark(bool show)
    {
        // The badge number is Value2 plus Value3, but -1 whenever Value1 is positive. Example: (0,
        // 2, 1) gives 3, and (1, 2, 1) gives -1.
        var craftingExp = (FunSingleton<ExplanantionMarks>.Instance.craftingBadgeNum);
        var craftingExpMark = craftingExp.Value2 + craftingExp.Value3;
        if(craftingExp.Value1 > 0)
            craftingExpMark = -1;
        // A delayed show is wanted only when the triple changed since the last call and the
        // crafting subscreen is not already open.
        var showWithDelay = (craftingExp.Value1 != lastExperimentData.Value1 || craftingExp.Value2 != lastExperimentData.Value2 || craftingExp.Value3 != lastExperimentData.Value3) && !MainScreenSwitchableContainer.GuiSubscreen_Crafting.IsShowed;

        // Stored field by field into the existing tuple for the next comparison.
        lastExperimentData.Value1 = craftingExp.Value1;
        lastExperimentData.Value2 = craftingExp.Value2;
        lastExperimentData.Value3 = craftingExp.Value3;

        if (craftingExpMark != 0)
        {
            // The mark is hidden first in two cases. One is when showInProgres is set and either
            // the triple changed or the number is -1. The other is when the number is -1 and show
            // was requested. The same condition sets the first argument of show and makes its
            // third argument 0.5 instead of 0.
            if ((showInProgres && (showWithDelay || craftingExpMark == -1)) || (craftingExpMark == -1 && show))
                craftingExplanationMark.hide();
            craftingExplanationMark.show(show || (showInProgres && (showWithDelay || craftingExpMark == -1)), craftingExpMark, showInProgres && (showWithDelay || craftingExpMark == -1) ? 0.5f : 0);

            // The sub-badges always get false as their first argument and carry the separate
            // counts. For (0, 2, 1), toExperiment shows 2 and unseenRecipes shows 1.
            if (craftingExp.Value2 > 0)
                toExperiment.show(false, craftingExp.Value2);
            else
                toExperiment.hide();

            if (craftingExp.Value3 > 0)
                unseenRecipes.show(false, craftingExp.Value3);
            else
                unseenRecipes.hide();
        }
        else
        {
            // A number of zero means nothing to report, so all three marks are hidden.
            craftingExplanationMark.hide();
            toExperiment.hide();
            unseenRecipes.hide();
        }
    }

    /// <summary>
    /// Called once on each show and then on every mapChange event while the hub is shown.
    /// </summary>
    public void showMapExplanationMark()
    {
        var mapExp = FunSingleton<ExplanantionMarks>.Instance.mineMapExplanationMark;
        if (mapExp)
        {
            // First argument is true only on a change from false to true while no screen show is
            // in progress.
            mapExplanationMark.show(!lastMapExplanationmark && !showInProgres);
        }
        else
        {
            mapExplanationMark.hide();
        }
        lastMapExplanationmark = mapExp;
    }

    public void showInventoryExplanationMark()
    {
        // Count from ExplanantionMarks. Zero hides the mark, and any other value is shown as the
        // number.
        var invExp = FunSingleton<ExplanantionMarks>.Instance.inventoryExplementionMark;
        if (invExp != 0)
        {
            // First argument is true only when the count changed since the last call and no screen
            // show is in progress.
            inventoryExplanationMark.show(invExp != lastInventoryNum && !showInProgres, invExp);
        }
        else
        {
            inventoryExplanationMark.hide();
        }

        lastInventoryNum = invExp;
    }

    public void showClanExplanationMark()
    {
        // Pending clan invitation count, handled the same way as the inventory count.
        var clanExp = FunSingleton<ExplanantionMarks>.Instance.invitationNum;
        if (clanExp != 0)
        {
            clanExplanationMark.show(clanExp != lastClanNum && !showInProgres, clanExp);
        }
        else
        {
            clanExplanationMark.hide();
        }
        lastClanNum = clanExp;
    }

    /// <summary>
    /// show is false when called from ShowStarted, and afterward it is whatever the equipmentChange
    /// event passes.
    /// </summary>
    public void showEquipmentExplanationMark(bool show)
    {
        var eqExp = FunSingleton<ExplanantionMarks>.Instance.equipmentBadgeNum;
        // Element 6 of equipmentBadgeNum drives the hub mark. The whole array is then passed to
        // the equipment screen, which is expected to be the first static sub-GUI of the inventory
        // subscreen.
        if (eqExp[6] != 0)
        {
            equipmentExplanationMark.show(!showInProgres && show, eqExp[6]);
        }
        else
        {
            equipmentExplanationMark.hide();
        }
        (MainScreenSwitchableContainer.GuiSubscreen_Inventory.StaticSubGuis[0] as EquipmentSwitchingContainer).MainEquipmentScreen.updatebadges(eqExp);
    }

    /// <summary>
    /// Market button click handler, which forwards no extra parameter.
    /// </summary>
    public void showMarket(GameObject go)
    {
        showMarketWithParam(go, null);
    }

    /// <summary>
    /// go is the clicked button, or null when the method is re-entered after the player confirmed
    /// leaving the crafting tutorial. A null go skips both the tutorial prompt and the filter
    /// preset.
    /// </summary>
    public void showMarketWithParam(GameObject go, object obj)
    {
        if (InGameSerializedSingleton<TutorialProgressManager>.Instance.marketAllowed)
        {
            if (go != null && InGameSerializedSingleton<TutorialProgressManager>.Instance.craftingTutorialInProgress)
            {
                showLeaveCraftingTutorial(showMarket);
                return;
            }
            // The clicked button's tag picks the market filter through
            // RecipeFilter.getFilterNumFromTag.
            if (go != null)
                MainScreenSwitchableContainer.GuiSubscreen_Market.marketFilter.numToSet = RecipeFilter.getFilterNumFromTag(go.tag);
            // obj is forwarded to the market subscreen as its parameter.
            MainScreenSwitchableContainer.SwitchToGui(MainScreenSwitchableContainer.GuiSubscreen_Market, obj);
            BottomAnchorGui.Show();
            BottomAnchorGui.setButtonShowed();
        }
        else
        {
            DialogGui.Instance.showTextAndOneButtons(Language.Get("tutorial_locked"), false,
                Language.Get("tutorial_locked_content"), Language.Get("OK"), false, null, null);
        }
    }

    /// <summary>
    /// param goes to the crafting subscreen. The crafting button passes -1.
    /// </summary>
    public void showCraftingWithParams(int param)
    {
        MainScreenSwitchableContainer.SwitchToGui(MainScreenSwitchableContainer.GuiSubscreen_Crafting, param);
    }

    /// <summary>
    /// Kind of newer cloud data waiting to be offered, where 0 means none. The number is appended
    /// to the iCloud_message_ key to pick the prompt text.
    /// </summary>
    int newerDataFromCloud;

    /// <summary>
    /// Handler for GameSaver.newerDataLoaded. If the hub is hidden, the value waits until the next
    /// ShowStarted calls tryNewerData.
    /// </summary>
    void newerDataLoaded(int type)
    {
        newerDataFromCloud = type;
        if (IsShowed)
        {
            tryNewerData();
            SaveManager.Instance.TryUseCloudData();
        }
    }

    /// <summary>
    /// Shows the prompt once per pending value, then resets it to 0 so later shows do not repeat
    /// it.
    /// </summary>
    void tryNewerData()
    {
        if (newerDataFromCloud != 0)
        {
            DialogGui.Instance.showTextAndTwoBIGButtons(Language.Get("iCloud_Title"), Language.Get("iCloud_message_" + newerDataFromCloud), Language.Get("iCloud_useLocal"), Language.Get("iCloud_reload_from_server"),
                (o) =>
                {
                    // Button labelled by iCloud_useLocal: it sets GameSaver's save flags and calls
                    // setToRewrite.
                    GameSaver.saveOnlyToLocal = false;
                    GameSaver.useIcloud = true;
                    GameSaver.setToRewrite();
                },
                null,
                (o) =>
                {
                    // Button labelled by iCloud_reload_from_server: it sets forcediCloud and
                    // reloads scene index 0.
                    GameSaver.forcediCloud = true;
                    Application.LoadLevel(0);
                },
                null);

            newerDataFromCloud = 0;
        }
    }

    protected override void Awake()
    {
        base.Awake();

        newerDataFromCloud = 0;
        // This static GameSaver event is subscribed in Awake, so the handler stays attached while
        // the hub is hidden too.
        GameSaver.newerDataLoaded += newerDataLoaded;

        // Registers this hub with ScreenGuiContainer as its main screen instance.
        ScreenGuiContainer.Instance.MainScreenInstance = this;

        // Crafting opens only when the tutorial allows it, otherwise a locked notice appears.
        // Unlike the other buttons, this click asks no crafting tutorial question.
        UIEventListener.Get(CraftingButtonCollider.gameObject).onClick += (o) =>
        {
            if (InGameSerializedSingleton<TutorialProgressManager>.Instance.craftingAllowed)
            {
                showCraftingWithParams(-1);
            }
            else
            {
                DialogGui.Instance.showTextAndOneButtons(Language.Get("tutorial_locked"), false,
                Language.Get("tutorial_locked_content"), Language.Get("OK"), false, null, null);
            }
        };

        // showMarket fits the click delegate directly, receiving the clicked object as go.
        UIEventListener.Get(MarketButtonCollider.gameObject).onClick += showMarket;

        UIEventListener.Get(InventoryButtonCollider.gameObject).onClick += inventoryButtonClicked;

        UIEventListener.Get(MissionsButtonCollider.gameObject).onClick += missionButtonClicked;

        UIEventListener.Get(ShopButtonCollider.gameObject).onClick += shopButtonClicked;

        // Clan screen access is gated by clanAllowed, and showClans additionally needs the player
        // to be online.
        UIEventListener.Get(ClanScreenButtonCollider.gameObject).onClick += (o) =>
        {
            if (InGameSerializedSingleton<TutorialProgressManager>.Instance.clanAllowed)
                showClans();
            else
            {
                DialogGui.Instance.showTextAndOneButtons(Language.Get("tutorial_locked"), false,
                    Language.Get("UNFINISHED"), Language.Get("OK"), false, null, null);
            }
        };
        UIEventListener.Get(MineMapButtonCollider.gameObject).onClick += mineMapButtonClicked;

        UIEventListener.Get(DigMoreButton).onClick += letsDigButtonClick;

        // Leaderboard data only raises a flag here. Update shows the result dialog on a later
        // frame.
        InGameSerializedSingleton<ClanManager>.Instance.onLastClanLeaderboardDataLoaded += tryShowLDBresult;

        // Offers that load while the hub is hidden or covered are kept pending by
        // loadedSpecialOffer.
        InGameSerializedSingleton<SpecialOfferManager>.Instance.anyDataLoaded += loadedSpecialOffer;

        // These two checks run with true here, and with false from Update after each show or
        // resume.
        InGameSerializedSingleton<TutorialProgressManager>.Instance.checkSpecialOfferInApp(1, true);
        InGameSerializedSingleton<TutorialProgressManager>.Instance.checkSpecialOfferInApp(3, true);
    }

    /// <summary>
    /// Set when an offer arrived but could not be displayed. Update retries loadedSpecialOffer
    /// every frame until it succeeds.
    /// </summary>
    bool needShowSpecialOffer;
    /// <summary>
    /// Set on every show and resume. Update then runs the in-app and limited offer checks once and
    /// clears it.
    /// </summary>
    bool needCheckSpecialOffers;

    /// <summary>
    /// Displays offers only while the hub is shown and neither DialogGui nor BigDialog is open.
    /// </summary>
    void loadedSpecialOffer()
    {
        if (IsShowed && !DialogGui.Instance.IsShowed && !BigDialog.instance.IsShowed)
        {
            needShowSpecialOffer = false;
            InGameSerializedSingleton<SpecialOfferManager>.Instance.tryDisplay();
        }
        else
        {
            needShowSpecialOffer = true;
        }
    }

    /// <summary>
    /// Asks before leaving the crafting tutorial. On continue, cb runs with null, so the handler
    /// re-enters and skips this question. Cancel gets no callback.
    /// </summary>
    void showLeaveCraftingTutorial(Action<GameObject> cb)
    {
        DialogGui.Instance.showTextAndTwoButtons(
            Language.Get("warning"),
            Language.Get("tutorial_20"),
            Language.Get("CONTINUE"),
            Language.Get("Cancel"),
            (o) =>
            {
                cb(null);
            }
        );

    }

    /// <summary>
    /// Ignored if the map is already open, or if the game is waiting for a quest while the missions
    /// subscreen is still updating.
    /// </summary>
    void mineMapButtonClicked(GameObject go)
    {
        if (MainScreenSwitchableContainer.GuiSubscreen_MineMap.IsShowed)
            return;
        if (InGameSerializedSingleton<TutorialProgressManager>.Instance.waitForQuestFinished && MainScreenSwitchableContainer.GuiSubscreen_Missions.isMissionUpdating)
            return;
        if (go != null && InGameSerializedSingleton<TutorialProgressManager>.Instance.craftingTutorialInProgress)
        {
            showLeaveCraftingTutorial(mineMapButtonClicked);
            return;
        }
        // The bottom panel is shown before the switch, and its button state is left unchanged.
        BottomAnchorGui.Show();
        MainScreenSwitchableContainer.SwitchToGui(MainScreenSwitchableContainer.GuiSubscreen_MineMap);
    }

    /// <summary>
    /// Sends a Click_Shop event and opens the in-app shop on its Chests tab. No tutorial gating
    /// applies.
    /// </summary>
    void shopButtonClicked(GameObject go)
    {
        EgameStart.uploadEvent("Click_Shop");
        ScreenGuiContainer.Instance.inappShop.showShop(ShopControler.ShopType.Chests, null);
    }

    /// <summary>
    /// Checks run in a fixed order: already open, missions locked, then the crafting tutorial
    /// prompt.
    /// </summary>
    void missionButtonClicked(GameObject go)
    {
        if (MainScreenSwitchableContainer.GuiSubscreen_Missions.IsShowed)
            return;

        if (!InGameSerializedSingleton<TutorialProgressManager>.Instance.allowMissions)
        {
            DialogGui.Instance.showTextAndOneButtons(Language.Get("tutorial_locked"), false,
                Language.Get("tutorial_locked_content"), Language.Get("OK"), false, null, null);
            return;
        }
        if (go != null && InGameSerializedSingleton<TutorialProgressManager>.Instance.craftingTutorialInProgress)
        {
            showLeaveCraftingTutorial(missionButtonClicked);
            return;
        }
        MainScreenSwitchableContainer.SwitchToGui(MainScreenSwitchableContainer.GuiSubscreen_Missions);
        BottomAnchorGui.Show();

        // While waiting for a quest with at least one mine finished, the bottom buttons are all
        // hidden. Otherwise they are shown.
        if (InGameSerializedSingleton<TutorialProgressManager>.Instance.waitForQuestFinished && InGameSerializedSingleton<TutorialProgressManager>.Instance.getFinishedMine > 0)
        {
            BottomAnchorGui.setButtonAllHiden();
        }
        else
        {
            BottomAnchorGui.setButtonShowed();
        }
    }

    /// <summary>
    /// Gated by equipmentAllowed. Once the inventory is open, the bottom buttons are hidden
    /// whenever waitForQuestFinished is set, without the finished mine condition used for missions.
    /// </summary>
    void inventoryButtonClicked(GameObject go)
    {
        if (MainScreenSwitchableContainer.GuiSubscreen_Inventory.IsShowed)
            return;
        if (InGameSerializedSingleton<TutorialProgressManager>.Instance.equipmentAllowed)
        {
            if (go != null && InGameSerializedSingleton<TutorialProgressManager>.Instance.craftingTutorialInProgress)
            {
                showLeaveCraftingTutorial(inventoryButtonClicked);
                return;
            }
            MainScreenSwitchableContainer.SwitchToGui(MainScreenSwitchableContainer.GuiSubscreen_Inventory);
            BottomAnchorGui.Show();
            if (InGameSerializedSingleton<TutorialProgressManager>.Instance.waitForQuestFinished)
            {
                BottomAnchorGui.setButtonAllHiden();
            }
            else
            {
                BottomAnchorGui.setButtonShowed();
            }
        }
        else
        {
            DialogGui.Instance.showTextAndOneButtons(Language.Get("tutorial_locked"), false,
                Language.Get("tutorial_locked_content"), Language.Get("OK"), false, null, null);
        }

    }



    /// <summary>
    /// With the map open, this acts as the play button: it starts the selected mine and realigns
    /// the map. Elsewhere it opens the map with the same guards as mineMapButtonClicked, minus the
    /// already-open check.
    /// </summary>
    void letsDigButtonClick(GameObject go)
    {
        if (MainScreenSwitchableContainer.GuiSubscreen_MineMap.IsShowed)
        {
            InGameSerializedSingleton<MineManager>.Instance.tryPlayMine();
            (MainScreenSwitchableContainer.GuiSubscreen_MineMap.StaticSubGuis[0] as MinemapSetter).alignToSelected(false);
        }
        else
        {
            if (InGameSerializedSingleton<TutorialProgressManager>.Instance.waitForQuestFinished && MainScreenSwitchableContainer.GuiSubscreen_Missions.isMissionUpdating)
                return;
            if (go != null && InGameSerializedSingleton<TutorialProgressManager>.Instance.craftingTutorialInProgress)
            {
                showLeaveCraftingTutorial(letsDigButtonClick);
                return;
            }
            BottomAnchorGui.Show();
            MainScreenSwitchableContainer.SwitchToGui(MainScreenSwitchableContainer.GuiSubscreen_MineMap);
        }
    }

    /// <summary>
    /// param is passed on to the clan screen: showClanAndInvite sends 1 and the create handlers
    /// send 2. Offline players get BigDialog's clan offline notice instead.
    /// </summary>
    public void showClans(params object[] param)
    {
        if (InGameSerializedSingleton<OnlineFeatures>.Instance.isOnline)
        {
            // The clan screen runs with the bottom panel and all its buttons hidden.
            BottomAnchorGui.setButtonAllHiden();
            BottomAnchorGui.Hide();
            MainScreenSwitchableContainer.SwitchToGui(MainScreenSwitchableContainer.clanScreen, param);
        }
        else
        {
            BigDialog.instance.showClanButOffline();
        }
    }

    /// <summary>
    /// Once hiding ends, resets the blinking dig button tween if one was started.
    /// </summary>
    public override void HideFinished()
    {
        base.HideFinished();
        if (letsDigButtonTween != null)
            letsDigButtonTween.setBeforStartAndDisable();
    }

    /// <summary>
    /// Removes the five badge handlers that ShowStarted adds. Without this, every show would add a
    /// duplicate handler and the hidden hub would keep reacting to badge changes.
    /// </summary>
    public override void HideStarted()
    {
        FunSingleton<GuiManager>.Instance.dialogManager.RegisterHide(this);
        base.HideStarted();
        MainScreenSwitchableContainer.clanScreen.inviteScreen.menuHide();
        BottomAnchorGui.Hide();
        BottomAnchorGui.setButtonNearHiden();

        FunSingleton<ExplanantionMarks>.Instance.craftingChange -= showCraftingExplanationMark;
        FunSingleton<ExplanantionMarks>.Instance.equipmentChange -= showEquipmentExplanationMark;
        FunSingleton<ExplanantionMarks>.Instance.invitationChanged -= showClanExplanationMark;
        FunSingleton<ExplanantionMarks>.Instance.inventoryChanged -= showInventoryExplanationMark;
        FunSingleton<ExplanantionMarks>.Instance.mapChange -= showMapExplanationMark;
    }

    /// <summary>
    /// Registers with the dialog manager only after the show ends, whereas HideStarted unregisters
    /// at the start of hiding.
    /// </summary>
    public override void ShowFinished()
    {
        base.ShowFinished();
        FunSingleton<GuiManager>.Instance.dialogManager.RegisterOpen(this);
    }

    /// <summary>
    /// On the mine map this asks whether to quit. On any other subscreen it returns to the map by
    /// calling letsDigButtonClick with null, which skips the crafting tutorial prompt.
    /// </summary>
    public void DoClose()
    {

        if (MainScreenSwitchableContainer.CurrentDisplayedInstance == MainScreenSwitchableContainer.GuiSubscreen_MineMap)
        {
            DialogGui.Instance.showTextAndTwoButtons(Language.Get("quit_title"), Language.Get("quit_message"),
              Language.Get("Quit"), Language.Get("Cancel"), (o) =>
                           {
                               // Quit order: the managers' HandleQuit calls, then
                               // SaveObjects(true), then notifications, and the game exits last.
                               EnergyManagerWithBatteries.Instance.HandleQuit();

                               InGameSerializedSingleton<ExperimentProgressManager>.Instance.HandleQuit();
                               InGameSerializedSingleton<Settings>.Instance.HandleQuit();
                               InGameSerializedObject.SaveObjects(true);
                               NotificationsManager.Instance.HandleQuit();
                               EgameStart.Instance.exitGame();
                           }, null, null, null, (go) =>
                                     {
                                     }, null, (go) =>
                                     {
                                     }, null);
        }
        else
        {
            letsDigButtonClick(null);
        }
        
    }

    /// <summary>
    /// Runs each time the hub opens, in this order: state checks, badge subscriptions, choice of
    /// the opening subscreen, then server sync and downloads.
    /// </summary>
    public override void ShowStarted()
    {
        MainScreenSwitchableContainer.clanScreen.inviteScreen.menuShow();
        FunSingleton<ShopControler>.Instance.canRefillVideo();
        InGameSerializedSingleton<spinnMachine>.Instance.checkDate();
        // Makes the next shown Update run the offer checks once.
        needCheckSpecialOffers = true;

        // Trophy ids are passed to checkTrophy exactly as listed.
        FunSingleton<TrophyManager>.Instance.checkTrophy(new int[] { 45, 44, 42, 41, 40, 39, 38, 37, 36, 35, 34, 31, 29, 28, 27, 8, 7, 6 });

        // Login and clan reminders appear only after at least one dig.
        if (FunSingleton<GameController>.Instance.digPerformed > 0)
        {
            onlineAndClanCheck();
        }

        ScreenGuiContainer.Instance.setTopholder(ScreenGuiContainer.TopHolderState.visibleWithMain);
        base.ShowStarted();
        BottomAnchorGui.Show();

        // Each badge is refreshed once and then subscribed to its change event. HideStarted
        // removes the same handlers.
        showCraftingExplanationMark(true);
        FunSingleton<ExplanantionMarks>.Instance.craftingChange += showCraftingExplanationMark;
        showEquipmentExplanationMark(false);
        FunSingleton<ExplanantionMarks>.Instance.equipmentChange += showEquipmentExplanationMark;
        showClanExplanationMark();
        FunSingleton<ExplanantionMarks>.Instance.invitationChanged += showClanExplanationMark;
        showInventoryExplanationMark();
        FunSingleton<ExplanantionMarks>.Instance.inventoryChanged += showInventoryExplanationMark;
        showMapExplanationMark();
        FunSingleton<ExplanantionMarks>.Instance.mapChange += showMapExplanationMark;

        // With no mine parameter and no mission screen needed, the map should open with a null
        // mine, so showMinemapAndMine is turned on here.
        if (!showMinemapAndMine && !MissionManager.Instance.needShowMissionScreen())
        {
            mineToShow = null;
            showMinemapAndMine = true;
        }


        // mineToShow is null unless LoadParameters received a DataForMine.
        if (showMinemapAndMine)
        {
            MainScreenSwitchableContainer.Show();
            MainScreenSwitchableContainer.SwitchToGui(MainScreenSwitchableContainer.GuiSubscreen_MineMap, mineToShow);
        }
        else if (InGameSerializedSingleton<TutorialProgressManager>.Instance.getFinishedMine < 1)
        {
            // Before the first finished mine, the map opens with parameter 1 unless some mission
            // has progress newer than its last completed fraction or is already complete. Example:
            // completeFract 0.5 against lastCompletedFract 0.5 keeps all true, while 0.7 against
            // 0.5 sets it false.
            var missions = MissionManager.Instance.getMissions();
            bool all = true;
            for (int i = 0; i < missions.Count && all; ++i)
            {
                if (missions[i].completeFract > missions[i].lastCompletedFract || missions[i].completeFract >= 1)
                {
                    all = false;
                }
            }

            // With no mission progress to report, the map opens with 1. Otherwise no switch
            // happens and only the bottom buttons are shown.
            if (all)
            {
                MainScreenSwitchableContainer.Show();
                MainScreenSwitchableContainer.SwitchToGui(MainScreenSwitchableContainer.GuiSubscreen_MineMap, 1);
            }
            else
            {
                BottomAnchorGui.setButtonShowed();
            }
        }
        else if (InGameSerializedSingleton<TutorialProgressManager>.Instance.waitForQuestFinished)
        {
            // While waiting for a quest after the first finished mine, all bottom buttons stay
            // hidden.
            BottomAnchorGui.setButtonAllHiden();
        }
        else
        {
            BottomAnchorGui.setButtonShowed();
        }
        // Cleared so that a later show without parameters decides afresh.
        showMinemapAndMine = false;

        // Asks the server for offers, then tries to display any that are ready.
        InGameSerializedSingleton<SpecialOfferManager>.Instance.checkOffersOnServer();
        InGameSerializedSingleton<SpecialOfferManager>.Instance.tryDisplay();


        // Cloud data that arrived while the hub was hidden is offered now.
        tryNewerData();
        SaveManager.Instance.TryUseCloudData();

        tryCheckAndSync();

        tutorialLayer.showInMenu();

        InGameSerializedSingleton<OnlineFeatures>.Instance.checkGifts(false);

        // HD images 0 and 1 download only when more than five mines are finished, HD is possible,
        // one of them is not in use, and the device is on a local area network. At most one
        // download starts per show: image 0 first, then image 1.
        if(InGameSerializedSingleton<TutorialProgressManager>.Instance.getFinishedMine > 5)
        {
            if(ResourcesPreparer.canHD)
            {
                if(!ResourcesManager.Instance.isHdInUse(0) || !ResourcesManager.Instance.isHdInUse(1))
                {
                    if(Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
                    {
                        if(!ResourcesManager.Instance.isDownloaded(0))
                        {
                            ResourcesManager.Instance.startDownloadImage(0);
                        }
                        else if(!ResourcesManager.Instance.isDownloaded(1))
                        {
                            ResourcesManager.Instance.startDownloadImage(1);
                        }
                    }
                }
            }
        }
        // Asset bundles are tried on every show, whatever the HD branch did.
        ResourcesManager.Instance.tryLoadAssetbundles();
    }

    /// <summary>
    /// Null until checkBlickLetsDig starts a blink. HideFinished and a forced stop reset it.
    /// </summary>
    TweenAlpha letsDigButtonTween;
    public GameObject letsDigButtonBg;

    /// <summary>
    /// Blinks the dig button background while the tutorial allows it, and otherwise stops any
    /// running blink.
    /// </summary>
    public void checkBlickLetsDig(bool force = false)
    {
        if (InGameSerializedSingleton<TutorialProgressManager>.Instance.canBlickLetsDig)
        {
            // Fades alpha from 1 to 0 over 0.5 seconds, ping-ponging.
            letsDigButtonTween = TweenAlpha.Begin(letsDigButtonBg, 0.5f, 0);
            letsDigButtonTween.from = 1;
            letsDigButtonTween.alpha = 1;
            letsDigButtonTween.style = UITweener.Style.PingPong;
        }
        else
        {
            if (letsDigButtonTween != null)
            {
                // force resets and disables the tween at once. Without force, only canContinue is
                // cleared.
                if (force)
                {
                    letsDigButtonTween.setBeforStartAndDisable();
                }
                else
                {
                    letsDigButtonTween.canContinue = false;
                }
            }

        }
    }

    /// <summary>
    /// Batch of clan, market, score and mine sync calls, run on every show and after a pause longer
    /// than three minutes.
    /// </summary>
    public void tryCheckAndSync()
    {
        InGameSerializedSingleton<ClanManager>.Instance.checkLastClanLDBReward();
        InGameSerializedSingleton<ClanManager>.Instance.getQuestResults();

        InGameSerializedSingleton<OnlineFeatures>.Instance.checkMyMarketItems();

        // Friends data is updated only when tryGetClanDetails returns false.
        if (!InGameSerializedSingleton<ClanManager>.Instance.tryGetClanDetails())
        {
            InGameSerializedSingleton<MineManager>.Instance.updateFriendsData();
        }

        ScoreManager.Instance.trySendScores(true);

        InGameSerializedSingleton<ClanManager>.Instance.clanQuestsData.trySynchronizeQuests(true);

        InGameSerializedSingleton<ClanManager>.Instance.updateMyDetails();
        InGameSerializedSingleton<MineManager>.Instance.synchronizeMineState();
        // Invitations and playing friends are requested only while online.
        if (InGameSerializedSingleton<OnlineFeatures>.Instance.isOnline)
        {
            InGameSerializedSingleton<ClanManager>.Instance.invitationsCheck(false);
            InGameSerializedSingleton<ClanManager>.Instance.tryGetPlayingFriends(false);
        }
        // Outside a clan, a clan sample is requested. onlineAndClanCheck reads it later through
        // sampleClanInfo.
        if (!InGameSerializedSingleton<ClanManager>.Instance.inClan)
        {
            InGameSerializedSingleton<ClanManager>.Instance.getClanSample(false);
        }

    }

    /// <summary>
    /// Set by the leaderboard event and consumed by Update on a frame with no other dialog up.
    /// </summary>
    bool canShowLdbResult = false;
    void tryShowLDBresult()
    {
        canShowLdbResult = true;
    }







    /// <summary>
    /// Leaderboard result dialog. Update calls tryShow on it, and while it is active the clan quest
    /// result is skipped.
    /// </summary>
    public ClanLeaderboardLastResult clanResultDialog;

    /// <summary>
    /// Set together with mineToShow by LoadParameters. ShowStarted reads it and clears it.
    /// </summary>
    bool showMinemapAndMine = false;
    DataForMine mineToShow = null;

    /// <summary>
    /// Only a parameter list of exactly one DataForMine selects map-and-mine. Any other list clears
    /// the flag and leaves mineToShow untouched.
    /// </summary>
    public override void LoadParameters(params object[] Parameters)
    {
        base.LoadParameters(Parameters);
        if (Parameters != null && Parameters.Length > 0)
        {
            if (Parameters.Length == 1 && Parameters[0] is DataForMine)
            {
                showMinemapAndMine = true;
                mineToShow = Parameters[0] as DataForMine;
            }
            else
            {
                showMinemapAndMine = false;
            }
        }
        else
        {
            showMinemapAndMine = false;
        }
    }

    /// <summary>
    /// Grants the clan leaderboard reward once: it shows a dialog, adds the diamonds, then sets
    /// ldbReward to 0 so Update's later calls do nothing. Example: an ldbReward of 50 shows and
    /// adds 50 diamonds.
    /// </summary>
    void tryClanLDBreward()
    {
        if (InGameSerializedSingleton<ClanManager>.Instance.ldbReward > 0)
        {
            DialogGui.Instance.showRewardDialog(Language.Get("CLAN_LDB_REWARD"), Language.Get("AWESOME"),
            new List<Tuple<string, int>>() { new Tuple<string, int>(SpecialInvetory.Instance.DiamondItem, InGameSerializedSingleton<ClanManager>.Instance.ldbReward) }, null, true);
            SpecialInvetory.Instance.Add(SpecialInvetory.Instance.DiamondItem, InGameSerializedSingleton<ClanManager>.Instance.ldbReward, true);
            InGameSerializedSingleton<ClanManager>.Instance.ldbReward = 0;
        }
    }

    void tryClanMissionReward()
    {
        // missionReward holds coins in Value1 and diamonds in Value2. Only positive amounts are
        // listed in the dialog.
        var d = InGameSerializedSingleton<ClanManager>.Instance.missionReward;
        if (d.Value1 > 0 || d.Value2 > 0)
        {
            List<Tuple<string, int>> res = new List<Tuple<string, int>>();
            if (d.Value1 > 0)
            {
                res.Add(new Tuple<string, int>(SpecialInvetory.Instance.CoinItem, d.Value1));
            }
            if (d.Value2 > 0)
            {
                res.Add(new Tuple<string, int>(SpecialInvetory.Instance.DiamondItem, d.Value2));
            }
            DialogGui.Instance.showRewardDialog(Language.Get("CLAN_QUEST_REWARD"), Language.Get("AWESOME"), res, null, true);
            SpecialInvetory.Instance.Add(SpecialInvetory.Instance.DiamondItem, d.Value2);
            // Coins are multiplied by 2 when haveCoinDoubler is set, and the inventory is saved
            // immediately afterward.
            SpecialInvetory.Instance.Add(SpecialInvetory.Instance.CoinItem, d.Value1 * (SpecialInvetory.Instance.haveCoinDoubler ? 2 : 1));
            SpecialInvetory.Instance.SaveImmediately();
            // Both amounts are zeroed and written back to missionReward, so the reward is granted
            // once.
            d.Value1 = 0;
            d.Value2 = 0;
            InGameSerializedSingleton<ClanManager>.Instance.missionReward = d;
        }
        // saveIfNeeded runs on every call, whether or not there was a reward.
        InGameSerializedSingleton<ClanManager>.Instance.saveIfNeeded();
    }

    /// <summary>
    /// Dialog callbacks: loginFB starts the FB login, and the clan callbacks open the clan screen
    /// with 1 or 2. createClanAndInvite also calls inviteFriends.
    /// </summary>
    void loginFB(object o)
    {
        InGameSerializedSingleton<OnlineFeatures>.Instance.tryLoginFB(null);
    }
    void showClanAndInvite(object o)
    {
        showClans(1);
    }
    void createClan(object o)
    {
        showClans(2);
    }
    void createClanAndInvite(object o)
    {
        showClans(2);
        InGameSerializedSingleton<OnlineFeatures>.Instance.inviteFriends();
    }

    /// <summary>
    /// Shows at most one reminder, only when clans are allowed, and only at a level divisible by 5
    /// that has not been reminded yet.
    /// </summary>
    void onlineAndClanCheck()
    {
        if (!InGameSerializedSingleton<TutorialProgressManager>.Instance.clanAllowed)
            return;
        // Example: CurrentLevel 9 gives 10, which passes if remindLastShowedLevel is below 10 and
        // is then stored. CurrentLevel 10 gives 11, so the method returns.
        int curLvl = InGameSerializedSingleton<LevelManager>.Instance.CurrentLevel + 1;
        if (curLvl % 5 == 0 && InGameSerializedSingleton<OnlineFeatures>.Instance.remindLastShowedLevel < curLvl)
            InGameSerializedSingleton<OnlineFeatures>.Instance.remindLastShowedLevel = curLvl;
        else
            return;

        // Without FB login and inside a clan, a reward reminder appears only if the FB reward was
        // not gained, otherwise control falls through to the clan reminders. Outside a clan, an FB
        // dialog always appears and the method ends.
        if (!InGameSerializedSingleton<OnlineFeatures>.Instance.isFBonline)
        {
            if (InGameSerializedSingleton<ClanManager>.Instance.inClan)
            {
                if (!InGameSerializedSingleton<OnlineFeatures>.Instance.gainedFBreward)
                {
                    // The number 15 is formatted into these texts as given.
                    DialogGui.Instance.showTextAndOneButtonsFB(Language.Get("fb_remind_title"),
                        string.Format(Language.Get("fb_remind_inclan"), 15),
                        string.Format(Language.Get("CONNECT_REWARD"), 15), loginFB, null);
                    return;
                }
            }
            else
            {
                if (!InGameSerializedSingleton<OnlineFeatures>.Instance.gainedFBreward)
                {
                    string[] bullets = new string[] {
                                string.Format(Language.Get("fb_remin_login_reward"), 15),
                                Language.Get("fb_remin_login_enable_clans"),
                                Language.Get("clan_participate_quest"),
                                Language.Get("clan_battle_megareward")};
                    DialogGui.Instance.showLinesAndOneButton(Language.Get("fb_remind_title"), bullets,
                        null, string.Format(Language.Get("CONNECT_REWARD"), 15), loginFB, null, true, true, true);
                }
                else
                {
                    string[] bullets = new string[] { 
                        Language.Get("fb_remin_login_enable_clans"),
                        Language.Get("clan_participate_quest"),
                        Language.Get("clan_battle_megareward")};
                    DialogGui.Instance.showLinesAndOneButton(Language.Get("fb_remind_title"), bullets, null, Language.Get("CONNECT_TO_FACEBOOK"), loginFB, null, false, true, false);
                }
                return;
            }
        }

        // Inside a clan, the invite reminder appears if any entry in friendsToInvite has klanId
        // -1.
        if (InGameSerializedSingleton<ClanManager>.Instance.inClan)
        {
            bool show = false;
            for (int i = 0; i < InGameSerializedSingleton<ClanManager>.Instance.friendsToInvite.Count && !show; ++i)
            {
                show = InGameSerializedSingleton<ClanManager>.Instance.friendsToInvite[i].klanId == -1;
            }
            if (show)
            {
                string[] text = new string[]{
                    Language.Get("in_clan_remind_invite_1"),
                    Language.Get("in_clan_remind_invite_2")};
                DialogGui.Instance.showLinesAndOneButton(Language.Get("in_clan_remind_invite_label"), null, text, Language.Get("INVITE"), showClanAndInvite, null, false, false, false);
            }
        }
        else
        {
            // Outside a clan and online: sample clans lead to the join request. Without samples, a
            // friend with klanId -1 leads to the create dialog, and none leads to create plus
            // inviteFriends.
            if (InGameSerializedSingleton<OnlineFeatures>.Instance.isOnline)
            {
                if (InGameSerializedSingleton<ClanManager>.Instance.sampleClanInfo.Count > 0)
                {
                    string[] bullets = new string[] {
                        Language.Get("clan_participate_quest"),
                        Language.Get("clan_battle_megareward")
                    };
                    string[] text = new string[] {
                        Language.Get("not_clan_remind_ask_to_join"),
                        Language.Get("clan_able_title")
                    };
                    DialogGui.Instance.showLinesAndOneButton(Language.Get("not_clan_remind_ask_to_join_label"), bullets, text, Language.Get("AKS_INVITE"), showClanAndInvite, null, false, false, false);
                }
                else
                {
                    bool show = false;
                    for (int i = 0; i < InGameSerializedSingleton<ClanManager>.Instance.friendsToInvite.Count && !show; ++i)
                    {
                        show = InGameSerializedSingleton<ClanManager>.Instance.friendsToInvite[i].klanId == -1;
                    }
                    if (show)
                    {
                        string[] bullets = new string[] {
                        Language.Get("clan_participate_quest"),
                        Language.Get("clan_battle_megareward")};
                        string[] text = new string[] {
                        Language.Get("not_clan_remind_create"),
                        Language.Get("clan_able_title")};
                        DialogGui.Instance.showLinesAndOneButton(Language.Get("not_clan_remind_create_label"), bullets, text, Language.Get("Create_clan"), createClan, null, false, false, false);
                    }
                    else
                    {
                        string[] bullets = new string[] {
                        Language.Get("clan_participate_quest"),
                        Language.Get("clan_battle_megareward")};
                        string[] text = new string[] {
                        Language.Get("not_clan_remind_invite"),
                        Language.Get("clan_able_title")};
                        DialogGui.Instance.showLinesAndOneButton(Language.Get("not_clan_remind_create_label"), bullets, text, Language.Get("Create_clan"), createClanAndInvite, null, false, false, false);
                    }

                }
            }
        }
    }



    /// <summary>
    /// Next server times for the daily reward decision and for the periodic check. MinValue makes
    /// both due at once.
    /// </summary>
    DateTime nextCheckDailyRewardIn = DateTime.MinValue;
    DateTime nextDailyRewardIn = DateTime.MinValue;

    /// <summary>
    /// UTC time of the last pause, which unpauseRutine compares with the current time.
    /// </summary>
    DateTime lastOffDate = DateTime.MinValue;
    /// <summary>
    /// After a pause longer than three minutes, offers, sync and gifts are refreshed. The offer
    /// check flag is set after any pause.
    /// </summary>
    void unpauseRutine()
    {
        if (lastOffDate.AddMinutes(3) < DateTime.UtcNow)
        {
        	InGameSerializedSingleton<SpecialOfferManager>.Instance.checkOffersOnServer();
        	tryCheckAndSync();
        	InGameSerializedSingleton<OnlineFeatures>.Instance.checkGifts(false);
        }
        needCheckSpecialOffers = true;
    }

    /// <summary>
    /// Only the pause is handled here. Resume is detected by Update through pauseEndCounter.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            lastOffDate = DateTime.UtcNow;
            // A value of 2 makes unpauseRutine run on the second shown Update after resume. -1
            // means no resume routine runs if the hub was hidden at pause.
            if (IsShowed)
                pauseEndCounter = 2;
            else
                pauseEndCounter = -1;
        }
    }

    /// <summary>
    /// True while the missions subscreen animates, and Update waits for it to finish.
    /// </summary>
    bool waitBeforShowDialogs {
        get
        {
            return MainScreenSwitchableContainer.GuiSubscreen_Missions.animationInProgress;
        }
    }

    int pauseEndCounter = -1;

    /// <summary>
    /// Each frame it runs the pause countdown and the save update, returns while any dialog is
    /// visible, and otherwise handles daily rewards plus one branch of the offer and clan chain.
    /// </summary>
    void Update()
    {
        if (!IsShowed)
            return;

        if (pauseEndCounter>0)
        {
            // Example: a counter of 2 drops to 1 and returns, and the next frame drops it to 0 and
            // runs unpauseRutine. Both frames skip everything below.
            if ((--pauseEndCounter) <= 0)
            {
                unpauseRutine();
            }
            return;
        }

        // Save work runs before the dialog gates, so it keeps running under open dialogs.
        SaveManager.Instance.DoUpdate();
        if (dailyRewardScreen.IsShowed)
            return;

        if (DialogGui.Instance.IsShowed)
            return;
        if (BigDialog.instance.IsShowed)
            return;
        if (FullInventoryDialog.instance.gameObject.activeSelf)
            return;

        if (waitBeforShowDialogs)
            return;

        if (ShopPackPopupper.instance.IsShowed)
            return;

        // Once server time is synced and past nextDailyRewardIn, the reward screen opens if a
        // reward can be claimed, and both deadlines move to the next server midnight. Example: at
        // 14:30 server time they become 00:00 of the following day.
        if (InGameSerializedSingleton<TutorialProgressManager>.Instance.canDailyRewards && InGameSerializedSingleton<MarketManager>.Instance.haveSynchronizedTimeFromServer && nextDailyRewardIn < InGameSerializedSingleton<MarketManager>.Instance.nowOnServer)
        {
            if (InGameSerializedSingleton<MarketManager>.Instance.haveDailyrewardToClaim)
            {
                dailyRewardScreen.Show();
            }

            nextDailyRewardIn = InGameSerializedSingleton<MarketManager>.Instance.nowOnServer.Date.AddDays(1);
            nextCheckDailyRewardIn = nextDailyRewardIn;
        }

        // After the block above sets both deadlines to the same midnight, this block is never
        // reached first, so in practice it fires only while server time is unsynced, repeating
        // every five minutes.
        if (InGameSerializedSingleton<TutorialProgressManager>.Instance.canDailyRewards && nextCheckDailyRewardIn < InGameSerializedSingleton<MarketManager>.Instance.nowOnServer)
        {
            InGameSerializedSingleton<MarketManager>.Instance.checkDailyRewards();

            nextCheckDailyRewardIn = InGameSerializedSingleton<MarketManager>.Instance.nowOnServer.AddMinutes(5);
        }



        // Priority chain with one branch per frame: pending offer, then offer checks, then the
        // leaderboard result, then clan rewards.
        if (needShowSpecialOffer)
        {
            loadedSpecialOffer();
        }
        else if (needCheckSpecialOffers)
        {
            InGameSerializedSingleton<TutorialProgressManager>.Instance.checkSpecialOfferInApp(1, false);
            InGameSerializedSingleton<TutorialProgressManager>.Instance.checkSpecialOfferInApp(3, false);
            InGameSerializedSingleton<MarketManager>.Instance.checkLimitedOffers();
            needCheckSpecialOffers = false;
        }
        else if (canShowLdbResult)
        {
            clanResultDialog.tryShow();
            canShowLdbResult = false;

            tryClanLDBreward();
        }
        else
        {
            // Tried every frame. Zeroing ldbReward keeps the grant to a single time.
            tryClanLDBreward();

            if (!clanResultDialog.gameObject.activeSelf)
            {
                // A pending clan quest result shows its dialog, grants the reward, checks trophy
                // 45 and ends the frame.
                if (InGameSerializedSingleton<ClanManager>.Instance.lastClanQuestToShow)
                {
                    InGameSerializedSingleton<ClanManager>.Instance.lastClanQuestToShow = false;
                    ClanMissionResultDialog.instance.Show();
                    tryClanMissionReward();
                    
                    FunSingleton<TrophyManager>.Instance.checkTrophy(45);
                    return;
                }
                else
                {
                    tryClanMissionReward();

                    // Returned market items wait until the clan mission result dialog has been
                    // closed.
                    if(!ClanMissionResultDialog.instance.IsShowed)
                       EquipmentInventory.Instance.mayShowOnolineMarketReturnedItems();
                }

            }

            // Reached on every frame of this branch except one that showed a clan quest result.
            MainScreenSwitchableContainer.clanScreen.inviteScreen.tryAskForInvitation();
        }
    }

    /// <summary>
    /// Explicit IDialog members that hand out this component's own transform and game object.
    /// </summary>
    Transform IDialog.transform
    {
        get { return this.transform; }
    }

    GameObject IDialog.gameObject
    {
        get { return this.gameObject; }
    }
}
