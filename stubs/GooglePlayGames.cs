// Stand-in for the Google Play Games plug-in (a sign-in service): activating it makes it the
// social platform; it signs the local user in, keeps each achievement reported with its
// progress, and prints them for the achievements screen.
using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
    public enum ResponseStatus
    {
        Success = 1,
        SuccessWithStale = 2,
        InternalError = -1,
        NotAuthorized = -2,
        Timeout = -3
    }

    public class PlayGamesClientConfiguration
    {
        public class Builder
        {
            public PlayGamesClientConfiguration Build() { return new PlayGamesClientConfiguration(); }
        }
    }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform, ILocalUser
    {
        public static PlayGamesPlatform Instance { get; private set; }
        public static bool DebugLogEnabled { get; set; }

        /// <summary>
        /// Each achievement reported, with its latest progress.
        /// </summary>
        public readonly Dictionary<string, double> achievements = new Dictionary<string, double>();

        public bool authenticated { get; private set; }

        public ILocalUser localUser { get { return this; } }

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            Instance = new PlayGamesPlatform();
        }

        public static PlayGamesPlatform Activate()
        {
            if (Instance == null)
            {
                Instance = new PlayGamesPlatform();
            }
            Social.Active = Instance;
            return Instance;
        }

        public void Authenticate(Action<bool> callback)
        {
            authenticated = true;
            callback(true);
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (authenticated)
            {
                achievements[achievementID] = progress;
            }
            callback(authenticated);
        }

        public void ShowAchievementsUI()
        {
            foreach (var a in achievements)
            {
                Console.WriteLine("Achievement " + a.Key + ": " + a.Value + "%");
            }
        }
    }
}
