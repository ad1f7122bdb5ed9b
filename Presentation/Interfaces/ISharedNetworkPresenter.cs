using System;
using System.Collections.Generic;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Honeywell.CPOpen.Tool.ICS.Presentation.Presenters.Filters;
using Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels;

namespace Honeywell.CPOpen.Tool.ICS.Presentation.Interfaces
{
    /// <summary>
    /// The controllers of the open project, per channel, shared by every screen that lists them,
    /// and BACnet discovery of them. Each screen registers as a subscriber with its own filter and
    /// handlers; the controller view models are the same objects for all subscribers.
    /// </summary>
    public interface ISharedNetworkPresenter
    {
        Guid Register();

        bool IsSubscriberExist(Guid subscriberId);

        void Unregister(Guid subscriberId);

        /// <summary>
        /// Drops the subscriber's handlers; it stays registered.
        /// </summary>
        void ResetEventHandler(Guid subscriberId);

        /// <summary>
        /// refreshUi is raised when the subscriber's data changed; onlineStatus with the device
        /// instance of each controller that answers discovery.
        /// </summary>
        void SetEventHanders(Guid subscriberId, EventHandler refreshUi, EventHandler<EventArgs<int>> onlineStatus);

        /// <summary>
        /// The subscriber's channels after its filter.
        /// </summary>
        List<ChannelDataWithListOfUnitaryControllersViewModel> GetData(Guid subscriberId);

        void SetFilter(MultiselectNetworkFilter filter, Guid subscriberId);

        /// <summary>
        /// The plant controllers of a subnet.
        /// </summary>
        List<ControllerViewModel> GetPlantControllers(int subnetId);

        List<ControllerViewModel> GetUnmappedOnlineControllers();

        /// <summary>
        /// Reads the open project's controllers again.
        /// </summary>
        void LoadData();

        /// <summary>
        /// Reads the controllers again with every controller offline, as before a new discovery.
        /// </summary>
        void NetworkRefresh();

        void ReloadControllerData(int controllerId);

        OperationResult Reconnect(uint ipAddress, uint subnetMask, ushort bacnetPort);

        void Discover();

        void DiscoverRange(uint minInstance, uint maxInstance);

        void DiscoverId(uint instance);

        void ResetRangeOnlineStatus(uint minInstance, uint maxInstance);

        void UnmapController(int controllerId, bool resetUniqueId);
    }
}
