/*
 * Initialize records the mappings that Core and the screens need. It does so in four groups, then
 * one call per checkout point type, then the presenters. Each group fetches the same container
 * through InversionOfControlWrapper.GetInstance(). Nothing is resolved in this class; the mappings
 * are only read when screens, coordinators and services are created later. Two generic helpers
 * keep the per-type lines uniform. RegisterPointType closes the checkout service, update helper,
 * both coordinators and the entity handler over one core model. RegisterEntityOperationHandler
 * closes EntityOperationHandler over any core model. The presenter lines at the end pair each
 * checkout view model with its core model.
 */
using Honeywell.CpOpen.Tool.ICS.Core.BacnetHandler;
using Honeywell.CpOpen.Tool.ICS.Core.Coordinator;
using Honeywell.CpOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Core;
using Honeywell.CPOpen.Tool.ICS.Core.Coordinator;
using Honeywell.CPOpen.Tool.ICS.Core.Init;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Sync;
using Honeywell.CPOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Core.Service;
using Honeywell.CPOpen.Tool.ICS.Core.Services;
using Honeywell.CPOpen.Tool.ICS.Core.Sync;
using Honeywell.CPOpen.Tool.ICS.Core.Sync.ClientAdapter;
using Honeywell.CPOpen.Tool.ICS.Core.Sync.EntityProcessor;
using Honeywell.CPOpen.Tool.ICS.Core.Utilities;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util.IoC;
using Honeywell.CPOpen.Tool.ICS.Presentation.Interfaces;
using Honeywell.CPOpen.Tool.ICS.Presentation.Presenters;
using Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels;

namespace Honeywell.CPOpen.Tool.ICS.Presentation.Init
{
    /// <summary>
    /// Registers Core's services, BACnet handlers, coordinators and sync parts, and the
    /// presenters. Services, coordinators and presenters are built new per resolve, except where
    /// one object is shared: the open project, the BACnet handlers (coordinators subscribe to
    /// them), and the presenters that several screens share.
    /// </summary>
    public class CommonDependenciesInitializer : BaseInitializer
    {
        /// <summary>
        /// Each RegisterPointType call also registers that point type's entity operation handler.
        /// So the twelve point core models get their handlers from the calls below, not from the
        /// list inside RegisterSync.
        /// </summary>
        public override void Initialize()
        {
            RegisterServices();
            RegisterBacnetHandlers();
            RegisterCoordinators();
            RegisterSync();
            // This block has twelve calls, one per point type. For example, the Ai line maps
            // IPointCheckoutService<AiPointCheckoutCoreModel> to AiPointCheckoutService. It also
            // closes the update helper, the checkout and event enrollment coordinators and the
            // entity handler over AiPointCheckoutCoreModel. A new point type needs its own line
            // here.
            RegisterPointType<AiPointCheckoutCoreModel, AiPointCheckoutService>();
            RegisterPointType<AoPointCheckoutCoreModel, AoPointCheckoutService>();
            RegisterPointType<AvPointCheckoutCoreModel, AvPointCheckoutService>();
            RegisterPointType<BiPointCheckoutCoreModel, BiPointCheckoutService>();
            RegisterPointType<BoPointCheckoutCoreModel, BoPointCheckoutService>();
            RegisterPointType<BvPointCheckoutCoreModel, BvPointCheckoutService>();
            RegisterPointType<MiPointCheckoutCoreModel, MiPointCheckoutService>();
            RegisterPointType<MoPointCheckoutCoreModel, MoPointCheckoutService>();
            RegisterPointType<MvPointCheckoutCoreModel, MvPointCheckoutService>();
            RegisterPointType<AccPointCheckoutCoreModel, AccPointCheckoutService>();
            RegisterPointType<AfPointCheckoutCoreModel, AfPointCheckoutService>();
            RegisterPointType<BfPointCheckoutCoreModel, BfPointCheckoutService>();
            // Presenters come last. Like every step above, this only records mappings, so
            // presenters receive the services registered earlier whenever they are resolved.
            RegisterPresenters();
        }

