// Stand-in for the GameAnalytics SDK (GameAnalyticsSDK.GameAnalytics; no service here): records the events it is sent.
using System;
using System.Collections.Generic;

namespace GameAnalyticsSDK
{
    public static class GameAnalytics
    {
        // Each call as "Method arg arg ...".
        public static readonly List<string> Sent = new List<string>();

        // The status is src/'s GAProgressionStatus, which this assembly cannot name (src/ references it).
        public static void NewProgressionEvent(Enum progressionStatus, string progression01, string progression02, string progression03, int score) =>
            Sent.Add(string.Join(" ", "NewProgressionEvent", progressionStatus, progression01, progression02, progression03, score));

        public static void NewDesignEvent(string eventName) => Sent.Add("NewDesignEvent " + eventName);
    }
}
