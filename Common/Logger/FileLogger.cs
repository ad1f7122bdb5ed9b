using System;
using System.Globalization;
using System.IO;

namespace Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Logger
{
    /// <summary>
    /// Writes log lines to one file per day ("log_yyyyMMdd.log") in LogDirectory. Levels are
    /// numbered 0 Trace, 1 Debug, 2 Info, 3 Error, 4 Fatal; a message is written when its level
    /// is at least the level set with SetLogLevel (3 unless set).
    /// </summary>
    public static class FileLogger
    {
        public const int TraceLevel = 0;
        public const int DebugLevel = 1;
        public const int InfoLevel = 2;
        public const int ErrorLevel = 3;
        public const int FatalLevel = 4;

        private static readonly string[] LevelNames = { "Trace", "Debug", "Info", "Error", "Fatal" };
        private static readonly object WriteLock = new object();
        private static int _logLevel = ErrorLevel;
        private static string _logDirectory = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Logs");

        /// <summary>
        /// Folder of the log files; created on the first write.
        /// </summary>
        public static string LogDirectory
        {
            get { return _logDirectory; }
            set { _logDirectory = value; }
        }

        /// <summary>
        /// Path of the file that today's messages go to.
        /// </summary>
        public static string CurrentLogFile
        {
            get { return Path.Combine(_logDirectory, "log_" + DateTime.Now.ToString("yyyyMMdd", CultureInfo.InvariantCulture) + ".log"); }
        }

        public static void SetLogLevel(int level)
        {
            _logLevel = level;
        }

        public static bool IsEnabled(int level)
        {
            return level >= _logLevel;
        }

        /// <summary>
        /// Appends "time [Level] tag: message" to the current file. A write that fails is dropped,
        /// so logging never breaks the caller.
        /// </summary>
        public static void Write(int level, string tag, Func<string> message)
        {
            if (!IsEnabled(level))
            {
                return;
            }

            var line = string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}: {3}{4}",
                DateTime.Now, LevelNames[level], tag, message(), Environment.NewLine);
            lock (WriteLock)
            {
                try
                {
                    Directory.CreateDirectory(_logDirectory);
                    File.AppendAllText(CurrentLogFile, line);
                }
                catch (IOException)
                {
                }
                catch (UnauthorizedAccessException)
                {
                }
            }
        }
    }
}
