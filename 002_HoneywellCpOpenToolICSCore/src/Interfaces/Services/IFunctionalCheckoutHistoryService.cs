/*
 * Declares the functional checkout history service: a filtered query plus a single add-or-update
 * of a history record. The add-or-update reports its outcome as a WriteResult rather than a bool.
 */
using Honeywell.CpOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Model;
using System.Collections.Generic;

namespace Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services
{
    public interface IFunctionalCheckoutHistoryService : IService<FunctionalCheckoutHistoryCoreModel>
    {
        IEnumerable<FunctionalCheckoutHistoryCoreModel> GetFiltered(FunctionalCheckoutHistorySearchParameters filter);
        /// <summary>
        /// Adds or update test record
        /// </summary>
        /// <param name="historyRecord"></param>
        /// <returns></returns>
        WriteResult AddOrUpdateTestRecord(FunctionalCheckoutHistoryCoreModel historyRecord);
    }
}
