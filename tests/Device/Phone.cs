using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace Tests.Support
{
    /// <summary>
    /// The stand-in device (stubs/AndroidHost) as a process of its own: it starts the app on a data
    /// folder, runs commands and returns the screens it printed.
    /// </summary>
    public static class Phone
    {
        private static readonly Dictionary<TestServers, string> SignedInFolders = new Dictionary<TestServers, string>();

        private static readonly Dictionary<TestServers, string> ProjectFolders = new Dictionary<TestServers, string>();

        /// <summary>A technician's e-mail that the code's first-sign-in rule accepts.</summary>
        public const string Email = "ada.tech@honeywell.example";

        private static string HostDll
        {
            get
            {
                var root = new DirectoryInfo(AppContext.BaseDirectory);
                while (!File.Exists(Path.Combine(root.FullName, "ICS.sln")))
                {
                    root = root.Parent;
                }
                var configuration = AppContext.BaseDirectory.Contains("/Release/") ? "Release" : "Debug";
                return Path.Combine(root.FullName, "stubs", "AndroidHost", "bin", configuration, "net10.0", "AndroidHost.dll");
            }
        }

        /// <summary>A new, empty data folder: the app's first start.</summary>
        public static string NewDataFolder()
        {
            var folder = Path.Combine(Path.GetTempPath(), "ics-device-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>Starts the app on the data folder, runs the commands and returns all it printed.</summary>
        public static string Run(string dataFolder, TestServers servers, params string[] commands)
        {
            var script = Path.Combine(dataFolder, "..", Path.GetFileName(dataFolder) + ".script");
            File.WriteAllLines(script, commands);
            var start = new ProcessStartInfo("dotnet")
            {
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
            };
            foreach (var argument in new[] { HostDll, "--data", dataFolder, "--script", script })
            {
                start.ArgumentList.Add(argument);
            }
            if (servers != null)
            {
                start.ArgumentList.Add("--pref");
                start.ArgumentList.Add("CloudUrl=" + servers.CloudUrl);
                start.ArgumentList.Add("--pref");
                start.ArgumentList.Add("SsoBaseUrl=" + servers.SignInUrl);
            }
            using (var process = Process.Start(start))
            {
                var error = process.StandardError.ReadToEndAsync();
                var output = process.StandardOutput.ReadToEnd();
                if (!process.WaitForExit(120000))
                {
                    process.Kill();
                }
                return output + error.Result;
            }
        }

        /// <summary>
        /// A copy of a data folder in which the EULA was accepted and a technician signed in and
        /// logged in, so the next start opens Home.
        /// </summary>
        public static string SignedIn(TestServers servers)
        {
            lock (SignedInFolders)
            {
                if (!SignedInFolders.TryGetValue(servers, out var template))
                {
                    template = NewDataFolder();
                    Run(template, servers, "click Button_EulaAccept", "wait 2000", "text signin_email " + Email, "text signin_given_name Ada",
                        "text signin_family_name Tech", "click signin_submit", "wait 2000", "click loginButton");
                    SignedInFolders[servers] = template;
                }
                return Copy(template);
            }
        }

        /// <summary>From Home, imports the sample project from the cloud, opens it from the project list and comes back to Home.</summary>
        public static readonly string[] ImportAndOpen =
        {
            "click importLayout", "item importSourcesListView 0", "wait 500", "item cloudProjectsListView 0", "wait 2000", "click continueButton",
            "back", "menu home", "click projectlayout", "item list 0", "click menu_check", "back", "back"
        };

        /// <summary>
        /// A copy of a signed-in data folder in which the sample project was imported from the cloud
        /// through the import screens and opened from the project list, so the next start opens Home
        /// with the project's data.
        /// </summary>
        public static string WithProject(TestServers servers)
        {
            lock (ProjectFolders)
            {
                if (!ProjectFolders.TryGetValue(servers, out var template))
                {
                    template = SignedIn(servers);
                    Run(template, servers, ImportAndOpen);
                    ProjectFolders[servers] = template;
                }
                return Copy(template);
            }
        }

        /// <summary>A copy of a data folder, so each test starts from the same state.</summary>
        public static string Copy(string folder)
        {
            var copy = NewDataFolder();
            foreach (var file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
            {
                var target = Path.Combine(copy, Path.GetRelativePath(folder, file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
            return copy;
        }

        /// <summary>Commands and arrays of commands flattened into one list, in order.</summary>
        public static string[] Commands(params object[] parts)
        {
            return parts.SelectMany(p => p as string[] ?? new[] { (string)p }).ToArray();
        }

        /// <summary>What the screen showed after the Nth (1 first) run of the command, from its "> " line up to the next command.</summary>
        public static string After(string output, string command, int occurrence = 1)
        {
            var at = -1;
            for (var i = 0; i < occurrence; i++)
            {
                at = output.IndexOf("\n> " + command + "\n", at + 1, StringComparison.Ordinal);
                Assert.True(at >= 0, "no command " + command);
            }
            var end = output.IndexOf("\n> ", at + 3, StringComparison.Ordinal);
            return end < 0 ? output.Substring(at + 1) : output.Substring(at + 1, end - at - 1);
        }

        /// <summary>The screens printed after the last command, from its "> " line on.</summary>
        public static string Last(string output)
        {
            var at = output.LastIndexOf("\n> ", StringComparison.Ordinal);
            return at < 0 ? output : output.Substring(at + 1);
        }
    }
}
