/*
 * The energy meter in the menu draws one bottle per life up to the manager's lives limit, cloning
 * the template bottle as needed. Bottles for lives the player has are tweened to fill 0 and
 * missing ones to fill 1. It subscribes in Awake to the energy manager's energy and timer events:
 * energy changes re-tween the fills, and timer ticks update the refill countdown label. Clicking
 * the action button opens the refill dialog. GetSpeedupPrice is shared with the refill panel to
 * price a full refill.
 */
using UnityEngine;
using System.Collections.Generic;

public class MenuEnergyMeter : Gui
{
    public int baseLayer = 8;
    public UILabel refillIn;
    public Collider ActionButtonCollider;
    public Transform bottle;
    public Vector3 bottleMove;
    public Vector3 bottleMove2;
    /// <summary>
    /// Index i holds the fill sprite of bottle i, matching bottles. It stays null when no template
    /// bottle is set, which turns off all bottle drawing.
    /// </summary>
    List<UISprite> bottleFill;
    List<Transform> bottles;

    
    public override void InitialiseObject()
    {
        base.InitialiseObject();
        if (ActionButtonCollider != null)
        {
            UIEventListener.Get(ActionButtonCollider.gameObject).onClick += InternalActionClickHandle;
        }
    }

    public override void FreeResources()
    {
        base.FreeResources();
        if (ActionButtonCollider != null)
        {
            UIEventListener.Get(ActionButtonCollider.gameObject).onClick -= InternalActionClickHandle;
        }
    }
    void InternalActionClickHandle(GameObject go)
    {
        EgameStart.uploadEvent("Click_EnergyPlus");
        BigDialog.instance.showRefill();
    }

    /// <summary>
    /// Example: limit 5 and 2 missing gives cur 3 and 50 - 30 = 20. Limit 7 and 7 missing gives cur
    /// 0 and 70. With a limit of 5 or 7 the price works out to 10 per missing life.
    /// </summary>
    public static int GetSpeedupPrice(int missing) {
        var cur = EnergyManagerWithBatteries.Instance.livesLimit - missing;
        if (EnergyManagerWithBatteries.Instance.livesLimit == 7) {
            return 70 - cur * 10;
        }
        return 50 - cur * 10;
    }

    protected override void Awake()
    {
        base.Awake();
        EnergyManagerWithBatteries.Instance.energyChanged += this.OnMinerEnergyChanged;
        EnergyManagerWithBatteries.Instance.timeChanged += this.timeUpdatedEvent;
        if (bottle != null) {
            // The template bottle is entry 0 of both lists. checkAndAddBottles clones it until
            // there are livesLimit entries.
            this.bottleFill = new List<UISprite>(EnergyManagerWithBatteries.Instance.livesLimit);
            this.bottleFill.Add(bottle.FindChild("fill").GetComponent<UISprite>());
            bottles = new List<Transform>(EnergyManagerWithBatteries.Instance.livesLimit);
            bottles.Add(bottle);
            checkAndAddBottles();
        } else {
            this.bottleFill = null;
        }


    }

    /// <summary>
    /// Only ever adds bottles, so if the limit drops the extra ones are hidden rather than
    /// destroyed. Positions step from the template by bottleMove when the limit is 5 and by
    /// bottleMove2 otherwise.
    /// </summary>
    void checkAndAddBottles() {
        var need = EnergyManagerWithBatteries.Instance.livesLimit;
        while (bottleFill.Count < need)
        {
            var newBottle = (Transform)Instantiate(bottle);
            newBottle.parent = bottle.parent;
            newBottle.localScale = Vector3.one;
            newBottle.localRotation = Quaternion.identity;
            // Gives each clone two depth slots so its fill draws just above its own glass.
            // Example: base 8 and 1 existing bottle gives glass depth 10, and after the Add the
            // fill gets 8 + 2*2 - 1 = 11.
            newBottle.FindChild("bottle").GetComponent<UISprite>().depth = baseLayer + bottleFill.Count * 2;
            this.bottleFill.Add(newBottle.FindChild("fill").GetComponent<UISprite>());
            this.bottleFill[this.bottleFill.Count-1].depth = baseLayer + bottleFill.Count * 2 - 1;

            bottles.Add(newBottle);
        }
        for (int i = 0; i < bottles.Count; i++)
        {
            bottles[i].gameObject.SetActive(i < EnergyManagerWithBatteries.Instance.livesLimit);
            bottles[i].localPosition = bottle.localPosition + (need == 5 ? bottleMove : bottleMove2) * i;
        }
    }

    public override void ShowStarted()
    {
        base.ShowStarted();

        // When the screen opens, fills jump to their targets with 0.01 s tweens so no animation is
        // seen, unlike the 0.25 s tweens in updateFill.
        if (this.bottleFill != null) {
            checkAndAddBottles();
            for (int i = 0; i < EnergyManagerWithBatteries.Instance.getLives(); i++)
            {
                this.bottleFill[i].fillAmount = 0;
                TweenFillAmount tw = TweenFillAmount.Begin(this.bottleFill[i].gameObject, 0.01f, 0, 0);
                tw.method = UITweener.Method.EaseIn;
                tw.style = UITweener.Style.Once;
            }

            for (int i = EnergyManagerWithBatteries.Instance.getLives(); i < EnergyManagerWithBatteries.Instance.livesLimit; i++)
            {
                this.bottleFill[i].fillAmount = 1;
                TweenFillAmount tw = TweenFillAmount.Begin(this.bottleFill[i].gameObject, 0.01f, 1, 0);
                tw.method = UITweener.Method.EaseIn;
                tw.style = UITweener.Style.Once;
            }
        }
        // Asks the manager to fire its events again, so the countdown label and fills get current
        // values at once.
        EnergyManagerWithBatteries.Instance.fireEvents();
    }

    void updateFill(int lives) {
        // Skips updates while the meter is hidden. ShowStarted brings the fills in line again when
        // it reopens.
        if (this.bottleFill != null && this.gameObject.activeInHierarchy) {
            checkAndAddBottles();
            for (int i = 0; i < lives; i++)
            {
                TweenFillAmount tw = TweenFillAmount.Begin(this.bottleFill[i].gameObject, 0.25f, 0, 0);
                tw.method = UITweener.Method.EaseIn;
                tw.style = UITweener.Style.Once;
            }

            for (int i = lives; i < EnergyManagerWithBatteries.Instance.livesLimit; i++)
            {
                TweenFillAmount tw = TweenFillAmount.Begin(this.bottleFill[i].gameObject, 0.25f, 1, 0);
                tw.method = UITweener.Method.EaseIn;
                tw.style = UITweener.Style.Once;
            }
        }
    }

    

    public void timeUpdatedEvent(float toRefill)
    {
        if (refillIn != null)
        {
            // The label is hidden once 0.05 s or less is left. Minutes and seconds are split as in
            // the refill panel, with a 60 s result rolling into the next minute.
            refillIn.gameObject.SetActive(toRefill > 0.05f);
            int mins = Mathf.FloorToInt(toRefill / 60);
            int secs = Mathf.CeilToInt(toRefill - mins * 60);
            if (secs >= 60)
            {
                mins++;
                secs -= 60;
            }
            refillIn.text = string.Format(Language.Get("ENERGY_REFILL"), mins, secs);
        }
    }
            
    public void OnMinerEnergyChanged(int minerLives, bool dirAdd)
    {
        updateFill(minerLives);
    }
}
