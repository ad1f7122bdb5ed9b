using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Honeywell.CpOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
using Honeywell.CPOpen.Tool.ICS.Core.Sync;
using Honeywell.CPOpen.Tool.ICS.Presentation.Interfaces;
using Microsoft.AspNetCore.Builder;
using SQLite;
using Tests.Support;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Cloud and sign-in servers of their own whose store holds two projects: the sample and a copy
    /// of it under new ids, "Riverside Clinic" (its air handler named "RTU-1 Controller"). Data
    /// folders signed in against them, and with both projects imported, are made once.
    /// </summary>
    public sealed class TwoProjectServers : IDisposable
    {
        /// <summary>
        /// The host built and started in the constructor; Dispose stops it and then disposes it.
        /// </summary>
        private readonly WebApplication _app;
        /// <summary>
        /// Template folder, made on first use and never handed out itself; callers only get copies
        /// of it.
        /// </summary>
        private string _signedIn;
        /// <summary>
        /// Template folder with both projects imported. It is built on a copy of the signed-in
        /// template, so that template stays without projects.
        /// </summary>
        private string _twoProjects;

        public TwoProjectServers()
        {
            // A fresh folder per fixture, so parallel fixtures never share a store.
            var data = Path.Combine(Path.GetTempPath(), "ics-two-projects-" + Guid.NewGuid().ToString("N"));
            var sample = Path.Combine(AppContext.BaseDirectory, "data", "sample");
            // The sample tree is copied unchanged under "sample", keeping its relative paths.
            foreach (var file in Directory.GetFiles(sample, "*", SearchOption.AllDirectories))
            {
                var target = Path.Combine(data, "sample", Path.GetRelativePath(sample, file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
            // Each lowercase 8-4-4-4-12 id in the sample's v1.json becomes a Guid made from the
            // MD5 hash of "second" plus that id. The same old id always maps to the same new id,
            // so references inside the file still match, while no id collides with the sample's.
            // The names are then swapped so screens can tell the two projects apart.
            var second = Regex.Replace(File.ReadAllText(Path.Combine(sample, "v1.json")), "[0-9a-f]{8}(-[0-9a-f]{4}){3}-[0-9a-f]{12}",
                    id => new Guid(MD5.HashData(Encoding.UTF8.GetBytes("second" + id.Value))).ToString())
                .Replace("Sample Building", "Riverside Clinic").Replace("AHU-1 Controller", "RTU-1 Controller");
            // The second project gets only the rewritten v1.json.
            Directory.CreateDirectory(Path.Combine(data, "second"));
            File.WriteAllText(Path.Combine(data, "second", "v1.json"), second);

            // Three listeners on port 0 let the system pick free ports. Their numbers are read and
            // the listeners stopped, so the servers can bind those ports next.
            var ports = Enumerable.Range(0, 3).Select(i => new TcpListener(IPAddress.Loopback, 0)).ToList();
            ports.ForEach(p => p.Start());
            var numbers = ports.Select(p => ((IPEndPoint)p.LocalEndpoint).Port.ToString()).ToList();
            ports.ForEach(p => p.Stop());
            // The first two ports become the cloud and sign-in URLs that tests pass to the device.
            // The third goes only to the Studio server.
            CloudUrl = "http://127.0.0.1:" + numbers[0];
            SignInUrl = "http://127.0.0.1:" + numbers[1];
            // The servers read their ports and the store folder from these arguments.
            _app = Servers.Program.Create(new[] { "--cloud-port", numbers[0], "--signin-port", numbers[1], "--studio-port", numbers[2], "--data", data });
            // Blocks until the host is listening, so the first test never finds the URLs closed.
            _app.StartAsync().GetAwaiter().GetResult();
        }

        public string CloudUrl { get; }

        public string SignInUrl { get; }

        /// <summary>A copy of a data folder signed in against these servers, at Home.</summary>
        public string SignedIn()
        {
            // Tests may call in parallel. The lock makes the check and the build of the template
            // run once, and other callers wait for it.
            lock (this)
            {
                if (_signedIn == null)
                {
                    _signedIn = Phone.NewDataFolder();
                    // No servers are passed, so Phone.Run adds no --pref arguments. The script's
                    // first two commands point the app at this fixture's URLs before the EULA and
                    // sign-in screens use them.
                    Phone.Run(_signedIn, null, "pref CloudUrl " + CloudUrl, "pref SsoBaseUrl " + SignInUrl, "click Button_EulaAccept", "wait 2000",
                        "text signin_email " + Phone.Email, "text signin_given_name Ada", "text signin_family_name Tech", "click signin_submit",
                        "wait 2000", "click loginButton");
                }
                // A copy, so a test's writes never reach the template or other tests.
                return Phone.Copy(_signedIn);
            }
        }

        /// <summary>A copy of a signed-in data folder with both projects imported from the cloud and none open.</summary>
        public string TwoProjects()
        {
            lock (this)
            {
                if (_twoProjects == null)
                {
                    // SignedIn already returns a copy, so the import below changes only this new
                    // template.
                    _twoProjects = SignedIn();
                    // Imports cloud row 0, then cloud row 1. After the first continue the import
                    // sources list is shown again, which lets the second import start from it. The
                    // final back leaves the app on Home with no project opened.
                    Phone.Run(_twoProjects, null, "click importLayout", "item importSourcesListView 0", "wait 500", "item cloudProjectsListView 0",
                        "wait 2000", "click continueButton", "item importSourcesListView 0", "wait 500", "item cloudProjectsListView 1", "wait 2000",
                        "click continueButton", "back");
                }
                return Phone.Copy(_twoProjects);
            }
        }

        public void Dispose()
        {
            // Stop is awaited before dispose so the servers shut down before their resources go.
            _app.StopAsync().GetAwaiter().GetResult();
            _app.DisposeAsync().AsTask().GetAwaiter().GetResult();
        }
    }

    /// <summary>
    /// Projects on the device, from the cloud and from Studio, driven through the stand-in device:
    /// the cloud jobs against TwoProjectServers, the Studio jobs against TestServers' Studio, whose
    /// open project is the sample.
    /// </summary>
    [Collection(AppCollection.Name)]
    public class ProjectTests : IClassFixture<TestServers>, IClassFixture<TwoProjectServers>
    {
        /// <summary>Opens the project of row N from Home with the drawer open, and comes back to Home.</summary>
        private static string[] Open(int row) => new[] { "click projectlayout", "item list " + row, "click menu_check", "back", "back" };

        /// <summary>Finds the Studio workstation of TestServers and taps it with the passcode given.</summary>
        private static string[] Studio(string passcode) => new[]
        {
            "text studioIpAddressEditText " + TestServers.StudioAddress, "text studioPasscodeEditText " + passcode, "click studioFindButton",
            "item studioListView 0", "wait 1000"
        };

        /// <summary>
        /// Supplies the Studio server, its address and passcode, the shared sample templates and
        /// direct sign-in.
        /// </summary>
        private readonly TestServers _servers;
        /// <summary>
        /// The two-project cloud that most jobs run against.
        /// </summary>
        private readonly TwoProjectServers _cloud;

        public ProjectTests(TestServers servers, TwoProjectServers cloud)
        {
            _servers = servers;
            _cloud = cloud;
        }

        /// <summary>
        /// Runs one scalar query on the device's Master.db under data/files. Job10 also uses it to
        /// read a project's Id, not just counts.
        /// </summary>
        private static int Count(string data, string sql, params object[] values)
        {
            using (var database = new SQLiteConnection(Path.Combine(data, "files", "Master.db")))
            {
                return database.ExecuteScalar<int>(sql, values);
            }
        }

        /// <summary>Sets a column of the row with the Guid and records it as a local change to send, as a tracked save does.</summary>
        private static void Edit(string data, string table, int entityType, string guid, string column, string value)
        {
            // Writes straight to the database, so no device run is needed to create a pending
            // change.
            using (var database = new SQLiteConnection(Path.Combine(data, "files", "Master.db")))
            {
                // The row is found by its Guid, and its local Id drives both the update and the
                // change record.
                var id = database.ExecuteScalar<int>("select Id from " + table + " where Guid = ?", guid);
                database.Execute("update " + table + " set " + column + " = ? where Id = ?", value, id);
                // The change row copies the ProjectId from the edited row itself, so the next sync
                // of that project sends the new value under the column's name.
                database.Execute("insert into ChangeTracking (EntityId, EntityType, PropertyName, Operation, PropertyNewValue, ProjectId) " +
                    "select Id, ?, ?, 1, ?, ProjectId from " + table + " where Id = ?", entityType, column, value, id);
            }
        }

        /// <summary>
        /// Opens Riverside (row 1) and makes a local change in it. It then syncs Riverside from its
        /// row menu, returns to the list and switches to row 0 with a confirming dialog, then back
        /// to row 1.
        /// </summary>
        [Fact]
        public void Job8_the_project_list_shows_name_last_sync_and_marks_the_open_project()
        {
            var output = Phone.Run(_cloud.TwoProjects(), null, "click projectlayout", "item list 1", "click menu_check", "back", "back", "tab 1",
                "click plantControllerLayout", "check checkbox_installed_controller", "back", "menu home", "click projectlayout", "click optionMenu#1",
                "menu sync", "item importSourcesListView 0", "wait 2000", "click close_sync_button", "menu home", "menu home", "menu home", "click projectlayout",
                "item list 0", "click menu_check", "dialog positive", "item list 1", "click menu_check");

            // The header counts the rows: two imported projects give "Projects (2)".
            Assert.Contains("textViewProjectList TextView \"Projects (2)\"", output);
            // The first list is shown before any project is open, so no row may carry the
            // selection mark.
            var list = Phone.After(output, "click projectlayout");
            // The regex checks the last-sync text's layout: two-digit day, three-letter month,
            // four-digit year and a time.
            Assert.Matches("\\[0\\] textView2a=\"Sample Building\" status=\"Synced\" lastSyncedDate=\"Last Synced: \\d\\d-\\w{3}-\\d{4} \\d\\d:\\d\\d:\\d\\d\"", list);
            Assert.Contains("[1] textView2a=\"Riverside Clinic\" status=\"Synced\" lastSyncedDate=\"Last Synced: ", list);
            Assert.DoesNotContain("IsSelected", list);
            Assert.Contains("commonMessage TextView \"The chosen project is now open.\"", Phone.After(output, "click menu_check"));
            // The first back after menu_check returns to the list, now with Riverside marked as
            // open.
            Assert.Contains("[1] IsSelected=@drawable/ic_complete textView2a=\"Riverside Clinic\" status=\"Synced\"", Phone.After(output, "back"));
            // A local change takes the mark off its project until a sync sends it.
            var changed = Phone.After(output, "click projectlayout", 2);
            Assert.Contains("[1] IsSelected=@drawable/ic_complete textView2a=\"Riverside Clinic\" lastSyncedDate", changed);
            // Only Riverside was changed, so the sample keeps its "Synced" status on the same
            // list.
            Assert.Contains("[0] textView2a=\"Sample Building\" status=\"Synced\"", changed);
            // The third list follows the sync, which gives Riverside its "Synced" status back.
            Assert.Contains("[1] IsSelected=@drawable/ic_complete textView2a=\"Riverside Clinic\" status=\"Synced\"", Phone.After(output, "click projectlayout", 3));
            // A second switch on the same list shows its own message.
            Assert.Contains("commonMessage TextView \"The chosen project is now open.\"", Phone.Last(output));
        }

        [Fact]
        public void Job9_an_opened_project_shows_its_name_overview_and_controllers()
        {
            // Phone.Commands flattens the Open arrays and single commands into one script: open
            // Riverside, its controllers, Home, open the sample, its controllers.
            var output = Phone.Run(_cloud.TwoProjects(), null, Phone.Commands(Open(1), "tab 1", "menu home", Open(0), "tab 1"));

            // The first "tab 1" comes right after Riverside was opened, so its screen must show
            // Riverside's toolbar and renamed air handler.
            var riverside = Phone.After(output, "tab 1");
            Assert.Contains("Toolbar \"Riverside Clinic\"", riverside);
            Assert.Contains("plantControllerNameTextView=\"RTU-1 Controller\"", riverside);
            // Open(1) ends with two backs; the second returns to Home, whose overview shows
            // Riverside's total.
            Assert.Contains("overview_rectangle_total_number_text_view TextView \"5\"", Phone.After(output, "back", 2));
            Assert.Contains("Toolbar \"Sample Building\"", Phone.Last(output));
            Assert.Contains("plantControllerNameTextView=\"AHU-1 Controller\"", Phone.Last(output));

            // Checks the same Home against the sample template built on TestServers; "show" just
            // prints the current screen.
            var home = Phone.Last(Phone.Run(Phone.WithProject(_servers), _servers, "show"));
            Assert.Contains("Toolbar \"Sample Building\"", home);
            Assert.Contains("overview_rectangle_plants_number_text_view TextView \"2\"", home);
        }

        [Fact]
        public void Job10_a_project_deleted_from_its_row_menu_leaves_the_list_and_the_database()
        {
            // Riverside's Id is read before the delete, so the database checks can look for rows
            // left under it.
            var data = _cloud.TwoProjects();
            var riversideId = Count(data, "select Id from Project where ProjectName = ?", "Riverside Clinic");

            // The first delete is cancelled with directMappingButton and the second confirmed with
            // okButton. The details menu is then tried with no row chosen before row 0 is opened.
            var output = Phone.Run(data, null, "click projectlayout", "item list 1", "click optionMenu#1", "menu delete", "click directMappingButton",
                "click optionMenu#1", "menu delete", "click okButton", "menu project_details", "item list 0", "click menu_check", "back", "back", "menu home");

            Assert.Contains("-- popup on optionMenu: sync \"Sync\" | delete \"Delete\"", Phone.After(output, "click optionMenu#1"));
            Assert.Contains("information TextView \"The project and all its data will be removed from this device. Changes not synced are lost.\"",
                Phone.After(output, "menu delete"));
            // Cancelling keeps both rows.
            Assert.Contains("list ListView 2 rows", Phone.After(output, "click directMappingButton"));
            var list = Phone.After(output, "click okButton");
            Assert.Contains("list ListView 1 rows", list);
            Assert.DoesNotContain("Riverside Clinic", list);
            // The list is read again with nothing selected: the details wait for a row, Select opens the row tapped.
            Assert.Contains("== ProjectListActivity", Phone.After(output, "menu project_details"));
            Assert.Contains("Toolbar \"Sample Building\"", Phone.Last(output));
            Assert.Contains("textViewProjectList TextView \"Projects (1)\"", Phone.Last(output));
            // One project is left, and no controllers or data points still name Riverside's Id.
            Assert.Equal(1, Count(data, "select count(*) from Project"));
            Assert.Equal(0, Count(data, "select count(*) from Controller where ProjectId = ?", riversideId));
            Assert.Equal(0, Count(data, "select count(*) from DataPoint where ProjectId = ?", riversideId));
            // The expected total is also what a single imported project gives in Job11 and Job14.
            Assert.Equal(85, Count(data, "select count(*) from DataPoint"));
        }

        [Fact]
        public void Job11_a_cloud_project_is_downloaded_and_then_offered_for_update()
        {
            // A signed-in folder with no projects, so both cloud rows are offered for download.
            var data = _cloud.SignedIn();

            var output = Phone.Run(data, null, "click importLayout", "item importSourcesListView 0", "wait 500", "item cloudProjectsListView 1",
                "wait 2000", "click continueButton", "item importSourcesListView 0", "wait 500", "back", "back", "menu home", "click projectlayout");

            // The first "wait 500" shows the cloud list before the import: both rows carry the
            // download arrow.
            var cloud = Phone.After(output, "wait 500");
            Assert.Contains("== ImportFromCloudActivity", cloud);
            Assert.Contains("[0] tv_cloud_name=\"Sample Building\" tv_cloud_lastSyncedDate=\"Mar. 05 2024 02:30\" iv_cloud_download_layout=@drawable/down_arrow_icon", cloud);
            Assert.Contains("[1] tv_cloud_name=\"Riverside Clinic\" tv_cloud_lastSyncedDate=\"Mar. 05 2024 02:30\" iv_cloud_download_layout", cloud);
            Assert.Contains("information TextView \"The project was imported.\"", Phone.After(output, "wait 2000"));
            // The second visit to the cloud list must offer Riverside for update, with its date in
            // another format, while the sample is still only downloadable.
            var again = Phone.After(output, "wait 500", 2);
            Assert.Contains("[0] tv_cloud_name=\"Sample Building\" tv_cloud_lastSyncedDate=\"Mar. 05 2024 02:30\" iv_cloud_download_layout", again);
            Assert.Matches("\\[1\\] tv_cloud_name=\"Riverside Clinic\" tv_cloud_lastSyncedDate=\"\\w{3}\\. \\d\\d \\d{4} \\d\\d:\\d\\d\" tv_cloud_update_layout=\"Update\"", again);
            Assert.Contains("list ListView 1 rows\n      [0] textView2a=\"Riverside Clinic\"", Phone.Last(output));
            // The first "menu home" shows the Home screen with its import entry.
            Assert.Contains("textViewImportCPOStudio TextView \"Import project\"", Phone.After(output, "menu home"));
            // Only Riverside was imported, so this counts just its data points.
            Assert.Equal(85, Count(data, "select count(*) from DataPoint"));
        }

        [Fact]
        public void Job12_the_cloud_list_narrows_to_the_projects_whose_name_holds_the_search()
        {
            // The searches: "RIVER" checks that case is ignored, "zzz" matches nothing, empty text
            // restores the list, and "ing" matches "Sample Building" but not "Riverside Clinic".
            var output = Phone.Run(_cloud.SignedIn(), null, "click importLayout", "item importSourcesListView 0", "wait 500",
                "text cloudSearchEditText RIVER", "text cloudSearchEditText zzz", "text cloudSearchEditText", "text cloudSearchEditText ing");

            var found = Phone.After(output, "text cloudSearchEditText RIVER");
            Assert.Contains("cloudProjectsListView ListView 1 rows\n    [0] tv_cloud_name=\"Riverside Clinic\"", found);
            Assert.Contains("cloudProjectsListView ListView 0 rows", Phone.After(output, "text cloudSearchEditText zzz"));
            Assert.Contains("cloudProjectsListView ListView 2 rows", Phone.After(output, "text cloudSearchEditText"));
            Assert.Contains("cloudProjectsListView ListView 1 rows\n    [0] tv_cloud_name=\"Sample Building\"", Phone.Last(output));
        }

        [Fact]
        public void Job13_an_imported_project_is_updated_to_the_version_another_device_pushed()
        {
            // Two copies of one template act as two devices holding the same projects with the
            // same ids.
            var phone = _cloud.TwoProjects();
            var other = _cloud.TwoProjects();
            // The other device also sends a changed sequence text (SOO) and controller description (Controller).
            Edit(other, "SOO", 12, "33cac8d7-8668-5233-885c-6663a223fe4c", "Text", "Supply fan starts 30 s after the damper opens");
            // Entity type values are passed as the tracked save of each table records them.
            Edit(other, "Controller", 3, "ceaffca6-1c98-5c15-837d-ed7a8db27cee", "ControllerDescription", "Boiler plant controller, room B2");
            // The other device opens the sample (row 0), marks the second controller's network
            // installed with a note, and syncs the sample to the cloud.
            Phone.Run(other, null, Phone.Commands(Open(0), "tab 1", "click plantControllerLayout#1", "check checkbox_installed_network",
                "text edittxt_network Patched to switch 3", "back", "menu home", "click projectlayout", "click optionMenu#0", "menu sync",
                "item importSourcesListView 0", "wait 2000"));

            // Importing cloud row 0 again on the first device updates the project it already has,
            // so the result reads "Sync complete".
            var output = Phone.Run(phone, null, Phone.Commands("click importLayout", "item importSourcesListView 0", "wait 500",
                "item cloudProjectsListView 0", "wait 2000", "click continueButton", "back", "menu home", Open(0), "tab 1", "click plantControllerLayout#1"));

            Assert.Contains("information TextView \"Sync complete\"", Phone.After(output, "wait 2000"));
            // The second controller's checklist must now hold the other device's network change.
            Assert.Contains("Toolbar \"Install checklist: Boiler Controller\"", Phone.Last(output));
            var checklist = Phone.Last(output);
            Assert.Contains("checkbox_installed_network CheckBox \"Network installed\" [x]", checklist);
            Assert.Contains("edittxt_network EditText \"Patched to switch 3\"", checklist);
            // A later run on the same folder still sees the updated data, since the device state
            // lives in the folder.
            var sequences = Phone.Run(phone, null, "tab 3", "click plantControllerLayout", "wait 1000", "item plantList 0/1", "wait 1000");
            Assert.Contains("soo_description_textview=\"Supply fan starts 30 s after the damper opens\"", Phone.Last(sequences));
            // The controller description came only through Edit and the push, so this checks the
            // database, not a screen.
            Assert.Equal(1, Count(phone, "select count(*) from Controller where ControllerDescription = ?", "Boiler plant controller, room B2"));
        }

        [Fact]
        public void Job13_local_edits_of_two_properties_of_a_controller_survive_the_update_to_the_pushed_version()
        {
            // Runs in-process through TestApp services instead of the device, with two databases
            // as two devices.
            var sample = Guid.Parse("9ea57b83-f704-53a0-866f-2938fb20db14");
            var cloud = TestApp.Create<ICloudSyncCoordinator>();
            var controllers = TestApp.Create<IControllerService>();
            // A token from TestServers' sign-in server, used for every cloud call below.
            var token = (string)_servers.SignIn(Phone.Email)["access_token"];
            // Finds the controller with instance number 1001 in a project; Single throws unless
            // exactly one matches.
            ControllerCoreModel Ahu(int project) => controllers.GetFiltered(new ControllerSearchParameters { ProjectId = project }).Single(c => c.InstanceNumber == 1001);

            // The first database is kept so it can be made current again after the other device's
            // work.
            var device = TestApp.OpenNewDatabase();
            var ahu = Ahu(cloud.DownloadAllFromCloud(_servers.CloudUrl, token, sample).Id);
            // Two properties are changed and saved locally on the first device.
            ahu.ControllerName = "AHU-1 Roof";
            ahu.ControllerDescription = "Roof air handler";
            Assert.True(controllers.Save(ahu));
            // A fresh database acts as the other device, which downloads the same project and
            // changes only the description.
            TestApp.OpenNewDatabase();
            var otherProject = cloud.DownloadAllFromCloud(_servers.CloudUrl, token, sample).Id;
            var other = Ahu(otherProject);
            other.ControllerDescription = "Air handler in the plant room";
            Assert.True(controllers.Save(other));
            // The other device's change is sent upward; anything but Fail counts as success here.
            Assert.NotEqual(ExportResult.Fail, cloud.ExportChangesetToStudio(otherProject, sample.ToString(), token).Result);
            // Makes the first device's database current again before the update.
            TestApp.Create<IDatabaseSetupHandler>().Initialise(device);

            // Fetches the version the other device pushed. The error messages are joined into the
            // failure text if it does not complete.
            var update = cloud.DownloadLatestVersionFromCloud(_servers.CloudUrl, token, sample);

            Assert.True(update.IsCompleted, string.Join("; ", update.ErrorMessages));
            var kept = controllers.GetById(ahu.Id);
            // Both local values must win over the pushed description.
            Assert.Equal("AHU-1 Roof", kept.ControllerName);
            Assert.Equal("Roof air handler", kept.ControllerDescription);
        }

        [Fact]
        public void Job14_the_project_open_in_Studio_is_imported_with_address_and_passcode()
        {
            // A signed-in template from TestServers, whose Studio has the sample open.
            var data = Phone.SignedIn(_servers);

            // The first find uses an address with no Studio, then the wrong passcode "4321", then
            // the right one. Phone.Commands flattens the Studio arrays into the script.
            var output = Phone.Run(data, _servers, Phone.Commands("click importLayout", "item importSourcesListView 1", "text studioIpAddressEditText 127.0.0.2",
                "click studioFindButton", "wait 500", Studio("4321"), "click continueButton", Studio(TestServers.Passcode), "click continueButton",
                "back", "menu home", "click projectlayout"));

            Assert.Contains("== ImportCPOStudio", Phone.After(output, "item importSourcesListView 1"));
            Assert.Contains("-- toast \"Connection not established : 127.0.0.2\"", Phone.After(output, "click studioFindButton"));
            // The second find comes from the Studio helper with TestServers' address, and lists
            // the workstation.
            Assert.Contains("[0] textIPAddress=\"127.0.0.1\"", Phone.After(output, "click studioFindButton", 2));
            // The first "wait 1000" ends the wrong-passcode attempt; the second ends the
            // successful import.
            Assert.Contains("information TextView \"Passcode does not match\"", Phone.After(output, "wait 1000"));
            Assert.Contains("information TextView \"The project was imported.\"", Phone.After(output, "wait 1000", 2));
            Assert.Contains("list ListView 1 rows\n      [0] textView2a=\"Sample Building\"", Phone.Last(output));
            Assert.Equal(85, Count(data, "select count(*) from DataPoint"));
        }

        [Fact]
        public void Job15_a_cloud_sync_pushes_the_local_change_and_a_second_device_sees_it()
        {
            // Both projects imported and none open; row 0 is the sample.
            var data = _cloud.TwoProjects();

            // The first sync points CloudUrl at port 9 on the loopback, so it fails to connect.
            // CloudUrl is then restored and the sync tried again from the same screen.
            var output = Phone.Run(data, null, Phone.Commands(Open(0), "tab 1", "click plantControllerLayout", "check checkbox_installed_controller",
                "text edittxt_controller Mounted in plant room", "back", "menu home", "click projectlayout", "click optionMenu#0", "menu sync",
                "pref CloudUrl http://127.0.0.1:9", "item importSourcesListView 0", "wait 2000", "click close_sync_button", "pref CloudUrl " + _cloud.CloudUrl,
                "item importSourcesListView 0", "wait 2000"));
            // A second device, freshly signed in, imports row 0 from the cloud and opens its first
            // controller's checklist.
            var second = Phone.Run(_cloud.SignedIn(), null, Phone.Commands("click importLayout", "item importSourcesListView 0", "wait 500",
                "item cloudProjectsListView 0", "wait 2000", "click continueButton", "back", "menu home", Open(0), "tab 1", "click plantControllerLayout"));

            Assert.Contains("== ImportProjectSourceActivity", Phone.After(output, "menu sync"));
            Assert.Contains("Toolbar \"Sync project\"", Phone.After(output, "menu sync"));
            // A first sync that cannot reach the cloud shows its failure; the second shows its own result, not that failure again.
            Assert.Contains("dialogContent TextView \"Connection with the cloud failed\"", Phone.After(output, "wait 2000"));
            Assert.DoesNotContain("Connection with the cloud failed", Phone.Last(output));
            Assert.Contains("dialogContent TextView \"Sync complete\"", Phone.Last(output));
            // A successful sync clears every pending change row.
            Assert.Equal(0, Count(data, "select count(*) from ChangeTracking"));
            var checklist = Phone.Last(second);
            Assert.Contains("checkbox_installed_controller CheckBox \"Controller installed\" [x]", checklist);
            Assert.Contains("edittxt_controller EditText \"Mounted in plant room\"", checklist);
        }

        [Fact]
        public void Job16_a_Studio_sync_pushes_the_open_project_and_refuses_another()
        {
            // After a change in the open sample, the first Studio sync is started from Riverside's
            // row (row 1) and the second from the sample's row (row 0). The assertions expect only
            // the open project to sync.
            var output = Phone.Run(_cloud.TwoProjects(), null, Phone.Commands(Open(0), "tab 1", "click plantControllerLayout", "check checkbox_point_wired",
                "back", "menu home", "click projectlayout", "click optionMenu#1", "menu sync", "item importSourcesListView 1", Studio(TestServers.Passcode),
                "click continueButton", "back", "click optionMenu#0", "menu sync", "item importSourcesListView 1", Studio(TestServers.Passcode)));
            // A device signed in against TestServers imports Studio's project to see whether the
            // pushed change arrived.
            var second = Phone.Run(Phone.SignedIn(_servers), _servers, Phone.Commands("click importLayout", "item importSourcesListView 1",
                Studio(TestServers.Passcode), "click continueButton", "back", "menu home", Open(0), "tab 1", "click plantControllerLayout"));

            // Choosing Studio as the sync source opens the Studio sync screen.
            Assert.Contains("== SyncCPOStudio", Phone.After(output, "item importSourcesListView 1"));
            Assert.Contains("information TextView \"The sync with Studio failed.\"", Phone.After(output, "wait 1000"));
            Assert.Contains("information TextView \"Sync complete\"", Phone.After(output, "wait 1000", 2));
            Assert.Contains("checkbox_point_wired CheckBox \"Points wired\" [x]", Phone.Last(second));
        }

        [Fact]
        public void Job17_the_details_screen_shows_the_chosen_project()
        {
            // Row 1 is tapped twice before the first details call, which the assertions expect to
            // stay on the list. Row 1 is then tapped once and details opens; back, row 0, details
            // again.
            var output = Phone.Run(_cloud.TwoProjects(), null, "click projectlayout", "item list 1", "item list 1", "menu project_details", "item list 1",
                "menu project_details", "back", "item list 0", "menu project_details");

            Assert.Contains("== ProjectListActivity", Phone.After(output, "menu project_details"));
            // The second details call comes after a single tap on row 1, so it must show
            // Riverside.
            var riverside = Phone.After(output, "menu project_details", 2);
            Assert.Contains("== DetailsBinaryActivity", riverside);
            Assert.Contains("detail_binaries_desc TextView \"Riverside Clinic\"", riverside);
            Assert.Matches("last_synced_val TextView \"\\d\\d/\\d\\d/\\d{4} ", riverside);
            Assert.Contains("btn_import_backup Button \"Import from backup\"", riverside);
            Assert.Contains("detail_binaries_desc TextView \"Sample Building\"", Phone.Last(output));
        }

        [Fact]
        public void Job18_cloud_binaries_of_the_chosen_controllers_are_stored_under_the_project()
        {
            // The sample is opened, then binaries are imported from the cloud source through the
            // subnet and controller pickers.
            var data = _cloud.TwoProjects();

            // The first import tap has nothing chosen. Then FCU-1 (1/2) is ticked, Channel 2 (1/1)
            // is tapped to clear both, and FCU-1 is ticked alone for an import that finds nothing.
            // The last pass ticks every controller of the subnet.
            var output = Phone.Run(data, null, Phone.Commands(Open(0), "tab 1", "menu action_import", "item importSourcesListView 0", "click binariesImportButton",
                "item binariesSubnetListView 0", "item plantsExpandableListView 1", "item plantsExpandableListView 1/2", "item plantsExpandableListView 1/1",
                "item plantsExpandableListView 1/2", "click plantsDoneButton",
                "click binariesImportButton", "wait 1000", "click continueButton", "item binariesSubnetListView 0", "check IsSelectedCheckBox",
                "click plantsDoneButton", "click binariesImportButton", "wait 1000"));

            Assert.Contains("binariesSourceTextView TextView \"Source: Cloud\"", Phone.After(output, "item importSourcesListView 0"));
            // The first import tap, before any choice, only shows a toast.
            Assert.Contains("-- toast \"Select the controllers whose binaries to import.\"", Phone.After(output, "click binariesImportButton"));
            Assert.Contains("[1/2] CheckBox[x] ItemNameTextView=\"FCU-1\"", Phone.After(output, "item plantsExpandableListView 1/2"));
            // Channel 2 shows checked once its only controller is; a tap on it clears them both.
            Assert.Contains("[1/1] CheckBox[x] ItemNameTextView=\"Channel 2\"", Phone.After(output, "item plantsExpandableListView 1/2"));
            var cleared = Phone.After(output, "item plantsExpandableListView 1/1");
            Assert.Contains("[1/1] CheckBox[ ] ItemNameTextView=\"Channel 2\"", cleared);
            Assert.Contains("[1/2] CheckBox[ ] ItemNameTextView=\"FCU-1\"", cleared);
            Assert.Contains("information TextView \"There are no binaries for the selected controllers.\"", Phone.After(output, "wait 1000"));
            // Ticking the whole subnet in the second pass selects its two controllers.
            Assert.Contains("binariesSelectedCountTextView TextView \"2 controllers selected\"", Phone.After(output, "click plantsDoneButton", 2));
            Assert.Contains("information TextView \"The binaries were imported.\"", Phone.Last(output));
            // Spaces in folder names are written as "&sp&". A binary is stored only for the
            // controller that has one, so FCU-1 gets no folder.
            Assert.True(File.Exists(Path.Combine(data, "files", "Sample&sp&Building", "AHU-1&sp&Controller", "AHU-1.mod")));
            Assert.False(Directory.Exists(Path.Combine(data, "files", "Sample&sp&Building", "FCU-1")));
        }

        [Fact]
        public void Job19_Studio_binaries_come_from_the_details_screen_with_address_and_passcode()
        {
            var data = _cloud.TwoProjects();
            // Goes from the project list through the details screen to Studio with the given
            // passcode, ticks the whole subnet and imports.
            string[] FromDetails(string passcode) => Phone.Commands("click projectlayout", "item list 0", "menu project_details", "click btn_import_backup",
                Studio(passcode), "item binariesSubnetListView 0", "check IsSelectedCheckBox", "click plantsDoneButton", "click binariesImportButton", "wait 1000");

            // A separate run opens the sample first, so the later runs start at its Home.
            Phone.Run(data, null, Open(0));
            // Each run first goes Home, then tries the import with the wrong passcode and then the
            // right one.
            var refused = Phone.Run(data, null, Phone.Commands("menu home", FromDetails("4321")));
            var output = Phone.Run(data, null, Phone.Commands("menu home", FromDetails(TestServers.Passcode)));

            Assert.Contains("binariesSourceTextView TextView \"Source: Studio\"", Phone.After(refused, "wait 1000"));
            Assert.Contains("information TextView \"The binaries could not be imported.\"", Phone.Last(refused));
            Assert.Contains("information TextView \"The binaries were imported.\"", Phone.Last(output));
            Assert.True(File.Exists(Path.Combine(data, "files", "Sample&sp&Building", "AHU-1&sp&Controller", "AHU-1.mod")));
            // A successful import records the binary's time on exactly one controller, with the
            // value this assertion gives.
            Assert.Equal(1, Count(data, "select count(*) from Controller where LastBinaryGenerated = ?", "2024-03-05 14:30:00"));
        }
    }
}
