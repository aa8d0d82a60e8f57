/*
 * Runs the end-of-dig results screen. When shown, it first hands off to any pending treasure-chest
 * screen. Otherwise it lays out the score lines, experience bar, bonus coins and leaderboard and
 * starts their animation. Continue and Play again either leave through prepareAndContinue or,
 * while the level manager reports a completed level, open the level-up screen first. The
 * backToStats and backToPlayAgain flags record how that screen was opened, so closing it returns
 * to the stats view, chains another level-up, or resumes the button's action. Leaderboard and
 * social events are subscribed in ShowStarted and removed in HideStarted.
 */
using UnityEngine;

public class StatsScreen : GuiRoot
{
    public UIRoot root;

    public LevelUpScreen levelUpScreen;

    public StatsAnimController statsScreen;
    public Collider ContinueButton;

    public GameObject LevelUpDone;
    public GameObject playAgainButton;

    public UILabel experienceInProgressBar;
    public UILabel ScoreThisDig;
    public UILabel CurrentLevel;
    public UILabel NextLevel;

    public CollectedItemsPanel CollectedItems;
    public UISprite LevelProgressBar;
    public StatsLinePreparer[] statLines;
    public GameObject newBestScore;
    public AudioClip newBestSound;

    public bool noAnim = false;

    public MineQuestDisplayer mineQuest;

    public UILabel bonusCoinLabel;
    public GameObject bonusCoinsX2;

    public GameObject firstMineGO;
    public GameObject[] notFirstMineGO;

    public UITexture background;

    /// <summary>
    /// Registers this instance in ScreenGuiContainer and subscribes the three click handlers once
    /// per object. The ColorBlick completion event is forwarded to statsScreen.blickingStopped, so
    /// the animation controller learns when the full-bar blink ends.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        ScreenGuiContainer.Instance.StatsScreenInstance = this;

        UIEventListener.Get(ContinueButton.gameObject).onClick += ContinueClickHandle;
        UIEventListener.Get(playAgainButton).onClick += playAgainClicked;
        UIEventListener.Get(LevelUpDone).onClick += levelDoneClick;

