/*
 * Constants shared by the Android code: the default BACnet port and the string keys used for
 * bundle extras and other stored values.
 */
namespace Honeywell.CpOpen.Tool.ICS.Android
{
    public static class ConstantsAndroid
    {
        /// <summary>
        /// 47808 is the standard BACnet/IP UDP port.
        /// </summary>
        public const int DEFAULT_BACNET_PORT_NUMBER = 47808;
        public const string HOCKEYAPP_ID = "<HOCKEYAPP_APP_ID>";
        #region Bundle Constants
        public const string SOURCE = "Source";
	    public const string TOKEN = "Token";
        /// <summary>
        /// Bundle key under which a BACnet port number is passed.
        /// </summary>
        public const string BACNET_PORT = "BACNET_PORT";
        public const string SUBNET_ID = "SELECTED_SUBNET_ID";

		public const string PROJECT_ID = "ProjectId";

		public const string SYNCED_IP_OF_STUDIO = "SyncedIpOfStudio";

		public const string PASSCODE = "Passcode";

		#endregion
		//to keep track of the NetworkPresenter subscriberId
		public const string SHARED_NETWORK_PRESENTER_SUBSCRIBER_ID = "SharedNetworkPresenterSubscriberId";


		// event enrolment
		public const string AP_POINT_TYPE_KEY = "PointTypeKey";
		/// <summary>
		/// Keys for the extras that the event enrollment screen reads: controller online state,
		/// title and point id.
		/// </summary>
		public const string AP_IS_CONTROLLER_ONLINE_KEY = "IsControllerOnlineKey";
		public const string AP_TITLE_KEY = "TitleKey";
		public const string AP_POINT_ID_KEY = "PointIdKey";

        // authentication
        public const string LOGIN_KEY = "LoginKey";
        /// <summary>
        /// Key for the signed-in user's data.
        /// </summary>
        public const string USER_DATA_KEY = "UserDataKey";




    }
}
