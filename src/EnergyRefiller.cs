/*
 * Keeps the energy refill panel of a parent dialog showing the time until the next refill, the
 * price to refill every missing life, and the right button layout. It listens to the energy
 * manager's timer and to the shop's refill-ad preload event while enabled, and tells the parent
 * dialog whether a refill is possible. needFireCode makes sure the dialog gets that notice only
 * when the full or not-full state changes.
 */
using UnityEngine;

public class EnergyRefiller : MonoBehaviour
{
    public UILabel time;
    public UILabel cost;
    public UILabel button1Label;
    public GameObject costHolder;

    public BigDialog parentDialog;

    /// <summary>
    /// 0 = nothing reported since enable, 1 = "full" reported, -1 = "lives missing" reported.
    /// </summary>
    int needFireCode = 0;

    void OnEnable() {
        // Resetting to 0 on each enable makes the first timer tick report its state to the dialog,
        // whichever state it is.
        needFireCode = 0;
        EnergyManagerWithBatteries.Instance.timeChanged += timeUpdatedEvent;
        FunSingleton<ShopControler>.Instance.refillAdPreloaded += adChangeStatus;
    }

    void OnDisable() {
        // The null checks let the unsubscribe run during teardown, when either singleton may
        // already be gone.
        if (EnergyManagerWithBatteries.Instance != null) {
            EnergyManagerWithBatteries.Instance.timeChanged -= timeUpdatedEvent;
        }
        if (FunSingleton<ShopControler>.Instance != null) {
            FunSingleton<ShopControler>.Instance.refillAdPreloaded -= adChangeStatus;
        }
    }

    void adChangeStatus()
    {
        if (parentDialog != null)
        {
            var cur = EnergyManagerWithBatteries.Instance.getLives();
            var missing = EnergyManagerWithBatteries.Instance.livesLimit - cur;
            parentDialog.updateContentForRefill(missing > 0);
        }
    }


    /// <summary>
    /// toRefill is in seconds. Example: 125.3 gives 2 min and ceil(5.3) = 6 s, while 119.5 gives 1
    /// min and ceil(59.5) = 60 s, which the rollover turns into 2 min 0 s.
    /// </summary>
    public void timeUpdatedEvent(float toRefill)
    {
        int mins = (int)Mathf.Floor(toRefill / 60);
        int secs = Mathf.CeilToInt(toRefill - mins * 60);
        if (secs >= 60)
        {
            mins++;
            secs -= 60;
        }

        var cur = EnergyManagerWithBatteries.Instance.getLives();
        var missing = EnergyManagerWithBatteries.Instance.livesLimit - cur;

        
        // When lives are full the cost box is hidden and the button becomes a centred OK.
        // Otherwise the countdown, the price for every missing life and a left-aligned refill
        // button are shown.
        if (missing == 0)
        {
            time.text = Language.Get("Full_energy");
            costHolder.SetActive(false);
            button1Label.text = "OK";
            button1Label.pivot = UIWidget.Pivot.Center;
            button1Label.cachedTransform.localScale = BigDialog.buttonBigTextSize;
            button1Label.cachedTransform.localPosition = BigDialog.buttonBigTextPos;
            // The parent is called only on the switch into the full state. Ticks that follow while
            // still full skip it.
            if (needFireCode < 1)
            {
                if (parentDialog != null)
                {
                    parentDialog.updateContentForRefill(false);
                }
                needFireCode = 1;
            }
        }
        else
        {
            // Under a minute only the seconds are shown. Otherwise minutes and seconds, each with
            // its localised suffix.
            time.text = string.Format(Language.Get("Energy_refill"), mins > 0 ? mins + Language.Get("minutes_symbol") + secs + Language.Get("seconds_symbol") : secs.ToString("0") + Language.Get("seconds_symbol"));
            cost.text = MenuEnergyMeter.GetSpeedupPrice(missing).ToString();
            cost.color = Color.black;
            costHolder.SetActive(true);
            button1Label.text = "refill_all";
            button1Label.pivot = UIWidget.Pivot.Left;
            button1Label.cachedTransform.localScale = DialogGui.recipeTextSize;
            button1Label.cachedTransform.localPosition = BigDialog.buttonBilLeftTextPos;
            // Same rule as the full branch, reporting the change to "lives missing" once until the
            // state changes again.
            if (needFireCode > -1) {
                if (parentDialog != null) {
                    parentDialog.updateContentForRefill(true);
                }
                needFireCode = -1;
            }
        }
    }
}
