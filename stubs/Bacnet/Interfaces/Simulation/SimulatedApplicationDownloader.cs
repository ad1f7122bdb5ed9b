// Stands in for the BACnet communication framework's application downloader: it sends the files of
// an application folder that the controller's model and firmware accept, segment by segment, to a
// simulated controller, publishing the progress of each file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Honeywell.CPOpen.Tool.BacnetCommunicationFramework.Interfaces;
using Honeywell.CPOpen.Tool.BacnetCommunicationFramework.Interfaces.Application;
using Honeywell.CPOpen.Tool.BacnetCommunicationFramework.Interfaces.BacnetObjects;
using Honeywell.CPOpen.Tool.BacnetCommunicationFramework.Interfaces.File;

namespace Honeywell.CPOpen.Tool.BacnetCommunicationFramework.Simulation
{
    public class SimulatedApplicationDownloader : IBacnetApplicationDownloader
    {
        private const int SegmentSize = 1024;

        /// <summary>
        /// Time to send one segment of a file.
        /// </summary>
        private static readonly TimeSpan SegmentDelay = TimeSpan.FromMilliseconds(10);

        private const string OperationalStatus = "0", DownloadInProgressStatus = "3";

        private const string NotRespondingMessage = "Unable to communicate to the device. Please check if device is online";

        private readonly SimulatedBacnetNetwork _network;

        private readonly IApplicationDownloadProgressEventBroker _progressEventBroker;

        private readonly IControllerConfigurationFilesDetailsProvider _configurationFilesDetailsProvider;

        public SimulatedApplicationDownloader(
            SimulatedBacnetNetwork network,
            IApplicationDownloadProgressEventBroker progressEventBroker,
            IControllerConfigurationFilesDetailsProvider configurationFilesDetailsProvider)
        {
            this._network = network;
            this._progressEventBroker = progressEventBroker;
            this._configurationFilesDetailsProvider = configurationFilesDetailsProvider;
        }

        /// <summary>
        /// Returns at once; the download runs on its own task and ends with one call of onComplete.
        /// </summary>
        public void DownloadBinaries(string applicationBinariesPath, uint deviceInstance, Action<FileDownloadResult> onComplete, string password)
        {
            Task.Run(() => onComplete(this.Download(applicationBinariesPath, deviceInstance)));
        }

        /// <summary>
        /// Reads the controller's model and firmware revision, picks the files whose extension is one
        /// of the file types they accept, and sends them while the controller shows a download in
        /// progress; the controller is operational again once all are sent.
        /// </summary>
        private FileDownloadResult Download(string applicationBinariesPath, uint deviceInstance)
        {
            var status = new BacnetProperty
            {
                PropertyId = (uint)BacnetPropertyType.SystemStatus,
                ParentBacnetObjectType = BacnetObjectType.Device,
                ParentObjectInstanceId = deviceInstance
            };
            var fileType = string.Empty;
            try
            {
                string modelName = null, firmwareRevision = null;
                if (!this._network.TryUseDevice(deviceInstance, x =>
                    {
                        modelName = x.GetDeviceProperty(BacnetPropertyType.ModelName);
                        firmwareRevision = x.GetDeviceProperty(BacnetPropertyType.FirmwareRevision);
                    }, status))
                {
                    return Failure(deviceInstance, fileType, status, NotRespondingMessage);
                }

                if (modelName == null || firmwareRevision == null || !this._configurationFilesDetailsProvider.IsControllerSupported(modelName, firmwareRevision))
                {
                    return Failure(deviceInstance, fileType, status, "The controller " + modelName + " " + firmwareRevision + " is not supported for application download");
                }

                var fileTypes = this._configurationFilesDetailsProvider.Get(modelName, firmwareRevision).Select(x => x.FileType)
                    .Concat(this._configurationFilesDetailsProvider.GetFirmwareFile(modelName, firmwareRevision).Select(x => x.FileType))
                    .ToList();
                var files = Directory.Exists(applicationBinariesPath)
                    ? Directory.GetFiles(applicationBinariesPath).Where(x => fileTypes.Contains(GetFileType(x), StringComparer.OrdinalIgnoreCase)).OrderBy(x => x).ToList()
                    : new List<string>();
                if (files.Count == 0)
                {
                    return Failure(deviceInstance, fileType, status, "No application file for " + modelName + " was found in " + applicationBinariesPath);
                }

                this._network.TryUseDevice(deviceInstance, x => x.SetDeviceProperty(BacnetPropertyType.SystemStatus, DownloadInProgressStatus), null);
                foreach (var file in files)
                {
                    fileType = GetFileType(file);
                    var length = new FileInfo(file).Length;
                    long sent = 0;
                    this.PublishProgress(fileType, 0, deviceInstance);
                    do
                    {
                        Thread.Sleep(SegmentDelay);
                        if (!this._network.TryUseDevice(deviceInstance, x => { }, status))
                        {
                            return Failure(deviceInstance, fileType, status, NotRespondingMessage);
                        }

                        sent = Math.Min(length, sent + SegmentSize);
                        this.PublishProgress(fileType, length == 0 ? 100 : 100.0 * sent / length, deviceInstance);
                    }
                    while (sent < length);
                }

                this._network.TryUseDevice(deviceInstance, x =>
                {
                    x.SetDeviceProperty(BacnetPropertyType.SystemStatus, OperationalStatus);
                    x.Read(status);
                }, status);
                return new FileDownloadResult
                {
                    DeviceInstance = deviceInstance,
                    FileType = fileType,
                    IsDownloadComplete = true,
                    BacnetProperty = status
                };
            }
            catch (Exception ex)
            {
                return Failure(deviceInstance, fileType, status, ex.Message);
            }
        }

        private void PublishProgress(string fileType, double percentage, uint deviceInstance)
        {
            this._progressEventBroker.Publish(new FileProgressData
            {
                FileType = fileType,
                PercentageDownloaded = percentage,
                PercentageDownloadedRoundOff = (int)Math.Round(percentage),
                DeviceInstance = deviceInstance
            });
        }

        private static string GetFileType(string file)
        {
            return Path.GetExtension(file).TrimStart('.');
        }

        private static FileDownloadResult Failure(uint deviceInstance, string fileType, BacnetProperty status, string reason)
        {
            return new FileDownloadResult
            {
                DeviceInstance = deviceInstance,
                FileType = fileType,
                IsDownloadComplete = false,
                ReasonForFailure = reason,
                BacnetProperty = status
            };
        }
    }
}
