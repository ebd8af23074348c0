// Stands in for Unity's Social API (UnityEngine.Social, UnityEngine.SocialPlatforms) with one local player.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ISocialPlatform { }

    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    internal class LocalUser : ILocalUser
    {
        public bool authenticated { get { return Social.SignedIn; } }

        public void Authenticate(Action<bool> callback)
        {
            Social.SignedIn = !Social.RefuseSignIn;
            Debug.Log("Social sign-in: " + Social.SignedIn);
            callback(Social.SignedIn);
        }
    }
}

namespace UnityEngine
{
    /// <summary>
    /// Host side: RefuseSignIn makes Authenticate fail; SignedIn is the player's state (a test
    /// may clear it); Scores and Progress hold what was reported while signed in.
    /// </summary>
    public static class Social
    {
        public static bool RefuseSignIn;
        public static bool SignedIn;
        public static List<KeyValuePair<string, long>> Scores = new List<KeyValuePair<string, long>>();
        public static List<KeyValuePair<string, double>> Progress = new List<KeyValuePair<string, double>>();

        public static ISocialPlatform Active { get; set; }
        public static ILocalUser localUser { get; } = new LocalUser();

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            if (SignedIn) Scores.Add(new KeyValuePair<string, long>(board, score));
            callback?.Invoke(SignedIn);
        }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (SignedIn) Progress.Add(new KeyValuePair<string, double>(achievementID, progress));
            callback?.Invoke(SignedIn);
        }

        public static void ShowAchievementsUI() { Debug.Log("Social: achievements shown"); }

        public static void ShowLeaderboardUI() { Debug.Log("Social: leaderboard shown"); }
    }
}
