/*
 * Drives the overview and network tabs against simulated BACnet controllers and checks the
 * recorded screen text, the project database and the stored preferences. Run hands a data
 * directory and a mix of single commands and command arrays to Phone.Run through Phone.Commands.
 * RunOnNetwork copies devices.json from the test output folder and lets a test edit the device
 * list. It writes the result beside the data directory and points SimulatedBacnetNetwork at it
 * through an environment variable for one run. RunOnSite builds on that to add two controllers the
 * project lacks and to bring VAV-2 online on another port.
 */
using System;
using System.IO;
using System.Linq;
using Honeywell.CPOpen.Tool.BacnetCommunicationFramework.Simulation;
using Newtonsoft.Json.Linq;
using SQLite;
using Tests.Support;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The overview and the network tabs of the imported sample project, driven through the
    /// stand-in device against the simulated controllers: AHU-1 Controller 1001 (channel 1, with
    /// VAV-1 2001 and VAV-2 2003, which is powered off) and Boiler Controller 1002 (channel 2, with
    /// FCU-1 2002, whose system status is "download required").
    /// </summary>
    [Collection(AppCollection.Name)]
    public class NetworkTests : IClassFixture<TestServers>
    {
        private const string Online = "onlineStatusImageView=@drawable/OnlineStatus ";
        private const string Offline = "onlineStatusImageView=@drawable/OfflineStatus ";

        /// <summary>
        /// Shared class fixture, passed to Phone.WithProject, Phone.SignedIn and Phone.Run.
        /// </summary>
        private readonly TestServers _servers;

        public NetworkTests(TestServers servers)
        {
            _servers = servers;
        }

        /// <summary>
        /// Lets a test mix single commands with arrays such as Install's result. The data directory
        /// stays the caller's, so a test can inspect it afterwards or run again on it.
        /// </summary>
        private string Run(string data, params object[] parts)
        {
            return Phone.Run(data, _servers, Phone.Commands(parts));
        }

        /// <summary>
        /// Runs on a site whose network also holds two controllers the project does not know,
        /// VAV-3 2010 and VAV-4 2011, and where VAV-2 is powered and listens on port 47809.
        /// </summary>
        private string RunOnSite(string data, params object[] parts)
        {
            return RunOnNetwork(data, list =>
            {
                // Each new device copies VAV-1, instance 2001, and changes its instance and the
                // two properties holding the name and the unique id.
                foreach (var (instance, name) in new[] { (2010, "VAV-3"), (2011, "VAV-4") })
                {
                    // The copy is deep so that editing it leaves VAV-1 as it was; First throws
                    // when the list has no device 2001, failing the test before any run.
                    var device = (JObject)list.First(d => (int)d["instance"] == 2001).DeepClone();
                    device["instance"] = instance;
                    device["properties"]["77"] = name;
                    // The id ends in the instance modulo 100: 2010 gives an id ending 5a10 and
                    // 2011 one ending 5a11, the id Job29 expects after mapping.
                    device["properties"]["372"] = "6f1c2a9e-3b4d-4e5f-8a7b-1c2d3e4f5a" + instance % 100;
                    list.Add(device);
                }
                var vav2 = list.First(d => (int)d["instance"] == 2003);
                // Job31 relies on this: after the app's port change, VAV-2 is the one controller
                // found online.
                vav2["online"] = true;
                vav2["port"] = 47809;
            }, parts);
        }

        /// <summary>Runs on the simulated controllers as the change leaves them.</summary>
        private string RunOnNetwork(string data, Action<JArray> change, params object[] parts)
        {
            // Reads the unedited list on each call, so edits never carry over from one run to the
            // next.
            var devices = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "devices.json")));
            change((JArray)devices["devices"]);
            // The edited copy is a sibling of the data directory, named after it, such as
            // run1.devices.json beside run1.
            var file = Path.Combine(data, "..", Path.GetFileName(data) + ".devices.json");
            File.WriteAllText(file, devices.ToString());
            // Environment variables are process-wide, so this one is set just before the run and
            // cleared in finally, even when the run throws; later runs then meet the default
            // network again.
            Environment.SetEnvironmentVariable(SimulatedBacnetNetwork.DevicesFileVariable, file);
            try
            {
                return Run(data, parts);
            }
            finally
            {
                Environment.SetEnvironmentVariable(SimulatedBacnetNetwork.DevicesFileVariable, null);
            }
        }

        private static string Row(string name) => "ControllerNameTextView=\"" + name + "\"";

        /// <summary>Ticks items of a plant controller's install checklist and comes back to Home.</summary>
        private static string[] Install(int row, params string[] items) => new[] { "click plantControllerLayout#" + row }
            .Concat(items.Select(item => "check checkbox_" + item)).Concat(new[] { "back" }).ToArray();

        [Fact]
        public void Job20_the_overview_shows_the_counts_and_is_read_again_on_each_return()
        {
            // Ticks all four items for the first plant controller, three for the second, and then
            // the last one for the second. It returns to the overview tab after each so the
            // overview is read again.
            var output = Run(Phone.WithProject(_servers), "show", "tab 1", Install(0, "installed_controller", "installed_power", "installed_network",
                "point_wired"), "tab 0", "tab 1", Install(1, "installed_controller", "installed_power", "installed_network"), "tab 0", "tab 1",
                Install(1, "point_wired"), "tab 0");

            // The first screen, before any ticks: five controllers, two plants and three
            // unitaries.
            var first = Phone.After(output, "show");
            Assert.Contains("overview_rectangle_total_number_text_view TextView \"5\"", first);
            Assert.Contains("overview_rectangle_plants_number_text_view TextView \"2\"", first);
            Assert.Contains("overview_rectangle_unitary_number_text_view TextView \"3\"", first);
            Assert.Contains("tvCheckoutName=\"Install checkout\" tvCheckoutPercentage=\"0\" tvInstallPercent=\"0% installed\"", first);
            Assert.All(new[] { "Wiring", "Point", "Functional" }, name => Assert.Contains("tvCheckoutName=\"" + name + " checkout\"", first));
            // The numbers fit counting a controller only when all four items are ticked. One of
            // five gives 20%, three items on the second leave it at 20%, and the fourth makes two
            // of five, 40%.
            Assert.Contains("tvInstallPercent=\"20% installed\"", Phone.After(output, "tab 0", 1));
            Assert.Contains("tvInstallPercent=\"20% installed\"", Phone.After(output, "tab 0", 2));
            Assert.Contains("tvInstallPercent=\"40% installed\"", Phone.After(output, "tab 0", 3));
        }

        [Fact]
        public void Job21_the_three_network_tabs_show_channels_plants_unitaries_and_their_progress()
        {
            var output = Run(Phone.WithProject(_servers), "tab 1", "item networkViewExpandableListView 0", "tab 2", "tab 3");

            var site = Phone.After(output, "item networkViewExpandableListView 0");
            // Channel 1 was expanded, so its two unitaries follow as [0/0] and [0/1] and its arrow
            // is green. Channel 2, not expanded, keeps a gray arrow.
            Assert.Contains("[0+] channelNameTextView=\"Channel 1 (2)\" expansionArrowImageView=@drawable/GreenExpansionArrow " + Offline
                            + "plantControllerNameTextView=\"AHU-1 Controller\" plantDeviceInstanceTextView=\"1001\" plantWiringCheckoutPercentageTextView=\"0%\"", site);
            Assert.Contains("[0/0] " + Offline + "unitary" + Row("VAV-1") + " unitaryDeviceInstanceTextView=\"2001\"", site);
            Assert.Contains("[0/1] " + Offline + "unitary" + Row("VAV-2") + " unitaryDeviceInstanceTextView=\"2003\"", site);
            Assert.Contains("[1] channelNameTextView=\"Channel 2 (1)\" expansionArrowImageView=@drawable/GrayExpansionArrow", site);
            Assert.DoesNotContain("unmappedTextView", site);
            // Tab 2 shows the wiring and point percentages side by side; tab 3 shows only the
            // functional one.
            Assert.Contains("plantWiringCheckoutPercentageTextView=\"0%\" plantPointCheckoutPercentageTextView=\"0%\"", Phone.After(output, "tab 2"));
            var datasource = Phone.After(output, "tab 3");
            Assert.Contains("plantDeviceInstanceTextView=\"1002\" plantFunctionalCheckoutPercentageTextView=\"0%\"", datasource);
            Assert.DoesNotContain("plantWiringCheckoutPercentageTextView", datasource);
        }

        [Fact]
        public void Job22_discover_all_turns_the_answering_controllers_online_and_needs_an_address()
        {
            // Expands both channels, then tries discovery with Wi-Fi off and again with it on.
            // Both attempts end in wait 3000, so Phone.After with that marker gives the refused
            // attempt and Phone.Last gives the second.
            var output = Run(Phone.WithProject(_servers), "tab 1", "item networkViewExpandableListView 1", "item networkViewExpandableListView 0",
                "wifi off", "menu action_streamline", "wait 3000", "wifi on", "menu action_streamline", "wait 3000");

            var refused = Phone.After(output, "wait 3000");
            Assert.Contains("-- toast \"Cannot find the IP address of this device\"", refused);
            Assert.Contains(Offline + "plant" + Row("AHU-1 Controller"), refused);
            var found = Phone.Last(output);
            // Four of the five controllers answer; VAV-2 is powered off in the default device list
            // and stays offline.
            Assert.Contains("TextView \"Discovering devices: 4 found\"", found);
            Assert.Contains(Online + "plant" + Row("AHU-1 Controller"), found);
            Assert.Contains(Online + "unitary" + Row("VAV-1"), found);
            Assert.Contains(Offline + "unitary" + Row("VAV-2"), found);
            Assert.Contains(Online + "plant" + Row("Boiler Controller"), found);
            Assert.Contains(Online + "unitary" + Row("FCU-1"), found);
        }

        [Fact]
        public void Job22_leaving_Home_during_the_discovery_delay_does_not_stop_the_app()
        {
            var output = Run(Phone.WithProject(_servers), "tab 1", "menu action_streamline", "back", "wait 3000");

            // This class's Run does not check for a crash itself, so the test asserts it on the
            // whole output.
            Assert.DoesNotContain("!! the app stopped", output);
        }

        [Fact]
        public void Job23_a_channel_discovers_the_instance_range_of_its_unitary_controllers()
        {
            // Expands both channels so every row is visible, then starts discovery from the first
            // channel's icon.
            var output = Run(Phone.WithProject(_servers), "tab 1", "item networkViewExpandableListView 0", "item networkViewExpandableListView 1",
                "click channelDiscoverIcon#0", "wait 1000");

            var found = Phone.Last(output);
            // Two found: VAV-1 (2001) and FCU-1 (2002) answer within 2001 to 2003, while VAV-2 at
            // 2003 is powered off.
            Assert.Contains("TextView \"Discovering devices: 2 found\"", found);
            Assert.Contains(Online + "unitary" + Row("VAV-1"), found);
            Assert.Contains(Offline + "unitary" + Row("VAV-2"), found);
            // 2001 to 2003 also holds FCU-1 of channel 2; the plant controllers are outside it.
            Assert.Contains(Online + "unitary" + Row("FCU-1"), found);
            Assert.Contains(Offline + "plant" + Row("AHU-1 Controller"), found);
            Assert.Contains(Offline + "plant" + Row("Boiler Controller"), found);
        }

        [Fact]
        public void Job24_a_controller_discovers_only_its_own_instance()
        {
            // Discovers the second plant controller, then the second and the first unitary of
            // channel 1. Each step ends with a wait 1000, picked by its occurrence, and checks
            // that rows outside the chosen instance stay offline.
            var output = Run(Phone.WithProject(_servers), "tab 1", "item networkViewExpandableListView 0", "click plantDiscoverIcon#1",
                "wait 1000", "click controllerDiscoverIcon#1", "wait 1000", "click controllerDiscoverIcon#0", "wait 1000");

            var boiler = Phone.After(output, "wait 1000", 1);
            Assert.Contains(Online + "plant" + Row("Boiler Controller"), boiler);
            Assert.Contains(Offline + "plant" + Row("AHU-1 Controller"), boiler);
            Assert.Contains(Offline + "unitary" + Row("VAV-1"), boiler);
            // VAV-2 is powered off, so discovering only its instance leaves it offline.
            Assert.Contains(Offline + "unitary" + Row("VAV-2"), Phone.After(output, "wait 1000", 2));
            var vav1 = Phone.Last(output);
            Assert.Contains(Online + "unitary" + Row("VAV-1"), vav1);
            Assert.Contains(Offline + "unitary" + Row("VAV-2"), vav1);
            Assert.Contains(Offline + "plant" + Row("AHU-1 Controller"), vav1);
        }

        [Fact]
        public void Job25_the_search_narrows_the_network_by_name_instance_or_unique_id()
        {
            // Searches by part of a name in another case, by an instance, and by part of a unique
            // id. It then searches by text that matches nothing, and finally with empty text,
            // which lists all five rows again.
            var output = Run(Phone.WithProject(_servers), "tab 1", "text action_search vav", "text action_search 1002", "text action_search 5a04",
                "text action_search zzz", "text action_search");

            var vav = Phone.After(output, "text action_search vav");
            Assert.Contains("networkViewExpandableListView ExpandableListView 3 rows", vav);
            Assert.Contains("[0/1] " + Offline + "unitary" + Row("VAV-2"), vav);
            var boiler = Phone.After(output, "text action_search 1002");
            // Matching the Boiler Controller's instance 1002 keeps its channel and shows FCU-1
            // under it, two rows.
            Assert.Contains("networkViewExpandableListView ExpandableListView 2 rows", boiler);
            Assert.Contains("[0/0] " + Offline + "unitary" + Row("FCU-1"), boiler);
            Assert.Contains("[0/0] " + Offline + "unitary" + Row("FCU-1"), Phone.After(output, "text action_search 5a04"));
            Assert.Contains("networkViewExpandableListView ExpandableListView 0 rows", Phone.After(output, "text action_search zzz"));
            Assert.Contains("networkViewExpandableListView ExpandableListView 5 rows", Phone.Last(output));
            // Opened in this run, the project's search expands the channel of a matching unitary controller too.
            var opened = Run(Phone.SignedIn(_servers), Phone.ImportAndOpen, "tab 1", "text action_search vav");
            Assert.Contains("networkViewExpandableListView ExpandableListView 3 rows", Phone.Last(opened));
        }

        [Fact]
        public void Job26_27_the_filter_keeps_the_chosen_plants_or_subnets_until_it_is_cleared()
        {
            // The first Set Filters with nothing chosen keeps the filter screen open. Then all
            // plants are chosen, and one plant is unticked but abandoned with back. The same plant
            // is then unticked and set, a subnet is chosen, and finally the filter is cancelled.
            var output = Run(Phone.WithProject(_servers), "tab 1", "menu action_filter", "click LinearLayout_SelectPlants", "click Button_SetFilters",
                "item ExpandableListView_Filters 2", "click tv_select_all", "click Button_SetFilters",
                "menu action_filter", "click LinearLayout_SelectPlants", "item ExpandableListView_Filters 2", "click cb_isSelected#0", "back", "back",
                "menu action_filter", "click LinearLayout_SelectPlants", "item ExpandableListView_Filters 2", "click cb_isSelected#0", "click Button_SetFilters",
                "menu action_filter", "click Linearlayout_SelectSubnets", "item ExpandableListView_Filters 1", "click cb_isSelected#0", "click Button_SetFilters",
                "click cancelFilterButton", "menu action_filter");

            Assert.Contains("== FiltersActivity", Phone.After(output, "click Button_SetFilters", 1));
            var all = Phone.After(output, "click Button_SetFilters", 2);
            Assert.Contains("filteredControllersTextView TextView \"5 results\"", all);
            Assert.Contains("networkViewExpandableListView ExpandableListView 2 rows", all);
            // Leaving with back does not apply the untick: the count stays at five.
            Assert.Contains("filteredControllersTextView TextView \"5 results\"", Phone.After(output, "back", 2));
            var boiler = Phone.After(output, "click Button_SetFilters", 3);
            // With the first plant unticked, only the Boiler Controller and FCU-1 remain, two
            // results under Channel 2.
            Assert.Contains("filteredControllersTextView TextView \"2 results\"", boiler);
            Assert.Contains("networkViewExpandableListView ExpandableListView 1 rows\n          [0] channelNameTextView=\"Channel 2 (1)\"", boiler);
            Assert.Contains("[1/1] cb_isSelected[x] tv_childName=\"Subnet 1\"", Phone.After(output, "click cb_isSelected#0", 3));
            var subnet = Phone.After(output, "click Button_SetFilters", 4);
            // Choosing Subnet 1 brings all five controllers back across both channels.
            Assert.Contains("filteredControllersTextView TextView \"5 results\"", subnet);
            Assert.Contains("networkViewExpandableListView ExpandableListView 2 rows", subnet);
            var cleared = Phone.After(output, "click cancelFilterButton");
            // Cancelling removes the results bar and shows both channels again.
            Assert.DoesNotContain("filteredResultsRL", cleared);
            Assert.Contains("networkViewExpandableListView ExpandableListView 2 rows", cleared);
            Assert.DoesNotContain("TextView_Filtered", Phone.Last(output));
            // Opened in this run, the project's plants and subnets are offered too.
            var opened = Run(Phone.SignedIn(_servers), Phone.ImportAndOpen, "tab 1", "menu action_filter", "click LinearLayout_SelectPlants",
                "item ExpandableListView_Filters 2", "back", "click Linearlayout_SelectSubnets", "item ExpandableListView_Filters 1");
            Assert.Contains("[2/2] cb_isSelected[ ] tv_childName=\"Boiler Controller\"", Phone.After(opened, "item ExpandableListView_Filters 2"));
            Assert.Contains("[1/1] cb_isSelected[ ] tv_childName=\"Subnet 1\"", Phone.Last(opened));
        }

        [Fact]
        public void Job28_properties_show_the_stored_record_and_what_the_online_device_reports()
        {
            // Opens the first plant controller's properties before and after discovery, the second
            // time with a 500 ms wait. It then opens the first unitary of channel 2, FCU-1.
            var output = Run(Phone.WithProject(_servers), "tab 1", "click plantThreeDotsMenuLayout#0", "menu properties_sub_menu", "click btnCloseView",
                "menu action_streamline", "wait 3000", "click plantThreeDotsMenuLayout#0", "menu properties_sub_menu", "wait 500", "click btnCloseView",
                "item networkViewExpandableListView 1", "click unitaryThreeDotsMenuLayout#0", "menu properties_sub_menu", "wait 500");

            var stored = Phone.After(output, "menu properties_sub_menu", 1);
            Assert.Contains("txtControllerName TextView \"AHU-1 Controller\"", stored);
            Assert.Contains("txtUniqueId TextView \"6f1c2a9e-3b4d-4e5f-8a7b-1c2d3e4f5a01\"", stored);
            // Before discovery the model name is empty: the line ends right after the field.
            Assert.Contains("txtModelName TextView\n", stored);
            var ahu = Phone.After(output, "wait 500", 1);
            // After discovery the dialog adds what the device reports, such as model name and
            // firmware.
            Assert.Contains("txtModelName TextView \"CP-IPC\"", ahu);
            Assert.Contains("txtFirmwareRevision TextView \"CP-IPC 2.1.0\"", ahu);
            Assert.Contains("txtMacAddress TextView \"00:40:84:00:03:E9\"", ahu);
            Assert.Contains("txtSystemStatus TextView \"Operational\"", ahu);
            var fcu = Phone.Last(output);
            Assert.Contains("txtControllerName TextView \"FCU-1\"", fcu);
            Assert.Contains("txtInstanceId TextView \"2002\"", fcu);
            Assert.Contains("txtSystemStatus TextView \"Download required\"", fcu);
        }

        [Fact]
        public void Job29_an_offline_controller_is_mapped_to_a_discovered_device_the_project_lacks()
        {
            // The data directory is kept so that Master.db can be opened after the run.
            var data = Phone.WithProject(_servers);

            // VAV-2, the second unitary in channel 1, is offered the discovered devices the
            // project lacks. The steps try Map with no pick, pick VAV-4, search vav-3 to drop the
            // pick, clear the search, then search vav-4, pick it and map.
            var output = RunOnSite(data, "tab 1", "menu action_streamline", "wait 3000", "item networkViewExpandableListView 0",
                "click unitaryThreeDotsMenuLayout#1", "menu uid_mapping_sub_menu", "click uidMappingMapButton", "click rdoMapController#1",
                "text uidMappingSearchEditText vav-3", "click uidMappingMapButton#0", "text uidMappingSearchEditText", "text uidMappingSearchEditText vav-4",
                "click rdoMapController#0", "click uidMappingMapButton", "click unitaryThreeDotsMenuLayout#1", "menu properties_sub_menu");

            var dialog = Phone.After(output, "menu uid_mapping_sub_menu");
            Assert.Contains("uidMappingControllerName TextView \"VAV-2\"", dialog);
            // Only VAV-3 and VAV-4 are listed, the two discovered devices missing from the
            // project.
            Assert.Contains("uidMappingListView ListView 2 rows", dialog);
            Assert.Contains("txtControllerNameValue=\"VAV-3\" txtdeviceInstance=\"Device instance\" txtDvInstanceValue=\"2010\"", dialog);
            Assert.Contains("txtControllerNameValue=\"VAV-4\" txtdeviceInstance=\"Device instance\" txtDvInstanceValue=\"2011\"", dialog);
            Assert.Contains("-- toast \"Choose the controller to map.\"", Phone.After(output, "click uidMappingMapButton", 1));
            Assert.Contains("[1] rdoMapController[x] txtControllerNameValue=\"VAV-4\"", Phone.After(output, "click rdoMapController#1"));
            // A new search drops the pick, so Map neither stops the app nor maps a controller the user did not pick.
            Assert.Contains("-- toast \"Choose the controller to map.\"", Phone.After(output, "click uidMappingMapButton#0"));
            Assert.Contains("uidMappingListView ListView 2 rows", Phone.After(output, "text uidMappingSearchEditText"));
            Assert.Contains("uidMappingListView ListView 1 rows\n    [0] rdoMapController[ ] txtControllerNameValue=\"VAV-4\"", Phone.After(output, "text uidMappingSearchEditText vav-4"));
            // A completed map closes the dialog, so its title is gone.
            Assert.DoesNotContain("uidMappingTitle", Phone.After(output, "click uidMappingMapButton", 2));
            // VAV-2 now shows VAV-4's unique id, ending in 11 from 2011 % 100.
            Assert.Contains("txtUniqueId TextView \"6f1c2a9e-3b4d-4e5f-8a7b-1c2d3e4f5a11\"", Phone.Last(output));
            using (var database = new SQLiteConnection(Path.Combine(data, "files", "Master.db")))
            {
                // The mapping is stored in Master.db: VAV-2's MappedDeviceInstance is VAV-4's
                // instance, 2011.
                Assert.Equal(2011, database.ExecuteScalar<int>("select MappedDeviceInstance from Controller where ControllerName = ?", "VAV-2"));
            }
        }

        [Fact]
        public void Job30_an_application_downloads_with_progress_and_the_device_status_and_files_are_checked()
        {
            var data = Phone.WithProject(_servers);
            // A first run imports the binaries of the first import source and subnet for the
            // selected plants, creating the project folder that the next lines change.
            Run(data, "tab 1", "menu action_import", "item importSourcesListView 0", "item binariesSubnetListView 0", "check IsSelectedCheckBox",
                "click plantsDoneButton", "click binariesImportButton", "wait 1000");
            var project = Path.Combine(data, "files", "Sample&sp&Building");
            var ahu = Path.Combine(project, "AHU-1&sp&Controller");
            // A large application file, so the download outlasts the device's wait and its progress shows.
            File.WriteAllBytes(Path.Combine(ahu, "AHU-1.mod"), new byte[700 * 1024]);
            // FCU-1 gets a folder holding copies of AHU-1's files other than the .mod file.
            Directory.CreateDirectory(Path.Combine(project, "FCU-1"));
            foreach (var file in Directory.GetFiles(ahu).Where(f => !f.EndsWith(".mod", StringComparison.Ordinal)))
            {
                File.Copy(file, Path.Combine(project, "FCU-1", Path.GetFileName(file)));
            }

            // AHU-1 reports a 2.1 firmware whose text also holds "1.3", and its model name padded.
            var output = RunOnNetwork(data, list =>
            {
                var ahuController = list.First(d => (int)d["instance"] == 1001);
                ahuController["properties"]["44"] = "v2.1.3";
                ahuController["properties"]["70"] = "CP-IPC ";
            }, "tab 1", "click plantThreeDotsMenuLayout#0", "menu download_favorite_sub_menu", "click continueButton",
                "menu action_streamline", "wait 3000", "click plantThreeDotsMenuLayout#0", "menu download_favorite_sub_menu", "wait 5000",
                "click continueButton", "click plantThreeDotsMenuLayout#1", "menu download_favorite_sub_menu", "click continueButton",
                "item networkViewExpandableListView 1", "click unitaryThreeDotsMenuLayout#0", "menu download_favorite_sub_menu");

            // Before discovery AHU-1 is not online, so the download stops with the does-not-answer
            // message.
            Assert.Contains("information TextView \"The controller AHU-1 Controller does not answer. Check that it is online and try again.\"",
                Phone.After(output, "menu download_favorite_sub_menu", 1));
            // The pattern accepts any whole-number percentage inside the parentheses.
            Assert.Matches("txtDownloadProgress TextView \"Downloading MOD \\( \\d+% \\)\"", Phone.After(output, "menu download_favorite_sub_menu", 2));
            // After the 5000 ms wait the download of the 700 KiB file has completed.
            Assert.Contains("information TextView \"Download complete\"", Phone.After(output, "wait 5000"));
            // The Boiler Controller's download stops because its application files are missing.
            Assert.Contains("information TextView \"Download failed: the application files were not found\"", Phone.After(output, "menu download_favorite_sub_menu", 3));
            // FCU-1, whose status is download required, gets the device-status message instead.
            Assert.Contains("information TextView \"Unable to download the application to the device. Please check the device status\"", Phone.Last(output));
        }

        [Fact]
        public void Job31_a_new_BACnet_port_is_stored_and_communication_restarts_on_it()
        {
            var data = Phone.WithProject(_servers);

            // Tries port 70000, above the 65535 limit of a UDP port, then 47809, and rediscovers.
            // The second run on the same data directory checks that the new port was kept.
            var output = RunOnSite(data, "tab 1", "item networkViewExpandableListView 0", "menu action_settings", "text bacnetPortEditText 70000",
                "dialog positive", "text bacnetPortEditText 47809", "dialog positive", "menu action_streamline", "wait 3000");
            var again = RunOnSite(data, "tab 1", "item networkViewExpandableListView 0", "click controllerDiscoverIcon#1", "wait 1000", "menu action_settings");

            // The field first shows the default, 47808.
            Assert.Contains("bacnetPortEditText EditText \"47808\"", Phone.After(output, "menu action_settings"));
            var refused = Phone.After(output, "dialog positive", 1);
            Assert.Contains("-- toast \"Enter a valid port number\"", refused);
            Assert.Contains("bacnetPortEditText EditText \"70000\"", refused);
            // The accepted port closes the dialog.
            Assert.DoesNotContain("bacnetPortEditText", Phone.After(output, "dialog positive", 2));
            var found = Phone.Last(output);
            // On 47809 only VAV-2, which RunOnSite puts on that port, answers; the controllers on
            // the default port stay offline.
            Assert.Contains(Online + "unitary" + Row("VAV-2"), found);
            Assert.Contains(Offline + "unitary" + Row("VAV-1"), found);
            Assert.Contains(Offline + "plant" + Row("AHU-1 Controller"), found);
            // The port is kept as BACNET_PORT in the app's preferences file; Single fails if there
            // is no matching file or more than one.
            Assert.Contains("<int name=\"BACNET_PORT\" value=\"47809\" />", File.ReadAllText(Directory.GetFiles(Path.Combine(data, "shared_prefs"), "*_preferences.xml").Single()));
            // The second run reaches VAV-2 at once and shows 47809 in the settings.
            Assert.Contains(Online + "unitary" + Row("VAV-2"), Phone.After(again, "wait 1000"));
            Assert.Contains("bacnetPortEditText EditText \"47809\"", Phone.Last(again));
        }

        [Fact]
        public void Job32_communication_stops_when_the_Wi_Fi_drops_and_starts_when_it_returns()
        {
            // Discovers, drops Wi-Fi, tries a channel discovery, then restores Wi-Fi and tries
            // again.
            var output = Run(Phone.WithProject(_servers), "tab 1", "item networkViewExpandableListView 0", "menu action_streamline", "wait 3000",
                "wifi off", "click channelDiscoverIcon#0", "wait 1000", "wifi on", "click channelDiscoverIcon#0", "wait 1000");

            Assert.Contains(Online + "unitary" + Row("VAV-1"), Phone.After(output, "wait 3000"));
            var dropped = Phone.After(output, "wifi off");
            // Dropping Wi-Fi turns the controllers offline at once, without a new discovery.
            Assert.Contains(Offline + "plant" + Row("AHU-1 Controller"), dropped);
            Assert.Contains(Offline + "unitary" + Row("VAV-1"), dropped);
            // A channel discovery while Wi-Fi is off leaves VAV-1 offline.
            Assert.Contains(Offline + "unitary" + Row("VAV-1"), Phone.After(output, "wait 1000", 1));
            // Once Wi-Fi returns, the same channel discovery brings VAV-1 online again.
            Assert.Contains(Online + "unitary" + Row("VAV-1"), Phone.Last(output));
        }
    }
}