        private static void RegisterServices()
        {
            var container = InversionOfControlWrapper.GetInstance();
            // This is a singleton, so every per-resolve service that takes IOpenProjectManager
            // sees the same open project. Changing it to Register would give each service its own
            // separate instance.
            container.RegisterSingleton<IOpenProjectManager, OpenProjectManager>();
            container.Register<IUserService, UserService>();
            container.Register<IProjectService, ProjectService>();
            container.Register<ISubnetService, SubnetService>();
            container.Register<IChannelService, ChannelService>();
            container.Register<IControllerService, ControllerService>();
            // ControllerService is mapped to two interfaces here. Both are per-resolve
            // registrations, so asking for each interface gives two distinct ControllerService
            // objects, not one shared object.
            container.Register<IOverviewControllerService, ControllerService>();
            container.Register<IPlantService, PlantService>();
            container.Register<ISegmentService, SegmentService>();
            container.Register<ISOOService, SOOService>();
            container.Register<IDataPointService, DataPointService>();
            container.Register<IDataPointGroupService, DataPointGroupService>();
            container.Register<IDataPointFCPositionService, DataPointFCPositionService>();
            container.Register<IParameterPointService, ParameterPointService>();
            container.Register<IPointHistoryService, PointHistoryService>();
            container.Register<IHistoryReasonMapperService, HistoryReasonMapperService>();
            container.Register<ICheckoutReasonService, CheckoutReasonService>();
            container.Register<IFunctionalCheckoutHistoryService, FunctionalCheckoutHistoryService>();
            container.Register<IFunctionalCheckoutReasonMapperService, FunctionalCheckoutReasonMapperService>();
            container.Register<IInstallCheckListService, InstallCheckListService>();
            // The same pattern holds here: OverviewDataService answers both IOverviewDataService
            // and IOverviewService, and each resolve of either builds a new object.
            container.Register<IOverviewDataService, OverviewDataService>();
            container.Register<IOverviewService, OverviewDataService>();
            container.Register<IChangeTrackingService, ChangeTrackingService>();
        }

        private static void RegisterBacnetHandlers()
        {
            var container = InversionOfControlWrapper.GetInstance();
            // The processor factory is shared in the same way as the handlers registered after it,
            // so all handlers and their users get one factory instance.
            container.RegisterSingleton<IQueuedProcessorfactory, QueuedProcessorfactory>();
            container.RegisterSingleton<IDeviceDiscoveryBacnetHandler, DeviceDiscoveryBacnetHandler>();
            container.RegisterSingleton<IControllerSummaryBacnetHandler, ControllerSummaryBacnetHandler>();
            container.RegisterSingleton<IControllerPropertiesBacnetHandler, ControllerPropertiesBacnetHandler>();
            container.RegisterSingleton<IPointCheckoutBacnetHandler, PointCheckoutBacnetHandler>();
            container.RegisterSingleton<IPointSummaryBacnetHandler, PointSummaryBacnetHandler>();
            container.RegisterSingleton<IApplicationDownloaderBacnetHandler, ApplicationDownloaderBacnetHandler>();
        }

        private static void RegisterCoordinators()
        {
            var container = InversionOfControlWrapper.GetInstance();
            // Coordinators are per resolve, but the handlers they attach to are the singletons
            // above. For example, a screen opened twice gets two coordinators on one handler
            // object.
            container.Register<IControllerSummaryCoordinator, ControllerSummaryCoordinator>();
            container.Register<IControllerPropertiesCoordinator, ControllerPropertiesCoordinator>();
            container.Register<IApplicationDownloaderCoordinator, ApplicationDownloaderCoordinator>();
            container.Register<IPointSummaryCoordinator, PointSummaryCoordinator>();
            container.Register<IFCPointSummaryCoordinator, FCPointSummaryCoordinator>();
        }

