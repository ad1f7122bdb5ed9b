/*
 * UI tests for the Site tab and the BACnet objects tab of a project imported from the cloud, with
 * simulated controllers answering reads and writes. Most tests go through OnAhuPoints, which puts
 * AhuPoints (a discovery followed by opening the first controller's points) in front of the test's
 * own commands. Run then executes the script on a new project folder and fails if the app crashed.
 * Assertions read particular screens with Phone.After, whose count argument picks a later repeat
 * of a command that appears more than once. Row picks a controller's list line so that percentages
 * and icons are checked on that row only.
 */
using System;
using System.Linq;
using Tests.Support;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The Site tab and the point checkout (jobs 33-46) in the stand-in device, on the sample
    /// project imported from the cloud, with the simulated controllers answering.
    /// </summary>
    [Collection(AppCollection.Name)]
    public class SiteAndPointCheckoutTests : IClassFixture<TestServers>
    {
        // The BACnet objects tab, after "Discover all" brought the controllers online: AHU-1's points.
        private static readonly string[] AhuPoints = { "tab 2", "menu action_streamline", "wait 2000", "click plantControllerLayout#0", "wait 1000" };

        /// <summary>
        /// Shared by xUnit across the class through IClassFixture; each test still runs on a
        /// project folder of its own.
        /// </summary>
        private readonly TestServers _servers;

        public SiteAndPointCheckoutTests(TestServers servers)
        {
            _servers = servers;
        }

        /// <summary>
        /// Every script runs on a new folder from Phone.WithProject, so nothing from one test
        /// reaches the next, and a crash fails the test before any other assertion runs.
        /// </summary>
        private string Run(params string[] commands)
        {
            var output = Phone.Run(Phone.WithProject(_servers), _servers, commands);
            Assert.DoesNotContain("!! the app stopped", output);
            return output;
        }

        private string OnAhuPoints(params string[] commands)
        {
            // Because AhuPoints comes first, any "tab 2", "wait 1000" or "click
            // plantControllerLayout#0" a test repeats is counted after the ones in AhuPoints when
            // a count is passed to Phone.After.
            return Run(AhuPoints.Concat(commands).ToArray());
        }

        /// <summary>The list row that shows the name.</summary>
        private static string Row(string screen, string name)
        {
            // Takes the first line that contains the quoted name and whose first non-blank
            // character is "[". With no such line it returns "", so Contains on the result fails
            // and DoesNotContain passes.
            return screen.Split('\n').FirstOrDefault(line => line.Contains("\"" + name + "\"") && line.TrimStart().StartsWith("[", StringComparison.Ordinal)) ?? "";
        }

        [Fact]
        public void Job33_the_install_checklist_is_kept_and_the_site_list_shows_it()
        {
            var data = Phone.WithProject(_servers);
            // The boiler (#1) is opened and left untouched before AHU-1 (#0) gets four boxes
            // checked and a note; "back" saves the checklist.
            var output = Phone.Run(data, _servers, "tab 1", "click plantControllerLayout#1", "back", "click plantControllerLayout#0",
                "check checkbox_installed_controller", "check checkbox_installed_power", "check checkbox_installed_network", "check checkbox_point_wired",
                "text edittxt_controller Mounted in panel B", "back", "wait 500");
            // The second run on the same folder is a restart; its first "wait 500" follows "tab
            // 1", so Phone.After on it gives the site list.
            var again = Phone.Run(data, _servers, "tab 1", "wait 500", "click plantControllerLayout#1", "back", "click plantControllerLayout#0", "wait 500");

            Assert.DoesNotContain("!! the app stopped", output + again);
            var site = Phone.After(again, "wait 500");
            Assert.Contains("installationCompletionStatusImageView=@drawable/LeftConnectionWiring", Row(site, "AHU-1 Controller"));
            // The boiler's checklist was left empty, so nothing was saved for it.
            Assert.DoesNotContain("LeftConnectionWiring", Row(site, "Boiler Controller"));
            // The boiler's checklist opens empty, so leaving it unchanged saved nothing.
            Assert.Contains("checkbox_installed_controller CheckBox \"Controller installed\" [ ]", Phone.After(again, "click plantControllerLayout#1"));
            var kept = Phone.Last(again);
            Assert.Contains("Toolbar \"Install checklist: AHU-1 Controller\"", kept);
            Assert.Contains("checkbox_point_wired CheckBox \"Points wired\" [x]", kept);
            Assert.Contains("edittxt_controller EditText \"Mounted in panel B\"", kept);
        }

        [Fact]
        public void Job34_the_wiring_checkout_sets_the_points_wiring_status_and_the_controllers_percentage()
        {
            // Row 2 is passed; row 1 is failed with reason 2 and a comment. The first doneButton
            // click comes before any reason is chosen.
            var output = Run("tab 1", "click plantControllerLayout#0", "click btn_wiring_checkout", "wait 1000", "item viewPointRecyclerView 2", "wait 500",
                "click pointCheckoutPassedNavigationTabLL", "wait 500", "back", "wait 500", "item viewPointRecyclerView 1", "wait 500",
                "click pointCheckoutFailedNavigationTabLL", "wait 500", "click doneButton", "item reasonsRecyclerView 2", "click commentImageView#2",
                "text commentEditText Tag reads AHU-2", "click doneButton", "wait 500", "back", "wait 500", "back", "back", "wait 500");

            var checkout = Phone.After(output, "item viewPointRecyclerView 2");
            // The trailing "\n" ends the tab line, so the match fails if the history count is
            // anything but 0.
            Assert.Contains("pointCheckoutTabLayout TabLayout 0:\"Checkout\"* 1:\"History (0)\"\n", checkout);
            Assert.Contains("pointCheckoutResultTV TextView \"Passed\"", Phone.After(output, "click pointCheckoutPassedNavigationTabLL"));
            Assert.Contains("img_wiring_status=@drawable/ic_complete tv_datapoint_name=\"Supply Air Temp\"", Phone.After(output, "back"));
            // Done stays shut until a reason is chosen.
            Assert.Contains("! doneButton is not clickable", Phone.After(output, "click doneButton"));
            Assert.Contains("[2] reasonCheckBox[x] reasonTextView=\"Wrong device\"", Phone.After(output, "item reasonsRecyclerView 2"));
            Assert.Contains("Toolbar \"Wrong device\"", Phone.After(output, "click commentImageView#2"));
            // The second "back" comes after the failed checkout was saved, so this is the point
            // list with the failure marked.
            Assert.Contains("img_wiring_status=@drawable/ic_error tv_datapoint_name=\"Return Air Temp\"", Phone.After(output, "back", 2));
            // One of the twelve hardware points passed its wiring check: 8 %.
            Assert.Contains("plantWiringCheckoutPercentageTextView=\"8%\"", Row(Phone.Last(output), "AHU-1 Controller"));
        }

        [Fact]
        public void Job35_the_points_of_a_controller_show_live_values_units_modes_and_states()
        {
            // The controller is opened once before any discovery and once after "Discover all"
            // (action_streamline).
            var output = Run("tab 2", "click plantControllerLayout#0", "wait 1000", "back", "menu action_streamline", "wait 2000",
                "click plantControllerLayout#0", "wait 1000");

            // Offline, nothing is read from the controller.
            var offline = Phone.After(output, "wait 1000");
            // The first "wait 1000" follows the offline visit: red LAN icon and values left at 0.
            Assert.Contains("ImageView_ConnectionType ImageView @drawable/Lan_Red", offline);
            Assert.Contains("tv_datapoint_name=\"Supply Air Temp\" tv_datapoint_unit=\" °C\" tv_datapoint_value=\"0\"", offline);
            var list = Phone.Last(output);
            Assert.Contains("ImageView_ConnectionType ImageView @drawable/Lan_Green", list);
            Assert.Contains("viewPointRecyclerView RecyclerView 17 rows", list);
            Assert.Contains("tv_datapoint_name=\"Supply Air Temp\" tv_datapoint_unit=\" °C\" tv_datapoint_value=\"18.5\" tv_event_state=\"Normal\" txtPointType=\"AI\"", list);
            Assert.Contains("tv_datapoint_name=\"Heating Valve\" tv_datapoint_unit=\" %\" tv_datapoint_value=\"35\" tv_event_state=\"Normal\" txt_manual_mode=\"Manual\" txtPointType=\"AO\"", list);
            Assert.Contains("tv_datapoint_name=\"Fan Status\" tv_datapoint_unit=\"(1)\" tv_datapoint_value=\"On\"", list);
            Assert.Contains("tv_datapoint_name=\"Plant Mode\" tv_datapoint_unit=\"(1)\" tv_datapoint_value=\"Auto\"", list);
            // Software points need no wiring check.
            Assert.Contains("img_wiring_status=@drawable/ic_checkout tv_datapoint_name=\"Room Setpoint\"", list);
        }

        [Fact]
        public void Job36_search_narrows_the_points_and_the_filters_open_with_the_point_filters()
        {
            // The empty search text clears the filter, and the list returns to all 17 rows.
            var output = OnAhuPoints("text action_search Fan", "text action_search zzz", "text action_search", "menu action_filter");

            var found = Phone.After(output, "text action_search Fan");
            Assert.Contains("viewPointRecyclerView RecyclerView 3 rows", found);
            Assert.Contains("tv_datapoint_name=\"Supply Fan\"", found);
            Assert.Contains("viewPointRecyclerView RecyclerView 0 rows", Phone.After(output, "text action_search zzz"));
            Assert.Contains("viewPointRecyclerView RecyclerView 17 rows", Phone.After(output, "text action_search"));
            var filters = Phone.Last(output);
            Assert.Contains("== FiltersActivity", filters);
            Assert.All(new[] { "Checkout status", "Wiring status", "Point type", "Plant" }, name => Assert.Contains("tv_filterName=\"" + name + "\"", filters));
        }

        [Fact]
        public void Job37_a_checkout_status_is_recorded_and_the_list_and_history_follow()
        {
            // Row 2 is passed, reset with Test again, then marked unable to test with reason 17;
            // row 0 is then passed.
            var output = OnAhuPoints("item viewPointRecyclerView 2", "wait 500", "click pointCheckoutPassedNavigationTabLL", "wait 500",
                "click pointCheckoutTestAgainButton", "wait 500", "click pointCheckoutUnableToTestNavigationTabLL", "wait 500", "item reasonsRecyclerView 17",
                "click doneButton", "wait 500", "back", "wait 500", "item viewPointRecyclerView 0", "wait 500", "click pointCheckoutPassedNavigationTabLL",
                "wait 500", "back", "wait 500", "back", "wait 1000");

            Assert.Contains("pointCheckoutStatusTV TextView \"Status: Passed\"", Phone.After(output, "click pointCheckoutPassedNavigationTabLL"));
            Assert.Contains("pointCheckoutStatusTV TextView \"Status: NotTested\"", Phone.After(output, "click pointCheckoutTestAgainButton"));
            Assert.Contains("title TextView \"Unable to test reasons\"", Phone.After(output, "click pointCheckoutUnableToTestNavigationTabLL"));
            var unable = Phone.After(output, "click doneButton");
            Assert.Contains("pointCheckoutResultTV TextView \"Unable to test\"", unable);
            // Passed, Test again and Unable to test make three history entries.
            Assert.Contains("1:\"History (3)\"", unable);
            var list = Phone.After(output, "back");
            Assert.Contains("img_status_checkout=@drawable/ic_partial_checkout tv_datapoint_name=\"Supply Air Temp\"", list);
            // The second "back" follows the pass on row 0.
            Assert.Contains("img_status_checkout=@drawable/ic_complete tv_datapoint_name=\"Outside Air Temp\"", Phone.After(output, "back", 2));
            // One of the seventeen points passed: 5 %.
            Assert.Contains("plantPointCheckoutPercentageTextView=\"5%\"", Row(Phone.Last(output), "AHU-1 Controller"));
        }

        [Fact]
        public void Job38_an_AI_point_takes_a_recorded_value_an_offset_and_when_out_of_service_a_present_value()
        {
            // The present value is tapped once in service, then the point is put out of service
            // (advanced tab, spinner position 0) and tapped again to type 25.5.
            var output = OnAhuPoints("item viewPointRecyclerView 2", "wait 1000", "click layout_presentvalue_ai", "click layout_recording_ai",
                "text input_recorded_value_io_test 19.3", "wait 500", "text input_offset_ai 1.5", "wait 500", "tab 2", "item spinner_advanced_property_value 0",
                "wait 1000", "tab 0", "click layout_presentvalue_ai", "text input_current_value_io_test 25.5", "wait 1000", "back", "wait 500");

            // In service, a tap on the present value opens no field.
            Assert.DoesNotContain("input_current_value_io_test EditText \"", Phone.After(output, "click layout_presentvalue_ai"));
            var recorded = Phone.After(output, "text input_recorded_value_io_test 19.3");
            Assert.Contains("textview_value_recording_io_test AutofitTextView \"19.3\"", recorded);
            // Recording 19.3 against the live 18.5 fills the offset with 0.8, that is 19.3 − 18.5;
            // typing 1.5 then replaces it.
            Assert.Contains("input_offset_ai EditText \"0.8\"", recorded);
            Assert.Contains("input_offset_ai EditText \"1.5\"", Phone.After(output, "text input_offset_ai 1.5"));
            // Counted with the wait in AhuPoints, the fourth "wait 1000" is the one after 25.5 was
            // typed.
            Assert.Contains("textview_value_io_test AutofitTextView \"25.5\"", Phone.After(output, "wait 1000", 4));
            Assert.Contains("tv_datapoint_name=\"Supply Air Temp\" tv_datapoint_unit=\" °C\" tv_datapoint_value=\"25.5\"", Phone.Last(output));
        }

        [Fact]
        public void Job39_an_AO_point_takes_presets_and_typed_values_and_is_relinquished()
        {
            // A preset button is tapped first, then an empty entry, then 72. The point is left and
            // opened again so that the override can be released.
            var output = OnAhuPoints("item viewPointRecyclerView 3", "wait 1000", "click PointCheckout_AnalogInput_EngUnitVal_10", "wait 500",
                "click PointCheckout_PresentValueLabel", "text PointCheckout_AnalogInput_PresentValBox", "click PointCheckout_PresentValueLabel",
                "text PointCheckout_AnalogInput_PresentValBox 72",
                "wait 500", "back", "wait 500", "item viewPointRecyclerView 3", "wait 1000", "click PointCheckout_Forced_Override_Txt", "wait 500", "back",
                "wait 500");

            var half = Phone.After(output, "click PointCheckout_AnalogInput_EngUnitVal_10");
            Assert.Contains("PointCheckout_AnalogInput_PresntValue TextView \"50.0\"", half);
            Assert.Contains("pointCheckoutModeTV TextView \"Mode: Manual\"", half);
            // An empty entry sends nothing.
            Assert.Contains("PointCheckout_AnalogInput_PresntValue TextView \"50.0\"", Phone.After(output, "text PointCheckout_AnalogInput_PresentValBox"));
            // The typed 72 reaches the list, and the point is still in Manual mode.
            Assert.Contains("tv_datapoint_name=\"Cooling Valve\" tv_datapoint_unit=\" %\" tv_datapoint_value=\"72\" tv_event_state=\"Normal\" txt_manual_mode=\"Manual\"", Phone.After(output, "back"));
            Assert.Contains("pointCheckoutModeTV TextView \"Mode: Auto\"", Phone.After(output, "click PointCheckout_Forced_Override_Txt"));
            // Releasing the forced override sets the mode to Auto; the value falls to 0 and the
            // Manual mark is gone.
            Assert.Contains("tv_datapoint_name=\"Cooling Valve\" tv_datapoint_unit=\" %\" tv_datapoint_value=\"0\" tv_event_state=\"Normal\" txtPointType=\"AO\"", Phone.Last(output));
        }

        [Fact]
        public void Job40_binary_and_multistate_points_are_commanded_by_state_and_relinquished()
        {
            // Row 10 is commanded with state position 1 and then relinquished; row 13 gets state
            // position 2.
            var output = OnAhuPoints("item viewPointRecyclerView 10", "wait 1000", "item recyclerViewStates 1", "wait 1000", "back", "wait 500",
                "item viewPointRecyclerView 10", "wait 1000", "click txtRelinquish", "wait 1000", "back", "wait 500", "item viewPointRecyclerView 13", "wait 1000",
                "item recyclerViewStates 2", "wait 1000", "back", "wait 500");

            Assert.Contains("bibobvmv_state_description_textView=\"Off\"", Phone.After(output, "item viewPointRecyclerView 10"));
            // For this binary point, position 1 is value (1) On. The second "back" follows the
            // relinquish, back to (0) Off.
            Assert.Contains("tv_datapoint_name=\"Supply Fan\" tv_datapoint_unit=\"(1)\" tv_datapoint_value=\"On\" tv_event_state=\"Normal\" txt_manual_mode=\"Manual\"", Phone.After(output, "back"));
            Assert.Contains("tv_datapoint_name=\"Supply Fan\" tv_datapoint_unit=\"(0)\" tv_datapoint_value=\"Off\" tv_event_state=\"Normal\" txtPointType=\"BO\"", Phone.After(output, "back", 2));
            Assert.Contains("bibobvmv_state_description_textView=\"Cool\"", Phone.After(output, "item viewPointRecyclerView 13"));
            // For this multistate point, position 2 is value (3) Cool.
            Assert.Contains("tv_datapoint_name=\"Plant Mode\" tv_datapoint_unit=\"(3)\" tv_datapoint_value=\"Cool\"", Phone.Last(output));
        }

        [Fact]
        public void Job41_an_accumulator_value_is_set_when_out_of_service()
        {
            // 2000 is typed once in service, and again after the point is put out of service
            // through the advanced tab.
            var output = OnAhuPoints("item viewPointRecyclerView 15", "wait 1000", "click textview_present_value", "text edittext_present_value 2000", "wait 1000",
                "tab 2", "item spinner_advanced_property_value 0", "wait 1000", "tab 0", "click textview_present_value", "text edittext_present_value 2000",
                "wait 1000");

            // In service the controller refuses the value and keeps its count.
            Assert.Contains("textview_present_value TextView \"1523\"", Phone.After(output, "wait 1000", 3));
            Assert.Contains("textview_present_value TextView \"2000\"", Phone.Last(output));
        }

        [Fact]
        public void Job42_leaving_a_controller_relinquishes_its_overrides_as_the_setting_says()
        {
            // Auto relinquish is on for the first exit; the "pref" command then turns it off, and
            // the second exit is declined with directMappingButton.
            var output = OnAhuPoints("item viewPointRecyclerView 3", "wait 1000", "click PointCheckout_AnalogInput_EngUnitVal_100", "wait 500", "back",
                "back", "wait 1000", "click plantControllerLayout#0", "wait 1000", "pref AutoRelinquish false", "item viewPointRecyclerView 3", "wait 1000",
                "click PointCheckout_AnalogInput_EngUnitVal_100", "wait 500", "back", "back", "click directMappingButton", "wait 1000", "click plantControllerLayout#0", "wait 1000");

            // The second controller entry comes after the first exit relinquished every override,
            // including the Heating Valve's Manual 35, so both valves read 0.
            var again = Phone.After(output, "click plantControllerLayout#0", 2);
            Assert.Contains("tv_datapoint_name=\"Cooling Valve\" tv_datapoint_unit=\" %\" tv_datapoint_value=\"0\" tv_event_state=\"Normal\" txtPointType=\"AO\"", again);
            Assert.Contains("tv_datapoint_name=\"Heating Valve\" tv_datapoint_unit=\" %\" tv_datapoint_value=\"0\"", again);
            // The fourth "back" is the second exit, where the setting is off, so a prompt is shown
            // instead.
            Assert.Contains("textDescription TextView \"Release the manual commands of this controller's points?\"", Phone.After(output, "back", 4));
            Assert.Contains("tv_datapoint_name=\"Cooling Valve\" tv_datapoint_unit=\" %\" tv_datapoint_value=\"100\" tv_event_state=\"Normal\" txt_manual_mode=\"Manual\"", Phone.Last(output));
        }

        [Fact]
        public void Job43_and_46_a_failed_checkout_keeps_its_reason_and_comment_in_the_history()
        {
            // Two reasons (13 and 19) are ticked, so the second tick clears the first. A comment
            // is added to 19, the history entry is opened, then Test again adds a newer entry.
            var output = OnAhuPoints("item viewPointRecyclerView 1", "wait 1000", "click pointCheckoutFailedNavigationTabLL", "wait 500", "click doneButton",
                "item reasonsRecyclerView 13", "item reasonsRecyclerView 19", "click commentImageView#19", "text commentEditText Probe reads open circuit",
                "click doneButton", "wait 500", "tab 1", "item pointTestHistoryRecyclerView 0", "click okButton", "tab 0",
                "click pointCheckoutTestAgainButton", "wait 500", "tab 1", "item pointTestHistoryRecyclerView 0");

            Assert.Contains("! doneButton is not clickable", Phone.After(output, "click doneButton"));
            // The boxes act as a single choice: ticking 19 clears 13.
            Assert.Contains("[13] reasonCheckBox[ ] reasonTextView=\"Equipment failure\"", Phone.After(output, "item reasonsRecyclerView 19"));
            Assert.Contains("Toolbar \"Sensor failure\"", Phone.After(output, "click commentImageView#19"));
            Assert.Contains("commentTextView=\"Probe reads open circuit\"", Phone.After(output, "text commentEditText Probe reads open circuit"));
            // The second doneButton click, once a reason is set, saves the failure and the comment
            // onto the checkout screen.
            Assert.Contains("pointCheckoutCommentsET EditText \"Probe reads open circuit\"", Phone.After(output, "click doneButton", 2));
            Assert.Contains("history_item_status_change=\"Fail\" history_item_value_change=\"Present value: 22.1\"", Phone.After(output, "tab 1"));
            var details = Phone.After(output, "item pointTestHistoryRecyclerView 0");
            Assert.Contains("historyDetailsStatus TextView \"Fail\"", details);
            Assert.Contains("historyDetailsPv TextView \"22.1\"", details);
            Assert.Contains("test TextView \"Sensor Failure\"", details);
            Assert.Contains("historyDetailsComment TextView \"Probe reads open circuit\"", details);
            // After Test again, the newest history entry is the reset and sits at row 0.
            Assert.Contains("history_item_status_change=\"Test again\"", Phone.Last(output));
            Assert.Contains("historyDetailsStatus TextView \"Test again\"", Phone.Last(output));
        }

        [Fact]
        public void Job44_an_advanced_property_written_reaches_the_controller_and_a_refused_one_is_told()
        {
            // Row 10 is put out of service and reopened to read it back. On row 11 a
            // priority-array entry is typed that the controller refuses.
            var output = OnAhuPoints("item viewPointRecyclerView 10", "wait 1000", "tab 2", "item spinner_advanced_property_value 0", "wait 1000", "back",
                "wait 500", "item viewPointRecyclerView 10", "wait 1000", "tab 2", "back", "wait 500", "item viewPointRecyclerView 11", "wait 1000", "tab 2",
                "text et_ap_text_field_value#2 1,Null", "wait 1000");

            // The third "tab 2", counting the one in AhuPoints, is the reopened row 10, which
            // reads the property back as True.
            Assert.Contains("spinner_advanced_property_value=\"\"True\"\" tv_label=\"Out of service\"", Phone.After(output, "tab 2", 3));
            Assert.Contains("-- toast \"Value set failed:PriorityArray - point read failed\"", Phone.After(output, "text et_ap_text_field_value#2 1,Null"));
        }

        [Fact]
        public void Job45_a_set_event_enrollment_row_opens_the_enrollment_read_from_the_controller()
        {
            // Rows 7 and 15 each open a set enrollment; row 12's checkbox is not set, and row 10's
            // advanced tab is read last.
            var output = OnAhuPoints("item viewPointRecyclerView 7", "wait 1000", "tab 2", "click txt_apCheckBoxPropertyName#2", "wait 1500", "back", "back",
                "item viewPointRecyclerView 15", "wait 1000", "tab 2", "click txt_apCheckBoxPropertyName#1", "wait 1500", "back", "back",
                "item viewPointRecyclerView 12", "wait 1000", "tab 2", "click txt_apCheckBoxPropertyName#1", "back", "item viewPointRecyclerView 10",
                "wait 1000", "tab 2");

            // The first "wait 1500" follows row 7's enrollment screen, read from the controller.
            var changeOfStateCount = Phone.After(output, "wait 1500");
            Assert.Contains("Toolbar \"Event Enrollment\"", changeOfStateCount);
            Assert.Contains("tv_ap_label_title=\"Name\" tv_ap_label_value=\"Fan Starts\"", changeOfStateCount);
            Assert.Contains("tv_ap_label_title=\"Name\" tv_ap_label_value=\"Energy Limit\"", Phone.After(output, "wait 1500", 2));
            // Clicking the unset, disabled box on row 12 opens nothing, so the point's own screen
            // stays.
            var noEnrollment = Phone.After(output, "click txt_apCheckBoxPropertyName#1", 2);
            Assert.Contains("cb_apCheckBoxPropertyValue[ ](disabled) txt_apCheckBoxPropertyName=\"Elapsed time\"", noEnrollment);
            Assert.Contains("Toolbar \"Occupied\"", noEnrollment);
            Assert.Contains("spinner_advanced_property_value=\"\"On (1)\"\" tv_label=\"Relinquish default\"", noEnrollment);
            Assert.Contains("Toolbar \"Supply Fan\"", Phone.Last(output));
            // Row 10's advanced tab has no Elapsed time row.
            Assert.DoesNotContain("Elapsed time", Phone.Last(output));
        }
    }
}
