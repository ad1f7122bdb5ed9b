/*
 * Stores and reads functional checkout history records so that repeated saves with an unchanged
 * status for an SOO overwrite the newest record instead of adding rows. GetFiltered starts a query
 * on the shared Repository, adds optional ProjectId and SOOId conditions, and maps the result to
 * core models. AddOrUpdateTestRecord calls GetFiltered to find the newest record for the SOO, then
 * either updates that record or inserts a new one, and reports the outcome as a WriteResult.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
using Honeywell.CPOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.DAL.Extensions;
using Honeywell.CPOpen.Tool.ICS.DAL.Interfaces;
using Honeywell.CPOpen.Tool.ICS.DAL.Models;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;

namespace Honeywell.CPOpen.Tool.ICS.Core.Services
{
    /// <summary>
    /// Instance of the FunctionalCheckoutHistory service
    /// </summary>
    public class FunctionalCheckoutHistoryService : BaseService<FunctionalCheckoutHistoryCoreModel, FunctionalCheckoutHistory>, IFunctionalCheckoutHistoryService
    {
        /// <summary>
        /// FunctionalCheckoutHistory service constructor
        /// </summary>
        /// <param name="repository"> If null,use InversionOfControlWrapper</param>
        public FunctionalCheckoutHistoryService(IRepository<FunctionalCheckoutHistory> repository) : base(repository)
        {
            // The base constructor has already been given the null repository, so the repository
            // is replaced here with one created by the inversion of control container.
            if (repository == null)
            {
                this.Repository = Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util.IoC.InversionOfControlWrapper.GetInstance().Create<IRepository<FunctionalCheckoutHistory>>();
            }
        }

        /// <summary>
        /// Method to get the FunctionalCheckoutHistory records based on filters
        /// </summary>
        /// <param name="filter">search parameter</param>
        /// <returns>List of FunctionalCheckoutHistoryCoreModel</returns>
        public IEnumerable<FunctionalCheckoutHistoryCoreModel> GetFiltered(FunctionalCheckoutHistorySearchParameters filter)
        {
            // Repository holds query state shared by every method of this service, so a new query
            // is started before any conditions are added.
            Repository.NewQuery();

            // A filter with neither ProjectId nor SOOId set adds no conditions to the new query.
            if (filter.ProjectId.HasValue)
            {
                Repository.Where(t => t.ProjectId == filter.ProjectId.Value);
            }

            if (filter.SOOId.HasValue)
            {
                Repository.Where(t => t.SOOId == filter.SOOId.Value);
            }

            return Honeywell.CpOpen.Tool.ICS.Core.ObjectMapper.GetInstance().Map<FunctionalCheckoutHistoryCoreModel, FunctionalCheckoutHistory>(Repository);
        }

        /// <summary>
        /// This method is used to save the Functional Checkout History
        /// Functional Checkout History will be saved only if same status is not saved previously for the same SOO
        /// </summary>
        /// <param name="historyRecord">testHistory</param>
        /// <returns>Result of the operation</returns>
        public WriteResult AddOrUpdateTestRecord(FunctionalCheckoutHistoryCoreModel historyRecord)
        {
            // History is looked up by SOOId alone, so records from any project with that SOO are
            // compared.
            var existingHistory = GetFiltered(new FunctionalCheckoutHistorySearchParameters { SOOId = historyRecord.SOOId });
            // The newest record is chosen by TestedOn using DateComparer; with no history for the
            // SOO this is null, which leads to the insert branch.
            var previousHistory = existingHistory.OrderByDescending(x => x.TestedOn, new DateComparer()).FirstOrDefault();

            // GetFiltered left its SOOId condition on the shared Repository, so a new query is
            // started before writing.
            this.Repository.NewQuery();
            // The result starts as Failed and only becomes Success when the repository reports
            // success.
            var writeResult = new WriteResult
            {
                WriteStatusData = WriteStatus.Failed
            };

            // Only the newest record is compared: if it has status A and the new record also has
            // A, the newest record is overwritten; if the new record has B, a new row is added.
            if (previousHistory != null && previousHistory.CheckoutStatus == historyRecord.CheckoutStatus)
            {
                //Update record
                historyRecord.Id = previousHistory.Id;
                // Copying Id and Guid from the previous record makes the update target that
                // existing row.
                historyRecord.Guid = previousHistory.Guid;
                // Both the new values and the previous record are mapped to DB models and passed
                // to Update.
                DatabaseOperationResult result = this.Repository.Update(Honeywell.CpOpen.Tool.ICS.Core.ObjectMapper.GetInstance().Map<FunctionalCheckoutHistory, FunctionalCheckoutHistoryCoreModel>(historyRecord), Honeywell.CpOpen.Tool.ICS.Core.ObjectMapper.GetInstance().Map<FunctionalCheckoutHistory, FunctionalCheckoutHistoryCoreModel>(previousHistory));
                writeResult.WriteStatusData = ((result == DatabaseOperationResult.Success) ? WriteStatus.Success : WriteStatus.Failed);
            }
            else
            {
                //insert new record
                InsertionOperationResult result = this.Repository.Insert(Honeywell.CpOpen.Tool.ICS.Core.ObjectMapper.GetInstance().Map<FunctionalCheckoutHistory, FunctionalCheckoutHistoryCoreModel>(historyRecord), true);
                // Insert returns its status as an int, so the enum value is cast before the
                // comparison.
                writeResult.WriteStatusData = ((result.OperationResult == (int)DatabaseOperationResult.Success) ? WriteStatus.Success : WriteStatus.Failed);
            }

            return writeResult;
        }
    }
}
