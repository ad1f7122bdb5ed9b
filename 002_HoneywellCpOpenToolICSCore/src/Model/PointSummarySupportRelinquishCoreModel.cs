/*
 * Extends the summary row with a PriorityArray string read from the point, and offers a static
 * check of whether a point type supports relinquish.
 */
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using System.Linq;

namespace Honeywell.CpOpen.Tool.ICS.Core.Model
{
    public class PointSummarySupportRelinquishCoreModel : PointSummaryCoreModel
    {
        /// <summary>
        /// Looks the type up in the fixed array below with LINQ Contains. For example,
        /// SupportRelinquish(DbPointType.Bo) is true, and any type outside the eight listed is
        /// false. The static initializer runs before the first call, so the array being declared
        /// after this method does not matter.
        /// </summary>
        public static bool SupportRelinquish(DbPointType type)
        {
            return PointTypesSupportRelinquish.Contains(type);
        }

        /// <summary>
        /// Point types that sopport relinquish. Ai, Ao, Av, Bi, Bo, Bv, Mo, Mv 
        /// </summary>
        static DbPointType[] PointTypesSupportRelinquish = new DbPointType[] {
            DbPointType.Ai, DbPointType.Ao, DbPointType.Av,
            DbPointType.Bi, DbPointType.Bo, DbPointType.Bv,
            DbPointType.Mo, DbPointType.Mv,
        };

        [PropertyDetails(Source.Point, IsEditable.True, 87)]
        public string PriorityArray { get; set; }
    }
}
