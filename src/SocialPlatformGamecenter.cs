/*
 * Game Center version of SocialPlatform. It answers name, friend and leaderboard-row lookups from
 * the inherited friends and noFriends lists, and it handles the platform's sign-in and achievement
 * callbacks. Scores reported before sign-in are queued in the inherited unreportedScores list.
 * When sign-in succeeds, playerAuthenticated sets gcCanReport and calls the base OnAuthenticated,
 * which replays that queue through ReportScore and then requests the leaderboards. Completed
 * achievements that arrive in achievementsLoaded are folded into a 64-bit mask by their position
 * in iOSidentifiers, and pending progress is then replayed. A logout notifies the owning
 * OnlineFeatures and unregisters the gamecenter data mask from ClanManager.
 */
using Prime31;
using System;
using System.Collections.Generic;
using UnityEngine;

public class SocialPlatformGamecenter : SocialPlatform
{
	/// <summary>
	/// Achievement identifiers in index order. An identifier's position here is the index passed to
	/// ReportAchievement and also its bit number in gcReportedTrophies, so reordering entries would
	/// change which bit each achievement sets.
	/// </summary>
	private string[] iOSidentifiers = new string[]
	{
		"com.renbenex.tinyminers.gc.progress_1",
		"com.renbenex.tinyminers.gc.progress_2",
		"com.renbenex.tinyminers.gc.progress_3",
		"com.renbenex.tinyminers.gc.progress_4",
		"com.renbenex.tinyminers.gc.progress_5",
		"com.renbenex.tinyminers.gc.progress_6",
		"com.renbenex.tinyminers.gc.progress_7",
		"com.renbenex.tinyminers.gc.progress_8",
		"com.renbenex.tinyminers.gc.progress_9",
		"com.renbenex.tinyminers.gc.collect_1",
		"com.renbenex.tinyminers.gc.collect_2",
		"com.renbenex.tinyminers.gc.collect_3",
		"com.renbenex.tinyminers.gc.collect_4",
		"com.renbenex.tinyminers.gc.collect_5",
		"com.renbenex.tinyminers.gc.collect_6",
		"com.renbenex.tinyminers.gc.collect_7",
		"com.renbenex.tinyminers.gc.collect_8",
		"com.renbenex.tinyminers.gc.collect_9",
		"com.renbenex.tinyminers.gc.skill_1",
		"com.renbenex.tinyminers.gc.skill_2",
		"com.renbenex.tinyminers.gc.skill_3",
		"com.renbenex.tinyminers.gc.skill_4",
		"com.renbenex.tinyminers.gc.skill_5",
		"com.renbenex.tinyminers.gc.skill_6",
		"com.renbenex.tinyminers.gc.skill_7",
		"com.renbenex.tinyminers.gc.skill_8",
		"com.renbenex.tinyminers.gc.skill_9",
		"com.renbenex.tinyminers.gc.gear_1",
		"com.renbenex.tinyminers.gc.gear_2",
		"com.renbenex.tinyminers.gc.gear_3",
		"com.renbenex.tinyminers.gc.gear_4",
		"com.renbenex.tinyminers.gc.gear_5",
		"com.renbenex.tinyminers.gc.gear_6",
		"com.renbenex.tinyminers.gc.gear_7",
		"com.renbenex.tinyminers.gc.gear_8",
		"com.renbenex.tinyminers.gc.gear_9",
		"com.renbenex.tinyminers.gc.gear_10",
		"com.renbenex.tinyminers.gc.gear_11",
		"com.renbenex.tinyminers.gc.gear_12",
		"com.renbenex.tinyminers.gc.social_1",
		"com.renbenex.tinyminers.gc.social_2",
		"com.renbenex.tinyminers.gc.social_3",
		"com.renbenex.tinyminers.gc.social_4",
		"com.renbenex.tinyminers.gc.social_5",
		"com.renbenex.tinyminers.gc.social_6",
		"com.renbenex.tinyminers.gc.social_7"
	};

	/// <summary>
	/// Bit mask of achievements the service reports as completed, where bit n stands for
	/// iOSidentifiers[n]. For example, a completed skill_1 (index 18) sets bit 18, which has the
	/// value 262144.
	/// </summary>
	private long gcReportedTrophies;

