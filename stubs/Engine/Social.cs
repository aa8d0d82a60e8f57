// Stands in for the Unity engine: Social (never signed in), UnityEngine.SocialPlatforms interfaces, UnityEngine.UI namespace.
using System;

namespace UnityEngine.SocialPlatforms
{
    public enum UserState { Online, OnlineAndAway, OnlineAndBusy, Offline, Playing }
    public enum UserScope { Global, FriendsOnly }
    public enum TimeScope { Today, Week, AllTime }
    public partial struct Range { public int from, count; public Range(int fromValue, int valueCount) { from = fromValue; count = valueCount; } }
    public interface IUserProfile { string userName { get; } string id { get; } bool isFriend { get; } UserState state { get; } Texture2D image { get; } }
    public interface ILocalUser : IUserProfile { void Authenticate(Action<bool> callback); void LoadFriends(Action<bool> callback); IUserProfile[] friends { get; } bool authenticated { get; } bool underage { get; } }
    public interface IScore { void ReportScore(Action<bool> callback); string leaderboardID { get; set; } long value { get; set; } DateTime date { get; } string formattedValue { get; } string userID { get; } int rank { get; } }
    public interface IAchievement { void ReportProgress(Action<bool> callback); string id { get; set; } double percentCompleted { get; set; } bool completed { get; } bool hidden { get; } DateTime lastReportedDate { get; } }
    public interface IAchievementDescription { string id { get; set; } string title { get; } Texture2D image { get; } string achievedDescription { get; } string unachievedDescription { get; } bool hidden { get; } int points { get; } }
    public interface ILeaderboard { void SetUserFilter(string[] userIDs); void LoadScores(Action<bool> callback); bool loading { get; } string id { get; set; } UserScope userScope { get; set; } Range range { get; set; } TimeScope timeScope { get; set; } IScore localUserScore { get; } uint maxRange { get; } IScore[] scores { get; } string title { get; } }
    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback);
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback);
        void LoadAchievements(Action<IAchievement[]> callback);
        IAchievement CreateAchievement();
        void ReportScore(long score, string board, Action<bool> callback);
        void LoadScores(string leaderboardID, Action<IScore[]> callback);
        ILeaderboard CreateLeaderboard();
        void ShowAchievementsUI();
        void ShowLeaderboardUI();
    }

    // The sign-in stand-in: nobody is ever signed in.
    public partial class Local : ISocialPlatform
    {
        class User : ILocalUser
        {
            public string userName { get { return "Player"; } }
            public string id { get { return "0"; } }
            public bool isFriend { get { return false; } }
            public UserState state { get { return UserState.Offline; } }
            public Texture2D image { get { return null; } }
            public void Authenticate(Action<bool> callback) { callback?.Invoke(false); }
            public void LoadFriends(Action<bool> callback) { callback?.Invoke(false); }
            public IUserProfile[] friends { get { return new IUserProfile[0]; } }
            public bool authenticated { get { return false; } }
            public bool underage { get { return false; } }
        }
        class Board : ILeaderboard
        {
            public void SetUserFilter(string[] userIDs) { }
            public void LoadScores(Action<bool> callback) { callback?.Invoke(false); }
            public bool loading { get { return false; } }
            public string id { get; set; }
            public UserScope userScope { get; set; }
            public Range range { get; set; }
            public TimeScope timeScope { get; set; }
            public IScore localUserScore { get { return null; } }
            public uint maxRange { get { return 0; } }
            public IScore[] scores { get { return new IScore[0]; } }
            public string title { get { return id; } }
        }
        readonly User m_user = new User();
        public ILocalUser localUser { get { return m_user; } }
        public void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback) { callback?.Invoke(new IUserProfile[0]); }
        public void ReportProgress(string achievementID, double progress, Action<bool> callback) { callback?.Invoke(false); }
        public void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback) { callback?.Invoke(new IAchievementDescription[0]); }
        public void LoadAchievements(Action<IAchievement[]> callback) { callback?.Invoke(new IAchievement[0]); }
        public IAchievement CreateAchievement() { return null; }
        public void ReportScore(long score, string board, Action<bool> callback) { callback?.Invoke(false); }
        public void LoadScores(string leaderboardID, Action<IScore[]> callback) { callback?.Invoke(new IScore[0]); }
        public ILeaderboard CreateLeaderboard() { return new Board(); }
        public void ShowAchievementsUI() { }
        public void ShowLeaderboardUI() { }
    }
}

namespace UnityEngine
{
    using UnityEngine.SocialPlatforms;
    public static partial class Social
    {
        public static ISocialPlatform Active { get; set; } = new Local();
        public static ILocalUser localUser { get { return Active.localUser; } }
        public static void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback) { Active.LoadUsers(userIDs, callback); }
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { Active.ReportProgress(achievementID, progress, callback); }
        public static void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback) { Active.LoadAchievementDescriptions(callback); }
        public static void LoadAchievements(Action<IAchievement[]> callback) { Active.LoadAchievements(callback); }
        public static void ReportScore(long score, string board, Action<bool> callback) { Active.ReportScore(score, board, callback); }
        public static void LoadScores(string leaderboardID, Action<IScore[]> callback) { Active.LoadScores(leaderboardID, callback); }
        public static ILeaderboard CreateLeaderboard() { return Active.CreateLeaderboard(); }
        public static IAchievement CreateAchievement() { return Active.CreateAchievement(); }
        public static void ShowAchievementsUI() { Active.ShowAchievementsUI(); }
        public static void ShowLeaderboardUI() { Active.ShowLeaderboardUI(); }
    }
}

namespace UnityEngine.UI
{
    // src only names the namespace (no UnityEngine.UI type is used).
    internal static partial class NamespaceAnchor { }
}
