/*
 * Runs the revive dialog shown when the miner dies. show fills the cost labels, missions, score
 * and leaderboard line, lays out one or both revive buttons, and fades and scales the dialog in.
 * The countdown starts when the fade ends and resetTimer runs. Update counts down and, at zero,
 * hides the dialog and kills the miner for good, just as confirming give-up does. Opening the
 * give-up confirmation or the crystal shop stops the countdown, and returning restarts it from
 * fullTimer.
 */
using UnityEngine;
using System.Collections.Generic;

public class ReviveDialog : MonoBehaviour, IDialog
{
    /// <summary>
    /// Countdown length in seconds; it is also the divisor for both fill bars and is added to the
    /// small button collider's width.
    /// </summary>
    private const float fullTimer = 20;
    public HUD hudScreen;
    public GameObject dieButton;
    public GameObject reviveButton;
    public GameObject smallReviveButton;
    public GameObject addCrystals;
    public GuiElement_Mission missionPrefab;
    public MineQuestDisplayer mineQuest;
    public GameObject center;
    public UISprite timerFillSmall;
    public UISprite timerFillBig;
    public UILabel reviceCostLabel;
    public UILabel smallReviveCostLabel;
    public UILabel score;
    public Transform smallCrystal;

    public Transform smallBG;
    public LineWithSprites smallReviveLine;
    public LeaderboardLine ldbLine;

    public BoxCollider smallColider;

    Miner miner;
    TweenScale ts;

    private static Vector3 smallBGsize = new Vector3(520, 162, 1);
    private static Vector3 bigBGsize = new Vector3(900, 162, 1);


    private static Vector3 bothPos = new Vector3(-275, -640, 0);
    private static Vector3 singlePos = new Vector3(0, -640, 0);

    private void Awake()
    {
        UIEventListener.Get(dieButton).onClick += dieClicked;
        UIEventListener.Get(reviveButton).onClick += reviveClicked;
        UIEventListener.Get(smallReviveButton).onClick += reviveClicked;
        UIEventListener.Get(addCrystals).onClick += addCrystalsClick;
    }

    /// <summary>
    /// smallCost and cost of zero or less show the localized free label instead of a number.
    /// </summary>
    public void show(Miner m, int smallCost, int cost)
    {
        miner = m;
        prepareMission();
        mineQuest.preset();
        if (cost <= 0)
            reviceCostLabel.text = Language.Get("FREE");//"darmowy";
        else
            reviceCostLabel.text = cost.ToString();

        if (smallCost <= 0)
            smallReviveCostLabel.text = Language.Get("FREE");
        else
            smallReviveCostLabel.text = smallCost.ToString();

        string[] btns = new string[] { "item-crystal" };
        string[] strs;
        Vector3 pos;
        Vector3 pos2;

        // When the big revive is available, both buttons show: the small one moves left to bothPos
        // with the narrow 520 background. Otherwise it sits centered at singlePos with the wide
        // 900 background.
        if (EnergyManagerWithBatteries.Instance.canBigRevive)
        {
            reviveButton.SetActive(true);
            strs = new string[] { string.Format("+ {0}", 10f) };
            pos = new Vector3(-205, 10, -1);
            pos2 = new Vector3(132, 10, -2);
            smallReviveButton.transform.localPosition = bothPos;
            smallBG.localScale = smallBGsize;
            timerFillSmall.cachedTransform.localScale = smallBGsize;
        }
        else
        {
            reviveButton.SetActive(false);
            strs = new string[] { string.Format("{0}", Language.Get("revive") + Miner.ReviveGetDiamond), ")" };
            pos = new Vector3(-395, 10, -1);
            pos2 = new Vector3(322, 10, -2);
            smallReviveButton.transform.localPosition = singlePos;
            smallBG.localScale = bigBGsize;
            timerFillSmall.cachedTransform.localScale = bigBGsize;
        }
        smallReviveLine.setByText(strs, btns, pos, UIWidget.Pivot.Left);
        smallCrystal.localPosition = pos2;
        // The cost label sits 8 units left of the crystal icon and one step behind it in z.
        pos2.x -= 8;
        pos2.z = -1;
        smallReviveCostLabel.cachedTransform.localPosition = pos2;

        Vector3 size = smallColider.size;
        // The click area is the background width plus fullTimer: 520 + 20 = 540 or 900 + 20 = 920.
        size.x = (smallBG.localScale.x + fullTimer);
        smallColider.size = size;

        score.text = ScoreManager.Instance.digScore.ToString("N0");
        ldbLine.preset();

        timer = 30;

        timerFillBig.fillAmount = 1;
        timerFillSmall.fillAmount = 1;

        gameObject.SetActive(true);
        GetComponent<UIPanel>().alpha = 0;
        // The countdown only gets its full value and is enabled in this callback, after the
        // half-second fade-in.
        TweenAlpha ta = TweenAlpha.Begin(gameObject, 0.5f, 1, 0.5f);
        ta.onFinished = (o) =>
        {
            resetTimer();
        };

        center.transform.localScale = new Vector3(0.001f, 0.001f, 0.001f);
        ts = TweenScale.Begin(center, 0.5f, Vector3.one, 0.5f);
        hudScreen.showRevive();
        GuiManager.Instance.dialogManager.RegisterOpen(this);
    }

