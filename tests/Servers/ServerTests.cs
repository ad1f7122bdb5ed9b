/*
 * Checks the cloud coordinator when the server refuses a token. It imports the sample project with
 * a real token and renames controller 1001, so there is a change to send. It then calls the pull
 * and the export with a token the sign-in server never issued. It expects one token-expiry event
 * per refused call and the tracked change to be kept.
 */
using System;
using System.Linq;
using Honeywell.CpOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
using Honeywell.CPOpen.Tool.ICS.Core.Model;
using Tests.Support;
using Xunit;

namespace Tests
{
    [Collection(AppCollection.Name)]
    public class ServerTests : IClassFixture<TestServers>
    {
        private static readonly Guid SampleProject = Guid.Parse("9ea57b83-f704-53a0-866f-2938fb20db14");

        private readonly TestServers _servers;

        public ServerTests(TestServers servers)
        {
            _servers = servers;
        }

        [Fact]
        public void A_token_refused_on_export_raises_token_expiry_and_keeps_the_changes_to_send()
        {
            var cloud = TestApp.Create<ICloudSyncCoordinator>();
            TestApp.OpenNewDatabase();
            var import = cloud.DownloadAllFromCloud(_servers.CloudUrl, (string)_servers.SignIn("technician@example.com")["access_token"], SampleProject);
            Assert.True(import.IsCompleted, string.Join("; ", import.ErrorMessages));
            var project = import.Id;
            var controllers = TestApp.Create<IControllerService>();
            var controller = controllers.GetFiltered(new ControllerSearchParameters { ProjectId = project }).Single(c => c.InstanceNumber == 1001);
            // Saving the new name records the change that the export should carry.
            controller.ControllerName = "AHU-1 checked";
            Assert.True(controllers.Save(controller));
            var expired = 0;
            cloud.OnTokenExpired += (s, e) => expired++;
            // The pull and the export both send the refused token.
            cloud.DownloadLatestVersionFromCloud(_servers.CloudUrl, "not-issued", SampleProject);

            cloud.ExportChangesetToStudio(project, SampleProject.ToString(), "not-issued");

            // One event from the pull and one from the export.
            Assert.Equal(2, expired);
            // The change is still tracked, so a later export with a valid token can send it.
            Assert.NotEmpty(TestApp.Create<IChangeTrackingService>().GetFiltered(new ChangeTrackingSearchParameters { ProjectId = project }));
        }
    }
}
