using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using System;
using UnityEngine.Networking;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Assets.Scripts.Api;

public class SocialManager
{
    private static SocialManager _instance;

    public static UnityAction<bool> OnAuthenticate;
    public static UnityAction<bool, long> OnSubmitScore;
    public static UnityAction<bool, double> OnSubmitAchievement;

    protected SocialManager()
    {
        return;
    }

    public static SocialManager SharedInstance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new SocialManager();
            }

            return _instance;
        }
    }

    public void AuthenticateUser()
    {
        PlayGamesPlatform.DebugLogEnabled = Config.IS_DEV_MODE;
        PlayGamesPlatform.Activate();

        if (!IsUserAuthenticated())
        {
            Social.localUser.Authenticate(ProcessAuthentication);
        }
    }

    public bool IsUserAuthenticated()
    {
        return Social.localUser.authenticated;
    }

    public string GetUserID()
    {
        return (IsUserAuthenticated() ? ((GooglePlayGames.PlayGamesLocalUser)Social.localUser).id : string.Empty);
    }

    public string GetUsername()
    {
        return (IsUserAuthenticated() ? ((GooglePlayGames.PlayGamesLocalUser)Social.localUser).userName : string.Empty);
    }

    public void ShowLeaderboard(string androidLeaderboardID = "")
    {
        if (IsUserAuthenticated())
        {
            if (androidLeaderboardID.Equals(string.Empty))
            {
                Debug.Log("Leaderboard ID isn't specified for android.");
                return;
            }

            ((PlayGamesPlatform)Social.Active).ShowLeaderboardUI(androidLeaderboardID);
        }
        else
        {
            AuthenticateUser();
        }
    }

    public void ShowAchievements()
    {
        if (IsUserAuthenticated())
        {
            Social.ShowAchievementsUI();
        }
        else
        {
            AuthenticateUser();
        }
    }

    public void SubmitScore(string iOsLeaderboardID, string androidLeaderboardID, long score)
    {
        var leaderboardID = string.Empty;
#if UNITY_IOS
		leaderboardID = iOsLeaderboardID;
#elif UNITY_ANDROID
        leaderboardID = androidLeaderboardID;
#endif

        if (IsUserAuthenticated())
        {
            Social.ReportScore(score, leaderboardID, (success) =>
            {
                Debug.Log(string.Format("score {0} reported {1}", score, success ? "successfully" : "unsuccessfully"));
                if (OnSubmitScore != null)
                {
                    OnSubmitScore(success, score);
                }
            });
        }
    }

    public void SubmitAchievement(string iOsAchievementID, string androidAchievementID, double progress)
    {
        var achievementID = string.Empty;
#if UNITY_IOS
		achievementID = iOsAchievementID;
#elif UNITY_ANDROID
        achievementID = androidAchievementID;
#endif

        if (IsUserAuthenticated())
        {
            Social.ReportProgress(achievementID, progress, (sucess) =>
            {
                Debug.Log(string.Format("Achievement {0} recorded {1}", achievementID, sucess ? "successfully" : "unsuccessfully"));
                if (OnSubmitAchievement != null)
                {
                    OnSubmitAchievement(sucess, progress);
                }
            });
        }
    }

    private void ProcessAuthentication(bool success)
    {
        Debug.Log("Game Center/Google Play Services: " + success);

        if (success)
        {
            ((PlayGamesPlatform)Social.Active).SetGravityForPopups(Gravity.TOP);
        }

        if (OnAuthenticate != null)
        {
            OnAuthenticate(success);
        }
    }
}
