using System.Collections.Generic;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;

namespace Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util
{
    public static class UtilitySets
    {
        /// <summary>
        /// Point types listed in point summaries and counted in the overview: the BACnet point
        /// objects that have a checkout screen.
        /// </summary>
        public static readonly List<DbPointType> VisiblePointTypes = new List<DbPointType>
        {
            DbPointType.AnalogInput, DbPointType.AnalogOutput, DbPointType.AnalogValue,
            DbPointType.BinaryInput, DbPointType.BinaryOutput, DbPointType.BinaryValue,
            DbPointType.MultiStateInput, DbPointType.MultiStateOutput, DbPointType.MultiStateValue,
            DbPointType.Accumulator
        };
    }
}
