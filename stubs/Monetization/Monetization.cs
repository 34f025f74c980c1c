// Stand-in for Unity Ads (UnityEngine.Monetization), an ad service: no ad is ready and
// GetPlacementContent returns null unless a test's own call readies one with SetReady, giving the
// result its Show reports. Not Unity's code.
using System;
using System.Collections.Generic;

namespace UnityEngine.Monetization
{
    public enum ShowResult { Failed, Skipped, Finished }

    public delegate void ShowAdFinishCallback(ShowResult finishState);

    public class PlacementContent
    {
        public string placementId { get; internal set; }
        public bool ready { get; internal set; }
    }

    public class ShowAdPlacementContent : PlacementContent
    {
        internal ShowResult result;

        public void Show(ShowAdFinishCallback callback)
        {
            ready = false;
            Monetization.Consume(placementId);
            callback?.Invoke(result);
        }
    }

    public static class Monetization
    {
        private static readonly Dictionary<string, ShowAdPlacementContent> ready = new Dictionary<string, ShowAdPlacementContent>();

        public static bool isInitialized { get; private set; }
        public static string GameId { get; private set; }
        public static bool TestMode { get; private set; }

        public static void Initialize(string gameId, bool testMode)
        {
            GameId = gameId;
            TestMode = testMode;
            isInitialized = true;
        }

        public static bool IsReady(string placementId) { return ready.ContainsKey(placementId); }

        public static PlacementContent GetPlacementContent(string placementId)
        {
            return ready.TryGetValue(placementId, out ShowAdPlacementContent content) ? content : null;
        }

        /// <summary>For tests only: readies one ad for the placement; its Show reports the given result.</summary>
        public static void SetReady(string placementId, ShowResult result)
        {
            ready[placementId] = new ShowAdPlacementContent { placementId = placementId, ready = true, result = result };
        }

        internal static void Consume(string placementId) { ready.Remove(placementId); }

        internal static void Reset()
        {
            ready.Clear();
            isInitialized = false;
        }
    }
}
