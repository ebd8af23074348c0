/*
 * A singleton, created on first access, that wraps Google Play Games sign-in, the achievement and
 * leaderboard screens, and score reporting through Unity's Social API. InitGameServices configures
 * the platform with saved games, activates it and calls CheckAndLogin. CheckAndLogin signs in on
 * the first launch, or when an earlier sign-in succeeded, and then checks achievements and sends
 * the total score. The show methods sign in on demand and open their screen only after success.
 * Each successful sign-in sets the preference that makes later launches sign in automatically.
 */
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class JKGameServices
{
    private static JKGameServices instance = null;
    private PlayGamesClientConfiguration config;
    static System.Action<bool> sc;
    static System.Action<bool> sd;
	
    // Геттер для инстанса.
    public static JKGameServices Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new JKGameServices();
            }
            return instance;
        }
    }
    

    public void InitGameServices()
    {
        Debug.Log("Init game Services");
        Debug.Log("Init Android Game Services");
        config = new PlayGamesClientConfiguration.Builder()
        .EnableSavedGames()
        .Build();
        PlayGamesPlatform.InitializeInstance(config);
        // Activation must come before any Social call so that those calls go through Play Games.
        PlayGamesPlatform.Activate();
        CheckAndLogin();
    }
	
    public void CheckAndLogin()
    {
        // The first-launch marker is set before the attempt, so later launches sign in only when
        // SHOULD_TO_LOGIN_IN_SOCIAL_KEY reads true.
        if (!JKPlayerPrefs.Instance.HasKey(Constants.WAS_TRIED_TO_LOGIN_IN_SOCIAL_KEY))
        {
            JKPlayerPrefs.Instance.SetBool(Constants.WAS_TRIED_TO_LOGIN_IN_SOCIAL_KEY, true);
            AutenticateInSocial();
        }
        else if (JKPlayerPrefs.Instance.GetBool(Constants.SHOULD_TO_LOGIN_IN_SOCIAL_KEY))
        {
            AutenticateInSocial();
        }
        // These run whatever the sign-in result; the authentication callback may arrive later, so
        // the score is sent here only if the user is already authenticated.
        AchievementsController.Instance.CheckAchievements();
        SendTotalScore();
    }

    public void AutenticateInSocial()
    {
        Debug.Log("Try to login to Social services");
        Social.localUser.Authenticate((bool success) =>
        {
            if (success)
            {
                JKPlayerPrefs.Instance.SetBool(Constants.SHOULD_TO_LOGIN_IN_SOCIAL_KEY, true);
                Debug.Log("Logged in Social " + System.DateTime.Now);
                // Cloud data is synced after each successful automatic sign-in.
                CloudController.Instance.SyncCloud();
            }
        });
    }

    public void ShowAchievements()
    {
        Debug.Log("Try to show Achievements");
        if (Social.localUser.authenticated)
        {
            ShowAchievementsActual();
        }
        else
        {
            Debug.Log("No login, logging and if success, show");
            Social.localUser.Authenticate((bool success) =>
            {
                if (success)
                {
                    JKPlayerPrefs.Instance.SetBool(Constants.SHOULD_TO_LOGIN_IN_SOCIAL_KEY, true);
                    ShowAchievementsActual();
                }
            });
        }
    }

    private void ShowAchievementsActual()
    {
        Debug.Log("Show Achievements");
        // Achievements and the score are updated before the screen opens.
        AchievementsController.Instance.CheckAchievements();
        SendScoresActual();
        Social.ShowAchievementsUI();
        CloudController.Instance.SyncCloud();
    }

    public void ShowLeaderBoard()
    {
        Debug.Log("Try to show LeaderBoard");
        if (Social.localUser.authenticated)
        {
            ShowLeaderBoardActual();
        }
        else
        {
            Debug.Log("No login, logging and if success, show");
            Social.localUser.Authenticate((bool success) =>
            {
                if (success)
                {
                    JKPlayerPrefs.Instance.SetBool(Constants.SHOULD_TO_LOGIN_IN_SOCIAL_KEY, true);
                    ShowLeaderBoardActual();
                }
            });
        }
    }

    private void ShowLeaderBoardActual()
    {
        Debug.Log("Show LeaderBoard");
        AchievementsController.Instance.CheckAchievements();
        SendScoresActual();
        Social.ShowLeaderboardUI();
        CloudController.Instance.SyncCloud();
    }

    public void SendTotalScore()
    {
        if (Social.localUser.authenticated)
        {
            SendScoresActual();
        }
    }

    private void SendScoresActual()
    {
        // Reports the total from JKUtils.GetTotalScores to the configured leaderboard; only
        // success is logged.
        Social.ReportScore(JKUtils.GetTotalScores(), MainFile.Instance.leaderboardID, (bool success) =>
        {
            if (success)
            {
                Debug.Log("Scores was sent");
            }
        });
    }
}
