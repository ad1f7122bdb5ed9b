// Stand-in for Java.Net (Mono.Android): addresses, network interfaces and a TCP socket, on this
// machine's own networking.
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;

namespace Java.Net
{
    public class InetAddress : Java.Lang.Object
    {
        internal InetAddress(System.Net.IPAddress address)
        {
            Address = address;
        }

        internal System.Net.IPAddress Address { get; }

        /// <summary>
        /// A 16-byte address gives a plain InetAddress rather than Java's Inet6Address, and another
        /// length makes System.Net.IPAddress throw instead of Java's UnknownHostException.
        /// </summary>
        public static InetAddress GetByAddress(byte[] addr)
        {
            var address = new System.Net.IPAddress(addr);
            return addr.Length == 4 ? new Inet4Address(address) : new InetAddress(address);
        }

        public override string ToString() => "/" + Address;
    }

    public sealed class Inet4Address : InetAddress
    {
        internal Inet4Address(System.Net.IPAddress address) : base(address)
        {
        }
    }

    public sealed class InterfaceAddress : Java.Lang.Object
    {
        internal InterfaceAddress(InetAddress address, short prefixLength)
        {
            Address = address;
            NetworkPrefixLength = prefixLength;
        }

        public InetAddress Address { get; }

        public short NetworkPrefixLength { get; }
    }

    public sealed class NetworkInterface : Java.Lang.Object
    {
        private NetworkInterface(System.Net.NetworkInformation.NetworkInterface nic)
        {
            Name = nic.Name;
            InterfaceAddresses = nic.GetIPProperties().UnicastAddresses
                .Select(a => new InterfaceAddress(InetAddress.GetByAddress(a.Address.GetAddressBytes()), (short)a.PrefixLength))
                .ToList();
        }

        public string Name { get; }

        public IList<InterfaceAddress> InterfaceAddresses { get; }

        /// <summary>The interface of this machine that holds the address, or null.</summary>
        public static NetworkInterface GetByInetAddress(InetAddress address)
        {
            var nic = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces()
                .FirstOrDefault(n => n.GetIPProperties().UnicastAddresses.Any(a => a.Address.Equals(address.Address)));
            return nic == null ? null : new NetworkInterface(nic);
        }
    }

    public class SocketAddress : Java.Lang.Object
    {
    }

    public class InetSocketAddress : SocketAddress
    {
        public InetSocketAddress(string hostname, int port)
        {
            HostString = hostname;
            Port = port;
        }

        public string HostString { get; }

        public int Port { get; }
    }

    public class ConnectException : Java.Lang.Exception
    {
        public ConnectException(string message) : base(message)
        {
        }
    }

    public class Socket : Java.Lang.Object
    {
        private readonly System.Net.Sockets.TcpClient _client = new System.Net.Sockets.TcpClient();

        /// <summary>Connects within timeout milliseconds, or throws ConnectException.</summary>
        public void Connect(SocketAddress endpoint, int timeout)
        {
            var address = (InetSocketAddress)endpoint;
            bool connected;
            try
            {
                // A timeout of 0 makes Wait return at once, so the connect fails as timed out,
                // whereas Java treats 0 as no time limit; a timeout also throws ConnectException
                // here rather than Java's SocketTimeoutException.
                connected = _client.ConnectAsync(address.HostString, address.Port).Wait(timeout);
            }
            catch (System.AggregateException e)
            {
                throw new ConnectException(e.InnerException?.Message ?? e.Message);
            }
            if (!connected)
            {
                _client.Dispose();
                throw new ConnectException("connect timed out");
            }
        }

        public void Close() => _client.Dispose();
    }
}
