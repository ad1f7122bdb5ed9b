using System;
using System.Collections.Generic;
using System.Linq;
using Honeywell.CPOpen.Tool.BacnetCommunicationFramework.Interfaces.BacnetObjects;
using Honeywell.CPOpen.Tool.ICS.Core;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Logger;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Honeywell.CpOpen.Tool.ICS.Core.BacnetHandler;
using Honeywell.CpOpen.Tool.ICS.Core.Model;

namespace Honeywell.CpOpen.Tool.ICS.Core.Coordinator
{
    /// <summary>
    /// Defines the implementation for controller connect, discover and get device properties.
    /// </summary>
    public class ControllerSummaryCoordinator : IControllerSummaryCoordinator
    {
        private readonly IControllerService _controllerService;
        private readonly ISubnetService _subnetService;
        private readonly IChannelService _channelService;
        private readonly IDeviceDiscoveryBacnetHandler _discoveryHandler;
        private readonly IControllerSummaryBacnetHandler _controllerBacnetHandler;
        /// <summary>
        /// Type filter for discovery, set by DiscoverOnlineControllers; DbControllerType.None
        /// accepts every controller type.
        /// </summary>
        private DbControllerType _controllerToDiscover;
        private readonly IOpenProjectManager _openProjectManager;

        /// <summary>
        /// Event triggered when an IAm response is received for a BacNet Id.
        /// </summary>
        public event EventHandler<EventArgs<int>> IamResponseReceived;

        /// <summary>
        /// Event triggered when device properties are received.
        /// </summary>
        public event EventHandler<EventArgs<ControllerCoreModel>> DevicePropertyReceived;

        /// <summary>
        /// Initializes a new instance of the ControllerSummaryCoordinator class.
        /// </summary>
        /// <param name="controllerService">controller service instance.</param>
        /// <param name="subnetService">subnet service instance.</param>
        /// <param name="channelService">channel service instance.</param>
        /// <param name="discoveryHandler">device discovery bacnet handler instance.</param>
        /// <param name="controllerBacnetHandler">controller summary bacnet handler instance.</param>
        /// <param name="openProjectManager">open project manager instance.</param>
        public ControllerSummaryCoordinator(IControllerService controllerService,
                                            ISubnetService subnetService,
                                            IChannelService channelService,
                                            IDeviceDiscoveryBacnetHandler discoveryHandler,
                                            IControllerSummaryBacnetHandler controllerBacnetHandler,
                                            IOpenProjectManager openProjectManager)
        {
            _controllerService = controllerService;
            _subnetService = subnetService;
            _channelService = channelService;
            _discoveryHandler = discoveryHandler;
            _controllerBacnetHandler = controllerBacnetHandler;
            _openProjectManager = openProjectManager;
            // Discovery replies arrive as events: an IAm first, then property replies, which are
            // handled below in that order.
            _discoveryHandler.IamResponseReceived += OnIamResponseReceived;
            _discoveryHandler.DevicePropertyReceived += OnDevicePropertyReceived;
        }

        /// <summary>
        /// Discovers all the instances.
        /// </summary>
        public List<int> Discover()
        {
            return _discoveryHandler.DiscoverAll();
        }

        /// <summary>
        /// Discovers all instance numbers in range
        /// </summary>
        public void DiscoverRange(uint minInstanceId, uint maxInstanceId)
        {
            _discoveryHandler.DiscoverRange(minInstanceId, maxInstanceId);
        }

        /// <summary>
        /// Called when an IAm response is received from a device by instance id.
        /// </summary>
        /// <param name="sender">discovery handler object that initiated the event</param>
        /// <param name="e">event arguments containing the details of device that responded</param>
        internal void OnIamResponseReceived(object sender, EventArgs<int> e)
        {
            // With no subscriber, the property read is never started, so a discovered device only
            // goes further when something listens for IAm responses.
            if (IamResponseReceived != null)
            {
                var deviceInstanceId = e.Value;
                // The read runs on a background task, so the IAm event below is raised before any
                // device properties come back.
                ReadControllerProperties(deviceInstanceId);
                IamResponseReceived(this, new EventArgs<int>(deviceInstanceId));
            }
        }

        /// <summary>
        /// Called when device properties are received from a device.
        /// </summary>
        /// <param name="sender">discovery handler object that initiated the event</param>
        /// <param name="e">event arguments containing the details of device</param>
        internal void OnDevicePropertyReceived(object sender, DevicePropertyChangedEventArgs e)
        {
            // A property reply without a resolved controller is ignored.
            DiscoveredController discoveredController = e.Controller;
            if (discoveredController == null)
            {
                return;
            }
            // Controllers of another type are handed to IgnoreController so no further properties
            // are read for them.
            if(_controllerToDiscover != DbControllerType.None && _controllerToDiscover != (DbControllerType)discoveredController.ControllerTypeId)
            {
                _discoveryHandler.IgnoreController(discoveredController.InstanceId);
                return;
            }

            // Reads happen in two rounds: the model name reply, which yields the controller type
            // checked above, triggers the read of serial number and object name.
            if (e.Property == BacnetPropertyType.ModelName)
            {
                _discoveryHandler.ReadDeviceProperties(
                    discoveredController.InstanceId, new List<BacnetPropertyType>
                                                     {
                                                         BacnetPropertyType.SerialNumber,
                                                         BacnetPropertyType.ObjectName
                                                     });
            }
            else
            {
                // Any reply other than the model name is taken as the second round, and the
                // controller is raised to listeners then.
                if (DevicePropertyReceived != null)
                {
                    var controllerCoreModel = new ControllerCoreModel
                               {
                                   InstanceNumber = discoveredController.InstanceId,
                                   UniqueId = discoveredController.Uid,
                                   ControllerName = discoveredController.ControllerName,
                                   ControllerTypeId = discoveredController.ControllerTypeId
                               };
                    DevicePropertyReceived(this, new EventArgs<ControllerCoreModel>(controllerCoreModel));
                }
            }
        }

