// Stand-in for the Google Play Games plugin (GooglePlayGames), a sign-in service: activating it
// makes it Unity's active social platform, which keeps what is reported in memory. Also the
// plugin's types that the in-repo fragments (GooglePlayGames/*.cs, Com/Google/**) name; those are
// declarations only. Not the plugin's code.
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : LocalPlatform
    {
        private static PlayGamesPlatform instance;

        static PlayGamesPlatform()
        {
            // Dropping the cached instance when Resetting fires makes the next Instance read build
            // a fresh platform; the plugin keeps one.
            Resetting += () => instance = null;
        }

        public static PlayGamesPlatform Instance { get { return instance ?? (instance = new PlayGamesPlatform()); } }
        public static BasicApi.PlayGamesClientConfiguration Configuration { get; private set; }

        /// <summary>
        /// Only stores the configuration and builds no platform, unlike the plugin, where this call
        /// creates the instance.
        /// </summary>
        public static void InitializeInstance(BasicApi.PlayGamesClientConfiguration configuration) { Configuration = configuration; }

        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        public void IncrementAchievement(string achievementID, int steps, Action<bool> callback)
        {
            IncrementSteps(achievementID, steps, callback);
        }
    }
}

namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        public class Builder
        {
            public PlayGamesClientConfiguration Build() { return new PlayGamesClientConfiguration(); }
        }
    }

    public enum CommonStatusCodes { Success = 0 }
    public enum ResponseStatus { Success = 1 }
    public class PlayerStats { }
}

namespace GooglePlayGames.BasicApi.Events
{
    public interface IEvent { }
}

namespace GooglePlayGames.BasicApi.Multiplayer
{
    public class Invitation { }
}

namespace GooglePlayGames.BasicApi.SavedGame
{
    public interface ISavedGameClient { }
}

namespace GooglePlayGames.OurUtils
{
    public static class Logger { }
}

namespace GooglePlayGames.Native.PInvoke
{
    public class PlatformConfiguration { }
    public class TokenClient { }
}

namespace GooglePlayGames.Native.Cwrapper
{
    public static class Types { }
}

namespace Com.Google.Android.Gms.Common.Api
{
    public class Status { }
    public class PendingResult<R> { }
    public class GoogleApiClient { }
}

namespace Com.Google.Android.Gms.Games.Stats
{
    public class Stats_LoadPlayerStatsResultObject { }
    public interface PlayerStats { }
}
