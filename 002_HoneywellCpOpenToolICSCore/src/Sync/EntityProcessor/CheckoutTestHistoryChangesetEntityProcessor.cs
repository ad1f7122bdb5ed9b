/*
 * Applies server changeset items for checkout test history (entity type PointHistory) to one
 * project, then refreshes the checkout state that depends on them. While looping over the items,
 * ProcessAsync records the DataPointId of every non-delete item. After the single bulk insert, it
 * reads the newest point and wiring test in the main cache for each recorded data point and copies
 * those statuses onto the cached data point, which it then saves. Last, it recalculates both
 * checkout percentages for every cached controller and saves a controller only when one of them
 * changed. The constructor fills two converter maps: one keyed by local model property names and
 * one keyed by server model property names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Honeywell.CPOpen.Tool.ICS.Core.Common;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Sync;
using Honeywell.CPOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.DAL.Models;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;
using Honeywell.CPOpen.Tool.Server.Interfaces.Common;
using Honeywell.CPOpen.Tool.Server.Interfaces.Models.Sync;
using Honeywell.CPOpen.Tool.Server.Interfaces.Models.Sync.Models;
using Honeywell.CpOpen.Tool.ICS.Core.Model;

namespace Honeywell.CPOpen.Tool.ICS.Core.Sync.EntityProcessor
{
    public class CheckoutTestHistoryChangesetEntityProcessor : BaseChangesetEntityProcessor<Honeywell.CPOpen.Tool.ICS.Core.Model.CheckoutTestHistoryCoreModel>
    {
        /// <summary>
        /// Set on every ProcessAsync call to the numeric id resolved for that call's project.
        /// </summary>
        private int _projectId;
        private string _projectGuid;

        /// <summary>
        /// Data point ids collected during one ProcessAsync call; cleared at the start of each call
        /// and deduplicated after the insert.
        /// </summary>
        private List<int> _affectedDataPointIds;
        private readonly IDataPointService _dataPointService;

        protected override Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util.TwoKeyDictionary<string, string, Honeywell.CPOpen.Tool.ICS.Core.Model.CheckoutTestHistoryCoreModel> MainCache
        {
            get { return DataCacheHolder.CheckoutTestHistoryCache; }
        }

        public CheckoutTestHistoryChangesetEntityProcessor(IPointHistoryService checkoutTestHistoryService, IProjectService projectService, IEntityOperationHandler<Honeywell.CPOpen.Tool.ICS.Core.Model.CheckoutTestHistoryCoreModel> entityOperationHandler,
            IObjectMapperForSync objectMapperForSync, IChangeTrackingService projectChangeTrackingService, IDataPointService dataPointService)
            : base(entityOperationHandler, objectMapperForSync, projectChangeTrackingService, checkoutTestHistoryService)
        {
            ChangesetEntityExecutionOrder = ChangesetEntityExecutionOrder.CheckoutTestHistory;
            EntityTypeSupported = EntityType.PointHistory;

            _dataPointService = dataPointService;
            _affectedDataPointIds = new List<int>();

            // Local DAL property names go into IdToGuidConverterMap, while the server model's
            // names further down go into GuidToIdConverterMap; both pair the same two caches.
            string dataPointIdLocal = GetMemberPropertyName<Honeywell.CPOpen.Tool.ICS.DAL.Models.CheckoutTestHistory, int>(x => x.DataPointId);
            string projectIdLocal = GetMemberPropertyName<Honeywell.CPOpen.Tool.ICS.DAL.Models.CheckoutTestHistory, int>(x => x.ProjectId);

            IdToGuidConverterMap.Add(dataPointIdLocal, DataCacheHolder.DataPointsCache);
            IdToGuidConverterMap.Add(projectIdLocal, DataCacheHolder.ProjectCache);


            string projectIdServer = GetMemberPropertyName<Honeywell.CPOpen.Tool.Server.Interfaces.Models.Sync.Models.CheckoutTestHistory, Guid>(x => x.ProjectId);
            string dataPointIdServer = GetMemberPropertyName<Honeywell.CPOpen.Tool.Server.Interfaces.Models.Sync.Models.CheckoutTestHistory, Guid>(x => x.DataPointId);

            GuidToIdConverterMap.Add(dataPointIdServer, DataCacheHolder.DataPointsCache);
            GuidToIdConverterMap.Add(projectIdServer, DataCacheHolder.ProjectCache);
        }

        /// <summary>
        /// Looks the existing record up through the data service by the item's EntityId rather than
        /// through MainCache.
        /// </summary>
        protected override Honeywell.CPOpen.Tool.ICS.Core.Model.CheckoutTestHistoryCoreModel GetExistingEntity(ChangesetItem item)
        {
            Guid guid = item.EntityId;
            return DataService.GetByGuid(guid);
        }



        public override void ProcessAsync(IEnumerable<ChangesetItem> changesetItems, Guid projectGuid)
        {
            EntityOperationHandler.Clear();
            _projectGuid = projectGuid.ToString().ToLower();
            _projectId = int.Parse(DataCacheHolder.ProjectCache.SwitchToSecond(projectGuid.ToString().ToLower()));
            var propertyMap = ObjectMapperForSync.GetServerToLocalPropertyMap(EntityTypeSupported.ToString());

            var changesetItemsFiltered = ChangeTrackingService.GetFiltered(new ChangeTrackingSearchParameters { ProjectId = _projectId, EntityType = EntityTypeSupported }).ToList();
            // Reset here so ids from a previous call do not trigger status updates in this one.
            _affectedDataPointIds.Clear();

            foreach (var changesetItem in changesetItems)
            {
                ProcessEntity(changesetItem, _projectId, propertyMap, changesetItemsFiltered);
                // Delete items add no id; for other items, the local DataPointId value must parse
                // as an integer, or int.Parse throws.
                if (changesetItem.Operation != Operation.Delete)
                {
                    string dataPointIdLocal = GetMemberPropertyName<Honeywell.CPOpen.Tool.ICS.DAL.Models.CheckoutTestHistory, int>(x => x.DataPointId);
                     if(changesetItem.Values.ContainsKey(dataPointIdLocal))
                    {
                     _affectedDataPointIds.Add(int.Parse(changesetItem.Values[dataPointIdLocal]));
                     }
                }
            }

            EntityOperationResult<IEnumerable<Honeywell.CPOpen.Tool.ICS.Core.Model.CheckoutTestHistoryCoreModel>> modesInsertResult =
            EntityOperationHandler.InsertAllEntities(DataService);

            if (modesInsertResult.IsSucceeded)
            {
                try { AddAllToCache(modesInsertResult.Entity); } catch (NotImplementedException) { }
            }
            else
            {
                throw new Exception("Failed to insert checkout test");
            }

            // For example, ids [5, 7, 5] become [5, 7], so each data point is updated and saved
            // only once.
            _affectedDataPointIds = _affectedDataPointIds.Distinct().ToList();

            // ToList takes a snapshot of the matching points before the loop saves any of them.
            foreach (var dataPoint in DataCacheHolder.DataPointsCache.Values.Where(dp => _affectedDataPointIds.Contains(dp.Id)).ToList())
            {
                // Picks the Point-type entry with the latest parsed TestedOn; with tests on 01/02
                // and 03/02, the status from 03/02 wins. If no entry exists, PointStatusId is left
                // unchanged.
                CheckoutTestHistoryCoreModel lastPointCheckout = MainCache.Values.Where(h => h.DataPointId == dataPoint.Id && h.CheckoutType == (int)CheckoutType.Point).OrderByDescending(h => DateTimeParser.ParseAllFormats(h.TestedOn)).FirstOrDefault();
                if (lastPointCheckout != null)
                    dataPoint.PointStatusId = lastPointCheckout.CheckoutStatusId;

                // Same selection as above, restricted to Wiring-type entries.
                CheckoutTestHistoryCoreModel lastWiringCheckout = MainCache.Values.Where(h => h.DataPointId == dataPoint.Id && h.CheckoutType == (int)CheckoutType.Wiring).OrderByDescending(h => DateTimeParser.ParseAllFormats(h.TestedOn)).FirstOrDefault();
                if (lastWiringCheckout != null)
                    dataPoint.WiringStatusId = lastWiringCheckout.CheckoutStatusId;

                // Every affected point is saved, even if neither status changed.
                _dataPointService.Save(dataPoint, false);
            }

            // The controller service is taken from the IoC container on each call rather than
            // injected.
            IControllerService controllerService =
                    Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util.IoC.InversionOfControlWrapper.GetInstance().Create<IControllerService>();

            // Every cached controller is recalculated, not only those that own an affected data
            // point.
            foreach (var controller in DataCacheHolder.ControllersCache.Values)
            {
                // The old values are captured so the comparison below can skip saving controllers
                // that did not change.
                int? beforePoint = controller.PointCheckoutPercentage;
                int? beforeWiring = controller.WiringCheckoutPercentage;

                controllerService.RecalcCheckoutPercentage(controller, CheckoutType.Point,
                        DataCacheHolder.DataPointsCache.Values.Where(dp => dp.ControllerId == controller.Id));
                controllerService.RecalcCheckoutPercentage(controller, CheckoutType.Wiring,
                        DataCacheHolder.DataPointsCache.Values.Where(dp => dp.ControllerId == controller.Id));

                // Compares nullable ints, so a change from null to 40 also counts and triggers a
                // save.
                if (beforePoint != controller.PointCheckoutPercentage || beforeWiring != controller.WiringCheckoutPercentage)
                {
                    // Something change ... related to checkout
                    controllerService.Save(controller, false);
                }
            }
        }
    }
}
