// Stand-in for the Localytics analytics SDK (LocalyticsXamarin), which no registry serves. There is
// no analytics service here and the app never turns analytics on (AnalyticsManager.Initialized
// stays false), so these calls are not made; if they were, they would send nothing.
using System.Collections.Generic;

namespace LocalyticsXamarin.Shared
{
    public class LocalyticsSDK
    {
        public static LocalyticsSDK SharedInstance { get; } = new LocalyticsSDK();

        public void OpenSession()
        {
        }

        public void CloseSession()
        {
        }

        public void Upload()
        {
        }

        public void TagScreen(string screen)
        {
        }

        public void TagEvent(string eventName)
        {
        }

        public void TagEvent(string eventName, IDictionary<string, string> attributes)
        {
        }

        public void TagEvent(string eventName, IDictionary<string, string> attributes, long customerValueIncrease)
        {
        }

        public void TagCustomerRegistered(IDictionary<string, object> customer, string methodName, IDictionary<string, string> attributes)
        {
        }

        public void TagCustomerLoggedIn(IDictionary<string, object> customer, string methodName, IDictionary<string, string> attributes)
        {
        }

        public void TagCustomerLoggedOut(IDictionary<string, string> attributes)
        {
        }
    }
}

namespace LocalyticsXamarin.Android
{
    public static class Localytics
    {
        /// <summary>Hands an activity's new intent (a push or deep link) to Localytics.</summary>
        public static void OnNewIntent(global::Android.App.Activity activity, global::Android.Content.Intent intent)
        {
        }
    }
}
