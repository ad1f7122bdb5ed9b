/*
 * Runs the cloud and sign-in servers inside the test process, as an xUnit class fixture: one
 * instance per test class, disposed when that class's tests end. The constructor picks free
 * loopback ports, passes them to the server program and waits until it has started. SignIn walks
 * the authorization-code flow by hand, without following redirects, and returns the token
 * response.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using Microsoft.AspNetCore.Builder;
using Newtonsoft.Json.Linq;

namespace Tests.Support
{
    /// <summary>
    /// The replacement cloud, sign-in and Studio servers, started in this process on 127.0.0.1:
    /// the cloud and sign-in servers on free ports, Studio on the port the app uses.
    /// </summary>
    public sealed class TestServers : IDisposable
    {
        public const string StudioAddress = "127.0.0.1";
        public const string Passcode = "1234";
        public const string ClientId = "YOUR_CLIENT_ID";

        private readonly WebApplication _app;

        public TestServers()
        {
            var cloudPort = FreePort();
            var signInPort = FreePort();
            CloudUrl = "http://127.0.0.1:" + cloudPort;
            SignInUrl = "http://127.0.0.1:" + signInPort;
            // Ports, passcode and the data folder under the test output are passed as command-line
            // arguments.
            _app = Servers.Program.Create(new[]
            {
                "--cloud-port", cloudPort.ToString(), "--signin-port", signInPort.ToString(), "--passcode", Passcode,
                "--data", Path.Combine(AppContext.BaseDirectory, "data")
            });
            // The constructor can't await, so it blocks until the servers are listening.
            _app.StartAsync().GetAwaiter().GetResult();
        }

        public string CloudUrl { get; }

        public string SignInUrl { get; }

        /// <summary>
        /// Signs in through the authorization page and the code grant, as the sign-in screen does;
        /// returns the token response.
        /// </summary>
        public JObject SignIn(string email)
        {
            // Redirects are not followed, so the 302 from the authorization page can be read along
            // with its Location header.
            using (var client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }))
            {
                var redirect = SignInUrl + "/admin/OauthResponse.jsp";
                var page = client.GetAsync(SignInUrl + "/as/authorization.oauth2?response_type=code&state=s&client_id=" + ClientId
                                           + "&redirect_uri=" + Uri.EscapeDataString(redirect) + "&email=" + Uri.EscapeDataString(email)).Result;
                // The code must be the first query parameter: a Location ending in
                // "?code=a%2Bb&state=s" gives "a+b".
                var code = WebUtility.UrlDecode(page.Headers.Location.Query.Split('&')[0].Substring("?code=".Length));
                var form = new FormUrlEncodedContent(new Dictionary<string, string>
                {
                    ["grant_type"] = "authorization_code", ["code"] = code, ["client_id"] = ClientId, ["redirect_uri"] = redirect
                });
                // The code is exchanged with the same client id and redirect URI; the body is
                // parsed as JSON whatever the status.
                return JObject.Parse(client.PostAsync(SignInUrl + "/as/token.oauth2", form).Result.Content.ReadAsStringAsync().Result);
            }
        }

        public void Dispose()
        {
            // Stopped first, then disposed, each waited on synchronously.
            _app.StopAsync().GetAwaiter().GetResult();
            _app.DisposeAsync().AsTask().GetAwaiter().GetResult();
        }

        private static int FreePort()
        {
            // Port 0 asks the system for any free port, which is read back before the listener is
            // stopped.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
