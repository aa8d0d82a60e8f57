/*
 * Extends the leaderboard row with a crystal reward label and shows a highlight background only on
 * the player's clan row.
 */
using UnityEngine;

public class ClanLeaderboardLastGui : ClanLeaderboardClanGui
{
	public UILabel rewardCrystals;

	public GameObject bg;

	public override void LoadFromContent(object content)
	{
		base.LoadFromContent(content);
		if (myData != null)
		{
			rewardCrystals.text = myData.reward.ToString();
			bg.SetActive(myData.clanId == InGameSerializedSingleton<ClanManager>.Instance.getClanID);
		}
	}
}
