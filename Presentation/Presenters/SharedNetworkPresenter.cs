/*
 * Caches the open project's controller network as view model objects that all registered
 * subscribers share. Each subscriber keeps its own filter and handlers under a Guid. GetNetwork
 * reloads the cache when nothing is loaded yet or when the open project id has changed.
 * ApplyFilter then builds lists whose channel objects are new but whose controller view models are
 * the shared ones, so setting IsOnline or copying stored data into a view model shows in every
 * list. Device answers from discovery are kept by instance number for
 * GetUnmappedOnlineControllers. _lock guards the subscriber table, the discovered devices and the
 * network field, and handlers are gathered under it but invoked after it is released.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Honeywell.CpOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Logger;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Honeywell.CPOpen.Tool.ICS.Presentation.Interfaces;
using Honeywell.CPOpen.Tool.ICS.Presentation.Presenters.Filters;
using Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels;

namespace Honeywell.CPOpen.Tool.ICS.Presentation.Presenters
{
    /// <summary>
    /// Holds the open project's network, read on first use and again when another project is
    /// open, and gives each subscriber the part its filter selects. Discovery answers go to every
    /// subscriber's online handler.
    /// </summary>
    public class SharedNetworkPresenter : ISharedNetworkPresenter
    {
        private const string LogTag = "NetworkView";

        private readonly IControllerSummaryCoordinator _controllerSummaryCoordinator;
        private readonly IControllerService _controllerService;
        private readonly IOpenProjectManager _openProjectManager;
        /// <summary>
        /// Maps a subscriber id to its filter and handlers. An entry lives from Register to
        /// Unregister.
        /// </summary>
        private readonly Dictionary<Guid, Subscriber> _subscribers = new Dictionary<Guid, Subscriber>();
        private readonly object _lock = new object();
        /// <summary>
        /// Last device answer per instance number. A later answer for the same instance replaces
        /// the earlier one, and this class never removes entries.
        /// </summary>
        private readonly Dictionary<int, ControllerCoreModel> _discoveredControllers = new Dictionary<int, ControllerCoreModel>();

        private List<ChannelDataWithListOfUnitaryControllersViewModel> _network;
        /// <summary>
        /// Project whose network _network holds. Load compares it with the open project to decide
        /// whether online states carry over.
        /// </summary>
        private int _loadedProjectId;

        public SharedNetworkPresenter(IControllerSummaryCoordinator controllerSummaryCoordinator, IControllerService controllerService, IOpenProjectManager openProjectManager)
        {
            _controllerSummaryCoordinator = controllerSummaryCoordinator;
            _controllerService = controllerService;
            _openProjectManager = openProjectManager;
            _controllerSummaryCoordinator.IamResponseReceived += OnIamResponseReceived;
            _controllerSummaryCoordinator.DevicePropertyReceived += (sender, e) =>
            {
                lock (_lock)
                {
                    _discoveredControllers[e.Value.InstanceNumber] = e.Value;
                }
            };
        }

        public Guid Register()
        {
            var subscriberId = Guid.NewGuid();
            lock (_lock)
            {
                _subscribers[subscriberId] = new Subscriber();
            }

            return subscriberId;
        }

        public bool IsSubscriberExist(Guid subscriberId)
        {
            lock (_lock)
            {
                return _subscribers.ContainsKey(subscriberId);
            }
        }

        public void Unregister(Guid subscriberId)
        {
            lock (_lock)
            {
                _subscribers.Remove(subscriberId);
            }
        }

        public void ResetEventHandler(Guid subscriberId)
        {
            // Clears both handlers but keeps the subscriber and its filter.
            SetEventHanders(subscriberId, null, null);
        }

        public void SetEventHanders(Guid subscriberId, EventHandler refreshUi, EventHandler<EventArgs<int>> onlineStatus)
        {
            lock (_lock)
            {
                Subscriber subscriber;
                // Unknown ids are ignored, so handlers set after Unregister are dropped.
                if (_subscribers.TryGetValue(subscriberId, out subscriber))
                {
                    subscriber.RefreshUi = refreshUi;
                    subscriber.OnlineStatus = onlineStatus;
                }
            }
        }

        public List<ChannelDataWithListOfUnitaryControllersViewModel> GetData(Guid subscriberId)
        {
            MultiselectNetworkFilter filter;
            lock (_lock)
            {
                Subscriber subscriber;
                // An unknown subscriber gets the unfiltered network, since a fresh filter has
                // empty lists and no search text.
                filter = _subscribers.TryGetValue(subscriberId, out subscriber) ? subscriber.Filter : new MultiselectNetworkFilter();
            }

            // Filtering runs outside the lock, on the shared network list.
            return ApplyFilter(GetNetwork(), filter);
        }

        public void SetFilter(MultiselectNetworkFilter filter, Guid subscriberId)
        {
            EventHandler refreshUi = null;
            lock (_lock)
            {
                Subscriber subscriber;
                if (_subscribers.TryGetValue(subscriberId, out subscriber))
                {
                    subscriber.Filter = filter;
                    refreshUi = subscriber.RefreshUi;
                }
            }

            // The handler is read under the lock but invoked after it is released. Only this
            // subscriber is refreshed.
            refreshUi?.Invoke(this, EventArgs.Empty);
        }

        public List<ControllerViewModel> GetPlantControllers(int subnetId)
        {
            // Distinct removes a plant controller that heads more than one channel, using the view
            // model's default equality.
            return GetNetwork()
                .Select(channel => channel.PlantControllerViewModel)
                .Where(plant => plant.SubnetId == subnetId)
                .Distinct()
                .ToList();
        }

        /// <summary>
        /// The discovered controllers that no controller of the open project is mapped to, by
        /// device instance or unique id.
        /// </summary>
        public List<ControllerViewModel> GetUnmappedOnlineControllers()
        {
            IEnumerable<ControllerViewModel> controllers = GetAllControllers();
            // Device instances of 0 or less and empty unique ids are left out, so they never count
            // as mapped.
            var mapped = controllers.Where(c => c.MappedDeviceInstance > 0).Select(c => c.MappedDeviceInstance).ToList();
            var uniqueIds = controllers.Where(c => !string.IsNullOrEmpty(c.UniqueId)).Select(c => c.UniqueId).ToList();
            lock (_lock)
            {
                // A discovered device is listed only if neither its instance number nor its unique
                // id is used by a project controller. For example, instance 12 is hidden when any
                // controller maps device instance 12.
                return _discoveredControllers.Values
                    .Where(d => !mapped.Contains(d.InstanceNumber) && !uniqueIds.Contains(d.UniqueId))
                    .Select(d => new ControllerViewModel { ControllerName = d.ControllerName, UniqueId = d.UniqueId, InstanceNumber = d.InstanceNumber, IsOnline = true })
                    .ToList();
            }
        }

        public void LoadData()
        {
            // Load runs even when the project has not changed, so stored data is read again, while
            // controllers of the same project keep their online state.
            Load();
            RefreshAll();
        }

        /// <summary>
        /// Every controller goes offline. The view models stay the same objects, which the lists
        /// keep and mark online as discovery answers.
        /// </summary>
        public void NetworkRefresh()
        {
            // Loads the network first if the project changed, so the view models marked offline
            // are the current ones.
            GetNetwork();
            foreach (ControllerViewModel viewModel in GetAllControllers())
            {
                viewModel.IsOnline = false;
            }

            RefreshAll();
        }

        /// <summary>
        /// Copies the stored state of the controller into its view models, which stay the same
        /// objects.
        /// </summary>
        public void ReloadControllerData(int controllerId)
        {
            ControllerCoreModel controller;
            lock (_lock)
            {
                // The service read is made under _lock, as UnmapController's call is, so the two
                // do not overlap.
                controller = _controllerService.GetById(controllerId);
            }

            if (controller == null)
            {
                return;
            }

            ControllerViewModel stored = ControllerViewModel.From(controller);
            // Every distinct view model with this controller id is updated in place.
            foreach (ControllerViewModel viewModel in GetAllControllers().Where(c => c.ControllerId == controllerId))
            {
                viewModel.ControllerName = stored.ControllerName;
                viewModel.UniqueId = stored.UniqueId;
                viewModel.InstanceNumber = stored.InstanceNumber;
                viewModel.MappedDeviceInstance = stored.MappedDeviceInstance;
                viewModel.PointCheckoutPercentage = stored.PointCheckoutPercentage;
                viewModel.WiringCheckoutPercentage = stored.WiringCheckoutPercentage;
                viewModel.FunctionalChekoutPercentage = stored.FunctionalChekoutPercentage;
                // IsOnline is not copied, so the controller keeps its online state.
                viewModel.InstallationStatus = stored.InstallationStatus;
            }
        }

        public OperationResult Reconnect(uint ipAddress, uint subnetMask, ushort bacnetPort)
        {
            return _controllerSummaryCoordinator.Reconnect(ipAddress, subnetMask, bacnetPort);
        }

        public void Discover()
        {
            _controllerSummaryCoordinator.Discover();
        }

        public void DiscoverRange(uint minInstance, uint maxInstance)
        {
            _controllerSummaryCoordinator.DiscoverRange(minInstance, maxInstance);
        }

        public void DiscoverId(uint instance)
        {
            // A single instance is sent as a range whose two ends are equal.
            _controllerSummaryCoordinator.DiscoverRange(instance, instance);
        }

        public void ResetRangeOnlineStatus(uint minInstance, uint maxInstance)
        {
            // Both bounds are inclusive: 100..200 also clears instances 100 and 200. No refresh is
            // sent to subscribers.
            foreach (ControllerViewModel viewModel in GetAllControllers().Where(c => c.InstanceNumber >= minInstance && c.InstanceNumber <= maxInstance))
            {
                viewModel.IsOnline = false;
            }
        }

        public void UnmapController(int controllerId, bool resetUniqueId)
        {
            lock (_lock)
            {
                _controllerService.UnmapController(controllerId, resetUniqueId);
            }

            // Copies the changed state into the shared view models. This method does not refresh
            // the subscribers.
            ReloadControllerData(controllerId);
        }

        private List<ChannelDataWithListOfUnitaryControllersViewModel> GetNetwork()
        {
            lock (_lock)
            {
                // Reloads on first use, or when the open project id differs from the one loaded.
                if (_network == null || _loadedProjectId != _openProjectManager.GetOpenProjectId())
                {
                    Load();
                }

                return _network;
            }
        }

        /// <summary>
        /// Reads the open project's plant controllers with their channels and unitary controllers.
        /// A controller of the same project keeps its online state.
        /// </summary>
        private void Load()
        {
            lock (_lock)
            {
                int projectId = _openProjectManager.GetOpenProjectId();
                // Plant controllers are those whose PlantControllerId is 0 or less, with the HMI
                // controller type excluded.
                List<int> plantControllerIds = _controllerService
                    .GetFiltered(new ControllerSearchParameters { ProjectId = projectId, ExcludeControllerType = ControllerTypeMapperHelper.CP_HMI })
                    .Where(controller => controller.PlantControllerId <= 0)
                    .Select(controller => controller.Id)
                    .ToList();
                // With no plant controllers the coordinator is not called, and the network is
                // empty.
                List<ChannelDataWithListOfUnitaryControllersViewModel> network = plantControllerIds.Count == 0
                    ? new List<ChannelDataWithListOfUnitaryControllersViewModel>()
                    : ChannelDataWithListOfUnitaryControllersViewModel.From(_controllerSummaryCoordinator.GetNetworkViewData(projectId, null, plantControllerIds));

                // Online ids are collected from the old network before it is replaced. A different
                // project starts with every controller offline.
                HashSet<int> online = _loadedProjectId != projectId
                    ? new HashSet<int>()
                    : new HashSet<int>(GetAllControllers().Where(c => c.IsOnline).Select(c => c.ControllerId));
                _network = network;
                _loadedProjectId = projectId;
                // Online state is carried over by controller id, because the loaded view models
                // are new objects.
                foreach (ControllerViewModel viewModel in GetAllControllers())
                {
                    viewModel.IsOnline = online.Contains(viewModel.ControllerId);
                }

                Logger.Debug(LogTag, () => "Network of project " + projectId + " read: " + network.Count + " channels");
            }
        }

        /// <summary>
        /// Plant controllers of the chosen subnets and plant controllers; then, for a search text,
        /// the channels whose plant controller matches it whole, and of the others the unitary
        /// controllers that match it (name, instance number or unique id, ignoring case).
        /// </summary>
        private static List<ChannelDataWithListOfUnitaryControllersViewModel> ApplyFilter(List<ChannelDataWithListOfUnitaryControllersViewModel> network, MultiselectNetworkFilter filter)
        {
            IEnumerable<ChannelDataWithListOfUnitaryControllersViewModel> channels = network;
            // A null or empty id list does not filter. When both lists are set, a channel must
            // match both.
            if (filter.SubnetIds != null && filter.SubnetIds.Count > 0)
            {
                channels = channels.Where(channel => filter.SubnetIds.Contains(channel.PlantControllerViewModel.SubnetId));
            }

            if (filter.PlantControllerIds != null && filter.PlantControllerIds.Count > 0)
            {
                channels = channels.Where(channel => filter.PlantControllerIds.Contains(channel.PlantControllerViewModel.ControllerId));
            }

            if (string.IsNullOrEmpty(filter.SearchString))
            {
                return channels.ToList();
            }

            // The search text is lowered once, and Matches lowers names and unique ids the same
            // way, so "ahu" finds "AHU-1".
            string search = filter.SearchString.ToLowerInvariant();
            var result = new List<ChannelDataWithListOfUnitaryControllersViewModel>();
            foreach (ChannelDataWithListOfUnitaryControllersViewModel channel in channels)
            {
                // A matching plant controller keeps its whole unitary list, as the same list
                // object. Otherwise only the matching unitary controllers stay.
                List<ControllerViewModel> controllers = Matches(channel.PlantControllerViewModel, search)
                    ? channel.UnitaryControllerList
                    : channel.UnitaryControllerList.Where(controller => Matches(controller, search)).ToList();
                // A channel is dropped only when neither its plant controller nor any of its
                // unitary controllers matches.
                if (controllers.Count > 0 || Matches(channel.PlantControllerViewModel, search))
                {
                    // A new channel object is built, so filtering leaves the cached lists
                    // unchanged. The controller view models inside it are still the shared ones.
                    result.Add(new ChannelDataWithListOfUnitaryControllersViewModel
                    {
                        ChannelCoreModel = channel.ChannelCoreModel,
                        PlantControllerViewModel = channel.PlantControllerViewModel,
                        UnitaryControllerList = controllers,
                        ChannelIsChecked = channel.ChannelIsChecked,
                        ChannelTopIsChecked = channel.ChannelTopIsChecked
                    });
                }
            }

            return result;
        }

        private static bool Matches(ControllerViewModel controller, string search)
        {
            // The instance number is matched as decimal text, so the search "12" matches instance
            // 3120.
            return TypeCast.ToString(controller.ControllerName).ToLowerInvariant().Contains(search)
                || controller.InstanceNumber.ToString().Contains(search)
                || TypeCast.ToString(controller.UniqueId).ToLowerInvariant().Contains(search);
        }

        private IEnumerable<ControllerViewModel> GetAllControllers()
        {
            List<ChannelDataWithListOfUnitaryControllersViewModel> network;
            lock (_lock)
            {
                // This does not trigger a load, so before the first load it yields no controllers.
                network = _network ?? new List<ChannelDataWithListOfUnitaryControllersViewModel>();
            }

            // Plant controllers come first, then unitary ones. Distinct removes repeats, and
            // ToList takes a snapshot that callers can iterate outside the lock.
            return network.Select(channel => channel.PlantControllerViewModel)
                .Concat(network.SelectMany(channel => channel.UnitaryControllerList))
                .Distinct()
                .ToList();
        }

        private void RefreshAll()
        {
            List<EventHandler> handlers;
            lock (_lock)
            {
                // Subscribers without a refresh handler are skipped.
                handlers = _subscribers.Values.Select(subscriber => subscriber.RefreshUi).Where(handler => handler != null).ToList();
            }

            handlers.ForEach(handler => handler(this, EventArgs.Empty));
        }

        private void OnIamResponseReceived(object sender, EventArgs<int> e)
        {
            List<EventHandler<EventArgs<int>>> handlers;
            lock (_lock)
            {
                handlers = _subscribers.Values.Select(subscriber => subscriber.OnlineStatus).Where(handler => handler != null).ToList();
            }

            handlers.ForEach(handler => handler(this, e));
            // The subscribers mark the controller online, then their lists are drawn again.
            RefreshAll();
        }

        /// <summary>
        /// Per-subscriber state. Its properties are set and read only under _lock.
        /// </summary>
        private class Subscriber
        {
            public MultiselectNetworkFilter Filter { get; set; } = new MultiselectNetworkFilter();

            public EventHandler RefreshUi { get; set; }

            public EventHandler<EventArgs<int>> OnlineStatus { get; set; }
        }
    }
}