	/// <summary>
	/// Achievement progress waiting for the completed set to load, keyed by achievement index with
	/// a progress fraction as value; achievementsLoaded replays it.
	/// </summary>
	private Dictionary<int, float> toReportGC = new Dictionary<int, float>();

	/// <summary>
	/// Set once achievementsLoaded has built gcReportedTrophies.
	/// </summary>
	private bool canReportGC;

	/// <summary>
	/// True from authentication until achievements either load or fail to load.
	/// </summary>
	private bool gcAchievmentsLoading;

	/// <summary>
	/// Leaderboard ids indexed by the SocialPlatform.Leaderboard value, so their order must match
	/// the enum: Gold is 0 and Score80 is 5.
	/// </summary>
	private static string[] gcLdbIds = new string[]
	{
		"com.renbenex.tinyminers.gc.gold",
		"com.renbenex.tinyminers.gc.coins",
		"com.renbenex.tinyminers.gc.score20",
		"com.renbenex.tinyminers.gc.score40",
		"com.renbenex.tinyminers.gc.score60",
		"com.renbenex.tinyminers.gc.score80"
	};

	/// <summary>
	/// Owning manager, used to raise someSocialSitechanged on logout.
	/// </summary>
	private OnlineFeatures parent;

	/// <summary>
	/// Set by playerAuthenticated. Until then, ReportScore queues scores in unreportedScores
	/// instead.
	/// </summary>
	private bool gcCanReport;

	private string myFotoPath;

	/// <summary>
	/// One list reused by GetFriendsIds and handed to every caller as the same instance, so its
	/// contents change under them on the next rebuild.
	/// </summary>
	private List<OnlineFeatures.FriendId> cachedIds;

	/// <summary>
	/// While this is false, GetFriendsIds rebuilds the list on every call.
	/// </summary>
	private bool cachedIdsActual;

	/// <summary>
	/// The onlyReal flag the cached list was built for; a call with the other flag forces a
	/// rebuild.
	/// </summary>
	private bool onlyRealCached;

	public SocialPlatformGamecenter(OnlineFeatures onlineManager)
	{
		this.parent = onlineManager;
	}

	public override string GetMyName()
	{
		return string.Empty;
	}

	public override string GetMyFoto()
	{
		return this.myFotoPath;
	}

	public override bool IsOnline()
	{
		return false;
	}

	public override OnlineFeatures.SocialNetworks GetSocialNetwork()
	{
		return OnlineFeatures.SocialNetworks.gamecenter;
	}

	public override void SignIn()
	{
	}

	public override void Destroy()
	{
		base.Destroy();
	}

	public override bool IsFriend(string id)
	{
		// Only the friends list counts, so clan-mates in noFriends are not friends; a null friends
		// list gives false.
		SocialPlatformPlayer socialPlatformPlayer = null;
		if (this.friends != null)
		{
			socialPlatformPlayer = this.friends.Find((SocialPlatformPlayer o) => o.playerId == id);
		}
		return !(socialPlatformPlayer == null);
	}

	public void gcButtonClicked(GameObject go)
	{
		DialogGui.Instance.showTextAndOneButtons("GAME CENTER", true, Language.Get("GC_APP_LOGIN"), Language.Get("OK"), false, null, null, false, 0f, false, false, -1);
	}

	public override List<OnlineFeatures.FriendId> GetFriendsIds(bool onlyReal)
	{
		// Rebuilds the shared list from every friend, plus each noFriends entry marked clanMate
		// when onlyReal is false. For example, 2 friends and 3 others, one of them a clan-mate,
		// give 2 ids with onlyReal and 3 without. Unlike the other lookups, this loop needs
		// friends and noFriends to be non-null.
		if (!this.cachedIdsActual || onlyReal != this.onlyRealCached)
		{
			if (this.cachedIds == null)
			{
				this.cachedIds = new List<OnlineFeatures.FriendId>();
			}
			this.cachedIds.Clear();
			for (int i = 0; i < this.friends.Count; i++)
			{
				this.cachedIds.Add(new OnlineFeatures.FriendId(this.friends[i].playerId, OnlineFeatures.SocialNetworks.gamecenter));
			}
			if (!onlyReal)
			{
				for (int j = 0; j < this.noFriends.Count; j++)
				{
					if (this.noFriends[j].clanMate)
					{
						this.cachedIds.Add(new OnlineFeatures.FriendId(this.noFriends[j].playerId, OnlineFeatures.SocialNetworks.gamecenter));
					}
				}
			}
			this.onlyRealCached = onlyReal;
		}
		return this.cachedIds;
	}

