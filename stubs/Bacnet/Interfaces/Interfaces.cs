// Stands in for the BACnet communication framework's root interfaces: the request sender, the
// communication initializer and the request/response types Core's BACnet handlers exchange with it.
using System;
using System.Collections.Generic;
using Honeywell.CPOpen.Tool.BacnetCommunicationFramework.Interfaces.BacnetObjects;
using Honeywell.CPOpen.Tool.BacnetCommunicationFramework.Interfaces.ObjectCreate;

namespace Honeywell.CPOpen.Tool.BacnetCommunicationFramework.Interfaces
{
    /// <summary>
    /// Sends discovery, read and write requests; every answer arrives later through the callback
    /// given with the request.
    /// </summary>
    public interface IAsynchronousBacnetRequestSender
    {
        void DiscoverDevicesAsync(DiscoveryRequest discoveryRequest, Action<DeviceDiscoveryResponse> onDeviceDiscovered);

        /// <summary>
        /// Returns the device to address requests to, or null when the device is not known.
        /// </summary>
        BacnetDevice GetDevice(uint deviceInstance);

        /// <summary>
        /// Returns the ids of the requests sent; each id gets one callback.
        /// </summary>
        List<int> SendReadPropertyRequest(BacnetReadWriteRequest request);

        List<int> SendWritePropertyRequest(BacnetReadWriteRequest request);

        void SetRpmFlagToTrueForKnownController(uint deviceInstance);

        void SetRpmFlagByReadingFromController(uint deviceInstance);

        /// <summary>
        /// Forgets the known devices and drops the requests not yet answered.
        /// </summary>
        void ResetCommunication();
    }

    /// <summary>
    /// Opens and closes the BACnet/IP link.
    /// </summary>
    public interface IBacnetCommunicationInitializer
    {
        bool InitializeCommunication(uint ipAddress, uint subnetMask, ushort bacnetPort);

        void CloseCommunication();

        void ClearDevicesCache();
    }

    /// <summary>
    /// Platform part of the BACnet stack.
    /// </summary>
    public interface IBacnetStackWrapper
    {
    }

    /// <summary>
    /// Tells which configuration and firmware files a controller model and version accepts.
    /// </summary>
    public interface IControllerConfigurationFilesDetailsProvider
    {
        ConfigurationFilesDetails[] Get(string modelName, string version);

        FirmwareFileDetails[] GetFirmwareFile(string modelName, string version);

        bool IsControllerSupported(string modelName, string version);
    }

    /// <summary>
    /// A device known to the sender.
    /// </summary>
    public class BacnetDevice
    {
        public uint InstanceId { get; set; }
    }

    public class DiscoveryRequest
    {
        public bool DiscoverAllDevices { get; set; }

        public uint FromInstance { get; set; }

        public uint ToInstance { get; set; }
    }

    /// <summary>
    /// One I-Am answer to a discovery.
    /// </summary>
    public class DeviceDiscoveryResponse
    {
        public uint InstanceId { get; set; }
    }

    /// <summary>
    /// A read or write of properties on one device.
    /// </summary>
    public class BacnetReadWriteRequest
    {
        public BacnetDevice DeviceToSendRequest { get; set; }

        public IEnumerable<BacnetProperty> RequestedPropertiesToRead { get; set; }

        public IEnumerable<BacnetProperty> RequestedPropertiesToWrite { get; set; }

        public bool GetAllPropertiesFromController { get; set; }

        public Action<BacnetReadWriteRequestCallBackData> Callback { get; set; }
    }

    /// <summary>
    /// The answer to one request id: the requested properties with their values or errors.
    /// </summary>
    public class BacnetReadWriteRequestCallBackData
    {
        public int RequestId { get; set; }

        public BacnetDevice BacnetDevice { get; set; }

        public IEnumerable<BacnetProperty> BacnetProperties { get; set; }
    }
}
