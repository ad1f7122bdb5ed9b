using Tests.Support;
using Xunit;

namespace Tests
{
    /// <summary>Projects on the device, from the cloud and from Studio, driven through the stand-in device.</summary>
    [Collection(AppCollection.Name)]
    public class Issue11Tests : IClassFixture<TestServers>
    {
        private readonly TestServers _servers;

        public Issue11Tests(TestServers servers)
        {
            _servers = servers;
        }

        [Fact]
        public void Job9_an_opened_project_shows_its_name_overview_and_controllers()
        {
            var data = Phone.WithProject(_servers);

            var output = Phone.Run(data, _servers, "show", "tab 1");

            var home = Phone.Last(output);
            Assert.Contains("Toolbar \"Sample Building\"", home);
            Assert.Contains("plantControllerNameTextView=\"AHU-1 Controller\"", home);
            Assert.Contains("overview_rectangle_total_number_text_view TextView \"5\"", output);
        }
    }
}
