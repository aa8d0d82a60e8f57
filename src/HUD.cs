/*
 * Drives the in-game HUD: the depth label, on-screen movement buttons, and the pause screen with
 * its mission rows. Button presses feed directions into the miner's tap checker queue. Unpausing
 * from the pause screen runs a 3-2-1 countdown that chains scale tweens through countDown before
 * the game resumes. Each frame Update looks for a mission to announce, fades the panel out while
 * the popup shows, and fades it back in from showCompleted. needPause holds a pause requested
 * while GUI input is locked until Update sees the lock released.
 */
using UnityEngine;
using System;

public class HUD : GuiRoot
{
	/// <summary>
	/// Holds the latest panel alpha tween so ShowStarted can stop a revive or mission fade still
	/// running.
	/// </summary>
	private TweenAlpha ta;
	/// <summary>
	/// Pooled mission rows reused across pauses; they go back to the pool only in HideFinished.
	/// </summary>
	private System.Collections.Generic.List<GuiElement_Mission> missions = new System.Collections.Generic.List<GuiElement_Mission>();
    public GameObject sideQuests;
    public MinerEquipmentSetter noQuestContent;

    public UILabel UILabel_Depth;
    public UISprite Inventory;

    public GameObject unpauseButton;
    public GameObject pauseScreen;
    public GameObject dieButton;
    public MissionInGame missionInGame;
    public UISprite mineQuestFill;
    public GameObject meniQuestProgress;
    public UIPanel guiPanel;
    public MineQuestDisplayer minequest;
    public GuiElement_Mission missionPrefab;

    protected override void Awake()
    {
        base.Awake();
        ScreenGuiContainer.Instance.HudInstance = this;
        DepthController.Instance.DepthChanged += (obj) =>
            {
                // The depth is floored before formatting, so fractional meters never show.
                UILabel_Depth.text = Mathf.Floor(obj).ToString("# ### ### ##0") + Language.Get("ZHMETER");
            };
        UIEventListener.Get(Inventory.gameObject).onClick += (go) =>
            {
                startGamePause();
            };
        UIEventListener.Get(unpauseButton).onClick += (go) =>
        {
            gameUnpause(true);
        };
        UIEventListener.Get(dieButton).onClick += giveUpClicked;
        // The drill button starts hidden, and the press handler is attached only if the button has
        // a collider.
        if(drillButton!=null)
        {
            drillButton.SetActive(false);
            if(drillButton.GetComponent<Collider>()!=null)
            {
                UIEventListener.Get(drillButton).onPress += drillButtonPressed;
            }
        }
        if(leftButton!=null)
        {
            // Side buttons are shown only when EgameStart's ExchangeInput flag is set.
            leftButton.SetActive(EgameStart.Instance.ExchangeInput);
            if (leftButton.GetComponent<Collider>() != null)
            {
                UIEventListener.Get(leftButton).onClick += leftButtonPressed;
            }
        }
        if (rightButton != null)
        {
            rightButton.SetActive(EgameStart.Instance.ExchangeInput);
            if (rightButton.GetComponent<Collider>() != null)
            {
                UIEventListener.Get(rightButton).onClick += rightButtonPressed;
            }
        }
    }

	
	private void drillButtonPressed(GameObject sender,bool state)
	{
		// Acts on press-down only, not release. It enqueues UP or DOWN depending on isUpUpUp and
		// also notifies the tap checker directly.
		if(state)
		{
            FunSingleton<Miner>.Instance.MinerTapChecker.swipeDirs.Enqueue(FunSingleton<Miner>.Instance.isUpUpUp?TapChecker.SwipeMainDirection.UP:TapChecker.SwipeMainDirection.DOWN);
			FunSingleton<Miner>.Instance.MinerTapChecker.OnMotionButtonPress(FunSingleton<Miner>.Instance.isUpUpUp?TapChecker.SwipeMainDirection.UP:TapChecker.SwipeMainDirection.DOWN);
		}
	}

	/// <summary>
	/// When set, the next left or right click is swallowed and clears the flag instead of moving
	/// the miner.
	/// </summary>
	public static bool skipInput = false;

