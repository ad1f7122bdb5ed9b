using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Logger;
using Honeywell.CPOpen.Tool.ICS.Presentation.Interfaces;

namespace Honeywell.CpOpen.Tool.ICS.Android.Utils
{
    /// <summary>
    /// Hands FileLogger's daily log files over for sharing as copies in the app's files folder,
    /// which the file provider exposes; the live file keeps being written while it is shared.
    /// </summary>
    public class LogExporter : ILogExporter
    {
        private const string SharedLogsFolder = "SharedLogs";
        private const string LogFilePattern = "log_*.log";

        private static string SharedLogsDirectory => Path.Combine(Application.Context.FilesDir.AbsolutePath, SharedLogsFolder);

        /// <summary>
        /// Deletes the shared copies and every log file except today's, which is still in use.
        /// </summary>
        public void CleanArchivedLogs()
        {
            if (Directory.Exists(SharedLogsDirectory))
            {
                foreach (var copy in Directory.GetFiles(SharedLogsDirectory))
                {
                    File.Delete(copy);
                }
            }
            if (Directory.Exists(FileLogger.LogDirectory))
            {
                var currentLogName = Path.GetFileName(FileLogger.CurrentLogFile);
                foreach (var log in Directory.GetFiles(FileLogger.LogDirectory, LogFilePattern).Where(x => Path.GetFileName(x) != currentLogName))
                {
                    File.Delete(log);
                }
            }
        }

        /// <summary>
        /// Copies of all log files, oldest day first; none when nothing was logged yet.
        /// </summary>
        public IEnumerable<string> PrepareAllLogs()
        {
            if (!Directory.Exists(FileLogger.LogDirectory))
            {
                return new List<string>();
            }
            return Directory.GetFiles(FileLogger.LogDirectory, LogFilePattern).OrderBy(x => x).Select(CopyForSharing).ToList();
        }

        /// <summary>
        /// The copy of today's log; when nothing was logged today the returned path names no file.
        /// </summary>
        public string PrepareCurrentLog()
        {
            return CopyForSharing(FileLogger.CurrentLogFile);
        }

        private static string CopyForSharing(string logFile)
        {
            Directory.CreateDirectory(SharedLogsDirectory);
            var copy = Path.Combine(SharedLogsDirectory, Path.GetFileName(logFile));
            if (File.Exists(logFile))
            {
                File.Copy(logFile, copy, true);
            }
            return copy;
        }
    }
}
