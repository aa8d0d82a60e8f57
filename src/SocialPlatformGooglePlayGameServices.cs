/*
 * Google Play Game Services version of SocialPlatform. It holds state for cached friend ids,
 * queued achievement progress and cloud files to load, while its overrides return fixed answers:
 * not online, the name "ME", no friends, no photo, ClanManager.noName for names and null for
 * lookups. GetFriendsIds hands out the shared cachedIds list, and ReportAchievement decides
 * whether the trophy dialog should appear using the same bit test as the Game Center version.
 */
using System.Collections.Generic;

public class SocialPlatformGooglePlayGameServices : SocialPlatform
{
	private OnlineFeatures parent;

	private bool cachedIdsActual;

	private bool onlyRealCached;

	/// <summary>
	/// Created at construction, so GetFriendsIds never returns null, and every caller gets this
	/// same instance.
	/// </summary>
	private List<OnlineFeatures.FriendId> cachedIds = new List<OnlineFeatures.FriendId>();

	private long reportedAchievements;

	private Dictionary<int, float> toReportAchievements = new Dictionary<int, float>();

	private bool canReportAchievements;

	private bool achievementsLoading;

	private List<string> cloudFilesToLoad = new List<string>();

	public SocialPlatformGooglePlayGameServices(OnlineFeatures parent)
	{
		this.GPGSDebug("Initializing SocialPlatform ..");
		this.parent = parent;
	}

	public override void SignIn()
	{
	}

	public override void SignOut()
	{
	}

	public override void Destroy()
	{
		base.Destroy();
	}

	public override bool IsOnline()
	{
		return false;
	}

	public override OnlineFeatures.SocialNetworks GetSocialNetwork()
	{
		return OnlineFeatures.SocialNetworks.playgameservices;
	}

	public override string GetMyName()
	{
		return "ME";
	}

	public override bool IsFriend(string playerId)
	{
		return false;
	}

	public override string GetMyFoto()
	{
		return string.Empty;
	}

	public override string GetNameForId(string playerId, bool clanMate)
	{
		return ClanManager.noName;
	}

	public override void ShowAchievements()
	{
	}

	public override SocialPlatformPlayer GetFriendById(string gc, string gpgs)
	{
		return null;
	}

	public override LeaderBoardData GetLeaderboardDataById(Dictionary<string, object> playerDict)
	{
		return null;
	}

	public override List<OnlineFeatures.FriendId> GetFriendsIds(bool onlyReal)
	{
		return this.cachedIds;
	}

	private void GPGSDebug(string msg)
	{
	}

	public override void ReportScore(SocialPlatform.Leaderboard leaderboard, long score)
	{
	}

	public override void LoadScores(SocialPlatform.Leaderboard leaderboard)
	{
	}

	private void LoadAchievements()
	{
		this.GPGSDebug("start loading achievements");
	}

	public override bool ReportAchievement(int index, float progress)
	{
		this.GPGSDebug("ReportAchievement index: " + index);
		// True only when progress >= 1 and bit (index & 63) of trophyDialogShowed is clear. For
		// example, index 65 tests bit 1 because 65 & 63 is 1.
		return (InGameSerializedSingleton<EndGameProgressManager>.Instance.trophyDialogShowed & 1L << (index & 63)) == 0L && progress >= 1f;
	}

	public override void SaveToCloud(string filename, byte[] data)
	{
	}

	public override void LoadFromCloud(string filename)
	{
	}
}
