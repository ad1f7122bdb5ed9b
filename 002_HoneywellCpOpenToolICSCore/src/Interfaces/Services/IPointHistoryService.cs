using Honeywell.CpOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Model;
using System.Collections.Generic;

namespace Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services
{
    public interface IPointHistoryService : IService<CheckoutTestHistoryCoreModel>
    {
        /// <summary>
        /// Adds a test record for the point and returns the outcome as a WriteResult.
        /// </summary>
        WriteResult AddPointTestRecord(PointEntityModel pointEntityModel);
        List<PointTestRecord> GetPointTestRecords(int datapointId, CheckoutType checkoutType);

        IEnumerable<CheckoutTestHistoryCoreModel> GetFiltered(PointHistorySearchParameters filter);

        /// <summary>
        /// Update Test record based on datapoint Id and type
        /// </summary>
        /// <param name="entityPropertyModel">ModelObject to update</param>
        /// <returns>true if success , false if no row affected</returns>
        bool UpdatePointTestRecord(PointEntityModel entityPropertyModel);
    }
}
