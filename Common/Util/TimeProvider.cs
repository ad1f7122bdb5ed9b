using System;

namespace Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util
{
    /// <summary>
    /// The clock the log texts use.
    /// </summary>
    public static class TimeProvider
    {
        public static DateTime GetCurrentTime()
        {
            return DateTime.Now;
        }
    }
}