        private static void RegisterSync()
        {
            var container = InversionOfControlWrapper.GetInstance();
            // All sync parts, including both sync coordinators, are new per resolve. None of them
            // is registered as a singleton.
            container.Register<IObjectExtractor, ObjectExtractor>();
            container.Register<IObjectMapperForSync, ObjectMapperForSync>();
            container.Register<ICloudAdapter, CloudAdapter>();
            container.Register<IStudioClientAdapter, StudioClientAdapter>();
            container.Register<IChangesetDataUpdater, ChangesetDataUpdater>();
            container.Register<IChangesetDataRetriever, ChangesetDataRetriever>();
            container.Register<ICloudSyncCoordinator, CloudSyncCoordinator>();
            container.Register<ISyncCoordinator, SyncCoordinator>();

            // These are entity handlers for the non-point core models. Point core models get
            // theirs through RegisterPointType, so listing one here as well would register its
            // handler mapping twice.
            RegisterEntityOperationHandler<ProjectCoreModel>();
            RegisterEntityOperationHandler<SubnetCoreModel>();
            RegisterEntityOperationHandler<ChannelCoreModel>();
            RegisterEntityOperationHandler<ControllerCoreModel>();
            RegisterEntityOperationHandler<PlantCoreModel>();
            RegisterEntityOperationHandler<SegmentCoreModel>();
            RegisterEntityOperationHandler<SOOCoreModel>();
            RegisterEntityOperationHandler<DataPointCoreModel>();
            RegisterEntityOperationHandler<DataPointGroupCoreModel>();
            RegisterEntityOperationHandler<ParameterPointCoreModel>();
            RegisterEntityOperationHandler<CheckoutTestHistoryCoreModel>();
            RegisterEntityOperationHandler<CheckoutReasonCoreModel>();
            RegisterEntityOperationHandler<HistoryReasonMapperCoreModel>();
            RegisterEntityOperationHandler<FunctionalCheckoutHistoryCoreModel>();
            RegisterEntityOperationHandler<FunctionalCheckoutReasonMapperCoreModel>();
            RegisterEntityOperationHandler<InstallChecklistCoreModel>();

            // One processor per entity type, for CreateAll. Controllers are split between the
            // plant and unitary processors, so their common base is not registered.
            container.Register<IChangesetEntityProcessor, ProjectEntityChangesetProcessor>();
            container.Register<IChangesetEntityProcessor, SubnetEntityChangesetProcessor>();
            container.Register<IChangesetEntityProcessor, PlantControllerEntityChangesetProcessor>();
            container.Register<IChangesetEntityProcessor, ChannelEntityChangesetProcessor>();
            container.Register<IChangesetEntityProcessor, UnitaryControllerEntityChangesetProcessor>();
            container.Register<IChangesetEntityProcessor, PlantEntityChangesetProcessor>();
            container.Register<IChangesetEntityProcessor, SegmentEntityChangesetProcessor>();
            container.Register<IChangesetEntityProcessor, SOOEntityChangesetProcessor>();
            container.Register<IChangesetEntityProcessor, DataPointEntityChangesetProcessor>();
            container.Register<IChangesetEntityProcessor, ParameterPointEntityChangesetProcessor>();
            container.Register<IChangesetEntityProcessor, DataPointGroupEntityChangesetProcessor>();
            // These twelve processors, Av through Bf, cover the same twelve point types as the
            // RegisterPointType calls in Initialize.
            container.Register<IChangesetEntityProcessor, AvEntityChangesetProcessor>();
            container.Register<IChangesetEntityProcessor, BvEntityChangesetProcessor>();
            container.Register<IChangesetEntityProcessor, MiEntityChangesetProcessor>();
            container.Register<IChangesetEntityProcessor, MoEntityChangesetProcessor>();
            container.Register<IChangesetEntityProcessor, MvEntityChangesetProcessor>();
            container.Register<IChangesetEntityProcessor, AiEntityChangesetProcessor>();
            container.Register<IChangesetEntityProcessor, AoEntityChangesetProcessor>();
            container.Register<IChangesetEntityProcessor, BiEntityChangesetProcessor>();
            container.Register<IChangesetEntityProcessor, BoEntityChangesetProcessor>();
            container.Register<IChangesetEntityProcessor, AccumulatorEntityChangesetProcessor>();
            container.Register<IChangesetEntityProcessor, AfEntityChangesetProcessor>();
            container.Register<IChangesetEntityProcessor, BfEntityChangesetProcessor>();
            // These processors cover checkout history, reasons, reason mappers, functional
            // checkout and the install checklist. Each matches an entity handler registered above.
            container.Register<IChangesetEntityProcessor, CheckoutTestHistoryChangesetEntityProcessor>();
            container.Register<IChangesetEntityProcessor, CheckoutReasonsChangesetEntityProcessor>();
            container.Register<IChangesetEntityProcessor, HistoryReasonMapperChangesetEntityProcessor>();
            container.Register<IChangesetEntityProcessor, FunctionalCheckoutHistoryEntityChangesetProcessor>();
            container.Register<IChangesetEntityProcessor, FunctionalCheckoutReasonMapperEntityChangesetProcessor>();
            container.Register<IChangesetEntityProcessor, InstallChecklistEntitychangesetProcessor>();
        }

        /// <summary>
        /// The service, update helper, coordinators and sync handler of one point type.
        /// </summary>
        private static void RegisterPointType<TCore, TService>()
            where TCore : PointCheckoutCoreModelBase, new()
            where TService : IPointCheckoutService<TCore>
        {
            // TCore must be a PointCheckoutCoreModelBase with a parameterless constructor. That
            // also meets RegisterEntityOperationHandler's BaseCoreModel and new() constraints, so
            // the last call compiles. A TService that does not implement IPointCheckoutService of
            // that same TCore is rejected at compile time.
            var container = InversionOfControlWrapper.GetInstance();
            container.Register<IPointCheckoutService<TCore>, TService>();
            container.Register<IPointCheckoutUpdateHelper<TCore>, PointCheckoutUpdateHelper<TCore>>();
            // The checkout and event enrollment coordinators are closed over the same TCore as the
            // service. For example, all four generic registrations for the Ai call use
            // AiPointCheckoutCoreModel.
            container.Register<IPointCheckoutCoordinator<TCore>, PointCheckoutCoordinator<TCore>>();
            container.Register<IEventEnrollmentCoordinator<TCore>, EventEnrollmentCoordinator<TCore>>();
            RegisterEntityOperationHandler<TCore>();
        }

