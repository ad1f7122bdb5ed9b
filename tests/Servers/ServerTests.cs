using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Honeywell.CpOpen.Tool.ICS.Android.Authentication;
using Honeywell.CpOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
using Honeywell.CPOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Presentation.Interfaces;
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

        private string Token => (string)_servers.SignIn("technician@example.com")["access_token"];

        [Fact]
        public void Importing_from_the_cloud_stores_the_listed_project()
        {
            TestApp.OpenNewDatabase();
            var cloud = TestApp.Create<ICloudSyncCoordinator>();
            var token = Token;

            var listed = Assert.Single(cloud.GetCloudProjectList(_servers.CloudUrl, token).ProjectList);
            var result = cloud.DownloadAllFromCloud(_servers.CloudUrl, token, Guid.Parse(listed.ProjectGuid));

            Assert.True(result.IsCompleted, string.Join("; ", result.ErrorMessages));
            Assert.Equal("Sample Building", TestApp.Create<IProjectService>().GetById(result.Id).ProjectName);
            var controllers = TestApp.Create<IControllerService>();
            Assert.Equal(new[] { 5, 2 }, new[] { controllers.GetTotalControllersCount(result.Id), controllers.GetPlantControllersCount(result.Id) });
            Assert.Equal(85, TestApp.Create<IDataPointService>().GetAll().Count(p => p.ProjectId == result.Id));
        }

        [Fact]
        public void A_change_synced_to_the_cloud_is_seen_by_another_clients_import()
        {
            var token = Token;
            var cloud = TestApp.Create<ICloudSyncCoordinator>();
            var project = Import(cloud, token).Id;
            Rename(project, 2001, "VAV-1 checked");

            var export = cloud.ExportChangesetToStudio(project, SampleProject.ToString(), token);

            Assert.NotEqual(Guid.Empty, export.ExportGuid);
            var other = Import(TestApp.Create<ICloudSyncCoordinator>(), token).Id;
            Assert.Equal("VAV-1 checked", Controller(other, 2001).ControllerName);
        }

        [Fact]
        public void Changes_synced_to_the_cloud_reach_another_client_on_its_update()
        {
            var token = Token;
            var other = Import(TestApp.Create<ICloudSyncCoordinator>(), token);
            var cloud = TestApp.Create<ICloudSyncCoordinator>();
            var project = Import(cloud, token).Id;
            Rename(project, 2002, "FCU-1 checked");
            Assert.True(TestApp.Create<IInstallCheckListService>().Create(new InstallChecklistCoreModel
            {
                ControllerId = Controller(project, 2001).Id, ProjectId = project, IsControllerInstalled = true, ControllerInstallationComment = "mounted"
            }));
            Assert.NotEqual(Guid.Empty, cloud.ExportChangesetToStudio(project, SampleProject.ToString(), token).ExportGuid);

            Assert.True(TestApp.Create<IDatabaseSetupHandler>().Initialise(other.Database));
            var update = TestApp.Create<ICloudSyncCoordinator>().DownloadLatestVersionFromCloud(_servers.CloudUrl, token, SampleProject);

            Assert.True(update.IsCompleted, string.Join("; ", update.ErrorMessages));
            Assert.Equal("FCU-1 checked", Controller(other.Id, 2002).ControllerName);
            var checklist = TestApp.Create<IInstallCheckListService>().GetFiltered(new InstallChecklistSearchParameters { ProjectId = other.Id });
            Assert.Equal("mounted", Assert.Single(checklist).ControllerInstallationComment);
        }

        [Fact]
        public void A_token_the_sign_in_server_did_not_issue_raises_token_expiry()
        {
            TestApp.OpenNewDatabase();
            var cloud = TestApp.Create<ICloudSyncCoordinator>();
            var expired = 0;
            cloud.OnTokenExpired += (s, e) => expired++;

            var result = cloud.DownloadLatestVersionFromCloud(_servers.CloudUrl, "not-issued", SampleProject);

            Assert.Equal(1, expired);
            Assert.False(result.IsCompleted);
        }

        [Fact]
        public void A_token_refused_on_export_raises_token_expiry_and_keeps_the_changes_to_send()
        {
            var cloud = TestApp.Create<ICloudSyncCoordinator>();
            var project = Import(cloud, Token).Id;
            Rename(project, 1001, "AHU-1 checked");
            var expired = 0;
            cloud.OnTokenExpired += (s, e) => expired++;
            // The pull sets the token that the export then uses.
            cloud.DownloadLatestVersionFromCloud(_servers.CloudUrl, "not-issued", SampleProject);

            cloud.ExportChangesetToStudio(project, SampleProject.ToString(), "not-issued");

            Assert.Equal(2, expired);
            Assert.NotEmpty(TestApp.Create<IChangeTrackingService>().GetFiltered(new ChangeTrackingSearchParameters { ProjectId = project }));
        }

        [Fact]
        public void Studio_refuses_a_wrong_passcode_and_imports_its_open_project_with_the_right_one()
        {
            TestApp.OpenNewDatabase();
            var studio = TestApp.Create<ISyncCoordinator>();

            var refused = Assert.ThrowsAny<Exception>(() => studio.DownloadLatestVersionFromStudio(TestServers.StudioAddress, "0000", 0));
            Assert.Equal("Passcode does not match", refused.Message);
            Assert.Null(TestApp.Create<IProjectService>().GetByGuid(SampleProject));

            var result = studio.DownloadLatestVersionFromStudio(TestServers.StudioAddress, TestServers.Passcode, 0);
            Assert.True(result.IsCompleted, string.Join("; ", result.ErrorMessages));
            Assert.Equal(SampleProject.ToString(), TestApp.Create<IProjectService>().GetById(result.Id).Guid);
        }

        [Fact]
        public void A_session_near_its_expiry_is_renewed_with_a_refresh_token_grant()
        {
            TestApp.Create<IUserPreferences>().SetValue("SsoBaseUrl", _servers.SignInUrl);
            var signedIn = _servers.SignIn("technician@example.com");
            var login = new LoginManager(Application.Context, "ICS");
            AuthAccountStore.GetAccountStoreInstance(Application.Context).CreateAndUpdateAccountData(new Xamarin.Auth.Account("", new Dictionary<string, string>
            {
                ["access_token"] = (string)signedIn["access_token"], ["refresh_token"] = (string)signedIn["refresh_token"],
                ["expires_in"] = "600", ["lastloggedin_time"] = DateTime.Now.ToString()
            }));
            var renewed = new BlockingCollection<bool>();
            login.OnSignInCompleted += (s, success) => renewed.Add(success);

            Assert.True(login.IsSessionValid);

            Assert.True(renewed.TryTake(out var success, 5000) && success);
            Assert.NotEqual((string)signedIn["access_token"], login.AccessToken);
            TestApp.OpenNewDatabase();
            Assert.NotNull(TestApp.Create<ICloudSyncCoordinator>().GetCloudProjectList(_servers.CloudUrl, login.AccessToken).ProjectList);
        }

        /// <summary>
        /// A new client: the sample project imported into a new database.
        /// </summary>
        private (string Database, int Id) Import(ICloudSyncCoordinator cloud, string token)
        {
            var database = TestApp.OpenNewDatabase();
            var result = cloud.DownloadAllFromCloud(_servers.CloudUrl, token, SampleProject);
            Assert.True(result.IsCompleted, string.Join("; ", result.ErrorMessages));
            return (database, result.Id);
        }

        private static void Rename(int projectId, int instance, string name)
        {
            var controller = Controller(projectId, instance);
            controller.ControllerName = name;
            Assert.True(TestApp.Create<IControllerService>().Save(controller));
        }

        private static ControllerCoreModel Controller(int projectId, int instance)
        {
            return TestApp.Create<IControllerService>().GetFiltered(new ControllerSearchParameters { ProjectId = projectId })
                .Single(c => c.InstanceNumber == instance);
        }
    }
}
