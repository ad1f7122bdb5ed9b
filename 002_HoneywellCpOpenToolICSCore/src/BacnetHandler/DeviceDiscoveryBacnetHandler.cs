namespace Honeywell.CpOpen.Tool.ICS.Core.BacnetHandler
{
    using Honeywell.CPOpen.Tool.BacnetCommunicationFramework.Interfaces;
    using Honeywell.CPOpen.Tool.BacnetCommunicationFramework.Interfaces.BacnetObjects;
    using Honeywell.CPOpen.Tool.ICS.Core;
    using Honeywell.CPOpen.Tool.ICS.Core.Interfaces;
    using Honeywell.CPOpen.Tool.ICS.Core.Model;
    using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Logger;
    using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Device discovery Bacnet handler.
    /// </summary>
    public class DeviceDiscoveryBacnetHandler : IDeviceDiscoveryBacnetHandler
    {
        private readonly IAsynchronousBacnetRequestSender _asynchronousBacnetRequestSender;

        /// <summary>
        /// Discovery responses go through this queue so that each one is handled off the callback
        /// thread that delivered it.
        /// </summary>
        private IQueuedProcessor<DeviceDiscoveryResponse> _deviceDiscoveryResponseQueueHandler;

        /// <summary>
        /// The _ discovered controller details
        /// </summary>
        internal ConcurrentDictionary<int, DiscoveredController> _discoveredControllerDetails;

        private IQueuedProcessor<BacnetReadWriteRequestCallBackData> _readResponseQueueHandler;

        /// <summary>
        /// Ids of read requests sent by this handler; responses whose id is not in this bag are
        /// ignored. The bag is never trimmed, so it grows with every read.
        /// </summary>
        internal ConcurrentBag<int> _requestIds = new ConcurrentBag<int>();

        /// <summary>
        /// The _i am response received
        /// </summary>
        public event EventHandler<EventArgs<int>> IamResponseReceived;

        /// <summary>
        /// Occurs when [device property received].
        /// </summary>
        public event EventHandler<DevicePropertyChangedEventArgs> DevicePropertyReceived;

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceDiscoveryBacnetHandler" /> class.
        /// </summary>
        /// <param name="asynchronousBacnetRequestSender">The asynchronous Bacnet request sender.</param>
        /// <param name="queuedProcessorfactory">Queued processor factory</param>
        public DeviceDiscoveryBacnetHandler(
                                             IAsynchronousBacnetRequestSender asynchronousBacnetRequestSender,
                                             IQueuedProcessorfactory queuedProcessorfactory)
        {
            this._asynchronousBacnetRequestSender = asynchronousBacnetRequestSender;
            // Each queue gets its action wired up here, before any request can be sent, so no
            // response is queued without a handler.
            this._deviceDiscoveryResponseQueueHandler = queuedProcessorfactory.Create<DeviceDiscoveryResponse>();
            this._deviceDiscoveryResponseQueueHandler.AddActionToPerform(this.DiscoverControllerAction);

            this._readResponseQueueHandler = queuedProcessorfactory.Create<BacnetReadWriteRequestCallBackData>();
            this._readResponseQueueHandler.AddActionToPerform(this.ReadPropertiesAction);

            this._discoveredControllerDetails = new ConcurrentDictionary<int, DiscoveredController>();
        }

        /// <summary>
        /// Delegate to execute Range discovery.
        /// </summary>
        /// <param name="minControllerInstanceNumber">Min instance ID to be discover in range discovery.</param>
        /// <param name="maxControllerInstanceNumber">Max instance ID to be discover in range discovery.</param>
        public void DiscoverRange(uint minControllerInstanceNumber, uint maxControllerInstanceNumber)
        {
            // Only controllers inside the requested range are forgotten, so controllers already
            // found outside it stay listed across range discoveries.
            foreach (var item in this._discoveredControllerDetails)
            {
                if (item.Key >= minControllerInstanceNumber && item.Key <= maxControllerInstanceNumber)
                {
                    DiscoveredController removedController;
                    // Removing entries while enumerating is allowed here because
                    // ConcurrentDictionary enumeration tolerates concurrent changes.
                    this._discoveredControllerDetails.TryRemove(item.Key, out removedController);
                }
            }

            // Pending discovery responses are dropped before the new request, so replies to an
            // earlier discovery are not counted in this one.
            this._deviceDiscoveryResponseQueueHandler.RemoveAll();
            var discoveryRequest = new DiscoveryRequest()
            {
                DiscoverAllDevices = false,
                FromInstance = minControllerInstanceNumber,
                ToInstance = maxControllerInstanceNumber
            };

            this._asynchronousBacnetRequestSender.DiscoverDevicesAsync(discoveryRequest, this.DeviceDiscoveredCallback);
        }

        /// <summary>
        /// Delegate to execute Discover all.
        /// </summary>
        public List<int> DiscoverAll()
        {
            // A full discovery empties all cached controllers and both queues before sending the
            // new request.
            this.Clear();
            this._deviceDiscoveryResponseQueueHandler.RemoveAll();

            var discoveryRequest = new DiscoveryRequest()
            {
                DiscoverAllDevices = true
            };

            this._asynchronousBacnetRequestSender.DiscoverDevicesAsync(discoveryRequest, this.DeviceDiscoveredCallback);

            // Always returns null; results arrive later through IamResponseReceived and
            // GetDiscoveredData.
            return null;
        }

        /// <summary>
        /// Ignores the controller.
        /// </summary>
        /// <param name="instanceId">The instance id.</param>
        /// <returns>A bool value indicating that the IgnoreController is successful or failed</returns>
        public bool IgnoreController(int instanceID)
        {
            DiscoveredController controller = null;
            // Returns false when the instance was not known or was already removed.
            return this._discoveredControllerDetails.TryRemove(instanceID, out controller);
        }

        /// <summary>
        /// Called when device is discovered.
        /// </summary>
        /// <param name="discoveryResponse">Discovery response from framework.</param>
        private void DeviceDiscoveredCallback(DeviceDiscoveryResponse discoveryResponse)
        {
            this._deviceDiscoveryResponseQueueHandler.AddDataItemtoQueue(discoveryResponse);
        }

        /// <summary>
        /// Processes the discovery response in background.
        /// </summary>
        /// <param name="bacnetResponseCallBackData">The bacnet response call back data.</param>
        private void DiscoverControllerAction(DeviceDiscoveryResponse bacnetResponseCallBackData)
        {
            // Processing runs as a background task, so responses may be handled concurrently and
            // out of order; the TryAdd below keeps this safe.
            BackgroundTaskExecutor.Execute(() =>
            {
                this.ProcessDiscoveryResponse(bacnetResponseCallBackData);
            });
        }

        /// <summary>
        /// Processes the discovery response.
        /// </summary>
        /// <param name="deviceDiscoveryResponse">The device discovery response.</param>
        private void ProcessDiscoveryResponse(DeviceDiscoveryResponse deviceDiscoveryResponse)
        {
            int instanceId = (int)deviceDiscoveryResponse.InstanceId;

            // Only the first response for an instance wins; repeats and concurrent duplicates
            // return here, so the event fires at most once per instance until the entry is
            // removed.
            if (!this._discoveredControllerDetails.TryAdd(instanceId, new DiscoveredController() { InstanceId = instanceId }))
            {
                // Attempted to add duplicate.
                // OR Failed to add device (because another thread succesfully added before this one.
                return;
            }

            if (this.IamResponseReceived != null)
            {
                this.IamResponseReceived(this, new EventArgs<int>(instanceId));
            }
        }

        /// <summary>
        /// Executes a request to read properties of the device.
        /// </summary>
        /// <param name="instanceId">device instance id.</param>
        /// <param name="properties">properties to read.</param>
        public void ReadDeviceProperties(int instanceId, List<BacnetPropertyType> properties)
        {
            var items = new BacnetReadWriteRequest()
            {
                DeviceToSendRequest = this._asynchronousBacnetRequestSender.GetDevice((uint)instanceId),
                RequestedPropertiesToRead = this.GetListOfPropertiesToRead(instanceId, properties),
                GetAllPropertiesFromController = true,
                Callback = this.ReadPropertiesCallBack
            };

            if (items.DeviceToSendRequest != null)
            {
                var requestIDs = this._asynchronousBacnetRequestSender.SendReadPropertyRequest(items);
                foreach (var requestID in requestIDs)
                {
                    this._requestIds.Add(requestID);
                }
            }
        }

        /// <summary>
        /// Performs action on the read response in background.
        /// </summary>
        /// <param name="bacnetResponseCallBackData">The bacnet response call back data.</param>
        private void ReadPropertiesAction(BacnetReadWriteRequestCallBackData bacnetResponseCallBackData)
        {
            BackgroundTaskExecutor.Execute(() =>
            {
                this.ProcessReadResponse(bacnetResponseCallBackData);
            });
        }

        /// <summary>
        /// Processes the read response.
        /// </summary>
        /// <param name="bacnetResponseCallBackData">The bacnet response call back data.</param>
        internal void ProcessReadResponse(BacnetReadWriteRequestCallBackData bacnetResponseCallBackData)
        {
            if (bacnetResponseCallBackData == null)
                return;

            // Drops responses to requests not made by this handler, such as reads issued elsewhere
            // through the same sender.
            if (!this._requestIds.Contains(bacnetResponseCallBackData.RequestId))
            {
                return;
            }

            if (bacnetResponseCallBackData.BacnetProperties == null)
                return;

            try
            {
                // Null property entries are filtered out, so the loop below only sees real
                // properties.
                var bacnetProperties = bacnetResponseCallBackData.BacnetProperties.Where(x => x != null).ToList();

                DiscoveredController controllerInformation;
                var instanceId = bacnetResponseCallBackData.BacnetDevice.InstanceId;

                // Responses for controllers removed by Clear, Ignore or a new range discovery are
                // dropped, so removed entries are not recreated.
                if (!this._discoveredControllerDetails.TryGetValue((int)instanceId, out controllerInformation))
                    return;

                bool isDeviceNameOrUIDUpdated = false;

                foreach (var property in bacnetProperties)
                {
                    if (property.IsError)
                        continue;

                    // The model name maps to a controller type, and the type also decides whether
                    // read-property-multiple can be used for this device.
                    if (property.PropertyId == (uint)BacnetPropertyType.ModelName)
                    {
                        // Read Model name to identify the controller.
                        var controllerType = ControllerTypeMapperHelper.GetDbControllerType(
                                                                       ControllerTypeMapperHelper.GetControllerType(property.Value));

                        if (ControllerTypeMapperHelper.IsRpmSupported(controllerType))
                        {
                            this._asynchronousBacnetRequestSender.SetRpmFlagToTrueForKnownController(instanceId);
                        }

                        // The entry in the map is updated in place, so listeners and
                        // GetDiscoveredData see the new type without a re-add.
                        controllerInformation.ControllerTypeId = (int)controllerType;

                        if (this.DevicePropertyReceived != null)
                        {
                            this.DevicePropertyReceived(this, new DevicePropertyChangedEventArgs(controllerInformation, BacnetPropertyType.ModelName));
                        }

                        // A model name raises its own event immediately, kept separate from the
                        // name and UID event below.
                        continue;
                    }

                    if (property.PropertyId == (uint)BacnetPropertyType.UniqueIdentifierProperty)
                    {
                        controllerInformation.Uid = property.Value;
                        isDeviceNameOrUIDUpdated = true;
                        continue;
                    }

                    if (property.PropertyId == (uint)BacnetPropertyType.ObjectName)
                    {
                        controllerInformation.ControllerName = property.Value;
                        isDeviceNameOrUIDUpdated = true;
                        continue;
                    }
                }

                // Name and UID changes are reported together as one event tagged
                // UniqueIdentifierProperty, even when only the name changed.
                if (isDeviceNameOrUIDUpdated && this.DevicePropertyReceived != null)
                {
                    this.DevicePropertyReceived(this, new DevicePropertyChangedEventArgs(controllerInformation, BacnetPropertyType.UniqueIdentifierProperty));
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged and swallowed, because an exception thrown on this
                // background task would otherwise go unobserved.
                Logger.Fatal("Exception", () => string.Format("Message: {0}\n Stacktrace: {1} at time {2}", ex.Message, ex.StackTrace, TimeProvider.GetCurrentTime()));
            }
        }

        /// <summary>
        /// Reads the properties call back.
        /// </summary>
        /// <param name="bacnetResponseCallBackData">The bacnet response call back data.</param>
        private void ReadPropertiesCallBack(BacnetReadWriteRequestCallBackData bacnetResponseCallBackData)
        {
            this._readResponseQueueHandler.AddDataItemtoQueue(bacnetResponseCallBackData);
        }

        /// <summary>
        /// Gets the list of properties to read.
        /// </summary>
        /// <param name="instanceId">The instance id.</param>
        /// <param name="bacnetProperties">The bacnet properties.</param>
        /// <returns>List of bacnet properties to read.</returns>
        private IEnumerable<BacnetProperty> GetListOfPropertiesToRead(int instanceId, List<BacnetPropertyType> bacnetProperties)
        {
            var items = new List<BacnetProperty>();

            // Every property is read from the device object of the same instance; an empty list
            // yields an empty request.
            foreach (var readProperty in bacnetProperties)
            {
                BacnetProperty bacnetProperty = new BacnetProperty()
                {
                    PropertyId = (uint)readProperty,
                    ParentBacnetObjectType = BacnetObjectType.TypeDevice,
                    ParentObjectInstanceId = (uint)instanceId
                };

                items.Add(bacnetProperty);
            }

            return items;
        }

        /// <summary>
        /// Clears cached data.
        /// </summary>
        public void Clear()
        {
            this._discoveredControllerDetails.Clear();
            this._readResponseQueueHandler.RemoveAll();
            this._deviceDiscoveryResponseQueueHandler.RemoveAll();
        }

        /// <summary>
        /// Gets the list of discovered controllers.
        /// </summary>
        /// <returns>The discovered controllers.</returns>
        public List<DiscoveredController> GetDiscoveredData()
        {
            // Returns a snapshot; later discovery changes do not alter the returned list, though
            // the controller objects in it are shared.
            return this._discoveredControllerDetails.Select(x => x.Value).ToList();
        }
    }
    /// <summary>
    /// Discovered controller information
    /// </summary>
    public class DiscoveredController
    {

        /// <summary>
        /// Gets or sets the instance id.
        /// </summary>
        /// <value>
        /// The instance id.
        /// </value>
        public int InstanceId { get; set; }

        /// <summary>
        /// Gets or sets the uid.
        /// </summary>
        /// <value>
        /// The uid.
        /// </value>
        public string Uid { get; set; }

        /// <summary>
        /// Gets or sets the name of the controller.
        /// </summary>
        /// <value>
        /// The name of the controller.
        /// </value>
        public string ControllerName { get; set; }

        /// <summary>
        /// Gets or sets the controller type identifier.
        /// </summary>
        /// <value>
        /// The controller type identifier.
        /// </value>
        public int ControllerTypeId { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="DiscoveredController"/> class.
        /// </summary>
        public DiscoveredController()
        {
            // Name and UID start empty rather than null, so consumers can show a controller before
            // its properties arrive.
            this.Uid = string.Empty;
            this.ControllerName = string.Empty;
        }
    }
}