	private void leftButtonPressed(GameObject sender)
	{
		if(!skipInput){
			FunSingleton<Miner>.Instance.MinerTapChecker.swipeDirs.Enqueue(TapChecker.SwipeMainDirection.LEFT);
			FunSingleton<Miner>.Instance.MinerTapChecker.OnMotionButtonPress(TapChecker.SwipeMainDirection.LEFT);
			Debug.Log("leftButtonpressed");
		}else{
			skipInput = false;
			Debug.Log("leftButtonReleased");
		}
	}

	private void rightButtonPressed(GameObject sender)
	{
		if(!skipInput){
		FunSingleton<Miner>.Instance.MinerTapChecker.swipeDirs.Enqueue(TapChecker.SwipeMainDirection.RIGHT);
		FunSingleton<Miner>.Instance.MinerTapChecker.OnMotionButtonPress(TapChecker.SwipeMainDirection.RIGHT);
			Debug.Log("rightButtonPressed");
		}else{
			skipInput = false;
			Debug.Log("rightButtonReleased");
		}
    }

    void giveUpClicked(GameObject go) {
        // Asks for confirmation first. On confirm it resumes without the countdown and forces the
        // miner's death.
        FullInventoryDialog.instance.showForGiveUp(()=> {
            gameUnpause(false);
            EnergyManagerWithBatteries.Instance.forceDie();
        },null);
    }


    public override void ShowStarted()
    {
        // Drops any deferred pause and resets the depth label, countdown, pause screen and panel
        // alpha, so a reused HUD starts from its initial state.
        needPause = false;
        base.ShowStarted();
        UILabel_Depth.text = "0" + Language.Get("ZHMETER");
        counter.enabled = false;

        if (counterScale!=null) {
            counterScale.enabled = false;
        }

        pauseScreen.SetActive(false);
        missionInGame.gameObject.SetActive(false);

        anyShowed = false;

        meniQuestProgress.SetActive(true);
        if(ta!=null)
        {
            ta.enabled = false;
        }

        guiPanel.alpha = 1f;

        Inventory.gameObject.SetActive(true);
    }

    public void startGamePause()
    {
        // Pauses only if the HUD is active, the miner is alive, no revive dialog is open, the
        // tutorial allows pausing and the miner's Y position is not frozen.
        if (gameObject.activeSelf && FunSingleton<Miner>.Instance.IsAlive && !FunSingleton<Miner>.Instance.reviveDialog.gameObject.activeSelf) {
            if (TutorialProgressManager.Instance.canPause && (FunSingleton<Miner>.Instance.GetComponent<Rigidbody>().constraints & RigidbodyConstraints.FreezePositionY) == 0) {
                counter.enabled = false;
                if (counterScale != null) {
                    counterScale.enabled = false;
                }
                pauseScreen.SetActive(true);

                minequest.preset();
                // Mission rows appear only when the tutorial allows missions; otherwise the
                // no-quest content is shown.
                if (TutorialProgressManager.Instance.allowMissions) {
                    prepareMission();
                } else {
                    noQuestContent.Show();
                }
                
                sideQuests.SetActive(TutorialProgressManager.Instance.allowMissions);
                FunSingleton<GameController>.Instance.setPause(true);
            }
        }
    }

    public override void HideFinished()
    {
        base.HideFinished();
        // Returns every row to the pool and empties the list, so prepareMission takes new
        // instances on the next pause.
        for (int i = 0; i < missions.Count; i++) {
            missions[i].MarkAsPoolFree();
        }
        missions.Clear();
    }

    public override void HideStarted()
    {
        needPause = false;
        base.HideStarted();
    }

    void prepareMission()
    {
        var missionCount = MissionManager.Instance.getMissions();
        for (int i = 0; i < missionCount.Count; i++) {
            // A row is created only when the list is shorter than the mission count. Existing rows
            // are reused and repositioned.
            if (i >= missions.Count) {
                missions.Add(missionPrefab.PoolInstantiate() as GuiElement_Mission);
            }
            missions[i].transform.parent = pauseScreen.transform;
            missions[i].transform.localScale = Vector3.one;
            // Rows stack downward 260 units apart: mission 0 at y 140, mission 1 at y -120,
            // mission 2 at y -380.
            missions[i].transform.localPosition = new Vector3(-10f, 140 - i * 260f, 0f);
            missions[i].LoadFromContent(missionCount[i]);
            missions[i].showInGame();
        }
    }


