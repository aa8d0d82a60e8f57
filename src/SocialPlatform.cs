/*
 * Base class for the social services. It holds the friends, noFriends and queued-score lists that
 * subclasses fill and read, and it gives every query a neutral default. Init creates the concrete
 * platform object. Subclasses call the protected OnAuthenticated after sign-in, which flushes the
 * scores reported while offline, requests the leaderboards and then raises onAuthenticated.
 */
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

public class SocialPlatform
{
	/// <summary>
	/// These values index each platform's leaderboard id array, so their order matters: Gold is 0
	/// through Score80, which is 5.
	/// </summary>
	public enum Leaderboard
	{
		Gold,
		Coins,
		Score20,
		Score40,
		Score60,
		Score80
	}

	public class UnreportedScore
	{
		public SocialPlatform.Leaderboard leaderboard;

		public long score;

		public UnreportedScore(SocialPlatform.Leaderboard leaderboard, long score)
		{
			this.leaderboard = leaderboard;
			this.score = score;
		}
	}

	public Action onAuthenticated;

	public Action<SocialPlatform.Leaderboard, long> onPlayerScoreRetrieved;

	public Action<string, byte[]> onLoadFromCloud;

	public List<SocialPlatformPlayer> friends = new List<SocialPlatformPlayer>();

	/// <summary>
	/// Known players who are not friends, such as clan-mates resolved for leaderboards.
	/// </summary>
	public List<SocialPlatformPlayer> noFriends = new List<SocialPlatformPlayer>();

	/// <summary>
	/// Scores reported before sign-in, kept in report order and emptied by OnAuthenticated.
	/// </summary>
	public List<SocialPlatform.UnreportedScore> unreportedScores = new List<SocialPlatform.UnreportedScore>();

	public static SocialPlatform Init(OnlineFeatures parent)
	{
		// Returns the Google Play Game Services object whatever the device.
		return new SocialPlatformGooglePlayGameServices(parent);
	}

	public virtual void SignIn()
	{
	}

	public virtual void SignOut()
	{
	}

	protected void OnAuthenticated()
	{
		// ReportScore must not add to unreportedScores during this loop, because changing a List
		// while enumerating it throws; subclasses therefore mark themselves able to report before
		// calling here.
		using (List<SocialPlatform.UnreportedScore>.Enumerator enumerator = this.unreportedScores.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				SocialPlatform.UnreportedScore current = enumerator.Current;
				this.ReportScore(current.leaderboard, current.score);
			}
		}
		this.unreportedScores.Clear();
		// After the flush, every leaderboard except Coins is requested.
		this.LoadScores(SocialPlatform.Leaderboard.Gold);
		this.LoadScores(SocialPlatform.Leaderboard.Score20);
		this.LoadScores(SocialPlatform.Leaderboard.Score40);
		this.LoadScores(SocialPlatform.Leaderboard.Score60);
		this.LoadScores(SocialPlatform.Leaderboard.Score80);
		if (this.onAuthenticated != null)
		{
			this.onAuthenticated();
		}
	}

	public virtual void Destroy()
	{
		// Only the score callback is cleared; onAuthenticated and onLoadFromCloud stay attached.
		this.onPlayerScoreRetrieved = null;
	}

	public virtual bool IsOnline()
	{
		return false;
	}

	public virtual OnlineFeatures.SocialNetworks GetSocialNetwork()
	{
		// The base class has no network, so subclasses must override this.
		throw new NotSupportedException();
	}

	public virtual string GetMyName()
	{
		return string.Empty;
	}

	public virtual bool IsFriend(string playerId)
	{
		return false;
	}

	public virtual string GetMyFoto()
	{
		return string.Empty;
	}

	public virtual string GetNameForId(string playerId, bool clanMate = false)
	{
		return ClanManager.noName;
	}

	public virtual void ShowAchievements()
	{
	}

	public virtual SocialPlatformPlayer GetFriendById(string gc, string gpgs)
	{
		return null;
	}

	public virtual LeaderBoardData GetLeaderboardDataById(Dictionary<string, object> playerDict)
	{
		return null;
	}

	public virtual List<OnlineFeatures.FriendId> GetFriendsIds(bool onlyReal)
	{
		return new List<OnlineFeatures.FriendId>();
	}

	public virtual void ReportScore(SocialPlatform.Leaderboard leaderboard, long score)
	{
	}

	public virtual void LoadScores(SocialPlatform.Leaderboard leaderboard)
	{
	}

	public virtual bool ReportAchievement(int index, float progress)
	{
		return false;
	}

	public virtual void SaveToCloud(string fileName, byte[] data)
	{
	}

	public virtual void LoadFromCloud(string filename)
	{
	}
}
