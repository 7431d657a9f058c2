// Stand-in for the Unity engine: Social platform API (sign-in is refused, scores are not reported).
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public enum UserState { Online = 0, OnlineAndAway = 1, OnlineAndBusy = 2, Offline = 3, Playing = 4 }

    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
        bool isFriend { get; }
        UserState state { get; }
        Texture2D image { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        void Authenticate(Action<bool> callback);
        void Authenticate(Action<bool, string> callback);
        void LoadFriends(Action<bool> callback);
        IUserProfile[] friends { get; }
        bool authenticated { get; }
        bool underage { get; }
    }

    public interface IScore
    {
        void ReportScore(Action<bool> callback);
        string leaderboardID { get; set; }
        long value { get; set; }
        string userID { get; }
        int rank { get; }
    }

    /// <summary>
    /// Unity's ISocialPlatform also declares members for achievements, loading scores and users,
    /// and creating leaderboards. This stub keeps only these four.
    /// </summary>
    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportScore(long score, string board, Action<bool> callback);
        void ShowLeaderboardUI();
        void ShowAchievementsUI();
    }

    // The one local user: never signed in.
    internal sealed class StandInLocalUser : ILocalUser
    {
        public string userName { get { return ""; } }
        public string id { get { return "0"; } }
        public bool isFriend { get { return false; } }
        public UserState state { get { return UserState.Offline; } }
        public Texture2D image { get { return null; } }
        public IUserProfile[] friends { get { return new IUserProfile[0]; } }
        public bool authenticated { get { return false; } }
        public bool underage { get { return false; } }

        public void Authenticate(Action<bool> callback) { if (callback != null) callback(false); }
        public void Authenticate(Action<bool, string> callback) { if (callback != null) callback(false, "sign-in refused"); }
        public void LoadFriends(Action<bool> callback) { if (callback != null) callback(false); }
    }

    internal sealed class StandInPlatform : ISocialPlatform
    {
        readonly StandInLocalUser _user = new StandInLocalUser();
        public ILocalUser localUser { get { return _user; } }
        public void ReportScore(long score, string board, Action<bool> callback) { if (callback != null) callback(false); }
        public void ShowLeaderboardUI() { }
        public void ShowAchievementsUI() { }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        static ISocialPlatform s_Active = new StandInPlatform();

        public static ISocialPlatform Active
        {
            get { return s_Active; }
            set { s_Active = value ?? new StandInPlatform(); }
        }

        public static ILocalUser localUser { get { return s_Active.localUser; } }
        public static void ReportScore(long score, string board, Action<bool> callback) { s_Active.ReportScore(score, board, callback); }
        public static void ShowLeaderboardUI() { s_Active.ShowLeaderboardUI(); }
        public static void ShowAchievementsUI() { s_Active.ShowAchievementsUI(); }
    }
}
