/*
 * Declares connecting to the BACnet network, discovering controllers and building the network view
 * of a project.
 */
using System;
using System.Collections.Generic;
using Honeywell.CpOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;

namespace Honeywell.CPOpen.Tool.ICS.Core.Interfaces
{
    /// <summary>
    /// Connects to the BACnet network, discovers controllers and builds the network view.
    /// </summary>
    public interface IControllerSummaryCoordinator
    {
        /// <summary>
        /// Carries an int for each answer received.
        /// </summary>
        event EventHandler<EventArgs<int>> IamResponseReceived;
        /// <summary>
        /// Delivers a controller model when device properties are received.
        /// </summary>
        event EventHandler<EventArgs<ControllerCoreModel>> DevicePropertyReceived;
        /// <summary>
        /// Returns a list of ints, while DiscoverRange below returns nothing.
        /// </summary>
        List<int> Discover();
        void DiscoverRange(uint minInstanceId, uint maxInstanceId);
        /// <summary>
        /// Builds the view for a project from nullable subnet ids and plant controller ids.
        /// </summary>
        NetworkCoreModel GetNetworkViewData(int projectId, List<int?> subnetIds, List<int> plantControllerIds);
        /// <summary>
        /// Takes the same address, mask and port as Connect but returns an OperationResult instead
        /// of a bool.
        /// </summary>
        OperationResult Reconnect(uint ipaddress, uint subnetMask, ushort bacnetPortNumber);
        bool Connect(uint ipaddress, uint subnetMask, ushort bacnetPortNumber);
    }
}
