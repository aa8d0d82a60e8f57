/*
 * Copies ClanManager's current clan leaderboard entries, in their stored order, into an object
 * list for the table to display.
 */
using System.Collections.Generic;

public class ClanLeaderboardContentHandler : GuiContentHandler
{
	public override List<object> GetContentToBeDisplayed()
	{
		List<ClanManager.ClanLeaderboardData> clanLeaderboards = InGameSerializedSingleton<ClanManager>.Instance.clanLeaderboards;
		List<object> list = new List<object>(clanLeaderboards.Count);
		int i = 0;
		for (int count = clanLeaderboards.Count; i < count; i++)
		{
			list.Add(clanLeaderboards[i]);
		}
		return list;
	}
}
