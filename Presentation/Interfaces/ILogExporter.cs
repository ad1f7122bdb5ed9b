using System.Collections.Generic;

namespace Honeywell.CPOpen.Tool.ICS.Presentation.Interfaces
{
    /// <summary>
    /// Prepares the log files for sharing; the platform implements it.
    /// </summary>
    public interface ILogExporter
    {
        /// <summary>
        /// Deletes the copies made for sharing and the log files of earlier days.
        /// </summary>
        void CleanArchivedLogs();

        /// <summary>
        /// Paths of shareable copies of every log file.
        /// </summary>
        IEnumerable<string> PrepareAllLogs();

        /// <summary>
        /// Path of a shareable copy of today's log file.
        /// </summary>
        string PrepareCurrentLog();
    }
}
