// Stand-in for the Unity engine (UnityEngine.Social and UnityEngine.SocialPlatforms), a sign-in
// service: the local player is signed in, reported achievement progress and scores are kept in
// memory, and the Show*UI calls print a line. Not Unity's code.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    /// <summary>
    /// Unity's ILocalUser also carries the profile, friend and underage members; this one keeps
    /// only sign-in.
    /// </summary>
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface IAchievement
    {
        string id { get; }
        double percentCompleted { get; }
        bool completed { get; }
    }

    /// <summary>
    /// Unity's ISocialPlatform also declares user loading, score loading and leaderboard or
    /// achievement creation; this one keeps only the calls listed.
    /// </summary>
    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void ReportScore(long score, string board, Action<bool> callback);
        void LoadAchievements(Action<IAchievement[]> callback);
        void ShowAchievementsUI();
        void ShowLeaderboardUI();
    }

    /// <summary>The in-memory platform: what was reported is what is loaded back.</summary>
    public class LocalPlatform : ISocialPlatform
    {
        internal static event Action Resetting;

        /// <summary>A fresh player: nobody signed in, nothing reported.</summary>
        internal static void ResetAll()
        {
            Social.Active = new LocalPlatform();
            Resetting?.Invoke();
        }

        private sealed class LocalUser : ILocalUser
        {
            public bool authenticated { get; private set; }
            public void Authenticate(Action<bool> callback)
            {
                authenticated = true;
                callback?.Invoke(true);
            }
        }

        private sealed class Achievement : IAchievement
        {
            public string id { get; set; }
            public double percentCompleted { get; set; }
            public bool completed { get { return percentCompleted >= 100; } }
        }

        private readonly LocalUser user = new LocalUser();
        private readonly Dictionary<string, Achievement> achievements = new Dictionary<string, Achievement>();

        public ILocalUser localUser { get { return user; } }
        /// <summary>Every score reported, by board id, in order.</summary>
        public Dictionary<string, List<long>> Scores { get; } = new Dictionary<string, List<long>>();
        /// <summary>Steps added to incremental achievements, by id.</summary>
        public Dictionary<string, int> Steps { get; } = new Dictionary<string, int>();

        public double Progress(string achievementID)
        {
            return achievements.TryGetValue(achievementID, out Achievement a) ? a.percentCompleted : 0;
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (!user.authenticated) { callback?.Invoke(false); return; }
            if (!achievements.TryGetValue(achievementID, out Achievement a))
            {
                achievements[achievementID] = a = new Achievement { id = achievementID };
            }
            a.percentCompleted = Math.Max(a.percentCompleted, progress);
            callback?.Invoke(true);
        }

        public void IncrementSteps(string achievementID, int steps, Action<bool> callback)
        {
            if (!user.authenticated) { callback?.Invoke(false); return; }
            Steps[achievementID] = (Steps.TryGetValue(achievementID, out int s) ? s : 0) + steps;
            callback?.Invoke(true);
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (!user.authenticated) { callback?.Invoke(false); return; }
            if (!Scores.TryGetValue(board, out List<long> list)) Scores[board] = list = new List<long>();
            list.Add(score);
            callback?.Invoke(true);
        }

        public void LoadAchievements(Action<IAchievement[]> callback)
        {
            callback?.Invoke(achievements.Values.Cast<IAchievement>().ToArray());
        }

        public void ShowAchievementsUI()
        {
            Host.Log("[Social] achievements: " + string.Join(", ", achievements.Values.Select(a => a.id + " " + a.percentCompleted + "%")
                .Concat(Steps.Select(s => s.Key + " " + s.Value + " steps"))));
        }

        public void ShowLeaderboardUI()
        {
            Host.Log("[Social] leaderboards: " + string.Join(", ", Scores.Select(s => s.Key + " best " + s.Value.Max())));
        }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        public static ISocialPlatform Active { get; set; } = new LocalPlatform();
        public static ILocalUser localUser { get { return Active.localUser; } }
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { Active.ReportProgress(achievementID, progress, callback); }
        public static void ReportScore(long score, string board, Action<bool> callback) { Active.ReportScore(score, board, callback); }
        public static void LoadAchievements(Action<IAchievement[]> callback) { Active.LoadAchievements(callback); }
        public static void ShowAchievementsUI() { Active.ShowAchievementsUI(); }
        public static void ShowLeaderboardUI() { Active.ShowLeaderboardUI(); }
    }
}