    public void showRevive() {
        // Fades the panel to nearly, not fully, transparent for the revive dialog. hideRevive
        // restores it after a 0.5 s delay.
        ta = TweenAlpha.Begin(guiPanel.gameObject, 0.2f, 0.01f, 0.0f);
    }

    public void hideRevive() {
        ta = TweenAlpha.Begin(guiPanel.gameObject, 0.2f, 1f, 0.5f);
    }


    private void gameUnpause(bool count = false)
    {
        Debug.Log("Game unpause");
        pauseScreen.SetActive(false);
        noQuestContent.Hide();

        // With count false the game resumes at once. With count true it stays paused until
        // countDown has run down from 3.
        if (!count) {
            FunSingleton<GameController>.Instance.setPause(false);
        } else {
            counterNumber = 3;
            countDown(null);
        }
    }

    public UILabel counter;
    TweenScale counterScale;
    /// <summary>
    /// Next digit to show. countDown displays it and then decrements it.
    /// </summary>
    int counterNumber = 0;
    /// <summary>
    /// Set when the app is paused while GUI input is locked. Update then pauses once the lock
    /// clears.
    /// </summary>
    bool needPause = false;

    /// <summary>
    /// Each countdown digit grows from hideSize to fullSize over 0.5 s.
    /// </summary>
    static Vector3 fullSize = new Vector3(460f, 460f, 1f);

    static Vector3 hideSize = new Vector3(0.01f, 0.01f, 0.01f);

    public GameObject drillButton;
    public GameObject leftButton;
    public GameObject rightButton;

    void countDown(UITweener tw)
    {
        // Registers itself as the scale tween's onFinished. With counterNumber 3 it shows 3, 2 and
        // 1 for 0.5 s each, and the call after 1 hides the label and unpauses. The first call
        // passes a null tween.
        if (counterNumber > 0) {
            ParticlesPlayer.particlePlayer.playSound(counterSound, 1.0f);
            counter.enabled = true;
            counter.text = counterNumber.ToString();
            counter.cachedTransform.localScale = hideSize;
            counterScale =  TweenScale.Begin(counter.gameObject, 0.5f, fullSize, 0);
            counterScale.onFinished = countDown;
            counterNumber--;
        } else {
            counter.enabled = false;
            FunSingleton<GameController>.Instance.setPause(false);
        }

    }

    void OnApplicationPause(bool pause)
    {
        // Sending the app to the background while the HUD shows pauses the game, or defers the
        // pause if GUI input is locked.
        if (IsShowed && pause) {
            if (FunSingleton<GuiManager>.Instance.inputLock.IsLocked()) {
                needPause = true;
            } else {
                startGamePause();
            }
        }
    }

    /// <summary>
    /// True while a mission popup is up. It stops further mission checks and the quest fill update
    /// in Update.
    /// </summary>
    bool anyShowed = false;
	public AudioClip counterSound;
    void showCompleted(UITweener tw)
    {
        // Popup closed: allow the next mission check and fade the panel back to full.
        anyShowed = false;
        ta = TweenAlpha.Begin(guiPanel.gameObject, 0.2f, 1f, 0f);
    }


    void Update()
    {
        if (needPause && !FunSingleton<GuiManager>.Instance.inputLock.IsLocked()) {
            needPause = false;
            startGamePause();
        }
        // Escape toggles. It closes the pause screen through the countdown, or opens it.
        if (Input.GetKeyDown(KeyCode.Escape) && !FunSingleton<GuiManager>.Instance.inputLock.IsLocked()) {
            if (pauseScreen.activeSelf) {
                gameUnpause(true);
            } else {
                startGamePause();
            }
        }


        if (anyShowed) {
            return;
        }

        if (TutorialProgressManager.Instance.allowMissions) {
            // A non-negative index selects the mission to announce. The panel fades out, and the
            // popup calls showCompleted when it closes.
            int index = MissionManager.Instance.checkMissionInGame();

            if (index >= 0) {
                anyShowed = true;
                ta = TweenAlpha.Begin(guiPanel.gameObject, 0.2f, 0.01f, 0);
                missionInGame.showInGame(MissionManager.Instance.getMissions()[index], showCompleted);
            }
        }

        // Refreshed every frame from MineManager while no popup is showing.
        mineQuestFill.fillAmount = MineManager.Instance.mineQuestProgress;
    }
}
