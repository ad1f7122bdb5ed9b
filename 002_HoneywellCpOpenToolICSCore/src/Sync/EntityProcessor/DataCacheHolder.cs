/*
 * Loads one project's entities from services resolved through InversionOfControlWrapper into
 * static two-key caches, so derived classes can find an entity by either key. Most caches use the
 * lowercased Guid as the first key and the Id as a string as the second. The caches are static, so
 * one load is shared by every derived type and instance until ClearCaches empties them.
 * BuildCaches(projectId, projectGuid) fills every cache, and it must fill ControllersCache before
 * InstallchecklistCache because the checklist keys are resolved through it. The parameterless
 * overload fills only the checkout reasons, which are not tied to a project.
 */
#region

using System;
using System.Linq;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
using Honeywell.CPOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util.IoC;
using Honeywell.CpOpen.Tool.ICS.Core.Model;

#endregion

namespace Honeywell.CPOpen.Tool.ICS.Core.Sync.EntityProcessor
{
    /// <summary>
    /// Has no instance state; derived types read the protected static caches directly.
    /// </summary>
    public class DataCacheHolder 
    {
        /// <summary>
        /// Holds the project loaded by BuildCaches, keyed by the project guid and the id as a
        /// string.
        /// </summary>
        protected static readonly TwoKeyDictionary<string, string, ProjectCoreModel> ProjectCache =
            new TwoKeyDictionary<string, string, ProjectCoreModel>();

        protected static readonly TwoKeyDictionary<string, string, SubnetCoreModel> SubnetsCache =
            new TwoKeyDictionary<string, string, SubnetCoreModel>();

        protected static readonly TwoKeyDictionary<string, string, ControllerCoreModel> ControllersCache =
            new TwoKeyDictionary<string, string, ControllerCoreModel>();

        protected static readonly TwoKeyDictionary<string, string, PlantCoreModel> PlantsCache =
            new TwoKeyDictionary<string, string, PlantCoreModel>();

        protected static readonly TwoKeyDictionary<string, string, ChannelCoreModel> ChannelsCache =
            new TwoKeyDictionary<string, string, ChannelCoreModel>();

        protected static readonly TwoKeyDictionary<string, string, SegmentCoreModel> SegmentsCache =
            new TwoKeyDictionary<string, string, SegmentCoreModel>();

        /// <summary>
        /// The first key is a tuple of lowercased Guid, PlantId and SegmentId, so a lookup must
        /// supply the same plant and segment as well as the guid. Tuples compare by value, so
        /// ("abc", 3, null) does not match ("abc", 3, 5), and a null SegmentId is a key part of its
        /// own.
        /// </summary>
        protected static readonly TwoKeyDictionary<Tuple<string, int, int?>, string, SOOCoreModel> SOOsCache =
            new TwoKeyDictionary<Tuple<string, int, int?>, string, SOOCoreModel>();

        protected static readonly TwoKeyDictionary<string, string, DataPointCoreModel> DataPointsCache =
            new TwoKeyDictionary<string, string, DataPointCoreModel>();

        protected static readonly TwoKeyDictionary<string, string, ParameterPointCoreModel> ParameterPointsCache =
            new TwoKeyDictionary<string, string, ParameterPointCoreModel>();

        protected static readonly TwoKeyDictionary<string, string, FunctionalCheckoutHistoryCoreModel> FCHistoryCache =
            new TwoKeyDictionary<string, string, FunctionalCheckoutHistoryCoreModel>();

        protected static readonly TwoKeyDictionary<string, string, FunctionalCheckoutReasonMapperCoreModel>
            FCHistoryMapperCache =
                new TwoKeyDictionary<string, string, FunctionalCheckoutReasonMapperCoreModel>();

        protected static readonly TwoKeyDictionary<string, string, CheckoutReasonCoreModel> CheckoutReasonsCache =
            new TwoKeyDictionary<string, string, CheckoutReasonCoreModel>();

        protected static readonly TwoKeyDictionary<string, string, CheckoutTestHistoryCoreModel>
            CheckoutTestHistoryCache =
                new TwoKeyDictionary<string, string, CheckoutTestHistoryCoreModel>();

        /// <summary>
        /// The first key is the group's OutputDataPointId as a string, not a guid, so groups are
        /// found from their output data point.
        /// </summary>
        protected static readonly TwoKeyDictionary<string, string, DataPointGroupCoreModel> DataPointsGroupsCache =
            new TwoKeyDictionary<string, string, DataPointGroupCoreModel>();

