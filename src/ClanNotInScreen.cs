/*
 * Runs the menu for players with no clan. Its buttons open clan creation or the search dialog.
 * From show start to hide start it listens to the clan manager's sample-changed event, then
 * refreshes the pooled suggestion table on success or shows a failure text. Update re-requests the
 * sample once the counter passes 61 seconds, and a successful load resets that counter. A first
 * integer parameter of 2 makes the screen open clan creation once its show finishes.
 */
using System;
using UnityEngine;

public class ClanNotInScreen : GuiRoot
{
    public GameObject createClanButton;
    public GameObject searchClanButton;
    public GameObject searchClanDialog;

    public UITableWithPooledContent clanSample;

    public UILabel connectingLabel;

    public bool autoCreate;

    /// <summary>
    /// Seconds since the last timed request or successful load, compared against 61 in Update.
    /// </summary>
    float updateCounter = 0;

    protected override void Awake()
    {
        base.Awake();
        UIEventListener.Get(createClanButton).onClick += delegate (GameObject o) {

            FunSingleton<ClanNameInserter>.Instance.showForCreate();
        };



        UIEventListener.Get(searchClanButton).onClick += delegate (GameObject o) {

            searchClanDialog.SetActive(true);
        };

    }

    public override void ShowStarted()
    {
        FunSingleton<GameController>.Instance.setMenu("menu - clan not in clan", true);
        base.ShowStarted();
        searchClanDialog.SetActive(false);

        InGameSerializedSingleton<ClanManager>.Instance.clanSampleChanged += clanSampleLoaded;

        // Passes true only when no sample is cached yet (null or zero entries), the same test that
        // decides below whether the connecting label is shown.
        InGameSerializedSingleton<ClanManager>.Instance.getClanSample(InGameSerializedSingleton<ClanManager>.Instance.sampleClanInfo == null || InGameSerializedSingleton<ClanManager>.Instance.sampleClanInfo.Count < 1);

        connectingLabel.text = "connecting";
        connectingLabel.enabled = (InGameSerializedSingleton<ClanManager>.Instance.sampleClanInfo == null || InGameSerializedSingleton<ClanManager>.Instance.sampleClanInfo.Count < 1) && InGameSerializedSingleton<ClanManager>.Instance.calnSampleInProgress;

        updateCounter = 0;
    }

    public override void ShowFinished()
    {
        base.ShowFinished();

        if (autoCreate)
        {
            FunSingleton<ClanNameInserter>.Instance.showForCreate();

        }
        // Cleared after every finished show, so the automatic open happens only for the show that
        // received parameter 2.
        autoCreate = false;
    }

    public override void LoadParameters(params object[] Parameters)
    {
        base.LoadParameters(Parameters);
        if (Parameters != null && Parameters.Length > 0)
        {
            if (Parameters[0] is int)
            {
                int which = (int)Parameters[0];
                if (which == 2)
                {
                    autoCreate = true;

                }
            }
        }
    }

    public void clanSampleLoaded(bool b)
    {
        if (b)
        {
            connectingLabel.enabled = false;
            clanSample.UpdateContent();
            updateCounter = 0;
        }
        else
        {
            connectingLabel.text = "db_failed";



        }

    }

    public override void HideStarted()
    {
        base.HideStarted();
        // Must mirror the subscription in ShowStarted; otherwise each show adds another handler
        // and the hidden screen keeps reacting to sample changes.
        InGameSerializedSingleton<ClanManager>.Instance.clanSampleChanged -= clanSampleLoaded;
        searchClanDialog.SetActive(false);
    }

    void Update()
    {

        updateCounter += Time.deltaTime;

        // A request goes out only after more than 61 accumulated seconds, and resetting the
        // counter afterwards starts the next interval from zero.
        if (updateCounter > 61)
        {
            InGameSerializedSingleton<ClanManager>.Instance.getClanSample(false);

            if (InGameSerializedSingleton<ClanManager>.Instance.calnSampleInProgress)
            {
                connectingLabel.text = "connecting";
            }



            updateCounter = 0;
        }



    }
}
