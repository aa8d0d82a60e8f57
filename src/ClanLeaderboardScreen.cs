/*
 * Drives the clan leaderboard screen: it requests data from ClanManager, refreshes when the
 * data-loaded event fires, lays out one reward row per reward tier and counts down to the
 * leaderboard reset. fromRefresh is a seconds timer that Update advances; past 361 it requests
 * data again, so setting it to 298 schedules a retry after about 63 seconds and 0 waits the full
 * interval. showOK decides whether the leaderboard widgets or the loading or error text are
 * visible.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ClanLeaderboardScreen : GuiRoot
{
	public UILabel counter;

	public ClanLdbRewardSetter setterBase;

	public List<ClanLdbRewardSetter> setters;

	public UILabel loadingText;

	public GameObject[] onlySuccesfulyShowed;

	public ClanLeaderboardClanGui meGui;

	public ClanLeaderboardLastResult resultDialog;

	private float fromRefresh;

	private bool noError = true;

	private bool showOK = true;

	public override void ShowStarted()
	{
		FunSingleton<GameController>.Instance.setMenu("menu - clan war", true);
		base.ShowStarted();
		// Subscribing before the request lets the handler catch a load that completes during this
		// screen's lifetime.
		InGameSerializedSingleton<ClanManager>.Instance.onClanLeaderboardDataLoaded += dataChanged;
		resultDialog.gameObject.SetActive(false);
		InGameSerializedSingleton<ClanManager>.Instance.getClanLeaderboardData();
		if (!InGameSerializedSingleton<ClanManager>.Instance.clanLDBloadInProgres)
		{
			fromRefresh = 298f;
		}
		else
		{
			fromRefresh = 0f;
			noError = true;
		}
		InGameSerializedSingleton<ClanManager>.Instance.checkLastClanLDBReward();
	}

	public override void ShowFinished()
	{
		base.ShowFinished();
	}

	public override void HideStarted()
	{
		base.HideStarted();
		// Unsubscribing here stops a hidden screen from reacting to later loads.
		InGameSerializedSingleton<ClanManager>.Instance.onClanLeaderboardDataLoaded -= dataChanged;
	}

	private void dataChanged(bool succesfullty)
	{
		noError = succesfullty;
		UpdateContent();
		// Success restarts the full refresh interval; failure schedules a retry about 63 seconds
		// later.
		fromRefresh = ((!succesfullty) ? 298f : 0f);
	}

	public override void UpdateContent()
	{
		if (setters == null)
		{
			setters = new List<ClanLdbRewardSetter>();
		}
		List<Tuple<string, int>> ldbRewards = InGameSerializedSingleton<ClanManager>.Instance.ldbRewards;
		if (setters.Count == 0)
		{
			setters.Add(setterBase);
		}
		// Each added row is cloned from setterBase and shifted 200 units left per index, e.g.
		// index 2 sits 400 left of the base.
		for (int i = setters.Count; i < ldbRewards.Count; i++)
		{
			ClanLdbRewardSetter clanLdbRewardSetter = UnityEngine.Object.Instantiate(setterBase);
			Transform transform = clanLdbRewardSetter.transform;
			transform.parent = setterBase.transform.parent;
			transform.localScale = Vector3.one;
			Vector3 localPosition = setterBase.transform.localPosition;
			localPosition.x -= i * 200;
			transform.localPosition = localPosition;
			setters.Add(clanLdbRewardSetter);
		}
		meGui.LoadFromContent(InGameSerializedSingleton<ClanManager>.Instance.getMyClanLDBObject);
		meGui.UpdateContent();
		showOK = noError;
		// A failed load still shows old data if the reset is in the future and entries exist; a
		// passed reset hides it regardless.
		if (!showOK && InGameSerializedSingleton<ClanManager>.Instance.ldbResetIn > DateTime.UtcNow && InGameSerializedSingleton<ClanManager>.Instance.clanLeaderboards.Count > 0)
		{
			showOK = true;
		}
		if (InGameSerializedSingleton<ClanManager>.Instance.ldbResetIn < DateTime.UtcNow)
		{
			showOK = false;
		}
		for (int j = 0; j < onlySuccesfulyShowed.Length; j++)
		{
			onlySuccesfulyShowed[j].SetActive(showOK);
		}
		if (!showOK)
		{
			// Clearing the rewards leaves zero rows active in the loops below.
			ldbRewards.Clear();
			if (noError)
			{
				loadingText.text = Language.Get("connecting");
				InGameSerializedSingleton<ClanManager>.Instance.getClanLeaderboardData();
			}
			else
			{
				loadingText.text = Language.Get("db_failed");
			}
		}
		loadingText.gameObject.SetActive(!showOK);
		for (int k = 0; k < ldbRewards.Count; k++)
		{
			// Rewards fill from the end of the list, so reward 0 lands on the leftmost,
			// last-created row.
			setters[setters.Count - k - 1].setData(ldbRewards[k].Value1, ldbRewards[k].Value2.ToString());
			setters[setters.Count - k - 1].gameObject.SetActive(true);
		}
		counter.enabled = noError;
		for (int l = ldbRewards.Count; l < setters.Count; l++)
		{
			setters[setters.Count - l - 1].gameObject.SetActive(false);
		}
		setCounter();
		base.UpdateContent();
	}

	private void setCounter()
	{
		if (InGameSerializedSingleton<ClanManager>.Instance.ldbResetIn > DateTime.MinValue)
		{
			// Once the reset passes, setting ldbResetIn to MinValue makes the nested UpdateContent
			// call take the LOADING branch instead of recursing here.
			TimeSpan timeSpan = InGameSerializedSingleton<ClanManager>.Instance.ldbResetIn - DateTime.UtcNow;
			if (timeSpan < TimeSpan.Zero)
			{
				InGameSerializedSingleton<ClanManager>.Instance.ldbResetIn = DateTime.MinValue;
				noError = true;
				InGameSerializedSingleton<ClanManager>.Instance.getClanLeaderboardData();
				InGameSerializedSingleton<ClanManager>.Instance.checkLastClanLDBReward();
				UpdateContent();
				fromRefresh = 0f;
				return;
			}
			int num = timeSpan.Days;
			int num2 = timeSpan.Hours;
			int num3 = timeSpan.Minutes;
			// More than 5 leftover seconds round the minute up, carrying into hours and days, e.g.
			// 1d 23h 59m 10s shows as 2d 0h 0m.
			if (timeSpan.Seconds > 5)
			{
				num3++;
			}
			if (num3 > 59)
			{
				num3 -= 60;
				num2++;
			}
			if (num2 > 23)
			{
				num2 -= 24;
				num++;
			}
			counter.text = string.Format("{0}{3} {1}{4} {2}{5}", num, num2, num3, Language.Get("day_symbol"), Language.Get("hour_symbol"), Language.Get("minutes_symbol"));
		}
		else
		{
			counter.text = Language.Get("LOADING");
		}
	}

	private void Update()
	{
		fromRefresh += Time.deltaTime;
		if (showOK)
		{
			setCounter();
		}
		// While the timer stays above 361, a data request is made every frame until dataChanged
		// resets it.
		if (!(fromRefresh <= 361f))
		{
			InGameSerializedSingleton<ClanManager>.Instance.getClanLeaderboardData();
			if (InGameSerializedSingleton<ClanManager>.Instance.clanLDBloadInProgres)
			{
				loadingText.text = Language.Get("connecting");
			}
		}
	}
}
