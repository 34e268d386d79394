// Stand-in for Unity Analytics (UnityEngine.Analytics): prints each custom event.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok }

    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName)
        {
            return CustomEvent(customEventName, new Dictionary<string, object>());
        }

        /// <summary>
        /// Only logs and always returns Ok; Unity Analytics sends the event.
        /// </summary>
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            IDictionary<string, object> copy = new Dictionary<string, object>(eventData ?? new Dictionary<string, object>());
            Debug.Log("[Analytics] " + customEventName +
                (copy.Count == 0 ? "" : " {" + string.Join(", ", copy.Select(p => p.Key + "=" + p.Value)) + "}"));
            return AnalyticsResult.Ok;
        }
    }
}
