/*
 * Declares discovery of BACnet controllers either within a range of instance numbers or across the
 * whole network, with events for I-Am responses (int payload) and for properties that are read.
 */
using System;
using System.Collections.Generic;
using Honeywell.CPOpen.Tool.BacnetCommunicationFramework.Interfaces.BacnetObjects;
using Honeywell.CpOpen.Tool.ICS.Core.BacnetHandler;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;

namespace Honeywell.CPOpen.Tool.ICS.Core.Interfaces
{
    /// <summary>
    /// Discovers controllers on the BACnet network and reads their identifying properties.
    /// </summary>
    public interface IDeviceDiscoveryBacnetHandler
    {
        event EventHandler<EventArgs<int>> IamResponseReceived;
        event EventHandler<DevicePropertyChangedEventArgs> DevicePropertyReceived;
        void DiscoverRange(uint minControllerInstanceNumber, uint maxControllerInstanceNumber);
        List<int> DiscoverAll();
        bool IgnoreController(int instanceID);
        /// <summary>
        /// This returns void, so the values that are read come back through DevicePropertyReceived.
        /// </summary>
        void ReadDeviceProperties(int instanceId, List<BacnetPropertyType> properties);
        void Clear();
        List<DiscoveredController> GetDiscoveredData();
    }
}
