/*
 * Application object that sets up logging, crash logging, core initialisation and BACnet
 * communication over Wi-Fi once per process. OnCreate installs exception handlers, registers a
 * Wi-Fi state broadcast receiver, seeds default preferences for auto relinquish and the BACnet
 * port, then tries to start communication. After that the receiver's event drives the lifecycle: a
 * Connected state reopens communication and any other state closes it and clears the device cache.
 * Address, mask and port come from NetworkDetailsHelper, and the work itself is done by an
 * IBacnetCommunicationInitializer resolved from the inversion-of-control container.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Net;
using Android.Net.Wifi;
using Android.Runtime;
using Android.Support.V7.Content.Res;
using Android.Widget;
using Android.Preferences;
using Honeywell.CPOpen.Tool.BacnetCommunicationFramework.Interfaces;
using Honeywell.CPOpen.Tool.ICS.Core;
using Honeywell.CPOpen.Tool.ICS.Core.Init;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Logger;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util.IoC;
using Honeywell.CpOpen.Tool.ICS.Android.Init;
using Honeywell.CPOpen.Tool.ICS.Presentation.Presenters.Filters;

namespace Honeywell.CpOpen.Tool.ICS.Android.Utility
{
    /// <summary>
    /// The Application attribute makes Android create this class for the process through the
    /// IntPtr/JniHandleOwnership constructor below.
    /// </summary>
    [Application]
    public class LauncherApp : Application
    {
        private const string SQLLITEFILENAME = "Master.db";
        private const string LOGGERLEVEL = "LoggerLevel";
        private const string ISDBCREATED = "IsDBCreated";
        private const string ISPROJECTSELECTED = "IsProjectSelected";
        public const string AUTORELINQUISH = "AutoRelinquish";
        public NetworkStatusReporter WifiStatusReporter;
        public ControllerFiltersPresenter ControllerFiltersSwap;
        public PointFiltersPresenter PointFiltersSwap;
        public int ProjectId { get; set; }
        public bool isProjectSelected { get; set; }
        public LauncherApp(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
            // Invariant culture on new threads that set no culture of their own keeps number
            // parsing and formatting independent of the device language, with '.' as the decimal
            // separator.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
            CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.InvariantCulture;
        }
        public override void OnCreate()
        {
            base.OnCreate();
            // Installed before the remaining start-up steps so that unhandled failures in them
            // reach the fatal log.
            InitUnhandledExceptionProcessing();
            AnalyticsManager.InitializeLocalytics(this);
            WifiStatusReporter = new NetworkStatusReporter();

            // Listens for Wi-Fi state broadcasts; OnTerminate undoes this registration and
            // disposes the reporter.
            Context.RegisterReceiver(WifiStatusReporter, new IntentFilter("android.net.wifi.STATE_CHANGE"));
            WifiStatusReporter.WifiConnectedStatusChanged += WifiStatusReporter_WifiConnectedStatusChanged;

            var preferences = PreferenceManager.GetDefaultSharedPreferences(this.ApplicationContext);
            
            // The log level falls back to 3 when no LoggerLevel value has been saved.
            FileLogger.SetLogLevel(preferences.GetInt(LOGGERLEVEL, 3));
            preferences.GetBoolean(ISPROJECTSELECTED, false);
            new CoreApplication(new InitializerFactory(this)).Initialize();

            // default select auto relinquish to true
            if (!preferences.Contains(AUTORELINQUISH))
            {
                // Seeded only when the key is absent, so a value already stored is kept; Commit
                // writes synchronously before start-up continues.
                preferences.Edit().PutBoolean(AUTORELINQUISH, true).Commit();
            }
            //default select bacnet port 
            if (!preferences.Contains("BACNET_PORT"))
            {
                // 47808 is the standard BACnet/IP UDP port and equals the 0xBAC0 fallback in
                // NetworkDetailsHelper.GetBacnetPortNumber.
                preferences.Edit().PutInt("BACNET_PORT", 47808).Commit();
            }

            // First attempt at start-up; if Wi-Fi has no address yet, later Connected broadcasts
            // retry through the event handler.
            InitialiseCommunication();
        }
        

        /// <summary>
        /// Any state other than Connected, such as connecting or disconnecting, closes
        /// communication, and the next Connected state opens it again.
        /// </summary>
        private void WifiStatusReporter_WifiConnectedStatusChanged(object sender, NetworkInfo.State e)
        {
            if (e == NetworkInfo.State.Connected)
            {
                InitialiseCommunication();
            }
            else
            {
                CloseCommunication();
            }
        }
        public override void OnTerminate()
        {
            Context.UnregisterReceiver(WifiStatusReporter);
            WifiStatusReporter.Dispose();
            base.OnTerminate();
        }

        /// <summary>
        /// Covers exceptions raised on the Android side, unhandled managed exceptions in the
        /// AppDomain, and faulted tasks whose exceptions were never observed; each handler only
        /// logs and marks nothing as handled.
        /// </summary>
        private static void InitUnhandledExceptionProcessing()
        {
            AndroidEnvironment.UnhandledExceptionRaiser += (sender, args) =>
            {
                Logger.Fatal("ICS Andriod exception", () => args.Exception.Message);
                Logger.Fatal("ICS Andriod exception", () => args.Exception.StackTrace);
            };

            AppDomain.CurrentDomain.UnhandledException += (sender, args) =>
            {
                Logger.Fatal("ICS Dot Net excecption", () => args.ExceptionObject.ToString());
            };

            TaskScheduler.UnobservedTaskException += (sender, args) =>
            {
                Logger.Fatal("ICS TaskScheduler exception", () => args.Exception.Message);
                Logger.Fatal("ICS TaskScheduler exception", () => args.Exception.StackTrace);
            };
        }

        private uint GetIpAddress()
        {
            return NetworkDetailsHelper.GetIpAddress(GetWifiManager());
        }

        private WifiManager GetWifiManager()
        {
            return (WifiManager)GetSystemService(WifiService);
        }

        public uint GetSubnetMask()
        {
            return NetworkDetailsHelper.GetSubnetMask(GetWifiManager());
        }

        /// <summary>
        /// Initialises BACnet communication if the app is already connected to Wi-Fi.
        /// Should be called in Application.OnCreate and whenever the wi-fi connection is established.
        /// </summary>
        private void InitialiseCommunication()
        {
            var ipAddress = GetIpAddress();
            var subnetMask = GetSubnetMask();
            var portNumber = GetBacnetPortNumber();

            // GetIpAddress returns 0 when Wi-Fi is disabled or the lookup throws; then the user
            // sees the LAN error toast and no initialisation is attempted.
            if (ipAddress == 0)
            {
                Toast.MakeText(this, Resources.GetString(Resource.String.lan_error), ToastLength.Long).Show();
                return;
            }

            var bacnetCommunicationInitializer = InversionOfControlWrapper.GetInstance().Create<IBacnetCommunicationInitializer>();
            // Address and mask arrive with the first octet in the low byte, as
            // NetworkDetailsHelper produces them.
            bacnetCommunicationInitializer.InitializeCommunication(ipAddress, subnetMask, portNumber);
        }

        private ushort GetBacnetPortNumber()
        {
            return NetworkDetailsHelper.GetBacnetPortNumber(PreferenceManager.GetDefaultSharedPreferences(ApplicationContext));
        }

        private void CloseCommunication()
        {
            // Communication is closed before the device cache is cleared; both happen on every
            // non-Connected Wi-Fi state.
            var bacnetCommunicationInitializer = InversionOfControlWrapper.GetInstance().Create<IBacnetCommunicationInitializer>();
            bacnetCommunicationInitializer.CloseCommunication();
            bacnetCommunicationInitializer.ClearDevicesCache();
        }
    }
}
