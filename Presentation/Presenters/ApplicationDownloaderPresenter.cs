/*
 * Prepares an application download by choosing a device instance for the controller, reading the
 * device's model name and firmware revision over BACnet within ten seconds, and checking that pair
 * with the configuration file details provider. PrepareDownloadAsync reaches the device only
 * through the request sender, and ReadModelAndFirmwareAsync turns the sender's callback into an
 * awaitable result. When the device does not answer, the dialog builder is shown before the result
 * returns; an unsupported model or firmware only fills FailureReason. Downloading, unique id
 * lookup and resetting the mapped instance are passed straight to the download coordinator.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;
using Honeywell.CPOpen.Tool.BacnetCommunicationFramework.Interfaces;
using Honeywell.CPOpen.Tool.BacnetCommunicationFramework.Interfaces.Application;
using Honeywell.CPOpen.Tool.BacnetCommunicationFramework.Interfaces.BacnetObjects;
using Honeywell.CPOpen.Tool.BacnetCommunicationFramework.Interfaces.File;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Logger;
using Honeywell.CPOpen.Tool.ICS.Presentation.Interfaces;
using Honeywell.CPOpen.Tool.ICS.Presentation.Interfaces.UI;
using Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels;

namespace Honeywell.CPOpen.Tool.ICS.Presentation.Presenters
{
    public class ApplicationDownloaderPresenter : IApplicationDownloaderPresenter
    {
        private const string LogTag = "DownloadBinaries";

        /// <summary>
        /// How long the device has to answer the model and firmware read.
        /// </summary>
        private static readonly TimeSpan ReadTimeout = TimeSpan.FromSeconds(10);

        private readonly IApplicationDownloaderCoordinator _applicationDownloaderCoordinator;
        private readonly IAsynchronousBacnetRequestSender _requestSender;
        private readonly IControllerConfigurationFilesDetailsProvider _configurationFilesDetailsProvider;

        public ApplicationDownloaderPresenter(IApplicationDownloaderCoordinator applicationDownloaderCoordinator,
            IAsynchronousBacnetRequestSender requestSender,
            IControllerConfigurationFilesDetailsProvider configurationFilesDetailsProvider)
        {
            _applicationDownloaderCoordinator = applicationDownloaderCoordinator;
            _requestSender = requestSender;
            _configurationFilesDetailsProvider = configurationFilesDetailsProvider;
        }

        /// <summary>
        /// The device is the discovered controller with the same unique id, else the mapped
        /// device, else the controller's own instance while it is online.
        /// </summary>
        public async Task<PrepareDownloadResult> PrepareDownloadAsync(ControllerViewModel controllerViewModel, IApplicationDownloadSetupDialogBuilder dialogBuilder)
        {
            // Zero means no match. A null or empty unique id gives 0 without asking the
            // coordinator, and the fallback below uses 0 in the same way.
            int deviceInstance = GetControllerWithMatchingUniqueId(controllerViewModel.UniqueId);
            if (deviceInstance == 0)
            {
                // Example: with MappedDeviceInstance 0, IsOnline true and InstanceNumber 1200 the
                // result is 1200. An offline controller with nothing mapped stays at 0, so no
                // device is looked up and the method ends in the communication failure below.
                deviceInstance = controllerViewModel.MappedDeviceInstance != 0 ? controllerViewModel.MappedDeviceInstance
                    : controllerViewModel.IsOnline ? controllerViewModel.InstanceNumber : 0;
            }

            // A null device and a null answer both lead to the failure branch that follows.
            BacnetDevice device = deviceInstance == 0 ? null : _requestSender.GetDevice((uint)deviceInstance);
            ConcurrentDictionary<uint, BacnetProperty> answer = device == null ? null : await ReadModelAndFirmwareAsync(device);
            BacnetProperty modelName;
            BacnetProperty firmware;
            // A property that is missing or carries an error counts as no answer. A device that
            // returns only the model name therefore ends as CommunicationFailed, not Failed. The
            // short-circuit order guarantees that modelName and firmware are assigned whenever
            // this branch is skipped.
            if (answer == null
                || !answer.TryGetValue((uint)BacnetPropertyType.ModelName, out modelName) || modelName.IsError
                || !answer.TryGetValue((uint)BacnetPropertyType.FirmwareRevision, out firmware) || firmware.IsError)
            {
                Logger.Error(LogTag, () => "No answer from device " + deviceInstance + " of " + controllerViewModel.ControllerName);
                dialogBuilder.ShowCommunicationFailure(controllerViewModel.ControllerName);
                return new PrepareDownloadResult { Status = PrepareDownloadResultStatus.CommunicationFailed };
            }

            // The raw Value of both properties decides support. A rejection returns Failed with a
            // reason and shows no dialog, unlike the communication case.
            if (!_configurationFilesDetailsProvider.IsControllerSupported(modelName.Value, firmware.Value))
            {
                return new PrepareDownloadResult
                {
                    Status = PrepareDownloadResultStatus.Failed,
                    FailureReason = "The application cannot be downloaded to a " + modelName.Value + " with firmware " + firmware.Value + "."
                };
            }

            return new PrepareDownloadResult { Status = PrepareDownloadResultStatus.Successful };
        }

        public void Download(int deviceInstance, string binaryFilesPath, string password, Action<FileProgressData> progress, Action<FileDownloadResult> status)
        {
            // The progress and status callbacks go to the coordinator as given, so they run
            // wherever the coordinator invokes them.
            _applicationDownloaderCoordinator.Download(deviceInstance, binaryFilesPath, password, progress, status);
        }

        public int GetControllerWithMatchingUniqueId(string uniqueId)
        {
            return string.IsNullOrEmpty(uniqueId) ? 0 : _applicationDownloaderCoordinator.GetControllerWithMatchingUniqueId(uniqueId);
        }

        public void ResetMappedDeviceInstance(int controllerId)
        {
            _applicationDownloaderCoordinator.ResetMappedDeviceInstance(controllerId);
        }

        /// <summary>
        /// The answers by property id, or null when the device does not answer both in time.
        /// </summary>
        private async Task<ConcurrentDictionary<uint, BacnetProperty>> ReadModelAndFirmwareAsync(BacnetDevice device)
        {
            // Both properties are asked for in one read request to the device object.
            var propertyIds = new[] { (uint)BacnetPropertyType.ModelName, (uint)BacnetPropertyType.FirmwareRevision };
            // The callback can run more than once. Answers are merged by property id, and a later
            // answer for the same id replaces the earlier one.
            var answer = new ConcurrentDictionary<uint, BacnetProperty>();
            var completion = new TaskCompletionSource<bool>();
            _requestSender.SendReadPropertyRequest(new BacnetReadWriteRequest
            {
                DeviceToSendRequest = device,
                RequestedPropertiesToRead = propertyIds.Select(id => new BacnetProperty
                {
                    PropertyId = id,
                    ParentBacnetObjectType = BacnetObjectType.Device,
                    ParentObjectInstanceId = device.InstanceId
                }).ToList(),
                Callback = data =>
                {
                    foreach (BacnetProperty property in data.BacnetProperties)
                    {
                        answer[property.PropertyId] = property;
                    }

                    // Completion needs both ids present, whether they came in one callback or
                    // several. Properties that carry an error still count as present and are
                    // judged by the caller.
                    if (propertyIds.All(answer.ContainsKey))
                    {
                        // TrySetResult is used because callbacks that arrive after completion
                        // would make SetResult throw.
                        completion.TrySetResult(true);
                    }
                }
            });

            // Whichever task finishes first decides. If the ten-second delay ends before both
            // properties arrive, null is returned. The request itself is not cancelled, so a late
            // callback still writes into this dictionary, which is no longer read.
            return await Task.WhenAny(completion.Task, Task.Delay(ReadTimeout)) == completion.Task ? answer : null;
        }
    }
}
