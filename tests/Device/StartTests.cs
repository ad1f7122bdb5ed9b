using System.IO;
using Tests.Support;
using Xunit;

namespace Tests
{
    /// <summary>The app's start in the stand-in device, as a phone runs it.</summary>
    [Collection(AppCollection.Name)]
    public class StartTests : IClassFixture<TestServers>
    {
        private readonly TestServers _servers;

        public StartTests(TestServers servers)
        {
            _servers = servers;
        }

        [Fact]
        public void A_first_start_copies_the_database_and_shows_the_EULA_then_the_sign_in_page()
        {
            var data = Phone.NewDataFolder();

            var output = Phone.Run(data, _servers, "click Button_EulaAccept");

            Assert.Contains("== EULAActivity", output);
            Assert.True(File.Exists(Path.Combine(data, "files", "Master.db")));
            Assert.Contains("== WebAuthenticatorActivity", Phone.Last(output));
            Assert.DoesNotContain("!! the app stopped", output);
        }

        [Fact]
        public void A_later_start_upgrades_the_database_keeps_the_technician_and_opens_Home()
        {
            var data = Phone.SignedIn(_servers);

            var output = Phone.Run(data, _servers, "show");

            Assert.Contains("== HomeActivity", Phone.Last(output));
            Assert.Contains("userFullName TextView \"Ada Tech\"", Phone.Last(output));
            Assert.DoesNotContain("EULAActivity", output);
        }
    }
}