	public override SocialPlatformPlayer GetFriendById(string gc, string gpgs)
	{
		// Looks players up by the gc id only; the gpgs argument plays no part here. Friends are
		// searched before noFriends, so an id found in both resolves to the friend entry.
		SocialPlatformPlayer socialPlatformPlayer = null;
		if (this.friends != null)
		{
			socialPlatformPlayer = this.friends.Find((SocialPlatformPlayer o) => o.playerId == gc);
		}
		if (socialPlatformPlayer == null && this.noFriends != null)
		{
			socialPlatformPlayer = this.noFriends.Find((SocialPlatformPlayer o) => o.playerId == gc);
		}
		return socialPlatformPlayer;
	}

	public override LeaderBoardData GetLeaderboardDataById(Dictionary<string, object> playerDict)
	{
		// Builds a leaderboard row from the dictionary's gcId entry. It returns null when the key
		// is missing, when the value is empty or not a string (the as cast gives null), or when no
		// known player has that id.
		if (playerDict.ContainsKey("gcId"))
		{
			string id = playerDict["gcId"] as string;
			if (!string.IsNullOrEmpty(id))
			{
				SocialPlatformPlayer socialPlatformPlayer = null;
				if (this.friends != null)
				{
					socialPlatformPlayer = this.friends.Find((SocialPlatformPlayer o) => o.playerId == id);
				}
				if (socialPlatformPlayer == null && this.noFriends != null)
				{
					socialPlatformPlayer = this.noFriends.Find((SocialPlatformPlayer o) => o.playerId == id);
				}
				if (socialPlatformPlayer == null)
				{
					return null;
				}
				// LeaderBoardData is a ScriptableObject, so it is made with CreateInstance rather
				// than new.
				LeaderBoardData leaderBoardData = ScriptableObject.CreateInstance<LeaderBoardData>();
				leaderBoardData.playerName = socialPlatformPlayer.GetDisplayName();
				// An empty photoPath marks a row with no photo.
				if (socialPlatformPlayer.HasProfilePhoto())
				{
					leaderBoardData.photoPath = socialPlatformPlayer.GetProfilePhotoPath();
				}
				else
				{
					leaderBoardData.photoPath = string.Empty;
				}
				leaderBoardData.socialNetworkId = id;
				return leaderBoardData;
			}
		}
		return null;
	}

	public override string GetNameForId(string playerId, bool clanMate)
	{
		// Friends are checked first. A matching noFriends entry keeps clanMate true once any
		// caller has passed true. Its name is returned only when it differs from
		// ClanManager.noName; otherwise, or when the id is unknown, noName is returned. The flag
		// stops the scan after the first matching entry.
		for (int i = 0; i < this.friends.Count; i++)
		{
			if (this.friends[i].playerId == playerId)
			{
				return this.friends[i].GetDisplayName();
			}
		}
		bool flag = false;
		for (int j = 0; j < this.noFriends.Count && !flag; j++)
		{
			if (this.noFriends[j].playerId == playerId)
			{
				flag = true;
				this.noFriends[j].clanMate = (this.noFriends[j].clanMate || clanMate);
				if (this.noFriends[j].GetDisplayName() != ClanManager.noName)
				{
					return this.noFriends[j].GetDisplayName();
				}
			}
		}
		return ClanManager.noName;
	}

	public override void ShowAchievements()
	{
	}

	public override void ReportScore(SocialPlatform.Leaderboard leaderboard, long score)
	{
		// The enum value indexes gcLdbIds; for example, Leaderboard.Score40 (3) selects the fourth
		// id.
		string id = SocialPlatformGamecenter.gcLdbIds[(int)leaderboard];
		if (this.gcCanReport)
		{
		}
		else
		{
			// Before authentication the score is queued, and OnAuthenticated later replays and
			// clears the queue.
			this.unreportedScores.Add(new SocialPlatform.UnreportedScore(leaderboard, score));
		}
	}

	public override void LoadScores(SocialPlatform.Leaderboard leaderboard)
	{
		string id = SocialPlatformGamecenter.gcLdbIds[(int)leaderboard];
	}

