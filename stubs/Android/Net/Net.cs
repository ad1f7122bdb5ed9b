// Stand-in for Android.Net and Android.Net.Wifi (Mono.Android). The device's Wi-Fi is this
// machine's loopback network: address 127.0.0.1 (its interface's prefix gives the mask), while
// Android.Runtime.Device.WifiConnected; disconnected, the address is 0.
using System.Net;
using Android.OS;

namespace Android.Net
{
    public sealed class Uri : Java.Lang.Object, IParcelable
    {
        private readonly string _text;

        private Uri(string text)
        {
            _text = text;
        }

        public static Uri Parse(string uriString) => new Uri(uriString);

        public static Uri FromFile(Java.IO.File file) => new Uri(new System.Uri(file.AbsolutePath).AbsoluteUri);

        public override string ToString() => _text;
    }

    public enum ConnectivityType
    {
        Mobile = 0,
        Wifi = 1,
    }

    public sealed class NetworkInfo : Java.Lang.Object, IParcelable
    {
        public enum State
        {
            Connecting,
            Connected,
            Suspended,
            Disconnecting,
            Disconnected,
            Unknown,
        }

        private readonly State _state;

        public NetworkInfo(State state)
        {
            _state = state;
        }

        public State GetState() => _state;
    }

    public sealed class ConnectivityManager : Java.Lang.Object
    {
        public NetworkInfo GetNetworkInfo(ConnectivityType networkType)
        {
            return new NetworkInfo(networkType == ConnectivityType.Wifi && Runtime.Device.WifiConnected ? NetworkInfo.State.Connected : NetworkInfo.State.Disconnected);
        }
    }
}

namespace Android.Net.Wifi
{
    public sealed class WifiInfo : Java.Lang.Object
    {
        /// <summary>The IPv4 address as Android packs it: first byte in the lowest bits.</summary>
        public int IpAddress => Runtime.Device.WifiConnected ? WifiManager.Pack(IPAddress.Loopback) : 0;
    }

    public sealed class DhcpInfo : Java.Lang.Object
    {
        public int IpAddress => Runtime.Device.WifiConnected ? WifiManager.Pack(IPAddress.Loopback) : 0;
    }

    public sealed class WifiManager : Java.Lang.Object
    {
        /// <summary>
        /// Always true, even while Device.WifiConnected is false, unlike Android, where this
        /// follows the device's Wi-Fi switch.
        /// </summary>
        public bool IsWifiEnabled => true;

        public WifiInfo ConnectionInfo => new WifiInfo();

        public DhcpInfo DhcpInfo => new DhcpInfo();

        internal static int Pack(IPAddress address)
        {
            var b = address.GetAddressBytes();
            return b[0] | (b[1] << 8) | (b[2] << 16) | (b[3] << 24);
        }
    }
}