        /// <summary>
        /// Starts reading device properties from the device by instance id.
        /// </summary>
        /// <param name="instanceId">BacNet Id of the device to read the properties.</param>
        private void ReadControllerProperties(int instanceId)
        {
            // Runs off the calling thread because this is reached from the discovery event
            // handler.
            BackgroundTaskExecutor.Execute(
                () =>
                {
                    _discoveryHandler.ReadDeviceProperties(
                        instanceId, new List<BacnetPropertyType> {BacnetPropertyType.ModelName});
                });
        }

        /// <summary>
        /// Sets Read property multiple flag to the controller handler, based on controller type 
        /// </summary>
        /// <param name="controllerTypeId">controller</param>
        /// <param name="instanceId">controller instance Id</param>
        public void SetRpmFlag(int controllerTypeId, int instanceId)
        {
            // The handler decides from the controller type whether ReadPropertyMultiple is used
            // for this instance.
            _controllerBacnetHandler.SetReadPropertyMultipleFlag(controllerTypeId, instanceId);
        }

        /// <summary>
        /// gets the Network model
        /// for plant controller
        /// </summary>
        /// <param name="subnetIds">subnet ids to filter the plant controllers by</param>
        /// <returns>NetworkViewDataModel</returns>
        public NetworkCoreModel GetNetworkViewData(int projectId, List<int?> subnetIds, List<int> plantControllerIds)
        {

            Logger.Debug("NetworkView", () => $"ControllerSummaryCoordinator : GetNetworkViewData : Start {TimeProvider.GetCurrentTime()}");
            // First query: plant controllers in the given subnets and project, excluding CP_HMI
            // controllers.
            var controllerCoreModelList = _controllerService.GetFiltered(new ControllerSearchParameters()
            {
                SubnetIds = subnetIds,
                ExcludeControllerType = ControllerTypeMapperHelper.CP_HMI,
                ProjectId = projectId,
                ControllerIds = plantControllerIds
            }).ToList();

            // Channels are read for the same plant controller ids passed in, not for the filtered
            // list above.
            var channelCoreModellist = _channelService.GetChannelsByControllerIds(plantControllerIds).ToList();
            var networkmodel = new NetworkCoreModel();
            networkmodel.ListOfPlantControllerCoreModels = controllerCoreModelList;
            networkmodel.ListOfChannelCoreModels = channelCoreModellist;
           
            // Second query: controllers linked to those plant controllers within the project,
            // listed separately as unitary controllers.
            var unitaryControllers = _controllerService.GetFiltered(new ControllerSearchParameters()
            {
                PlantControllerIds = plantControllerIds,
                ProjectId = projectId
            }).ToList();
            networkmodel.ListOfUnitaryControllers = unitaryControllers;
            Logger.Debug("NetworkView", () => $"ControllerSummaryCoordinator : GetNetworkViewData : End {TimeProvider.GetCurrentTime()}");

            return networkmodel;
        }

        public void ClearDiscoveredControllersCache()
        {
            _controllerBacnetHandler.ClearDiscoveredControllersCache();
        } 

        public OperationResult Reconnect(uint ipaddress, uint subnetMask, ushort bacnetPortNumber) 
        {
            // Always disconnects first, which also clears the discovery handler's state, before
            // connecting with the new address, mask and port.
            Disconnect();
            // A failed connect is reported as an incomplete result with a message instead of an
            // exception.
            if (!Connect(ipaddress, subnetMask, bacnetPortNumber))
            {
                return new OperationResult
                {
                    IsCompleted = false,
                    ErrorMessages = new List<string>
                        {
                            "Please check if wifi is enabled."
                        }
                };
            }
            else
            {
                return new OperationResult
                {
                    IsCompleted = true,
                };
            }
        }

        public OperationResult DiscoverOnlineControllers(uint ipaddress, uint subnetMask, ushort bacnetPortNumber, DbControllerType controllerType)
        {
            // Every discovery run starts on a fresh connection.
            if (!Reconnect(ipaddress, subnetMask, bacnetPortNumber).IsCompleted)
            {
                return new OperationResult
                {
                    IsCompleted = false,
                    ErrorMessages = new List<string>
                        {
                            "Please check if wifi is enabled."
                        }
                };
            }
            // The type filter is set only after the connection succeeds and stays set for later
            // replies until the next call.
            _controllerToDiscover = controllerType;
            if (Discover() != null)
            {
                return new OperationResult
                        {
                            IsCompleted = false,
                            ErrorMessages = new List<string>
                                {
                                    "Operation failed.Try again later"
                                }
                        };
            }
            return new OperationResult
            {
                IsCompleted = true,
            };
        }

        public void Disconnect()
        {
            // The BACnet connection is closed before the discovery state is cleared.
            _controllerBacnetHandler.Disconnect();
            _discoveryHandler.Clear();
        }

        public bool Connect(uint ipaddress, uint subnetMask, ushort bacnetPortNumber)
        {
            return _controllerBacnetHandler.Connect(ipaddress, subnetMask, bacnetPortNumber);
        }
    }
}
