// Stand-in for Unity Analytics (UnityEngine.Analytics): records and prints each custom event.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok, NotInitialized, AnalyticsDisabled, TooManyItems, SizeLimitReached, TooManyRequests, InvalidData, UnsupportedPlatform }

    public static class Analytics
    {
        /// <summary>Every event sent so far: its name and its parameters (empty when none).</summary>
        internal static readonly List<KeyValuePair<string, IDictionary<string, object>>> events =
            new List<KeyValuePair<string, IDictionary<string, object>>>();

        public static AnalyticsResult CustomEvent(string customEventName)
        {
            return CustomEvent(customEventName, new Dictionary<string, object>());
        }

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            IDictionary<string, object> copy = new Dictionary<string, object>(eventData ?? new Dictionary<string, object>());
            events.Add(new KeyValuePair<string, IDictionary<string, object>>(customEventName, copy));
            Debug.Log("[Analytics] " + customEventName +
                (copy.Count == 0 ? "" : " {" + string.Join(", ", copy.Select(p => p.Key + "=" + p.Value)) + "}"));
            return AnalyticsResult.Ok;
        }
    }
}
