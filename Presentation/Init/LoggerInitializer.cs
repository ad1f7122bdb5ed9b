using Honeywell.CPOpen.Tool.ICS.Core.Init;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Logger;

namespace Honeywell.CPOpen.Tool.ICS.Presentation.Init
{
    /// <summary>
    /// Starts the log: the level is set by the host before start-up; this step records where the
    /// messages of this run go.
    /// </summary>
    public class LoggerInitializer : BaseInitializer
    {
        private const string LogTag = "ApplicationStart";

        public override void Initialize()
        {
            Logger.Info(LogTag, () => "Logging to " + FileLogger.CurrentLogFile);
        }
    }
}
