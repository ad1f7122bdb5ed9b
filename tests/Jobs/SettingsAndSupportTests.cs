/*
 * UI tests for the Settings screen, each driving the app through scripted commands passed to
 * Phone.Run and then reading the printed screens and the app's data folder. Each test starts from
 * a signed-in data folder, or one with a project, built by Phone helpers against the shared
 * TestServers. Some tests open that folder again with a second or third Phone.Run to show that a
 * setting survives a restart. The log tests first plant log files where the app looks for them,
 * then check which ones are left after sharing or clearing.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Tests.Support;
using Xunit;

namespace Tests
{
    /// <summary>Settings and support (jobs 55-60), driven through the stand-in device.</summary>
    [Collection(AppCollection.Name)]
    public class SettingsAndSupportTests : IClassFixture<TestServers>
    {
        /// <summary>Opens the controller AHU-1's points after a discovery, overrides Pump to On and leaves the points.</summary>
        private static readonly string[] OverridePumpAndLeave =
        {
            "menu action_streamline", "wait 4000", "click plantControllerLayout", "wait 1000", "item viewPointRecyclerView 9", "wait 1000",
            "item recyclerViewStates 1", "wait 1000", "back", "wait 1000", "back", "wait 1002",
        };

        /// <summary>
        /// One TestServers instance is created by xUnit for the whole class and handed to every
        /// test instance through the constructor.
        /// </summary>
        private readonly TestServers _servers;

        public SettingsAndSupportTests(TestServers servers)
        {
            _servers = servers;
        }

        /// <summary>
        /// File name of today's log, "log_" plus the local date as yyyyMMdd plus ".log", formatted
        /// with the invariant culture so every machine builds the same name; the share and clear
        /// tests expect this file to be the only one the app keeps.
        /// </summary>
        private static string Today => "log_" + DateTime.Now.ToString("yyyyMMdd", CultureInfo.InvariantCulture) + ".log";

        /// <summary>A data folder at Home with two archived log files (and today's, when asked), as the logger names them.</summary>
        private string WithLogs(bool today)
        {
            var data = Phone.SignedIn(_servers);
            var logs = Path.Combine(data, "files", "Logs");
            Directory.CreateDirectory(logs);
            // Two fixed archived names sort before today's file, which is the order the share
            // regex in Job58 expects the three streams in.
            File.WriteAllText(Path.Combine(logs, "log_20240101.log"), "first day");
            File.WriteAllText(Path.Combine(logs, "log_20240102.log"), "second day");
            if (today)
            {
                // AppendAllText creates the file when it is missing and keeps anything the app has
                // already written to today's log.
                File.AppendAllText(Path.Combine(logs, Today), "today");
            }
            return data;
        }

        [Fact]
        public void Job55_Settings_opens_from_the_drawer()
        {
            // One command from Home opens Settings; the last screen of the run is the Settings
            // screen.
            var output = Phone.Run(Phone.SignedIn(_servers), _servers, "click settingsLayout");

            var settings = Phone.Last(output);
            Assert.Contains("== SettingsActivity  (stack: HomeActivity > SettingsActivity)", settings);
            // "(3/5)" is the selected spinner position out of five options, so a new folder starts
            // at Error and the auto relinquish switch starts on.
            Assert.Contains("spn_logLevel Spinner (3/5) \"Error\"", settings);
            Assert.Contains("options: 0:\"Trace\" | 1:\"Debug\" | 2:\"Info\" | 3:\"Error\" | 4:\"Fatal\"", settings);
            Assert.Contains("swt_relinquish Switch \"Auto relinquish\" [x]", settings);
        }

        [Fact]
        public void Job56_the_log_level_chosen_is_the_loggers_and_is_kept_across_a_restart()
        {
            var data = Phone.SignedIn(_servers);
            var log = Path.Combine(data, "files", "Logs", Today);

            // Spinner position 2 is Info; opening About and going back makes the app log more
            // lines at the new level, so the log file can show which levels are written.
            var first = Phone.Run(data, _servers, "click settingsLayout", "item spn_logLevel 2", "click btn_about", "back");

            Assert.Contains("spn_logLevel Spinner (2/5) \"Info\"", Phone.After(first, "item spn_logLevel 2"));
            // Logging switched to Info at once: the resume entry is there, and nothing was written
            // at Debug.
            Assert.Contains("[Info] ActivityLifeCycleMethod: SettingsActivity Activity - On Resume", File.ReadAllText(log));
            Assert.DoesNotContain("[Debug]", File.ReadAllText(log));

            // A second run on the same folder is a restart: the spinner must still show Info
            // before Debug (position 1) is picked.
            var second = Phone.Run(data, _servers, "click settingsLayout", "item spn_logLevel 1", "click btn_about");

            Assert.Contains("spn_logLevel Spinner (2/5) \"Info\"", Phone.After(second, "click settingsLayout"));
            Assert.Contains("[Info] ApplicationStart: Logging to", File.ReadAllText(log));
            // The About screen's creation entry is logged at Debug, so it appears only after the
            // level was lowered in this run.
            Assert.Contains("[Debug] ActivityLifeCycleMethod: About : OnCreate", File.ReadAllText(log));
            // A third run reads the level back, proving Debug was saved as well.
            Assert.Contains("spn_logLevel Spinner (1/5) \"Debug\"", Phone.Last(Phone.Run(data, _servers, "click settingsLayout")));
        }

        [Fact]
        public void Job57_auto_relinquish_is_kept_across_a_restart_and_decides_the_relinquish_on_leaving_the_points()
        {
            var data = Phone.WithProject(_servers);
            // Checking the switch flips it from its default on to off, and this first run saves
            // that before the test goes on.
            Phone.Run(data, _servers, "menu home", "click settingsLayout", "check swt_relinquish");

            // After the restart Settings is opened only to read the switch; directMappingButton
            // then answers the relinquish prompt that leaving the points raises, and the
            // controller is opened again to read Pump.
            var off = Phone.Run(data, _servers, new[] { "menu home", "click settingsLayout", "back", "tab 2" }
                .Concat(OverridePumpAndLeave).Concat(new[] { "click directMappingButton", "click plantControllerLayout", "wait 1001" }).ToArray());

            Assert.Contains("swt_relinquish Switch \"Auto relinquish\" [ ]", Phone.After(off, "click settingsLayout"));
            // With the switch off, leaving the points asks first, and answering with
            // directMappingButton left Pump overridden to On.
            Assert.Contains("textTitle TextView \"Relinquish points\"", Phone.After(off, "wait 1002"));
            Assert.Contains("tv_datapoint_name=\"Pump\" tv_datapoint_unit=\"(1)\" tv_datapoint_value=\"On\"", Phone.After(off, "wait 1001"));

            // Checking the switch again turns it on; with it on, leaving the points relinquishes
            // without asking, so Pump falls back to Off (value 0).
            var on = Phone.Run(data, _servers, new[] { "menu home", "click settingsLayout", "check swt_relinquish", "back", "tab 2" }
                .Concat(OverridePumpAndLeave).Concat(new[] { "click plantControllerLayout", "wait 1001" }).ToArray());

            Assert.Contains("swt_relinquish Switch \"Auto relinquish\" [x]", Phone.After(on, "check swt_relinquish"));
            Assert.DoesNotContain("textTitle TextView \"Relinquish points\"", on);
            Assert.Contains("tv_datapoint_name=\"Pump\" tv_datapoint_unit=\"(0)\" tv_datapoint_value=\"Off\"", Phone.After(on, "wait 1001"));
            Assert.Contains("[x]", Phone.Last(Phone.Run(data, _servers, "menu home", "click settingsLayout")));
        }

        [Fact]
        public void Job58_shared_logs_go_to_the_share_intent_and_archived_logs_are_cleaned_after()
        {
            var data = WithLogs(today: true);
            var logs = Path.Combine(data, "files", "Logs");

            var output = Phone.Run(data, _servers, "click settingsLayout", "click btn_share", "dialog 0", "click btn_share", "dialog 1");

            var current = Phone.After(output, "dialog 1");
            Assert.Contains("-- outside the app: android.intent.action.SEND text/plain to ics.support@mail.example \"ICS Android - Log", current);
            // Sharing the current log sends one copy of today's file from the SharedLogs folder
            // through the app's content provider.
            Assert.Contains("stream content://com.honeywell.ics.provider" + Path.Combine(data, "files", "SharedLogs", Today), current);
            // "dialog 0" shares all logs: one SEND_MULTIPLE carrying the two archived files and
            // today's, in that order.
            var all = Phone.After(output, "dialog 0");
            Assert.Contains("-- outside the app: android.intent.action.SEND_MULTIPLE text/plain to ics.support@mail.example", all);
            Assert.Matches("stream content://com.honeywell.ics.provider\\S+/SharedLogs/log_20240101.log\\s+stream content://com.honeywell.ics.provider\\S+/SharedLogs/log_20240102.log\\s+stream content://com.honeywell.ics.provider\\S+/SharedLogs/" + Today, all);
            // After both shares only today's log is left in Logs, and SharedLogs is emptied.
            Assert.Equal(new[] { Today }, Directory.GetFiles(logs).Select(Path.GetFileName));
            Assert.Empty(Directory.GetFiles(Path.Combine(data, "files", "SharedLogs")));

            // With no log file at all there is nothing to share.
            var empty = Phone.SignedIn(_servers);
            // The two choices are tried in the other order here; with no Logs folder, each one
            // only shows a toast and no intent leaves the app.
            var none = Phone.Run(empty, _servers, "click settingsLayout", "click btn_share", "dialog 1", "click btn_share", "dialog 0");
            Assert.Contains("-- toast \"No log is available to share\"", Phone.After(none, "dialog 1"));
            Assert.Contains("-- toast \"No log is available to share\"", Phone.After(none, "dialog 0"));
            Assert.DoesNotContain("outside the app", none);
        }

        [Fact]
        public void Job59_clearing_the_logs_after_confirming_removes_the_archived_logs()
        {
            var data = WithLogs(today: true);
            var logs = Path.Combine(data, "files", "Logs");

            // directMappingButton dismisses the confirmation, so no toast appears and all three
            // files stay.
            var cancelled = Phone.Run(data, _servers, "click settingsLayout", "click btn_clear", "click directMappingButton");

            Assert.Contains("information TextView \"All logs will be deleted. Continue?\"", Phone.After(cancelled, "click btn_clear"));
            Assert.DoesNotContain("toast", cancelled);
            Assert.Equal(3, Directory.GetFiles(logs).Length);

            var output = Phone.Run(data, _servers, "click settingsLayout", "click btn_clear", "click okButton");

            Assert.Contains("-- toast \"All logs cleared\"", Phone.Last(output));
            // Confirming with okButton deletes the archived logs but keeps today's file, which the
            // logger is still writing.
            Assert.Equal(new[] { Today }, Directory.GetFiles(logs).Select(Path.GetFileName));
        }

        [Fact]
        public void Job60_About_Support_and_the_EULA_declined_there_log_the_technician_out()
        {
            var data = Phone.SignedIn(_servers);

            // One run walks About, Support and its link, then the EULA twice: accepted once, which
            // returns to Settings, then declined.
            var output = Phone.Run(data, _servers, "click settingsLayout", "click btn_about", "back", "click btn_support", "click textViewHyperLink",
                "back", "click btn_eula", "click Button_EulaAccept", "click btn_eula", "click Button_EulaDecline");

            Assert.Contains("version TextView \"Version 1.0(1)\"", Phone.After(output, "click btn_about"));
            Assert.Contains("textViewSupportBody TextView \"For help with the app, contact your support team.\"", Phone.After(output, "click btn_support"));
            Assert.Contains("-- outside the app: android.intent.action.VIEW https://support.example", Phone.After(output, "click textViewHyperLink"));
            Assert.Contains("== SettingsActivity  (stack: HomeActivity > SettingsActivity)", Phone.After(output, "click Button_EulaAccept"));
            var declined = Phone.Last(output);
            Assert.Contains("== LoginActivity", declined);
            // After the decline the login screen has no back stack, and its button asks for the
            // terms first.
            Assert.DoesNotContain("stack:", declined);
            Assert.Contains("loginButton TextView \"Accept terms\"", declined);
            // A later launch with "show" opens the EULA screen first, so the decline was saved.
            Assert.Contains("== EULAActivity", Phone.Run(data, _servers, "show"));
        }

    }
}
