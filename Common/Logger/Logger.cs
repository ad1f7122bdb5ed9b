using System;

namespace Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Logger
{
    /// <summary>
    /// Application log. Messages are built only when their level is enabled (see
    /// FileLogger.SetLogLevel) and are written to the log file.
    /// </summary>
    public static class Logger
    {
        public static void Trace(string tag, Func<string> message)
        {
            FileLogger.Write(FileLogger.TraceLevel, tag, message);
        }

        public static void Debug(string tag, Func<string> message)
        {
            FileLogger.Write(FileLogger.DebugLevel, tag, message);
        }

        public static void Info(string tag, Func<string> message)
        {
            FileLogger.Write(FileLogger.InfoLevel, tag, message);
        }

        public static void Error(string tag, Func<string> message)
        {
            FileLogger.Write(FileLogger.ErrorLevel, tag, message);
        }

        public static void Fatal(string tag, Func<string> message)
        {
            FileLogger.Write(FileLogger.FatalLevel, tag, message);
        }
    }
}