        protected static readonly TwoKeyDictionary<string, string, HistoryReasonMapperCoreModel>
            HistoryReasonMappersCache =
                new TwoKeyDictionary<string, string, HistoryReasonMapperCoreModel>();

        /// <summary>
        /// Both keys come from the controller. The first is resolved through ControllersCache and
        /// the second is the ControllerId as a string.
        /// </summary>
        protected static readonly TwoKeyDictionary<string, string, InstallChecklistCoreModel>
            InstallchecklistCache =
                new TwoKeyDictionary<string, string, InstallChecklistCoreModel>();

        /// <summary>
        /// Fills only the checkout reasons, which are not filtered by project, for callers that
        /// need them without loading a project.
        /// </summary>
        public static void BuildCaches()
        {
            CheckoutReasonsCache.FillTwoKeyDictionary(
                InversionOfControlWrapper.GetInstance().Create<ICheckoutReasonService>().GetAll(),
                r => r.Guid.ToLower(),
                h => h.Id.ToString());
        }

        /// <summary>
        /// Each service is resolved anew from the container and queried with a ProjectId filter.
        /// The project itself is fetched by id, and the checkout reasons are loaded in full.
        /// </summary>
        public static void BuildCaches(int projectId, string projectGuid)
        {
            // projectGuid is used as passed, not lowercased as the other guid keys are, so lookups
            // must match the caller's casing.
            ProjectCache[projectGuid, projectId.ToString()] =
                InversionOfControlWrapper.GetInstance().Create<IProjectService>().GetById(projectId);


            // Passing 0 and int.MaxValue to the paged query lets a single call cover the project's
            // subnets instead of one page.
            SubnetsCache.FillTwoKeyDictionary(
                InversionOfControlWrapper.GetInstance().Create<ISubnetService>().GetSubnetsByProjectIdPaged(
                    projectId, 0, int.MaxValue), s => s.Guid.ToLower(),
                s => s.Id.ToString());

            // load only controllers from this specific project
            var controllers =
                InversionOfControlWrapper.GetInstance().Create<IControllerService>().GetFiltered(
                    new ControllerSearchParameters()
                    {
                        ProjectId = projectId
                    });

            // Guids are lowercased, so lookups by guid must lowercase their input too. For
            // example, Guid "AB-CD" with Id 7 is stored under "ab-cd" and "7".
            ControllersCache.FillTwoKeyDictionary(controllers, c => c.Guid.ToLower(),
                s => s.Id.ToString());

            var plants =
                InversionOfControlWrapper.GetInstance().Create<IPlantService>().GetFiltered(
                    new PlantSearchParameters()
                    {
                        ProjectId = projectId
                    });

            PlantsCache.FillTwoKeyDictionary(plants, p => p.Guid.ToLower(),
                p => p.Id.ToString());

            var channels =
                InversionOfControlWrapper.GetInstance().Create<IChannelService>().GetFiltered(
                    new ChannelSearchParameters()
                    {
                        ProjectId = projectId
                    });

            ChannelsCache.FillTwoKeyDictionary(channels, c => c.Guid.ToLower(),
                c => c.Id.ToString());

            var segments =
                InversionOfControlWrapper.GetInstance().Create<ISegmentService>().GetFiltered(
                    new SegmentSearchParameters()
                    {
                        ProjectId = projectId
                    });

            SegmentsCache.FillTwoKeyDictionary(segments, s => s.Guid.ToLower(),
                s => s.Id.ToString());


            // SOOs are filtered by project only; plant and segment enter the cache key, not the
            // query.
            var soos =
                InversionOfControlWrapper.GetInstance().Create<ISOOService>().GetFiltered(
                    new SOOSearchParameters()
                    {
                        ProjectId = projectId
                    });

            // Builds the tuple key for each SOO from its guid, plant and segment, matching the key
            // type of SOOsCache.
            SOOsCache.FillTwoKeyDictionary(soos, s => new Tuple<string, int, int?>(s.Guid.ToLower(), s.PlantId, s.SegmentId),
                s => s.Id.ToString());

            // load only datapoints from this specific project
            var datapoints =
                InversionOfControlWrapper.GetInstance().Create<IDataPointService>().GetFiltered(
                    new DataPointSingleSearchParameters()
                    {
                        ProjectId = projectId
                    });

            DataPointsCache.FillTwoKeyDictionary(datapoints, d => d.Guid.ToLower(),
                d => d.Id.ToString());

            // load only parameter points from this specific project
            var parameterPoints =
                InversionOfControlWrapper.GetInstance().Create<IParameterPointService>().GetFiltered(
                    new ParameterPointSearchParameters
                    {
                        ProjectId = projectId
                    });

            ParameterPointsCache.FillTwoKeyDictionary(parameterPoints, p => p.Guid.ToLower(),
                p => p.Id.ToString());

            // load all FC history from this specific project
            var fcHistory =
                InversionOfControlWrapper.GetInstance().Create<IFunctionalCheckoutHistoryService>().GetFiltered(
                    new FunctionalCheckoutHistorySearchParameters()
                    {
                        ProjectId = projectId
                    });

            FCHistoryCache.FillTwoKeyDictionary(fcHistory, h => h.Guid.ToLower(),
                p => p.Id.ToString());


            // load all checkout reasons
            CheckoutReasonsCache.FillTwoKeyDictionary(
                InversionOfControlWrapper.GetInstance().Create<ICheckoutReasonService>().GetAll(),
                r => r.Guid.ToLower(),
                h => h.Id.ToString());

            // load all FC test history
            var checkoutTestHistory =
                InversionOfControlWrapper.GetInstance().Create<IPointHistoryService>().GetFiltered(
                    new PointHistorySearchParameters()
                    {
                        ProjectId = projectId
                    });

            // Point history from IPointHistoryService, filtered by project, lands in
            // CheckoutTestHistoryCache under the usual guid and id keys.
            CheckoutTestHistoryCache.FillTwoKeyDictionary(checkoutTestHistory, h => h.Guid.ToLower(),
                p => p.Id.ToString());

            // load only datapoints groups from this specific project
            var datapointsGroups =
                InversionOfControlWrapper.GetInstance().Create<IDataPointGroupService>().GetFiltered(
                    new DataPointGroupSearchParameters()
                    {
                        ProjectId = projectId
                    });

            // Keyed by OutputDataPointId rather than Guid. ToString makes the int fit the string
            // key.
            DataPointsGroupsCache.FillTwoKeyDictionary(datapointsGroups, h => h.OutputDataPointId.ToString(),
                p => p.Id.ToString());

            // load only history reason mappers from this specific project
            var historyReasonMappers =
                InversionOfControlWrapper.GetInstance().Create<IHistoryReasonMapperService>().GetFiltered(
                    new HistoryReasonMapperSearchParameters()
                    {
                        ProjectId = projectId
                    });

            HistoryReasonMappersCache.FillTwoKeyDictionary(historyReasonMappers, h => h.Guid.ToLower(),
                p => p.Id.ToString());

            // load only FC history mappers from this specific project
            var fcHistoryMappers =
                InversionOfControlWrapper.GetInstance().Create<IFunctionalCheckoutReasonMapperService>().GetFiltered(
                    new FunctionalCheckoutReasonMapperSearchParameters()
                    {
                        ProjectId = projectId
                    });

            FCHistoryMapperCache.FillTwoKeyDictionary(fcHistoryMappers, h => h.Guid.ToLower(),
                p => p.Id.ToString());
            
            var installchecklist = InversionOfControlWrapper.GetInstance().Create<IInstallCheckListService>().GetFiltered(
                  new InstallChecklistSearchParameters
                  {
                      ProjectId = projectId
                  });

            // This must stay after ControllersCache is filled, since SwitchToFirst is called on
            // ControllersCache with the ControllerId string and its result becomes the first key.
            // The second key is also the ControllerId, so each controller has one checklist slot.
            InstallchecklistCache.FillTwoKeyDictionary(installchecklist, l => ControllersCache.SwitchToFirst(l.ControllerId.ToString()),
                l => l.ControllerId.ToString());

        }

        /// <summary>
        /// Empties every cache, including the checkout reasons filled by the parameterless
        /// BuildCaches. It is the only shown member that removes entries.
        /// </summary>
        public static void ClearCaches()
        {
            ProjectCache.Clear();
            SubnetsCache.Clear();
            ControllersCache.Clear();
            PlantsCache.Clear();
            ChannelsCache.Clear();
            SegmentsCache.Clear();
            SOOsCache.Clear();
            DataPointsCache.Clear();
            ParameterPointsCache.Clear();
            FCHistoryCache.Clear();
            CheckoutReasonsCache.Clear();
            CheckoutTestHistoryCache.Clear();
            DataPointsGroupsCache.Clear();
            HistoryReasonMappersCache.Clear();
            FCHistoryMapperCache.Clear();
            InstallchecklistCache.Clear();
        }

    }
}
