/*
 * Shows the week of daily rewards from MarketManager and lets the player claim today's.
 * UpdateContent fills one box per reward, up to the number of day labels. It marks days up to the
 * last claimed day as claimed, and marks today's box when a claim is open. The claim button calls
 * the market's local claim when a reward is waiting, then closes the screen either way.
 */
using System;
using UnityEngine;

public class DailyRewardsScreen : Gui
{
	// day: 1-7 in the week.
	[Serializable]
	public class DailyRewardData
	{
		public SpinnerItem.SpinnerItemData itemData;
		public bool claimed;
		public int day;

		public DailyRewardData()
		{
			itemData = new SpinnerItem.SpinnerItemData();
		}

		/// <summary>
		/// Builds a reward of the given type and amount, with its claimed flag and day set as
		/// passed.
		/// </summary>
		public DailyRewardData(SpinnerItem.SpinnerItemData.RewardType type, int amount, bool claimed, int day)
		{
			itemData = new SpinnerItem.SpinnerItemData();
			itemData.rewardType = type;
			itemData.count = amount;
			this.claimed = claimed;
			this.day = day;
		}

		/// <summary>
		/// Adds the reward to the inventory at most once; later calls do nothing.
		/// </summary>
		public void claim()
		{
			if (claimed)
			{
				return;
			}
			claimed = true;
			itemData.addToInventory(false);
		}
	}

	public UILabel[] dayLabels;
	public UISprite[] rewardSprites;
	public UILabel[] amountLabels;
	public GameObject[] claimedMarks;
	public GameObject[] todayMarks;
	public GameObject claimButton;

	protected override void Awake()
	{
		base.Awake();
		if (claimButton != null)
		{
			UIEventListener.Get(claimButton).onClick += delegate(GameObject go)
			{
				MarketManager market = InGameSerializedSingleton<MarketManager>.Instance;
				if (market.haveDailyrewardToClaim)
				{
					market.claimDailyRewardLocal();
				}
				Hide();
			};
		}
	}

	public override void UpdateContent()
	{
		base.UpdateContent();
		MarketManager market = InGameSerializedSingleton<MarketManager>.Instance;
		SerializableList<DailyRewardData> rewards = market.dailyRewardData;
		int today = market.dayToClaim;
		// Without an open claim, no today mark shows and the claim button is hidden.
		bool canClaim = market.haveDailyrewardToClaim;
		// the box of day d shows what claiming on day d pays: the reward at d modulo the week (day 7 at 0)
		for (int i = 0; i < rewards.Count && i < dayLabels.Length; i++)
		{
			int day = i + 1;
			DailyRewardData reward = rewards[day % rewards.Count];
			dayLabels[i].text = string.Format(Language.Get("DAY_X"), day);
			FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(rewardSprites[i], reward.itemData.SpriteName, reward.itemData.getScale());
			amountLabels[i].text = reward.itemData.count.ToString();
			claimedMarks[i].SetActive(day <= market.lastClaimedDay);
			todayMarks[i].SetActive(canClaim && day == today);
		}
		if (claimButton != null)
		{
			claimButton.SetActive(canClaim);
		}
	}
}