	public override bool ReportAchievement(int index, float progress)
	{
		this.ReportAchievementInternal(index, progress);
		// True only for a completed report (progress >= 1) whose bit in trophyDialogShowed is
		// still clear. For example, index 3 with progress 1 and trophyDialogShowed 6 tests bit
		// value 8; 6 & 8 is 0, so the result is true.
		return (InGameSerializedSingleton<EndGameProgressManager>.Instance.trophyDialogShowed & 1L << (index & 63)) == 0L && progress >= 1f;
	}

	private void playerAuthenticated()
	{
		// gcCanReport must be set before OnAuthenticated runs. Otherwise the replayed ReportScore
		// calls would add to unreportedScores while it is being enumerated, which makes the List
		// enumerator throw.
		this.gcCanReport = true;
		this.gcAchievmentsLoading = true;
		this.OnAuthenticated();
	}

	private void playerFailedToAuthenticate(string error)
	{
	}

	private void playerLoggedOut()
	{
		// The event is checked for null because no listener may be attached.
		if (this.parent != null && this.parent.someSocialSitechanged != null)
		{
			this.parent.someSocialSitechanged();
		}
		InGameSerializedSingleton<ClanManager>.Instance.unregisterSocialDataMask(OnlineFeatures.SocialNetworks.gamecenter);
	}

	private void profilePhotoLoaded(string path)
	{
	}

	private void profilePhotoFailed(string error)
	{
	}

	private void loadPlayerDataFailed(string error)
	{
	}

	private void retrieveScoresForPlayerIdFailed(string obj)
	{
	}

	private void reportScoreFailed(string obj)
	{
	}

	private void reportScoreFinished(string obj)
	{
	}

	private void achievementsLoaded(List<GameCenterAchievement> achievements)
	{
		// Each completed achievement sets the bit of its position in iOSidentifiers; identifiers
		// not in the list (index -1) are skipped.
		foreach (GameCenterAchievement current in achievements)
		{
			if (current.completed)
			{
				int num = Array.FindIndex<string>(this.iOSidentifiers, (string o) => o == current.identifier);
				if (num >= 0)
				{
					this.gcReportedTrophies |= 1L << (num & 63);
				}
			}
		}
		// Loading ends here, and every pending entry in toReportGC is then passed again to
		// ReportAchievementInternal.
		this.canReportGC = true;
		this.gcAchievmentsLoading = false;
		foreach (KeyValuePair<int, float> current2 in this.toReportGC)
		{
			this.ReportAchievementInternal(current2.Key, current2.Value);
		}
	}

	private void loadAchievementsFailed(string obj)
	{
		// On failure only the loading flag drops: canReportGC stays false and pending progress
		// stays in toReportGC.
		this.gcAchievmentsLoading = false;
	}

	private void reportAchievementFinished(string obj)
	{
	}

	private void reportAchievementFailed(string obj)
	{
	}

	private void resetAchievementsFinished()
	{
	}

	private void resetAchievementsFailed(string obj)
	{
	}

	private void retrieveAchievementMetadataFailed(string obj)
	{
	}

	private void achievementMetadataLoaded(List<GameCenterAchievementMetadata> obj)
	{
	}

	public LeaderBoardData getDataById(string id)
	{
		// Same lookup and row building as GetLeaderboardDataById, but from a bare gc id; returns
		// null when neither friends nor noFriends has that id.
		SocialPlatformPlayer socialPlatformPlayer = null;
		if (this.friends != null)
		{
			socialPlatformPlayer = this.friends.Find((SocialPlatformPlayer o) => o.playerId == id);
		}
		if (socialPlatformPlayer == null && this.noFriends != null)
		{
			socialPlatformPlayer = this.noFriends.Find((SocialPlatformPlayer o) => o.playerId == id);
		}
		if (socialPlatformPlayer == null)
		{
			return null;
		}
		LeaderBoardData leaderBoardData = ScriptableObject.CreateInstance<LeaderBoardData>();
		leaderBoardData.playerName = socialPlatformPlayer.GetDisplayName();
		if (socialPlatformPlayer.HasProfilePhoto())
		{
			leaderBoardData.photoPath = socialPlatformPlayer.GetProfilePhotoPath();
		}
		else
		{
			leaderBoardData.photoPath = string.Empty;
		}
		leaderBoardData.socialNetworkId = id;
		return leaderBoardData;
	}

	private void ReportAchievementInternal(int id, float fract)
	{
		return;
	}
}
