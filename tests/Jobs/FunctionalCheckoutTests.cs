/*
 * Drives the functional checkout screens of the app with text commands sent through Phone.Run,
 * then checks snippets of the recorded screen text. Each test builds one command list, often after
 * one of the two opening sequences, runs it once, and cuts the output at marker commands with
 * Phone.After to check each stage. Waits of distinct lengths such as 1001 or 4502 serve as those
 * markers, while plain waits of 1000 are not checked. Both Run overloads fail the test when the
 * output reports that the app stopped, so a crash at any step fails the job.
 */
using System;
using System.Linq;
using Tests.Support;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Functional checkout (jobs 47-54) on the imported sample project, driven through the
    /// stand-in device: the plant controller AHU-1 Controller, its plant AHU-1 with the segments
    /// Occupied Mode and Start-up, the outputs Cooling Valve (AO) and Supply Fan (BO).
    /// </summary>
    [Collection(AppCollection.Name)]
    public class FunctionalCheckoutTests : IClassFixture<TestServers>
    {
        /// <summary>Opens the segment Start-up of AHU-1 before the controllers are discovered.</summary>
        private static readonly string[] OpenStartUp = { "tab 3", "click plantControllerLayout", "wait 1000", "item plantList 0/1", "wait 1000" };

        /// <summary>Finds the controllers on the network and opens the segment Start-up of AHU-1.</summary>
        private static readonly string[] OpenStartUpOnline =
        {
            "tab 3", "menu action_streamline", "wait 3000", "click plantControllerLayout", "wait 1000", "item plantList 0/1", "wait 1000",
        };

        /// <summary>
        /// Shared class fixture, handed to Phone.WithProject and Phone.Run on every run.
        /// </summary>
        private readonly TestServers _servers;

        public FunctionalCheckoutTests(TestServers servers)
        {
            _servers = servers;
        }

        /// <summary>Checks that the screen shows every one of the texts.</summary>
        private static void Shows(string screen, params string[] texts)
        {
            // Checking stops at the first missing text. With no texts the method passes without
            // looking at the screen.
            foreach (var text in texts)
            {
                Assert.Contains(text, screen);
            }
        }

        /// <summary>
        /// Calls Phone.WithProject on each call and sends every command in one session, so the
        /// steps of one test build on each other.
        /// </summary>
        private string Run(params string[] commands)
        {
            var output = Phone.Run(Phone.WithProject(_servers), _servers, commands);
            // This is checked on the whole output, so a crash at any step fails the test even when
            // the later assertions would still find their texts.
            Assert.DoesNotContain("!! the app stopped", output);
            return output;
        }

        /// <summary>Runs the opening steps, then the commands.</summary>
        private string Run(string[] opening, params string[] commands)
        {
            // The opening steps run first, so the commands act on the screen the opening leaves,
            // such as the Start-up segment.
            return Run(opening.Concat(commands).ToArray());
        }

        [Fact]
        public void Job47_a_plant_controller_lists_its_plants_and_segments_with_percentages()
        {
            // Going back and tapping the row with the #1 suffix opens the second plant controller,
            // which the second checkpoint expects to be the Boiler Controller.
            var output = Run("tab 3", "click plantControllerLayout", "wait 1001", "back", "click plantControllerLayout#1", "wait 1002");

            // Not discovered yet: the controller shows as offline.
            Shows(Phone.After(output, "wait 1001"), "== PlantActivity", "textViewTitle TextView \"AHU-1 Controller\"", "@mipmap/OfflineControllerIcon",
                "plant_expandable_list_textView=\"AHU-1\" PlantFunctionalCheckoutPercentageValue=\"0%\"",
                "[0/0] segment_expandable_list_textView=\"Occupied Mode\" SegmentFunctionalCheckoutPercentageValue=\"0%\"", "[0/1] segment_expandable_list_textView=\"Start-up\"");
            Shows(Phone.After(output, "wait 1002"), "textViewTitle TextView \"Boiler Controller\"", "plant_expandable_list_textView=\"Boiler Plant\"");
        }

        [Fact]
        public void Job48_the_functional_checkout_of_a_segment_or_plant_shows_sequences_outputs_and_inputs()
        {
            // Opens Start-up, expands the second output row, returns to the plant list, and opens
            // the plant AHU-1 itself. It then leaves for the second controller and opens its
            // plant, and each stage ends in its own marker wait.
            var output = Run("tab 3", "click plantControllerLayout", "wait 1000", "item plantList 0/1", "wait 1001", "item PointsExpandableList 1",
                "wait 1002", "back", "wait 1003", "item plantList 0", "wait 1004", "back", "back", "click plantControllerLayout#1", "wait 1000",
                "item plantList 0", "wait 1005");

            Shows(Phone.After(output, "wait 1001"), "textViewTitle TextView \"Start-up\"", "soo_description_textview=\"Supply fan starts after the outside air damper opens\"",
                "soo_description_textview=\"Cooling valve modulates to hold the supply air setpoint\"",
                "[0] MainRowView_NameTextView=\"Cooling Valve\" MainRowView_TypeTextView=\"AO\"", "[1] MainRowView_NameTextView=\"Supply Fan\" MainRowView_TypeTextView=\"BO\"");
            // Expanding the second output, Supply Fan, lists its input Fan Status and a Parameters
            // group.
            Shows(Phone.After(output, "wait 1002"), "PointListItemNameTextView=\"Fan Status\" PointListItemTypeTextView=\"BI\"", "PointsGroupTextView=\"Parameters\"");
            // One back returns from the segment to the plant list.
            Assert.Contains("== PlantActivity", Phone.After(output, "wait 1003"));
            Shows(Phone.After(output, "wait 1004"), "textViewTitle TextView \"AHU-1\"", "soo_description_textview=\"Unit stops when the fire panel is in alarm\"",
                "soo_description_textview=\"Filter alarm is raised on a high pressure drop\"");
            // The boiler plant has no sequence of its own: the sequence pane is hidden.
            var boiler = Phone.After(output, "wait 1005");
            Assert.Contains("textViewTitle TextView \"Boiler Plant\"", boiler);
            Assert.DoesNotContain("descriptionList", boiler);
        }

        [Fact]
        public void Job49_output_values_and_states_are_written_and_read_back_from_the_controller()
        {
            // Uses the online opening because the values go to the controller and are read back
            // from it. The text goes to the Cooling Valve row, and spinner entry 1 sets Supply Fan
            // to On(1).
            var output = Run(OpenStartUpOnline, "text MainRowView_EditValueTextView abc", "wait 4501", "text MainRowView_EditValueTextView 45",
                "item MainRowView_ValueSpinner 1", "wait 4502");

            // Letters are no value: nothing is written and the row shows the controller's value again.
            Assert.Contains("MainRowView_NameTextView=\"Cooling Valve\" MainRowView_TypeTextView=\"AO\" MainRowView_ModeTextView=\"Auto\" MainRowView_EventStateTextView=\"Normal\" MainRowView_PinImageView=@drawable/Unpin MainRowView_EditValueTextView=\"0\"", Phone.After(output, "wait 4501"));
            // The values written are in the controller's priority array: the rows read back Manual.
            Shows(Phone.After(output, "wait 4502"),
                "MainRowView_NameTextView=\"Cooling Valve\" MainRowView_TypeTextView=\"AO\" MainRowView_ModeTextView=\"Manual\" MainRowView_EventStateTextView=\"Normal\" MainRowView_PinImageView=@drawable/Unpin MainRowView_EditValueTextView=\"45\"",
                "MainRowView_NameTextView=\"Supply Fan\" MainRowView_TypeTextView=\"BO\" MainRowView_ModeTextView=\"Manual\"", "MainRowView_ValueSpinner=\"\"On(1)\"\"");
        }

        [Fact]
        public void Job50_an_outputs_inputs_and_parameters_show_live_values_and_a_parameter_is_set()
        {
            // Expands the inputs of the first output and the second group, the parameters shown as
            // [1/0]. Edit field #0 is the Supply Air Temp input and #2 is the setpoint offset
            // parameter.
            var output = Run(OpenStartUpOnline, "item PointsExpandableList 0", "click groupLinearlayout#1", "wait 4501", "text PointListItemEditValueTextView#0 30",
                "text PointListItemEditValueTextView#2 3", "wait 4502");

            Shows(Phone.After(output, "wait 4501"),
                "PointListItemNameTextView=\"Supply Air Temp\" PointListItemTypeTextView=\"AI\" PointListItemModeTextView=\"Auto\" PointListItemEventStateTextView=\"Normal\" PinImageView=@drawable/Unpin PointListItemEditValueTextView=\"18.5\"",
                "PointListItemNameTextView=\"Supply Air Setpoint\" PointListItemTypeTextView=\"AV\"",
                "[1/0] PointListItemNameTextView=\"Supply air setpoint offset\" PinImageView=@drawable/Unpin PointListItemEditValueTextView=\"2\" PointListItemUnitTextView=\"K\"");
            // An input in service refuses a value: the code's message.
            Assert.Contains("-- toast \"Value set failed:PresentValue - point read failed\"", Phone.After(output, "text PointListItemEditValueTextView#0 30"));
            // Supply Air Temp still reads 18.5 after the refused write, while the parameter now
            // reads 3 instead of 2.
            Shows(Phone.After(output, "wait 4502"), "PointListItemEditValueTextView=\"18.5\"",
                "[1/0] PointListItemNameTextView=\"Supply air setpoint offset\" PinImageView=@drawable/Unpin PointListItemEditValueTextView=\"3\"");
        }

        [Fact]
        public void Job51_pinned_points_come_first_and_unpinning_restores_the_order()
        {
            // Pins the second input (Supply Air Setpoint) and the second output (Supply Fan) while
            // offline, then reopens the segment. It then unpins both from the top of their lists
            // and reopens again.
            var output = Run(OpenStartUp, "item PointsExpandableList 0", "click PinRelativeLayout#1", "click MainRowView_PinLayout#1", "back",
                "item plantList 0/1", "wait 1000", "item PointsExpandableList 1", "wait 1001", "click PinRelativeLayout#0", "click MainRowView_PinLayout#0",
                "back", "item plantList 0/1", "wait 1000", "item PointsExpandableList 1", "wait 1002");

            // Pinned, Supply Fan moves ahead of Cooling Valve, so expanding row 1 after reopening
            // shows Cooling Valve's inputs with the pinned setpoint ahead of Supply Air Temp.
            Shows(Phone.After(output, "wait 1001"),
                "[0] MainRowView_NameTextView=\"Supply Fan\" MainRowView_TypeTextView=\"BO\" MainRowView_ModeTextView=\"Auto\" MainRowView_EventStateTextView=\"Normal\" MainRowView_PinImageView=@drawable/Pin",
                "[1] MainRowView_NameTextView=\"Cooling Valve\"",
                "[0/0] PointListItemNameTextView=\"Supply Air Setpoint\" PointListItemTypeTextView=\"AV\" PointListItemModeTextView=\"Auto\" PointListItemEventStateTextView=\"Normal\" PinImageView=@drawable/Pin",
                "[0/1] PointListItemNameTextView=\"Supply Air Temp\"");
            var unpinned = Phone.After(output, "wait 1002");
            // After unpinning, the outputs return to Cooling Valve then Supply Fan, so row 1, the
            // one expanded, is now Supply Fan.
            Shows(unpinned, "[0] MainRowView_NameTextView=\"Cooling Valve\"",
                "[1] MainRowView_NameTextView=\"Supply Fan\" MainRowView_TypeTextView=\"BO\" MainRowView_ModeTextView=\"Auto\" MainRowView_EventStateTextView=\"Normal\" MainRowView_PinImageView=@drawable/Unpin");
            // A pinned input stays pinned for the other outputs of the controller until unpinned.
            Assert.DoesNotContain("Supply Air Setpoint", unpinned);
        }

        [Fact]
        public void Job52_advanced_properties_of_a_functional_point_and_relinquish()
        {
            // Writes 45 to Cooling Valve, opens its advanced properties and picks row 2 of the
            // list to relinquish. It then does the same for the first input of that output.
            var output = Run(OpenStartUpOnline, "text MainRowView_EditValueTextView 45", "wait 3000", "click MainRowView_InfoLayout", "wait 1501",
                "item recyclerView 2", "wait 1502", "back", "wait 4500", "item PointsExpandableList 0", "click infoContainerRelativeLayout", "wait 1503",
                "item recyclerView 2", "wait 1504");

            // The written 45 appears as the eighth entry of the priority array text, with the mode
            // Manual.
            Shows(Phone.After(output, "wait 1501"), "== FCAdvancedPropertiesActivity", "textViewTitle TextView \"Cooling Valve\"", "tv_mode=\"Mode: Manual\"",
                "tv_ap_label_title=\"Present value\" tv_ap_label_value=\"45\"", "et_ap_text_field_value=\"Null,Null,Null,Null,Null,Null,Null,45,Null");
            // After relinquishing, the point is Auto again and its present value is back to 0, the
            // value it showed before the write.
            Shows(Phone.After(output, "wait 1502"), "tv_mode=\"Mode: Auto\"", "tv_ap_label_title=\"Present value\" tv_ap_label_value=\"0\"");
            // The list row itself also reads Auto and 0 again after the 4500 ms wait.
            Assert.Contains("MainRowView_NameTextView=\"Cooling Valve\" MainRowView_TypeTextView=\"AO\" MainRowView_ModeTextView=\"Auto\" MainRowView_EventStateTextView=\"Normal\" MainRowView_PinImageView=@drawable/Unpin MainRowView_EditValueTextView=\"0\"", Phone.After(output, "wait 4500"));
            // An input holds no command: relinquishing it leaves the sensor's value.
            Assert.Contains("textViewTitle TextView \"Supply Air Temp\"", Phone.After(output, "wait 1503"));
            Assert.Contains("tv_ap_label_title=\"Present value\" tv_ap_label_value=\"18.5\"", Phone.After(output, "wait 1504"));
        }

        [Fact]
        public void Job53_sequences_are_checked_out_and_the_segment_plant_and_controller_percentages_follow()
        {
            // Passes sequence 0, sends it to test again, and passes it again. It fails sequence 1
            // with reason 1, then on the plant AHU-1 marks the first sequence unable to test and
            // passes the second. Markers along the way check each result and the percentages on
            // the way back up.
            var output = Run(OpenStartUp, "item descriptionList 0", "wait 1000", "click start_checkout_passedtab_ll", "wait 1001", "back",
                "item descriptionList 0", "wait 1000", "click start_checkout_testagain_rl", "back", "wait 1008", "item descriptionList 0", "wait 1000",
                "click start_checkout_passedtab_ll", "back", "item descriptionList 1", "wait 1000", "click start_checkout_failedtab_ll", "wait 1000",
                "click doneButton", "item reasonsRecyclerView 1",
                "click doneButton", "wait 1002", "back", "wait 1003", "back", "wait 1004", "item plantList 0", "wait 1000", "item descriptionList 0",
                "wait 1000", "click start_checkout_unabletoTest_ll", "wait 1000", "item reasonsRecyclerView 0", "click doneButton", "wait 1005", "back",
                "item descriptionList 1", "wait 1000", "click start_checkout_passedtab_ll", "wait 1000", "back", "wait 1000", "back", "wait 1006", "back",
                "wait 1007");

            // A passed sequence offers the test-again control on the same screen.
            Shows(Phone.After(output, "wait 1001"), "start_checkout_status_textview TextView \"Passed\"", "start_checkout_testagain_rl RelativeLayout");
            // A sequence to test again shows no mark.
            Assert.Contains("soo_description_textview=\"Supply fan starts after the outside air damper opens\"\n", Phone.After(output, "wait 1008"));
            // Failed asks for a reason first: Done takes no tap until one is chosen.
            Assert.Contains("! doneButton is not clickable", Phone.After(output, "click doneButton"));
            // Ticking reason 1 checks its box, and the second Done tap then goes through to the
            // Failed result.
            Assert.Contains("[1] reasonCheckBox[x] reasonTextView=\"Abnormal value\"", Phone.After(output, "item reasonsRecyclerView 1"));
            Assert.Contains("start_checkout_status_textview TextView \"Failed\"", Phone.After(output, "wait 1002"));
            Shows(Phone.After(output, "wait 1003"),
                "soo_description_textview=\"Supply fan starts after the outside air damper opens\" soo_status_imageview=@drawable/sign_accept",
                "soo_description_textview=\"Cooling valve modulates to hold the supply air setpoint\" soo_status_imageview=@drawable/sign_reject");
            // One of the two Start-up sequences passed and the other failed, so the segment shows
            // 1 of 2, 50%; a failed sequence does not count toward the percentage.
            Assert.Contains("[0/1] segment_expandable_list_textView=\"Start-up\" SegmentFunctionalCheckoutPercentageValue=\"50%\"", Phone.After(output, "wait 1004"));
            Assert.Contains("start_checkout_status_textview TextView \"Unable to test\"", Phone.After(output, "wait 1005"));
            Assert.Contains("plant_expandable_list_textView=\"AHU-1\" PlantFunctionalCheckoutPercentageValue=\"50%\"", Phone.After(output, "wait 1006"));
            // Two passed of the controller's six sequences.
            Assert.Contains("plantControllerNameTextView=\"AHU-1 Controller\" plantDeviceInstanceTextView=\"1001\" plantFunctionalCheckoutPercentageTextView=\"33%\"", Phone.After(output, "wait 1007"));
        }

        [Fact]
        public void Job54_the_checkout_history_of_a_sequence_and_one_records_details()
        {
            // Records five results on sequence 1 in turn: Failed with reason 1, Test again, Not
            // required, Test again and Passed. It then types a comment and opens history rows 4
            // and 0.
            var output = Run(OpenStartUp, "item descriptionList 1", "wait 1000", "click start_checkout_failedtab_ll", "wait 1000", "item reasonsRecyclerView 1",
                "click doneButton", "wait 1000", "click start_checkout_testagain_rl", "wait 1000", "click start_checkout_notrequired_ll", "wait 1000",
                "click start_checkout_testagain_rl", "wait 1000", "click start_checkout_passedtab_ll", "wait 1000",
                "click start_checkout_point_comments_edittext", "text commentEditText Valve follows the setpoint", "wait 1001",
                "item test_history_recycler_view 4", "wait 1002", "click checkout_data_details_ok_button", "item test_history_recycler_view 0", "wait 1003");

            // Five rows for the five results; the typed comment shows in the sequence's comment
            // field.
            Shows(Phone.After(output, "wait 1001"), "test_history_recycler_view RecyclerView 5 rows", "start_checkout_point_comments_edittext EditText \"Valve follows the setpoint\"");
            // Test again occurs twice but is checked once, since Shows only tests that each text
            // is present.
            Shows(Phone.After(output, "wait 1001"), new[] { "Passed", "Test again", "Not required", "Failed" }.Select(s => "checkout_history_status_row_textview=\"" + s + "\"").ToArray());
            // Row 4 holds the first result, Failed, whose details show a tick bullet text.
            Shows(Phone.After(output, "wait 1002"), "checkout_history_data_details_title TextView \"Checkout details\"", "checkout_history_data_details_name TextView \"Ada Tech\"",
                "checkout_history_data_details_result TextView \"Failed\"", "ac_bullet_tick_text TextView");
            // Row 0 holds the last result, Passed, which carries the comment and no tick bullet
            // text.
            var passed = Phone.After(output, "wait 1003");
            Assert.Contains("checkout_history_data_details_comments TextView \"Valve follows the setpoint\"", passed);
            Assert.DoesNotContain("ac_bullet_tick_text", passed);
        }
    }
}
