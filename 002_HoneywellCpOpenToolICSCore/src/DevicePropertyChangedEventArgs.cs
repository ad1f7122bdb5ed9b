/*
 * Event data pairing a discovered controller with the BACnet property that changed on it; the
 * constructor sets both public fields once and does not check them for null.
 */
using Honeywell.CpOpen.Tool.ICS.Core.BacnetHandler;
using Honeywell.CPOpen.Tool.BacnetCommunicationFramework.Interfaces.BacnetObjects;
using System;

namespace Honeywell.CPOpen.Tool.ICS.Core
{
    public class DevicePropertyChangedEventArgs : EventArgs
    {
        public DiscoveredController Controller;
        public BacnetPropertyType Property;

        public DevicePropertyChangedEventArgs(DiscoveredController controller, BacnetPropertyType property)
        {
            Controller = controller;
            Property = property;
        }
    }
}
