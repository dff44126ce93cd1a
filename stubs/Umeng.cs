// Stand-in for the analytics SDK (Umeng): each call logs one line "analytics: <call> <arguments>".
using UnityEngine;

namespace Umeng {
    public class Analytics {
        protected static void Send(string call, params object[] args) {
            Host.Write("analytics: " + call + (args.Length > 0 ? " " + string.Join(" ", args) : string.Empty));
        }

        public static void StartWithAppKeyAndChannelId(string appKey, string channelId) { Send("StartWithAppKeyAndChannelId", appKey, channelId); }
        public static void SetLogEnabled(bool value) { Send("SetLogEnabled", value); }
        public static void Event(string eventId) { Send("Event", eventId); }
        public static void Event(string eventId, string label) { Send("Event", eventId, label); }
        public static void onPause() { Send("onPause"); }
        public static void onResume() { Send("onResume"); }
        public static void onKillProcess() { Send("onKillProcess"); }
    }

    public class GA : Analytics {
        public static void StartLevel(string level) { Send("GA.StartLevel", level); }
        public static void FinishLevel(string level) { Send("GA.FinishLevel", level); }
    }
}
