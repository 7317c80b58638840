// Stands in for Unity Analytics (UnityEngine.Analytics): events are not sent anywhere and nothing
// is recorded.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok,
        NotInitialized,
        AnalyticsDisabled,
    }

    public static class AnalyticsEvent
    {
        /// <summary>Records nothing: there is no analytics service here.</summary>
        public static AnalyticsResult Custom(string eventName, IDictionary<string, object> eventData = null)
        {
            return AnalyticsResult.AnalyticsDisabled;
        }
    }
}
