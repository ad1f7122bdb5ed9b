using System.Collections.Generic;
using Honeywell.CpOpen.Tool.ICS.Android.Utility;

namespace Honeywell.CpOpen.Tool.ICS.Android.Helper
{
    /// <summary>
    /// Screen-side names for tagging analytics events through AnalyticsManager.
    /// </summary>
    public static class Analytics
    {
        public static void LogAnalytics(string eventName, Dictionary<string, string> attributes)
        {
            AnalyticsManager.TagEvent(eventName, attributes);
        }

        public static void LogAnalyticsEvent(string eventName)
        {
            AnalyticsManager.TagEvent(eventName);
        }
    }
}
