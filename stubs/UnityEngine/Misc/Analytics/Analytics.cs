// Stand-in for UnityEngine.Analytics.Analytics (Unity Analytics package): events are accepted and sent nowhere.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok = 0, AnalyticsDisabled = 2 }

    public static class Analytics
    {
        public static bool enabled { get; set; } = true;

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData) =>
            enabled ? AnalyticsResult.Ok : AnalyticsResult.AnalyticsDisabled;
    }
}
