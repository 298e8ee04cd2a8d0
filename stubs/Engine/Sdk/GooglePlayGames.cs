// Stand-in for the Google Play Games plugin (legacy API): it becomes the active social platform, and its
// sign-in answers "not signed in", as no Play Games account exists here.
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
    public enum Gravity { TOP = 48 }
}

namespace GooglePlayGames
{
    public class PlayGamesLocalUser : ILocalUser
    {
        public string id { get { return string.Empty; } }
        public string userName { get { return string.Empty; } }
        public bool authenticated { get { return false; } }
        public void Authenticate(Action<bool> callback) { Loop.After(0f, () => callback(false)); }
    }

    public class PlayGamesPlatform : ISocialPlatform
    {
        static PlayGamesPlatform instance;
        readonly PlayGamesLocalUser user = new PlayGamesLocalUser();

        public static bool DebugLogEnabled;

        public ILocalUser localUser { get { return user; } }

        public static PlayGamesPlatform Activate()
        {
            if (instance == null) instance = new PlayGamesPlatform();
            Social.Active = instance;
            return instance;
        }

        public void ShowLeaderboardUI(string leaderboardId) { Debug.Log("Play Games: leaderboard " + leaderboardId); }
        public void SetGravityForPopups(BasicApi.Gravity gravity) { }
    }
}
