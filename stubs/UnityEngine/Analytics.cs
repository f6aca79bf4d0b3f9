// Stand-in for Unity Analytics (UnityEngine.Analytics; no service here): records the events it is sent.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        // Each event as "name" or "name key=value key=value".
        public static readonly List<string> Sent = new List<string>();

        public static void CustomEvent(string customEventName) => Sent.Add(customEventName);

        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData) =>
            Sent.Add(customEventName + string.Concat(eventData.Select(kv => " " + kv.Key + "=" + kv.Value)));
    }
}