        private static void RegisterEntityOperationHandler<T>() where T : BaseCoreModel, new()
        {
            // This closes the one generic handler per core model. For example, T =
            // SegmentCoreModel maps IEntityOperationHandler<SegmentCoreModel> to
            // EntityOperationHandler<SegmentCoreModel>.
            InversionOfControlWrapper.GetInstance().Register<IEntityOperationHandler<T>, EntityOperationHandler<T>>();
        }

        /// <summary>
        /// The network presenter is shared by every screen; the cloud sync presenter outlives the
        /// screens that use it.
        /// </summary>
        private static void RegisterPresenters()
        {
            var container = InversionOfControlWrapper.GetInstance();
            container.Register<IEulaPresenter, EulaPresenter>();
            container.RegisterSingleton<ICloudSyncPresenter, CloudSyncPresenter>();
            // The studio sync presenter, unlike the cloud one, is new on each resolve.
            container.Register<IStudioSyncPresenter, StudioSyncPresenter>();
            container.RegisterSingleton<ISharedNetworkPresenter, SharedNetworkPresenter>();
            // These presenters are per resolve, so each screen that resolves one gets a fresh
            // presenter and view model state.
            container.Register<IControllerPropertiesPresenter, ControllerPropertiesPresenter>();
            container.Register<IApplicationDownloaderPresenter, ApplicationDownloaderPresenter>();
            container.Register<IOverviewPresenter, OverviewPresenter>();
            container.Register<IPointSummaryPresenter, PointSummaryPresenter>();
            container.Register<IFCInputPointSummaryPresenter, FCInputPointSummaryPresenter>();
            container.Register<IFCOutputPointSummaryPresenter, FCOutputPointSummaryPresenter>();

            // The interface is keyed by view model alone; the second type argument fixes which
            // core model that view model's presenter works on. For example,
            // AiPointCheckoutViewModel is paired with AiPointCheckoutCoreModel. These ten lines
            // cover Ai through Acc.
            container.Register<IPointCheckoutPresenter<AiPointCheckoutViewModel>, PointCheckoutPresenter<AiPointCheckoutViewModel, AiPointCheckoutCoreModel>>();
            container.Register<IPointCheckoutPresenter<AoPointCheckoutViewModel>, PointCheckoutPresenter<AoPointCheckoutViewModel, AoPointCheckoutCoreModel>>();
            container.Register<IPointCheckoutPresenter<AvPointCheckoutViewModel>, PointCheckoutPresenter<AvPointCheckoutViewModel, AvPointCheckoutCoreModel>>();
            container.Register<IPointCheckoutPresenter<BiPointCheckoutViewModel>, PointCheckoutPresenter<BiPointCheckoutViewModel, BiPointCheckoutCoreModel>>();
            container.Register<IPointCheckoutPresenter<BoPointCheckoutViewModel>, PointCheckoutPresenter<BoPointCheckoutViewModel, BoPointCheckoutCoreModel>>();
            container.Register<IPointCheckoutPresenter<BvPointCheckoutViewModel>, PointCheckoutPresenter<BvPointCheckoutViewModel, BvPointCheckoutCoreModel>>();
            container.Register<IPointCheckoutPresenter<MiPointCheckoutViewModel>, PointCheckoutPresenter<MiPointCheckoutViewModel, MiPointCheckoutCoreModel>>();
            container.Register<IPointCheckoutPresenter<MoPointCheckoutViewModel>, PointCheckoutPresenter<MoPointCheckoutViewModel, MoPointCheckoutCoreModel>>();
            container.Register<IPointCheckoutPresenter<MvPointCheckoutViewModel>, PointCheckoutPresenter<MvPointCheckoutViewModel, MvPointCheckoutCoreModel>>();
            container.Register<IPointCheckoutPresenter<AccPointCheckoutViewModel>, PointCheckoutPresenter<AccPointCheckoutViewModel, AccPointCheckoutCoreModel>>();

            // One generic presenter is closed over each event enrollment view model type. Only
            // these three closures are registered.
            container.Register<IEventEnrollmentPresenter<EventEnrollmentViewModel>, EventEnrollmentPresenter<EventEnrollmentViewModel>>();
            container.Register<IEventEnrollmentPresenter<ElapsedTimeEEViewModel>, EventEnrollmentPresenter<ElapsedTimeEEViewModel>>();
            container.Register<IEventEnrollmentPresenter<ChangeOfStateCountEEViewModel>, EventEnrollmentPresenter<ChangeOfStateCountEEViewModel>>();
        }
    }
}
