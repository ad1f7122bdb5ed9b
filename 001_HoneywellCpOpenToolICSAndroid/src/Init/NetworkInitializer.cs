/*
 * Sets process-wide ServicePointManager defaults for outgoing HTTP connections: TLS 1.0 to 1.2
 * allowed, no Expect: 100-continue handshake, and TCP keep-alive turned on.
 */
using Honeywell.CPOpen.Tool.ICS.Core.Init;
using System.Net;

namespace Honeywell.CpOpen.Tool.ICS.Android.Init
{
    public class NetworkInitializer : BaseInitializer
    {
        public override void Initialize()
        {
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

            ServicePointManager.Expect100Continue = false;
            //enable keep alive
            ServicePointManager.SetTcpKeepAlive(true, 120 * 1000, 5 * 1000);   //keep-alive time, interval
        }
    }
}