    public void hide()
    {
        GuiManager.Instance.dialogManager.RegisterHide(this);
        
        hudScreen.hideRevive();
        // Disabling stops Update, so the timeout branch cannot fire again while the fade-out runs.
        enabled = false;
        GetComponent<UIPanel>().alpha = 1;
        TweenAlpha ta = TweenAlpha.Begin(gameObject, 0.5f, 0, 0);
        // Pooled mission elements are released only after the fade-out, so they stay visible while
        // it runs.
        ta.onFinished = (o) =>
        {
            gameObject.SetActive(false);
            for (int k = 0; k < missions.Count; ++k)
            {
                missions[k].MarkAsPoolFree();
            }
            missions.Clear();
        };
    }

    /// <summary>
    /// Closing from the dialog manager goes through the give-up confirmation rather than hiding at
    /// once.
    /// </summary>
    public void DoClose()
    {
        dieClicked(null);
    }

    public float timer = fullTimer;
    void Update()
    {
        timer -= Time.deltaTime;
        // Hide runs first so the component is disabled before the miner is killed, which makes
        // this branch run once.
        if (timer < 0)
        {
            hide();
            miner.IsAlive = true;
            miner.Kill(true);
        }
        // Fill goes from 1 down to 0; for example, 5 seconds left of 20 gives 0.25.
        timerFillSmall.fillAmount = timer / fullTimer;
        timerFillBig.fillAmount = timerFillSmall.fillAmount;
    }

    void shopHide(object o)
    {
        resetTimer();
    }

    public void resetTimer()
    {
        timer = fullTimer;
        enabled = true;
    }

    List<GuiElement_Mission> missions = new List<GuiElement_Mission>();

    /// <summary>
    /// Grows the pooled list as needed and places one element per mission, 220 units apart: y is
    /// 206, then -14, then -234.
    /// </summary>
    private void prepareMission()
    {
        List<MissionManager.Mission> ms = MissionManager.Instance.getMissions();
        for (int k = 0; k < ms.Count; ++k)
        {
            if (k >= missions.Count)
            {
                missions.Add(missionPrefab.PoolInstantiate() as GuiElement_Mission);
            }
            missions[k].transform.parent = center.transform;
            missions[k].transform.localScale = Vector3.one;
            missions[k].transform.localPosition = new Vector3(-10, 206 - k * 220);
            missions[k].LoadFromContent(ms[k]);
            missions[k].showInGame();
        }
    }

    private void dieClicked(GameObject go)
    {
        // The countdown is paused while the confirmation is open; cancelling restarts it from
        // full, and confirming hides the dialog and kills the miner.
        enabled = false;

        FullInventoryDialog.instance.showForGiveUp(() => 
        {
            hide();
            miner.IsAlive = true;
            miner.Kill(true);

        }, () => { resetTimer(); });
    }

    private void reviveClicked(GameObject go)
    {
        EgameStart.uploadEvent("Relive");
        EgameStart.Instance.charge(EgameStart.CHARGEID.REVIVE, EgameStart.CHARGETYPE.SMS);
    }

    private void addCrystalsClick(GameObject go)
    {
        // The countdown is paused while the shop is open; shopHide restarts it from full when the
        // shop closes.
        enabled = false;
        System.Action<object> ob = shopHide;
        ScreenGuiContainer.Instance.getCrystals(ob);
    }

    /// <summary>
    /// The explicit IDialog members return this component's own transform and game object.
    /// </summary>
    Transform IDialog.transform
    {
        get { return transform; }
    }

    GameObject IDialog.gameObject
    {
        get { return gameObject; }
    }
}
