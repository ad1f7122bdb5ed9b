/*
 * Static wrapper around the Localytics SDK that the app calls to record sessions, screen views,
 * events, and customer login, logout and registration. Every call that reaches LocalyticsSDK or
 * Localytics is guarded by the static Initialized flag, which starts false; while the flag is
 * false, each method returns without reporting anything. The convenience Tag methods turn their
 * arguments into string attribute dictionaries keyed by the constants below. They pass these to
 * the dictionary overload of TagEvent, which holds that guard.
 */
using Android.App;
using Android.Content;
using LocalyticsXamarin.Android;
using LocalyticsXamarin.Shared;
using System.Collections.Generic;

namespace Honeywell.CpOpen.Tool.ICS.Android.Utility
{
    class AnalyticsManager
    {
		/// <summary>
		/// Event names passed as the first TagEvent argument; the private ones are used only by the
		/// helpers in this class, and the internal ones are also available to callers.
		/// </summary>
		const string _searchEvent = "Search";
		const string _filteringEvent = "Filtering";
		const string _wiringCheckoutEvent = "Wiring chekout";
		internal const string _discoverAllEvent = "Discover All";
		internal const string _discoverControllerEvent = "Discover Controller";
        internal const string _discoverChannelEvent = "Discover Channel";
        internal const string _relinquishEvent = "Relinquish";
        internal const string _autoRelinquishSettingsEvent = "Autorelinquish";
        internal const string _showAdvancedPropertiesEvent = "Show Advanced Properties";
		internal const string _refreshEvent = "Refresh";
        internal const string _projectDeleteEvent = "Project Delete";

		/// <summary>
		/// Attribute keys for the dictionaries sent with events; the values are the strings the
		/// caller supplies.
		/// </summary>
		const string _inputFieldAttribute = "Input field";
		internal const string _pointNameAttribute = "Point name";
		const string _plantOrSegmentNameAttribute = "Plant or Segment name";
		const string _controllerNameAttribute = "Controller name";
        internal const string _projectNameAttribute = "Project name";
        internal const string _newValueAttribute = "New value";
		internal const string _operationStatusAttribute = "Status";
		internal const string _timeOfOccurence = "Recorded Time";

	    #region Prefix value comes from device type description in EXP File(BACnetImplementation)
		internal const string _acc_activity = "ACC Point Checkout";
		internal const string _ao_activity = "AO Point Checkout";
		internal const string _av_activity = "AV Point Checkout";
		internal const string _bi_activity = "BI Point Checkout";
		internal const string _bo_activity = "BO Point Checkout";
		internal const string _bv_activity = "BV Point Checkout";
		internal const string _mv_activity = "MV Point Checkout";
		internal const string _ai_activity = "AI Point Checkout";
	    #endregion

		internal const string _install_list_activity = "Install List";

        internal const string _cloudImportProjectEvent = "Project import from Cloud";
        internal const string _studioImportProjectEvent = "Project import from CPO Studio";
        internal const string _cloudSyncingProjectEvent = "Project sync from Cloud";
        internal const string _studioImportFailProjectEvent = "Project import failure from CPO Studio";

		/// <summary>
		/// Screen, dialog and status names; some also serve as event names in the helpers below,
		/// for example _point_checkout_activity and _fc_activity.
		/// </summary>
		internal const string _viewPropertiesDialog = "ViewPropertiesDialog";
		internal const string _mappingDialog = "Mapping Dialog";
		internal const string _downloadBinariesDialog = "Download Binaries Dialog";
		internal const string _plant_activity = "Plant Activity";
		internal const string _fc_activity = "Functional Checkout";
		internal const string _viewPoint_activity = "ViewPoint Activity";
		internal const string _install_checkout_activity = "Install Checkout";
		internal const string _point_checkout_activity = "Point Checkout";
		internal const string _overview_activity = "Overview";
		internal const string _signIn_activity = "Sign In";

		internal const string _failed = "Failed";
		internal const string _successful = "Successful";
		internal const string _eula = "EULA";
		internal const string _eulaAccapted = "EULA Accepted";
		internal const string _eulaRejected = "EULA Rejected";

        /// <summary>
        /// Starts false, so every method below is a no-op until it is set to true; the field is
        /// internal and writable, and no method in this class assigns it.
        /// </summary>
        internal static bool Initialized = false;

        internal static void InitializeLocalytics(Application app)
        {
        }

        /// <summary>
        /// The session, upload and screen calls pass straight to the SDK's shared instance, and
        /// only when Initialized is true.
        /// </summary>
        internal static void OpenSession()
        {
            if (Initialized)
                LocalyticsSDK.SharedInstance.OpenSession();
        }

        internal static void CloseSession()
        {
            if (Initialized)
                LocalyticsSDK.SharedInstance.CloseSession();
        }

        internal static void Upload()
        {
            if (Initialized)
                LocalyticsSDK.SharedInstance.Upload();
        }

        internal static void TagScreen(string screenName)
        {
            if (Initialized)
                LocalyticsSDK.SharedInstance.TagScreen(screenName);
        }

        internal static void TagEvent(string eventName)
        {
            if (Initialized)
                LocalyticsSDK.SharedInstance.TagEvent(eventName);
        }

