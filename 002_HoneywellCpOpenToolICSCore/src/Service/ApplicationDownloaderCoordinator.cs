/*
 * Fronts three actions for loading applications onto controllers: a download passed through to the
 * BACnet handler with its callbacks, a lookup of a discovered controller's instance by unique id,
 * and clearing of a controller's stored device mapping. The class keeps no state beyond the three
 * injected collaborators, so the methods can be called in any order.
 */
using System;
using Honeywell.CPOpen.Tool.BacnetCommunicationFramework.Interfaces.Application;
using Honeywell.CPOpen.Tool.BacnetCommunicationFramework.Interfaces.File;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
using System.Linq;

namespace Honeywell.CPOpen.Tool.ICS.Core.Service
{
    using CPOpen.Tool.ICS.Core.BacnetHandler;
    using CpOpen.Tool.ICS.Core.BacnetHandler;

    public class ApplicationDownloaderCoordinator : IApplicationDownloaderCoordinator
    {
        private readonly IApplicationDownloaderBacnetHandler _applicationDownloaderBacnetHandler;
        private readonly IDeviceDiscoveryBacnetHandler _deviceDiscoveryBacnetHandler;
        private readonly IControllerService _controllerService;

        public ApplicationDownloaderCoordinator(IApplicationDownloaderBacnetHandler applicationDownloaderBacnetHandler, IDeviceDiscoveryBacnetHandler deviceDiscoveryBacnetHandler,
            IControllerService controllerService)
        {
            _applicationDownloaderBacnetHandler = applicationDownloaderBacnetHandler;
            _deviceDiscoveryBacnetHandler = deviceDiscoveryBacnetHandler;
            _controllerService = controllerService;
        }

        public void Download(int deviceInstanceId, string applicationBinariesPath, string password,
                             Action<FileProgressData> applicationDownloadProgressCallback,
                             Action<FileDownloadResult> applicationDownloadStatusCallback)
        {
            // Every argument is forwarded unchanged; progress and the final result reach the
            // caller only through the two callbacks, since nothing is returned.
            _applicationDownloaderBacnetHandler.Download(deviceInstanceId, applicationBinariesPath, password, applicationDownloadProgressCallback, applicationDownloadStatusCallback);
        }

        public int GetControllerWithMatchingUniqueId(string uniqueId)
        {
            // Searches the handler's current discovery results with ordinal, case-sensitive string
            // equality; if several entries share the Uid, the first one wins.
            DiscoveredController discoveredController = _deviceDiscoveryBacnetHandler.GetDiscoveredData().FirstOrDefault(x => x.Uid == uniqueId);
            if (discoveredController == null)
            {
                // 0 signals that no discovered controller matched.
                return 0;
            }

            return discoveredController.InstanceId;
        }

        public void ResetMappedDeviceInstance(int controllerId)
        {
            // Passes an empty unique id and instance 0, the same 0 that
            // GetControllerWithMatchingUniqueId uses to mean no device.
            this._controllerService.MapOrUpdateControllerWithBarCodeScannedUniqueID(controllerId, string.Empty, 0);
        }
    }
}
