// Stand-in for the Facebook SDK (Facebook.Unity.FB; no service here): records the app events it is sent.
using System.Collections.Generic;

namespace Facebook.Unity
{
    public static class FB
    {
        // The names of the app events logged.
        public static readonly List<string> Sent = new List<string>();

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null) => Sent.Add(logEvent);
    }
}