        /// <summary>
        /// Core overload that the attribute helpers funnel into; it checks Initialized only here,
        /// so the helpers still allocate their dictionaries even when nothing is sent.
        /// </summary>
        internal static void TagEvent(string eventName, IDictionary<string,string> attributes)
        {
            if (Initialized)
                LocalyticsSDK.SharedInstance.TagEvent(eventName, attributes);
        }

        /// <summary>
        /// Wraps a single name/value pair in a one-entry dictionary; for example ("Relinquish",
        /// "New value", "42") sends Relinquish with {New value: 42}.
        /// </summary>
        internal static void TagEvent(string eventName, string attributeName, string attributeValue)
        {
            TagEvent(eventName, new Dictionary<string, string> { { attributeName, attributeValue }});
        }

        /// <summary>
        /// Same as the dictionary overload, but it also passes customerValueIncrease to the SDK
        /// with the event.
        /// </summary>
        internal static void TagEvent(string eventName, IDictionary<string, string> attributes, long customerValueIncrease)
        {
            if (Initialized)
                LocalyticsSDK.SharedInstance.TagEvent(eventName, attributes, customerValueIncrease);
        }

		/// <summary>
		/// Sends the point-checkout event with three attributes, where the point type is both key
		/// and value, so type "AI" adds the entry {AI: AI}. A pointType equal to "Point name" or
		/// "Recorded Time" duplicates a key and makes the collection initializer throw
		/// ArgumentException.
		/// </summary>
		internal static void TagPointChekoutEvent(string pointType, string pointName, string timeOccured)
		{
			TagEvent(_point_checkout_activity, new Dictionary<string, string> { { _pointNameAttribute, pointName }, { pointType, pointType }, { _timeOfOccurence, timeOccured } } );
        }

		internal static void TagFunctionalCheckoutEvent(string sooStatement, string checkoutStatus, string timeOccured)
		{
			// The event carries one attribute: the SOO statement under the "Plant or Segment name"
			// key.
			TagEvent(_fc_activity, new Dictionary<string, string> { { _plantOrSegmentNameAttribute, sooStatement } });
		}

		internal static void TagViewPointEvent(string pointName)
		{
			TagEvent(_viewPoint_activity, new Dictionary<string, string> { { _pointNameAttribute, pointName } });
		}

		/// <summary>
		/// Same attribute layout as TagPointChekoutEvent, including the pointType key, but sent
		/// under the wiring-checkout event name.
		/// </summary>
		internal static void TagWiringCheckoutEvent(string pointType, string pointName, string timeOccured)
		{
			TagEvent(_wiringCheckoutEvent, new Dictionary<string, string> { { _pointNameAttribute, pointName }, { pointType, pointType }, { _timeOfOccurence, timeOccured } });
        }

		internal static void TagInstallChecklistEvent(string controllerName, string timeOccured)
		{
			// Sends only the controller name under the "Controller name" key.
			TagEvent(_install_checkout_activity, new Dictionary<string, string> { { _controllerNameAttribute, controllerName } });
		}

		/// <summary>
		/// Search and filtering share the "Input field" attribute key and differ only in event
		/// name.
		/// </summary>
		internal static void TagSearch(string searchInput)
		{
			TagEvent(_searchEvent, new Dictionary<string, string> { { _inputFieldAttribute, searchInput } });
		}

		internal static void TagFiltering(string filterInput)
		{
			TagEvent(_filteringEvent, new Dictionary<string, string> { { _inputFieldAttribute, filterInput } });
        }

		internal static void TagUserRegister(string firstName, string lastName)
		{
			// The firstName/lastName map is built even when Initialized is false, and is then
			// handed to the SDK's registration call.
			Dictionary<string, object> params1 = new Dictionary<string, object>
			{
				{"firstName", firstName},
				{"lastName", lastName}
			};

            if (Initialized)
                LocalyticsSDK.SharedInstance.TagCustomerRegistered(
				//Unique identifier for the customer registering
				params1,
				//Optional - customer referral source
				"Web Registration",
				//Optional - event attributes
				null);
		}

		internal static void TagUserLogout()
		{
            // Passes null attributes to the SDK's logout call.
            if (Initialized)
                LocalyticsSDK.SharedInstance.TagCustomerLoggedOut(null);
		}

		/// <summary>
		/// Mirrors TagUserRegister, but uses the SDK's login call with "Native" as the referral
		/// source.
		/// </summary>
		internal static void TagUserLogin(string firstName, string lastName)
		{
			Dictionary<string, object> params1 = new Dictionary<string, object>
			{
				{"firstName", firstName},
				{"lastName", lastName}
			 };
            if (Initialized)
                LocalyticsSDK.SharedInstance.TagCustomerLoggedIn(params1,
				//Optional - customer referral source
				"Native",
				//Optional - event attributes
				null);
		}

        /// <summary>
        /// Forwards an intent that an activity received to the static Localytics.OnNewIntent
        /// helper, not to the shared SDK instance.
        /// </summary>
        internal static void NewIntent(Activity activity, Intent intent)
        {
            if (Initialized)
                Localytics.OnNewIntent(activity, intent);
        }
    }
}