        statsScreen.progressTarget.GetComponent<ColorBlick>().blickingComplete += statsScreen.blickingStopped;
    }

    /// <summary>
    /// Can be called from outside as well as from the two button handlers; when called from
    /// outside, backToStats keeps the true value set in ShowStarted.
    /// </summary>
    public void showLevelUp()
    {
        FunSingleton<GameController>.Instance.tutorialControler.stopHandTapping();
        statsScreen.progressTarget.fillAmount = 1f;
        statsScreen.progressTarget.GetComponent<ColorBlick>().startBlick();

        int prew = InGameSerializedSingleton<LevelManager>.Instance.NextLevelIn;
        // Index 0 is used on both sides, so the bar text shows the reached threshold as full; for
        // example, NextLevelIn 500 gives "500 / 500".
        experienceInProgressBar.text = string.Format(Language.usedCultureInfo, "{0:N0} / {0:N0}", prew);
        // Switch runs before levelCompleted is read again, so newLevel reflects the state after
        // this level-up and can trigger another one.
        InGameSerializedSingleton<LevelManager>.Instance.Switch();
        newLevel = InGameSerializedSingleton<LevelManager>.Instance.levelCompleted();
        // Continue and the collected-items animation stay paused while the level-up screen is up;
        // levelDoneClick restores them when it returns to the stats view.
        ContinueButton.enabled = false;
        CollectedItems.setPause();

        levelUpScreen.show();
        statsScreen.enabled = false;
        
        // int.Parse throws a FormatException if actualLevel is not a plain integer string.
        EgameStart.uploadUserLevel(int.Parse(InGameSerializedSingleton<LevelManager>.Instance.actualLevel));
    }

    /// <summary>
    /// Refreshes the labels after a level switch. With complete true, the text shows the threshold
    /// on both sides, or only prewExp when NextLevelIn is 0 or less. With false it shows "0 / N",
    /// or "0" when there is no threshold.
    /// </summary>
    private void resetNums(bool complete)
    {
        CurrentLevel.text = InGameSerializedSingleton<LevelManager>.Instance.actualLevel;
        NextLevel.text = InGameSerializedSingleton<LevelManager>.Instance.nextLevel;
        int prew = InGameSerializedSingleton<LevelManager>.Instance.NextLevelIn;
        if (complete)
        {
            if (prew > 0)
                experienceInProgressBar.text = string.Format(Language.usedCultureInfo, "{0:N0} / {0:N0}", prew);
            else
                experienceInProgressBar.text = InGameSerializedSingleton<LevelManager>.Instance.prewExp.ToString("N0", Language.usedCultureInfo);
        }
        else
        {
            if (prew > 0)
                experienceInProgressBar.text = string.Format(Language.usedCultureInfo, "0 / {0:N0}", prew);
            else
                experienceInProgressBar.text = "0";
        }


        // The bar is empty when a next threshold exists and full when NextLevelIn is 0 or
        // negative.
        LevelProgressBar.fillAmount = prew > 0 ? 0 : 1;
        
        statsScreen.progressTarget.fillAmount = 1f;
    }

    private void levelDoneClick(GameObject o)
    {
        FunSingleton<GameController>.Instance.setMenu(string.Empty, false);
        FunSingleton<GameController>.Instance.tutorialControler.stopHandTapping();
        // isShowed must be cleared before ContinueClickHandle runs at the end, because that
        // handler returns at once while it is true.
        levelUpScreen.isShowed = false;
        statsScreen.progressTarget.GetComponent<ColorBlick>().reset();
        newLevel = false;

        // backToStats is false only when a button opened the level-up screen. A level-up reached
        // during the stats animation therefore returns to the stats view with its counters reset
        // to zero.
        if (backToStats)
        {
            // statsScreen is re-enabled only when the hide animation finishes, while the numbers
            // below are reset at once.
            levelUpScreen.hide(()=>{
                statsScreen.enabled = true;});

            resetNums(false);

            // Read again after the level-up closes, so the next Continue or Play again click opens
            // another level-up if one is still pending.
            newLevel = InGameSerializedSingleton<LevelManager>.Instance.levelCompleted();
            ContinueButton.enabled = true;
            CollectedItems.setUnpause();
            
            // The tutorial hand points at Continue, offset by (-160, 40), only once the stats
            // animation has fully finished and fewer than 4 mines are done.
            if (statsScreen.fullFinished && InGameSerializedSingleton<TutorialProgressManager>.Instance.getFinishedMine < 4)
                FunSingleton<GameController>.Instance.tutorialControler.startTapOnPosition(ContinueButton.transform.position, new Vector3(-160, 40f, 0));
        }
        else
            if (InGameSerializedSingleton<LevelManager>.Instance.levelCompleted())
            {
                // Another completed level chains straight into the next level-up. resetNums(true)
                // runs immediately and shows the new labels with a full bar while the hide plays.
                levelUpScreen.hide(()=>showLevelUp());
                resetNums(true);
            }
            else
            {
                // With no level left, the close click counts as Continue. If backToPlayAgain is
                // set, it is routed on to playAgainClicked.
                ContinueClickHandle(o);
                levelUpScreen.hide(null);
            }
    }

    /// <summary>
    /// playAgain is read only by showNextGui. newLevel caches levelCompleted. backToStats and
    /// backToPlayAgain say whether a button opened the level-up screen, and whether it was Play
    /// again.
    /// </summary>
    bool playAgain;
    bool newLevel;
    bool backToStats;
    bool backToPlayAgain;
    private void playAgainClicked(GameObject o)
    {
        // Clicks are ignored while the level-up screen is up or while this screen is not shown.
        if (levelUpScreen.isShowed) return;
        if (!IsShowed) return;

        if (!newLevel)
            prepareAndContinue(true);
        else
        {
            showLevelUp();
            // Setting backToPlayAgain makes levelDoneClick, through ContinueClickHandle, come back
            // here after the level-up. Any further pending level-up is then shown the same way
            // before leaving.
            backToPlayAgain = true;
            backToStats = false;
        }
    }

    private void ContinueClickHandle(GameObject o)
    {
        if (levelUpScreen.isShowed) return;
        
        // Once Play again has opened a level-up, the later Continue is redirected so the player
        // still replays the same mine.
        if (backToPlayAgain)
        {
            playAgainClicked(o);
            return;
        }

        // Disabled before leaving or opening the level-up, so repeated clicks cannot start a
        // second transition.
        ContinueButton.enabled = false;

        if (!newLevel)
        {
            prepareAndContinue(false);
        }
        else
        {
            showLevelUp();
            backToStats = false;
        }
        // These analytics events are sent per selected mine index even when this click only opened
        // the level-up screen.
        if(InGameSerializedSingleton<MineManager>.Instance.selectedMineData.mineIndex == 0)
            EgameStart.uploadEvent("mission1_next");
        if(InGameSerializedSingleton<MineManager>.Instance.selectedMineData.mineIndex == 1)
            EgameStart.uploadEvent("mission2_next");
        if(InGameSerializedSingleton<MineManager>.Instance.selectedMineData.mineIndex == 3)
            EgameStart.uploadEvent("mission3_next");        
        if(InGameSerializedSingleton<MineManager>.Instance.selectedMineData.mineIndex == 4)
            EgameStart.uploadEvent("mission4_next");
    }

    private void showNextGui()
    {
        // Play again passes the selected mine data to the main screen; plain Continue opens the
        // main screen without it.
        if (playAgain)
            ScreenGuiContainer.Instance.SwitchToGui(ScreenGuiContainer.Instance.MainScreenInstance, InGameSerializedSingleton<MineManager>.Instance.selectedMineData);
        else
            ScreenGuiContainer.Instance.SwitchToGui(ScreenGuiContainer.Instance.MainScreenInstance);
    }

    /// <summary>
    /// Ends the game and picks the next screen. If the inventory has a destroyed item, the
    /// play-again choice is handed to the destroyed-item screen and the end-game progress switches
    /// to Repair. Otherwise it is stored in playAgain, the progress switches to Complete, and the
    /// main screen opens.
    /// </summary>
    private void prepareAndContinue(bool playAgainMine)
    {
        FunSingleton<GameController>.Instance.tutorialControler.stopHandTapping();
        FunSingleton<GameController>.Instance.EndGame();
        if (EquipmentInventory.Instance.hasDestroyedItem())
        {
            ScreenGuiContainer.Instance.DestroyedItemScreen.playAgain = playAgainMine;
            InGameSerializedSingleton<EndGameProgressManager>.Instance.switchTo(EndGameProgressManager.DataToSend.SeeNextEndLevel.Repair);
            ScreenGuiContainer.Instance.SwitchToGui(ScreenGuiContainer.Instance.DestroyedItemScreen);
        }
        else
        {
            playAgain = playAgainMine;
            InGameSerializedSingleton<EndGameProgressManager>.Instance.switchTo(EndGameProgressManager.DataToSend.SeeNextEndLevel.Complete);
            if (InGameSerializedSingleton<TutorialProgressManager>.Instance.haveMinerChoose)
            {
                showNextGui();
            }
            else
            {
                showNextGui();
            }
        }
        // The energy and experiment managers switch to menu mode on both paths.
        EnergyManagerWithBatteries.Instance.startMenu();
        InGameSerializedSingleton<ExperimentProgressManager>.Instance.startMenu();

        // Missions are allowed once the player leaves this screen while the finished-mine count is
        // still 0.
        if (InGameSerializedSingleton<TutorialProgressManager>.Instance.getFinishedMine == 0)
            InGameSerializedSingleton<TutorialProgressManager>.Instance.allowMissions = true;
    }

    /// <summary>
    /// Callback of the all-mines dialog. It stops the three particle systems started in ShowStarted
    /// and clears canShowAllMines, so ShowStarted does not open that dialog again.
    /// </summary>
    private void hideParticles()
    {
        levelUpScreen.topParticles.Stop();
        levelUpScreen.leftparticles.Stop();
        levelUpScreen.rightparticles.Stop();
        InGameSerializedSingleton<TutorialProgressManager>.Instance.canShowAllMines = false;
    }

    /// <summary>
    /// Pending chest screens take priority in this order: bought chest, heroic decision, heroic
    /// content. The stats screen itself is shown only when none of them applies.
    /// </summary>
    public override void Show()
    {
        if (InGameSerializedSingleton<MarketManager>.Instance.haveBoughtChestToShow)
            ScreenGuiContainer.Instance.SwitchToGui(ScreenGuiContainer.Instance.GuiScreen_TreasureChestItemFoundInstance, 2);
        else
            if (InGameSerializedSingleton<EndGameProgressManager>.Instance.canShowHeroicDecision)
                ScreenGuiContainer.Instance.SwitchToGui(ScreenGuiContainer.Instance.GuiScreen_TreasureChestDecisionInstance, 1);
            else
                if (InGameSerializedSingleton<EndGameProgressManager>.Instance.canShowHeroicContent)
                    ScreenGuiContainer.Instance.SwitchToGui(ScreenGuiContainer.Instance.GuiScreen_TreasureChestItemFoundInstance, 1);
                else base.Show();
    }

    public override void ShowStarted()
    {
        if (InGameSerializedSingleton<MineManager>.Instance.isHeroic)
        {
            // Heroic mines tint the background a warm colour; other mines reset it to white,
            // because the tint would otherwise stay from an earlier heroic run.
            background.color = new Color(1f, 0.86f, 0.61f);
        }
        else
        {
            background.color = Color.white;
        }

        // lastStartedMine 0 or 1 counts as the first-mine type. firstMineGO appears only for that
        // type when the mine is now complete, and the notFirstMineGO objects appear only for other
        // mines.
        bool firstMineType = InGameSerializedSingleton<MineManager>.Instance.lastStartedMine < 2;
        firstMineGO.SetActive(firstMineType && InGameSerializedSingleton<MineManager>.Instance.isNowComplete);

        for (int i = 0; i < notFirstMineGO.Length; i++)
            notFirstMineGO[i].SetActive(!firstMineType);

        FunSingleton<GameController>.Instance.setMenu("end screen", true);

        // The all-mines dialog takes precedence over the heroic reminder. The reminder flag is
        // cleared only when its OK callback runs.
        if (InGameSerializedSingleton<TutorialProgressManager>.Instance.canShowAllMines)
        {
            levelUpScreen.topParticles.Play();
            levelUpScreen.leftparticles.Play();
            levelUpScreen.rightparticles.Play();
            BigDialog.instance.showAllMinesCompleted(hideParticles);
        }
        else
            if (InGameSerializedSingleton<TutorialProgressManager>.Instance.canShowHeroicReminder)
            {
                DialogGui.Instance.showWithMineDialog(Language.Get("heroic_remind_title"), Language.Get("heroic_remind_content"), Language.Get("OK"), (o) => { InGameSerializedSingleton<TutorialProgressManager>.Instance.canShowHeroicReminder = false; }, null, null, null, MinemapSetter.mineSpriteNames[0], string.Empty, -1, 1);
            }

        InGameSerializedSingleton<SpecialOfferManager>.Instance.checkReward();

        // A greeded inventory gives half the session coins, rounded down; for example, 35 coins
        // gives 17. The amount is added to the session near the end of this method.
        if (EquipmentInventory.Instance.isGreeded())
            SpecialInvetory.Instance.greededCoins = Mathf.FloorToInt(SpecialInvetory.Instance.SessionCoins * 0.50f);
        else
            SpecialInvetory.Instance.greededCoins = 0;
        bonusCoinsX2.SetActive(SpecialInvetory.Instance.haveCoinDoubler);
        bonusCoinLabel.text = InGameSerializedSingleton<MineManager>.Instance.lastBonusCoins.ToString("N0", Language.usedCultureInfo);

        playAgainButton.SetActive(!InGameSerializedSingleton<MineManager>.Instance.animHead());

        // anyLdbShowed is reset so the "connecting" label can appear until the first successful
        // leaderboard load. HideStarted removes these five subscriptions, so handlers do not stack
        // across showings.
        anyLdbShowed = false;
        FunSingleton<LeaderboardControler>.Instance.startReloading += ldbShowStart;
        FunSingleton<LeaderboardControler>.Instance.reloadComplete += lddLoadComplete;

        InGameSerializedSingleton<OnlineFeatures>.Instance.dataLoadedChange += socialDataChanged;
        InGameSerializedSingleton<OnlineFeatures>.Instance.someFBchanged += socialDataChanged;
        InGameSerializedSingleton<OnlineFeatures>.Instance.someSocialSitechanged += socialDataChanged;

        ScreenGuiContainer.Instance.setTopholder(ScreenGuiContainer.TopHolderState.visible);

        base.ShowStarted();
        // The end-game progress is switched to Items only after base.ShowStarted has run.
        InGameSerializedSingleton<EndGameProgressManager>.Instance.switchTo(EndGameProgressManager.DataToSend.SeeNextEndLevel.Items);

        ContinueButton.enabled = true;
        // Each showing starts with the level-up screen closed and both flags at their defaults, so
        // a level-up reached during the animation returns to the stats view.
        backToStats = true;
        backToPlayAgain = false;
        levelUpScreen.gameObject.SetActive(false);

        statsScreen.gameObject.SetActive(true);
        statsScreen.enabled = true;

        CurrentLevel.text = InGameSerializedSingleton<LevelManager>.Instance.actualLevel;
        NextLevel.text = InGameSerializedSingleton<LevelManager>.Instance.nextLevel;
        int prew = InGameSerializedSingleton<LevelManager>.Instance.NextLevelIn;
        // For example, prewExp 1250 and NextLevelIn 2000 show "1,250 / 2,000" in the chosen
        // culture. Without a positive threshold, only prewExp is shown.
        if (prew > 0)
            experienceInProgressBar.text = string.Format(Language.usedCultureInfo, "{0:N0} / {1:N0}", InGameSerializedSingleton<LevelManager>.Instance.prewExp, prew);
        else
            experienceInProgressBar.text = InGameSerializedSingleton<LevelManager>.Instance.prewExp.ToString("N0", Language.usedCultureInfo);

        ScoreThisDig.text = "0";


        // True whenever the mine already had a positive highscore; it is passed to every stat line
        // and to StartShow.
        bool isNewBest = ScoreManager.Instance.prewHighscoreForMine > 0;

        // statLines needs at least four entries: treasure, items, enemies, and a fourth line that
        // sums near misses and perfect drills. Each line gets count, previous, current and
        // unmultiplied scores plus the multiplier.
        statLines[0].setValues(ScoreManager.Instance.treasureScored, ScoreManager.Instance.prewTreasureScore, ScoreManager.Instance.actualTreasureScore, ScoreManager.Instance.nonMultiplayerTreasureScore, ScoreManager.Instance.scoreMultiplay, !noAnim, isNewBest);

        statLines[1].setValues(ScoreManager.Instance.itemsScored, ScoreManager.Instance.typedScorePrewForMine[(int)ScoreManager.scoreType.items], ScoreManager.Instance.typedScores[(int)ScoreManager.scoreType.items], ScoreManager.Instance.nonmultiplayScoreParts[(int)ScoreManager.scoreType.items], ScoreManager.Instance.scoreMultiplay, !noAnim, isNewBest);

        statLines[2].setValues(ScoreManager.Instance.enemyScored, ScoreManager.Instance.prewEnemyScore, ScoreManager.Instance.actualEnemyScore, ScoreManager.Instance.nonMultiplayerEnemyScore, ScoreManager.Instance.scoreMultiplay, !noAnim, isNewBest);

        statLines[3].setValues(ScoreManager.Instance.nearMisses + ScoreManager.Instance.perfectDrills, 
            ScoreManager.Instance.typedScorePrewForMine[(byte)ScoreManager.scoreType.nearMiss] + ScoreManager.Instance.typedScorePrewForMine[(byte)ScoreManager.scoreType.perfectDrill],
            ScoreManager.Instance.typedScores[(byte)ScoreManager.scoreType.nearMiss] + ScoreManager.Instance.typedScores[(byte)ScoreManager.scoreType.perfectDrill],
            ScoreManager.Instance.nonmultiplayScoreParts[(byte)ScoreManager.scoreType.nearMiss] + ScoreManager.Instance.nonmultiplayScoreParts[(byte)ScoreManager.scoreType.perfectDrill],
            ScoreManager.Instance.scoreMultiplay, !noAnim, isNewBest);

        
        

        // dh is the screen height above 1920 UI units and is negative on shorter screens. Rows
        // start at (-800, -100 - dh/4) and step by -150 - dh/8; for example, height 2080 gives dh
        // 160, first y -140 and step -170.
        float dh = root.getDimensions().y - 1920;
        Vector3 a = new Vector3(-800, (-100f - dh * 0.25f), 0f);
        float dy = (-150 - dh * 0.125f);

        int testMine = InGameSerializedSingleton<MineManager>.Instance.lastStartedMine;

        


        // The layout depends on which lines have a fromMine beyond the last started mine. Lines
        // laid out at x -2800 (or -2000 to the left of their column) sit off-screen.
        if (statLines[3].fromMine > testMine)
        {
            a.y += dy * 0.5f;
            statLines[0].aloneInLine = true;
            statLines[0].transform.localPosition = a;
            a.x -= 2000f;
            for (int i=1; i<statLines.Length; i++)
            {
                statLines[i].aloneInLine = false;
                statLines[i].transform.localPosition = a;
            }
        }
        else if (statLines[1].fromMine > testMine)
        {
            a.y += dy*0.5f;
            statLines[0].aloneInLine = false;
            statLines[0].transform.localPosition = a;
            a.x = -a.x;
            for (int i = statLines.Length-1; i>0; i--)
            {
                statLines[i].aloneInLine = false;
                statLines[i].transform.localPosition = a;
                a.x = -2800f;
            }
        }
        else if (statLines[2].fromMine > testMine)
        {
            statLines[0].aloneInLine = false;
            statLines[0].transform.localPosition = a;
            a.x = -a.x;
            statLines[1].aloneInLine = false;
            statLines[1].transform.localPosition = a;
            
            a.y += dy;
            for (int i = statLines.Length-1; i>1; i--)
            {
                statLines[i].aloneInLine = true;
                statLines[i].transform.localPosition = a;
                a.x = -2800f;
            }
        }
        else
        {
            // All four lines sit two per row, alternating x -800 and +800 and stepping down after
            // each odd index.
            for (int i=0; i<statLines.Length; i++)
            {
                statLines[i].aloneInLine = false;
                statLines[i].transform.localPosition = a;
                a.x = -a.x;
                if (i % 2 == 1) 
                    a.y += dy;
            }
        }

        // The time-bonus row is preset only when the time bonus scored; otherwise it is hidden.
        if (ScoreManager.Instance.typedScores[(int)ScoreManager.scoreType.timeBonus] > 0)
            statsScreen.timeBonus.preset(ScoreManager.Instance.remainingTime, ScoreManager.Instance.typedScores[(int)ScoreManager.scoreType.timeBonus]);
        else
            statsScreen.timeBonus.noPreset();

        // Star progress, the dug object and bonus coins move down by dh/8 and start at x -2000.
        // Bonus coins sit 20 units higher outside heroic mines.
        float fltTemp = -dh * 0.125f;
        
        Vector3 progrPos = statsScreen.starProgress.transform.localPosition;
        progrPos.y = fltTemp;
        progrPos.x = -2000;
        statsScreen.starProgress.transform.localPosition = progrPos;


        progrPos = statsScreen.diggedObject.transform.localPosition;
        progrPos.x = -2000;
        progrPos.y = 25f + fltTemp;
        statsScreen.diggedObject.transform.localPosition = progrPos;

        if (!InGameSerializedSingleton<MineManager>.Instance.isHeroic)
            progrPos.y += 20f;
        statsScreen.bonusCoins.transform.localPosition = progrPos;
        
        newBestScore.SetActive(false);

        // prewExp over NextLevelIn gives the bar fill; for example, 1250 / 2000 gives 0.625. A
        // negative threshold fills the bar.
        float t = (float)InGameSerializedSingleton<LevelManager>.Instance.prewExp / (float)prew;
        if (prew < 0) t = 1f;
        LevelProgressBar.fillAmount = t;

        mineQuest.preset();
        ldbTable.Show();
        // The leaderboard is shown and scrolled at once to the player's own row.
        alignLdbToMe(true);
        statsScreen.StartShow(!noAnim, isNewBest);
        // Cached so Continue and Play again know whether a level-up must be shown before leaving.
        newLevel = InGameSerializedSingleton<LevelManager>.Instance.levelCompleted();
        if (!firstMineType)
        {
            CollectedItems.Show();
            // With noAnim, every collected item appears at once instead of being animated.
            if (noAnim) CollectedItems.showAll();
        }
        MissionManager.Instance.checkMissions(noAnim);

        // noAnim applies to one showing only and is cleared after use.
        noAnim = false;

        SpecialInvetory.Instance.AddSession(SpecialInvetory.Instance.CoinItem, SpecialInvetory.Instance.greededCoins);

        
        // The gifted dialog opens only for a non-zero trap type enabled for this mine, and never
        // on heroic runs.
        if (EgameStart.Instance.getTrapType() != 0 && EgameStart.Instance.checkTrapEnable(InGameSerializedSingleton<MineManager>.Instance.selectedMineData.mineIndex) && !InGameSerializedSingleton<MineManager>.Instance.isHeroic)
            BigDialog.instance.showGifted();
    }

    /// <summary>
    /// Scans the pooled table for LeaderBoardData rows flagged isMe. Each match calls alignToIndex
    /// in turn, so with several matches the last one decides the final scroll.
    /// </summary>
    public void alignLdbToMe(bool instant)
    {
        for (int i=0; i<ldbTable.usedObjects.Count; i++)
            if (ldbTable.usedObjects[i] is LeaderBoardData)
            {
                LeaderBoardData LBD = ldbTable.usedObjects[i] as LeaderBoardData;
                if (LBD != null && LBD.isMe)
                { 
                    ldbTable.alignToIndex(i, instant, 9f);
                }
            }
    }

    public override void ShowFinished()
    {
        base.ShowFinished();
        statsScreen.finishShow();
        FunSingleton<Miner>.Instance.transform.localPosition = new Vector3(0, 500, -2);
        // Trophies are checked with a fixed list of ids, and the coins leaderboard gets the
        // cumulative "total-coins" amount.
        FunSingleton<TrophyManager>.Instance.checkTrophy(new int[] { 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21, 22, 23, 24, 26, 30, 32, 33, 43});
        
        ScoreManager.Instance.sendLDB(SocialPlatform.Leaderboard.Coins, SpecialInvetory.Instance.getCumulativeAmount("total-coins"));

        statsScreen.ldbStatTabs.enableButtons(false);
    }

    public override void HideStarted()
    {
        // The level-up screen is hidden too, so it cannot stay open over the next screen.
        base.HideStarted();
        CollectedItems.Hide();

        levelUpScreen.hide(null);

        statsScreen.checkLDBs();

        ScoreManager.Instance.checkBested3Friends();

        // Removes exactly the handlers added in ShowStarted.
        FunSingleton<LeaderboardControler>.Instance.startReloading -= ldbShowStart;
        FunSingleton<LeaderboardControler>.Instance.reloadComplete -= lddLoadComplete;

        InGameSerializedSingleton<OnlineFeatures>.Instance.dataLoadedChange -= socialDataChanged;
        InGameSerializedSingleton<OnlineFeatures>.Instance.someFBchanged -= socialDataChanged;
        InGameSerializedSingleton<OnlineFeatures>.Instance.someSocialSitechanged -= socialDataChanged;
    }

    public UILabel connectionLabel;
    public UITableWithPooledContent ldbTable;

    public override void HideFinished()
    {
        base.HideFinished();
        ldbTable.Hide();
    }

    /// <summary>
    /// Refreshes only while the leaderboard table is shown, then scrolls back to the player's row.
    /// </summary>
    private void socialDataChanged()
    {
        if (ldbTable.IsShowed)
        {
            ldbTable.UpdateContent();
            statsScreen.resetLeaderboardAnimation();
            alignLdbToMe(true);
        }
    }

    /// <summary>
    /// Set after the first successful load while the table is shown; after that the "connecting"
    /// label stays hidden for the rest of this showing.
    /// </summary>
    private bool anyLdbShowed;
    private void ldbShowStart(bool ok)
    {
        connectionLabel.text = "connecting";
        // The label appears only when the reload reports failure and no leaderboard has loaded
        // yet.
        connectionLabel.gameObject.SetActive(!ok && !anyLdbShowed);
    }
    private void lddLoadComplete(bool ok)
    {
        // The text changes on every completion, but the label is hidden only on success. After a
        // failure, a label that is already visible switches to the failure text.
        connectionLabel.text = "db_failed";
        if (ok)
        {
            connectionLabel.gameObject.SetActive(false);
            if (ldbTable.IsShowed)
            {
                ldbTable.UpdateContent();
                alignLdbToMe(true);
                statsScreen.resetLeaderboardAnimation();
                anyLdbShowed = true;
            }
        }
    }
}
