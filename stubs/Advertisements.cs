// Stand-in for the ad SDK (UnityEngine.Advertisements): ads are not supported here, the service is
// never initialized, no ad is ever ready, and Show shows nothing.
using System;

namespace UnityEngine.Advertisements {
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement {
        public static bool isSupported { get { return false; } }
        public static bool isInitialized { get { return false; } }
        public static void Initialize(string gameId, bool testMode) { }
        public static bool IsReady() { return false; }
        public static bool IsReady(string placementId) { return false; }
        public static void Show() { }
        public static void Show(string placementId, ShowOptions showOptions) { }
    }
}
