/*
 * Watches Wi-Fi state broadcasts and raises WifiConnectedStatusChanged when the connection becomes
 * Connected or Disconnected. It also offers a static check of whether a host accepts TCP
 * connections on port 9999. The constructor records the current Wi-Fi state, so the first
 * broadcast is compared against it.
 */
using System;
using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Logger;
using Java.Util.Zip;
using Java.Net;
using Util = Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;

namespace Honeywell.CpOpen.Tool.ICS.Android.Utility
{
    /// <summary>
    /// This class reports the Connectivity status to listener when connected to a new network 
    /// Port# - 9999
    /// </summary>
    [BroadcastReceiver]
    public class NetworkStatusReporter : BroadcastReceiver
    {
        /// <summary>
        /// The last Wi-Fi state seen, compared with each broadcast to detect a change.
        /// </summary>
        private NetworkInfo.State WifiConnectionState;

        public event EventHandler<NetworkInfo.State> WifiConnectedStatusChanged;

        public NetworkStatusReporter()
        {
            using (var connectivityManager = (ConnectivityManager)Application.Context.GetSystemService(Context.ConnectivityService))
            {
                WifiConnectionState = connectivityManager.GetNetworkInfo(ConnectivityType.Wifi).GetState();
            }
        }

        public override void OnReceive(Context context, Intent intent)
        {
            // While there are no subscribers, broadcasts are ignored entirely, including the state
            // update. The first event after someone subscribes is therefore judged against the
            // state stored before then.
            if (intent.Action.Equals("android.net.wifi.STATE_CHANGE") && WifiConnectedStatusChanged != null)
            {
                var networkInfo = (NetworkInfo)intent.GetParcelableExtra("networkInfo");

                if (networkInfo != null)
                {
                    var currentWifiConnectionState = networkInfo.GetState();

                    // Intermediate states such as Connecting raise no event but are still stored.
                    // So Connected, then Connecting, then Connected raises Connected a second
                    // time.
                    if (WifiConnectionState != currentWifiConnectionState)
                    {
                        if (currentWifiConnectionState.Equals(NetworkInfo.State.Connected) || currentWifiConnectionState.Equals(NetworkInfo.State.Disconnected))
                        {
                            WifiConnectedStatusChanged(this, currentWifiConnectionState);
                        }
                    }

                    WifiConnectionState = currentWifiConnectionState;
                }
            }
        }

        //This function checks whether the given address accepts connections on port 9999.
        public static bool IsPortEnabled(string ipAddress)
        {
            // Opens a Java TCP socket with a 5000 ms connect timeout. Success returns true; any
            // exception, whether refused or otherwise, is logged and gives false.
            bool isEnabled = false;
            try
            {
                using (SocketAddress socketAddress = new InetSocketAddress(ipAddress, 9999))
                {
                    Socket socket = new Socket();
                    socket.Connect(socketAddress, 5000);
                    socket.Close();
                    isEnabled = true;
                    return isEnabled;
                }
            }
            catch (ConnectException e)
            {
                Logger.Fatal("Exception", () => string.Format("Message: {0}\n Stacktrace: {1} at time {2}", e.Message, e.StackTrace, Util.TimeProvider.GetCurrentTime()));
                isEnabled = false;
            }
            catch (Exception e)
            {
                Logger.Fatal("Exception", () => string.Format("Message: {0}\n Stacktrace: {1} at time {2}", e.Message, e.StackTrace, Util.TimeProvider.GetCurrentTime()));
                isEnabled = false;
            }
            return isEnabled;
        }
    }
}
