/*
 * Reads the Wi-Fi IPv4 address, subnet mask and configured BACnet port used by LauncherApp to
 * start communication. Address and mask are returned as uint with the first octet in the lowest
 * byte, and each lookup returns 0 when Wi-Fi is off or an exception has been logged. The port
 * comes from shared preferences, with 0xBAC0 (47808) as the fallback.
 */
using System;
using Android.Content;
using Android.Net.Wifi;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Logger;

namespace Honeywell.CpOpen.Tool.ICS.Android.Utility
{
    public static class NetworkDetailsHelper
    {
        public static uint GetIpAddress(WifiManager wifiMgr)
        {
            try
            {
                if (wifiMgr.IsWifiEnabled)
                {
                    var ipAddress = wifiMgr.ConnectionInfo.IpAddress;
                    // Convert.ToUInt32 throws on a negative int, which occurs when the top byte is
                    // 128 or more; rebuilding the value byte by byte keeps the same bits. Example:
                    // -16 (bytes F0 FF FF FF) gives 240 + 255*256 + 255*65536 + 255*16777216 =
                    // 4294967280.
                    if (ipAddress < 0)
                    {
                        return (Convert.ToUInt32(ipAddress & 0xFF))
                               + (Convert.ToUInt32((ipAddress >> 8) & 0xFF) *
                                  ((uint)Math.Pow(2, 8)))
                               + (Convert.ToUInt32((ipAddress >> 16) & 0xFF) *
                                  ((uint)Math.Pow(2, 8 + 8)))
                               + (Convert.ToUInt32((ipAddress >> 24) & 0xFF) *
                                  ((uint)Math.Pow(2, 8 + 8 + 8)));
                    }
                    else
                    {
                        return Convert.ToUInt32(ipAddress);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Fatal("Exception", () => ex.Message + ex.StackTrace);
            }
            
            return 0;
        }

        public static uint GetSubnetMask(WifiManager wifiManager)
        {
            uint netmask = 0;

            try
            {
                if (wifiManager.IsWifiEnabled)
                {
                    uint ipHostOrder = uint.MaxValue;
                    // The DHCP address int is turned into bytes to find the network interface that
                    // owns it.
                    var networkInterface = Java.Net.NetworkInterface.GetByInetAddress(Java.Net.InetAddress.GetByAddress(BitConverter.GetBytes(wifiManager.DhcpInfo.IpAddress)));
                    short prefix = 0;
                    // If several IPv4 addresses are listed, the prefix of the last one wins.
                    foreach (var address in networkInterface.InterfaceAddresses)
                    {
                        if (address.Address is Java.Net.Inet4Address)
                        {
                            prefix = address.NetworkPrefixLength;
                        }
                    }
                    var netmaskHostOrder = ipHostOrder << (32 - prefix);

                    netmask = (Convert.ToUInt32(netmaskHostOrder & 0xFF) * ((uint)Math.Pow(2, 8 + 8 + 8)))
                               + ((Convert.ToUInt32((netmaskHostOrder >> 8) & 0xFF)) *
                                  ((uint)Math.Pow(2, 8 + 8)))
                               + ((Convert.ToUInt32((netmaskHostOrder >> 16) & 0xFF)) *
                                  ((uint)Math.Pow(2, 8)))
                               + ((Convert.ToUInt32((netmaskHostOrder >> 24) & 0xFF)));
                }
            }
            catch (Exception ex)
            {
                Logger.Fatal("Exception", () => ex.Message + ex.StackTrace);
            }
            return netmask;
        }

        /// <summary>
        /// A stored value outside 0 to 65535 makes Convert.ToUInt16 throw; that is logged and the
        /// 0xBAC0 fallback is returned, the same as when the key is absent.
        /// </summary>
        public static ushort GetBacnetPortNumber(ISharedPreferences sharedPreferences)
        {
            if (sharedPreferences.Contains("BACNET_PORT"))
            {
                try
                {
                    return Convert.ToUInt16(sharedPreferences.GetInt("BACNET_PORT", 47808));
                }
                catch (Exception ex)
                {
                    Logger.Fatal("Exception", () => ex.Message + ex.StackTrace);
                }
            }

            return 0xBAC0;
        }
    }
}
