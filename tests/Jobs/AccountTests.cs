/*
 * Drives licence, sign-in and session behaviour end to end. Each test runs a script of commands on
 * the device host process through Phone, which returns everything the app printed. Phone.After and
 * Phone.Last then cut out the screen shown after a particular command. The TestServers class
 * fixture supplies shared cloud and sign-in servers. Tests that need other token lifetimes or a
 * cloud that rejects those tokens start their own servers with StartServers and stop them in
 * finally. Phone.SignedIn gives a copy of a data folder already past the licence and the first
 * sign-in.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Microsoft.AspNetCore.Builder;
using Tests.Support;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Licence, sign-in, technician profiles and the session before cloud work, driven through the
    /// stand-in device.
    /// </summary>
    [Collection(AppCollection.Name)]
    public class AccountTests : IClassFixture<TestServers>
    {
        /// <summary>
        /// This is the exact dialog text expected when the cloud refuses a session again after a
        /// fresh sign-in.
        /// </summary>
        private const string Unauthorized = "Unauthorized access. You are not authorized to access the project.";

        private readonly TestServers _servers;

        public AccountTests(TestServers servers)
        {
            _servers = servers;
        }

        /// <summary>The sign-in page's form filled in and sent; the page loads in the background.</summary>
        private static string[] SignIn(string email, string givenName, string familyName)
        {
            // The trailing one-second wait lets the submitted page finish loading before the next
            // command. Callers splice these five commands into a script through Phone.Commands.
            return new[]
            {
                "text signin_email " + email, "text signin_given_name " + givenName, "text signin_family_name " + familyName,
                "click signin_submit", "wait 1000"
            };
        }

        /// <summary>The tokens the device keeps for the signed-in account (empty when none).</summary>
        private static string Account(string data)
        {
            // The tests read the tokens here as name=value pairs joined by '&', which is how Job6
            // and Job7 find access_token and refresh_token.
            var file = Path.Combine(data, "files", "accounts");
            return File.Exists(file) ? File.ReadAllText(file) : "";
        }

        /// <summary>Replacement servers of their own, whose tokens last the given seconds.</summary>
        private static WebApplication StartServers(int expiresIn, out string cloudUrl, out string signInUrl)
        {
            // Binding three listeners to port 0 lets the system pick free ports. They are stopped
            // straight away so that the servers can bind the same numbers.
            var ports = Enumerable.Range(0, 3).Select(i => new TcpListener(IPAddress.Loopback, 0)).ToList();
            ports.ForEach(p => p.Start());
            var numbers = ports.Select(p => ((IPEndPoint)p.LocalEndpoint).Port.ToString()).ToList();
            ports.ForEach(p => p.Stop());
            cloudUrl = "http://127.0.0.1:" + numbers[0];
            signInUrl = "http://127.0.0.1:" + numbers[1];
            // The three ports go to the cloud, sign-in and studio servers, together with the token
            // lifetime in seconds and the test output's data folder.
            var app = Servers.Program.Create(new[]
            {
                "--cloud-port", numbers[0], "--signin-port", numbers[1], "--studio-port", numbers[2],
                "--expires-in", expiresIn.ToString(), "--data", Path.Combine(AppContext.BaseDirectory, "data")
            });
            // Blocks until the servers listen, so the first device run can reach them.
            app.StartAsync().GetAwaiter().GetResult();
            return app;
        }

        [Fact]
        public void Job1_the_EULA_declined_comes_back_and_accepted_goes_on_at_start_in_settings_and_on_the_login_screen()
        {
            // On a first start, declining keeps the licence on top of the splash screen, and
            // accepting moves on to the sign-in page.
            var first = Phone.Run(Phone.NewDataFolder(), _servers, "click Button_EulaDecline", "click Button_EulaAccept", "wait 1000");

            Assert.Contains("== EULAActivity  (stack: SplashActivity > EULAActivity)", Phone.After(first, "click Button_EulaDecline"));
            Assert.Contains("== WebAuthenticatorActivity", Phone.Last(first));

            // Declining from settings goes to the login screen with a relabelled button and no
            // profile list. Pressing the button reopens the licence, and accepting restores Log in
            // with the existing profile.
            var output = Phone.Run(Phone.SignedIn(_servers), _servers, "click settingsLayout", "click btn_eula", "click Button_EulaDecline",
                "click loginButton", "click Button_EulaAccept");

            var login = Phone.After(output, "click Button_EulaDecline");
            Assert.Contains("== LoginActivity", login);
            Assert.Contains("loginButton TextView \"Accept terms\"", login);
            Assert.DoesNotContain("userSpinner", login);
            Assert.Contains("== EULAActivity  (stack: LoginActivity > EULAActivity)", Phone.After(output, "click loginButton"));
            Assert.Contains("loginButton TextView \"Log in\"", Phone.Last(output));
            Assert.Contains("options: 0:\"Ada Tech\"", Phone.Last(output));
        }

        [Fact]
        public void Job2_a_first_sign_in_needs_the_code_s_e_mail_then_creates_the_technician()
        {
            // The first address is refused. The second, with its domain in capitals, is accepted,
            // so the first-sign-in check ignores case there.
            var output = Phone.Run(Phone.NewDataFolder(), _servers, Phone.Commands("click Button_EulaAccept", "wait 1000",
                SignIn("bob@example.com", "Bob", "Smith"), SignIn("Grace.Hopper@HONEYWELL.example", "Grace", "Hopper")));

            // The first submit belongs to the refused attempt; the screen after it shows a toast
            // and the sign-in form again.
            var refused = Phone.After(output, "click signin_submit");
            Assert.Contains("-- toast \"For first time sign in please use Honeywell EID\"", refused);
            Assert.Contains("== WebAuthenticatorActivity", refused);
            Assert.Contains("signin_email EditText hint=\"email\"", refused);
            var login = Phone.Last(output);
            Assert.Contains("== LoginActivity", login);
            // The trailing newline shows that the new technician is the only option.
            Assert.Contains("options: 0:\"Grace Hopper\"\n", login);
        }

        [Fact]
        public void Job3_each_technician_picked_logs_in_with_their_name_and_e_mail_in_the_drawer()
        {
            // Signs out, adds a second profile and logs it in, then signs out again and logs in
            // the first profile.
            var output = Phone.Run(Phone.SignedIn(_servers), _servers, "click signoutButton", "dialog positive",
                "click addUserButton", "text firstname Alan", "text lastname Turing", "click addButton",
                "item userSpinner 1", "click loginButton", "click signoutButton", "dialog positive", "item userSpinner 0", "click loginButton");

            Assert.Contains("options: 0:\"Ada Tech\" | 1:\"Alan Turing\"", Phone.After(output, "click addButton"));
            // The first login in the script is the second profile's, so its name must be in the
            // drawer.
            var alan = Phone.After(output, "click loginButton");
            Assert.Contains("== HomeActivity", alan);
            Assert.Contains("userFullName TextView \"Alan Turing\"", alan);
            var ada = Phone.Last(output);
            Assert.Contains("== HomeActivity", ada);
            Assert.Contains("userFullName TextView \"Ada Tech\"", ada);
            Assert.Contains("userEmail TextView \"" + Phone.Email + "\"", ada);
        }

        [Fact]
        public void Job4_a_new_profile_needs_both_names_and_continue_logs_it_in()
        {
            // The script adds with no names, continues, adds with only a first name, continues,
            // then adds with both names and continue checked.
            var output = Phone.Run(Phone.SignedIn(_servers), _servers, "click signoutButton", "dialog positive",
                "click addUserButton", "click addButton", "click continueButton", "text firstname Grace", "click addButton",
                "click continueButton", "text lastname Hopper", "check continueCheckbox", "click addButton");

            var blank = Phone.After(output, "click addButton");
            Assert.Contains("== UserActivity", blank);
            Assert.Contains("information TextView \"First and last name cannot be blank\"", blank);
            // Splitting on the message counts how often it appears: once for each of the two
            // incomplete adds.
            Assert.Equal(2, output.Split("First and last name cannot be blank").Length - 1);
            var home = Phone.Last(output);
            Assert.Contains("== HomeActivity", home);
            Assert.Contains("userFullName TextView \"Grace Hopper\"", home);
        }

        [Fact]
        public void Job5_a_later_start_opens_Home_for_the_last_technician_or_profile_selection_after_sign_out()
        {
            var data = Phone.SignedIn(_servers);
            // Checking continue logs the new profile in, making it the last technician used.
            Phone.Run(data, _servers, "click signoutButton", "dialog positive", "click addUserButton", "text firstname Alan",
                "text lastname Turing", "check continueCheckbox", "click addButton");

            // The second run checks that a restart opens Home for the last technician and then
            // signs out. The third run checks what a restart shows after that sign-out.
            var later = Phone.Run(data, _servers, "show", "click signoutButton", "dialog positive");
            var afterSignOut = Phone.Run(data, _servers, "show");

            var home = Phone.After(later, "show");
            // StartsWith proves Home is the very first screen printed after start, with nothing
            // before it.
            Assert.StartsWith("> show\n== HomeActivity\n", home);
            Assert.Contains("userFullName TextView \"Alan Turing\"", home);
            Assert.StartsWith("> show\n== LoginActivity\n", Phone.Last(afterSignOut));
            Assert.Contains("options: 0:\"Ada Tech\" | 1:\"Alan Turing\"", Phone.Last(afterSignOut));
        }

        [Fact]
        public void Job6_sign_out_asks_first_then_wipes_the_tokens_and_shows_profile_selection()
        {
            var data = Phone.SignedIn(_servers);
            // A precondition: the signed-in folder holds an access token before sign-out.
            Assert.Contains("access_token=", Account(data));

            // Cancelling the question must leave Home in place. Confirming leads to the profile
            // list, and after login a cloud import shows whether the tokens survived.
            var output = Phone.Run(data, _servers, "click signoutButton", "dialog negative", "click signoutButton", "dialog positive",
                "click loginButton", "click importLayout", "item importSourcesListView 0", "wait 1000");

            Assert.Contains("TextView \"Do you want to sign out?\"", Phone.After(output, "click signoutButton"));
            Assert.Contains("== HomeActivity", Phone.After(output, "dialog negative"));
            var login = Phone.After(output, "dialog positive");
            Assert.Contains("== LoginActivity\n", login);
            Assert.Contains("options: 0:\"Ada Tech\"", login);
            // Without tokens the cloud asks for a sign-in first.
            Assert.Contains("== WebAuthenticatorActivity  (stack: LoginActivity > HomeActivity > ImportProjectSourceActivity > WebAuthenticatorActivity)",
                Phone.Last(output));
            // Sign-out removed the access token from the stored account.
            Assert.DoesNotContain("access_token=", Account(data));
        }

        [Fact]
        public void Job7_a_session_near_its_end_renews_through_the_refresh_token_and_an_ended_one_reopens_the_sign_in_page()
        {
            // One pair of servers issues tokens lasting 600 s and the other tokens lasting 10 s.
            // Phone.Run gets null servers below, so URLs are set through pref commands.
            var renewing = StartServers(600, out var cloudUrl, out var signInUrl);
            var ending = StartServers(10, out var shortCloudUrl, out var shortSignInUrl);
            try
            {
                // A first start pointed at the given servers: it accepts the licence, signs in
                // with the accepted e-mail and logs in.
                string[] FirstStart(string cloud, string signIn) => Phone.Commands("pref CloudUrl " + cloud, "pref SsoBaseUrl " + signIn,
                    "click Button_EulaAccept", "wait 1000", SignIn(Phone.Email, "Ada", "Tech"), "click loginButton");

                var data = Phone.NewDataFolder();
                Phone.Run(data, null, FirstStart(cloudUrl, signInUrl));
                var before = Account(data);
                // The copy is taken before any renewal, so it keeps the refresh token that the
                // original is about to use.
                var stale = Phone.Copy(data);
                var renewed = Phone.Run(data, null, "click importLayout", "item importSourcesListView 0", "wait 1500");
                // The refresh token works once, so the copy's renewal fails; either way the list opens once over the import screen.
                var failed = Phone.Run(stale, null, "click importLayout", "item importSourcesListView 0", "wait 1500");

                const string OneList = "== ImportFromCloudActivity  (stack: HomeActivity > ImportProjectSourceActivity > ImportFromCloudActivity)";
                Assert.Contains(OneList, Phone.Last(renewed));
                Assert.Contains(OneList, Phone.Last(failed));
                Assert.Contains("tv_cloud_name=\"Sample Building\"", Phone.Last(renewed));
                Assert.DoesNotContain("WebAuthenticatorActivity", renewed);
                // The refresh token changed in the original folder, so the renewal went through
                // the refresh token rather than a new sign-in.
                Assert.NotEqual(before.Split("refresh_token=")[1].Split('&')[0], Account(data).Split("refresh_token=")[1].Split('&')[0]);

                var ended = Phone.NewDataFolder();
                Phone.Run(ended, null, FirstStart(shortCloudUrl, shortSignInUrl));
                // The 11 s wait lets the 10 s token expire, so the import asks for a sign-in. The
                // list is then reopened about 4 s and about 10 s after that sign-in.
                var output = Phone.Run(ended, null, Phone.Commands("wait 11000", "click importLayout", "item importSourcesListView 0", "wait 1000",
                    SignIn("ada@example.com", "Ada", "Tech"), "back", "wait 4000", "item importSourcesListView 0", "back", "wait 5500",
                    "item importSourcesListView 0"));

                Assert.Contains("== WebAuthenticatorActivity  (stack: HomeActivity > ImportProjectSourceActivity > WebAuthenticatorActivity)",
                    Phone.After(output, "wait 1000"));
                // The second "wait 1000" is the one inside SignIn, so this is the screen right
                // after the new sign-in.
                Assert.Contains(OneList, Phone.After(output, "wait 1000", 2));
                Assert.Contains("tv_cloud_name=\"Sample Building\"", Phone.After(output, "wait 1000", 2));
                // Renewed 4 s after that sign-in, the session outlives the sign-in's own 10 s.
                Assert.Contains(OneList, Phone.Last(output));
            }
            finally
            {
                // Stopping in finally frees the ports even when an assert fails.
                renewing.StopAsync().GetAwaiter().GetResult();
                ending.StopAsync().GetAwaiter().GetResult();
            }
        }

        [Fact]
        public void Job7_a_cloud_that_refuses_the_token_gets_one_new_sign_in_then_the_unauthorized_message()
        {
            // These servers issue hour-long tokens, and their cloud does not know the tokens from
            // the shared servers.
            var other = StartServers(3600, out var otherCloudUrl, out var otherSignInUrl);
            try
            {
                // This cloud does not know the token signed in with; the sign-in it trusts gives one it knows.
                var renewed = Phone.Run(Phone.SignedIn(_servers), _servers, Phone.Commands("pref CloudUrl " + otherCloudUrl,
                    "pref SsoBaseUrl " + otherSignInUrl, "click importLayout", "item importSourcesListView 0", "wait 1500",
                    SignIn(Phone.Email, "Ada", "Tech"), "wait 500"));

                // The first refusal opens the sign-in page over the import screen.
                Assert.Contains("== WebAuthenticatorActivity", Phone.After(renewed, "wait 1500"));
                Assert.Contains("(stack: HomeActivity > ImportProjectSourceActivity > ImportFromCloudActivity)", Phone.Last(renewed));
                Assert.Contains("tv_cloud_name=\"Sample Building\"", Phone.Last(renewed));

                // Tokens of a sign-in it does not trust are refused again after the new sign-in.
                var refused = Phone.Run(Phone.SignedIn(_servers), _servers, Phone.Commands("pref CloudUrl " + otherCloudUrl,
                    "click importLayout", "item importSourcesListView 0", "wait 1500", SignIn(Phone.Email, "Ada", "Tech"), "wait 500"));

                // Sign-in still goes to the shared servers here, so their new tokens are refused
                // too. The app returns to the import source screen with the message instead of
                // opening a further sign-in page.
                Assert.Contains("== WebAuthenticatorActivity", Phone.After(refused, "wait 1500"));
                var message = Phone.Last(refused);
                Assert.Contains("== ImportProjectSourceActivity  (stack: HomeActivity > ImportProjectSourceActivity)", message);
                Assert.Contains("dialogContent TextView \"" + Unauthorized + "\"", message);
            }
            finally
            {
                // Stopped in finally, like the pairs above.
                other.StopAsync().GetAwaiter().GetResult();
            }
        }
    }
}
