/*
 * Checks a device's status over BACnet before starting an application binary download, then relays
 * progress and completion back to the caller. The constructor subscribes to the progress broker
 * once. Download stores the caller's two callbacks in fields, so each call replaces the previous
 * ones, and any later progress or completion goes to the latest caller. When the status read fails
 * or reports value "2" or "3", a failure result is built locally and given to the status callback,
 * and the downloader is not called. Otherwise the downloader runs and reports back through
 * OnApplicationDownloadComplete.
 */
namespace Honeywell.CpOpen.Tool.ICS.Core.BacnetHandler
{
    using Honeywell.CPOpen.Tool.BacnetCommunicationFramework.Interfaces.Application;
    using Honeywell.CPOpen.Tool.BacnetCommunicationFramework.Interfaces.BacnetObjects;
    using Honeywell.CPOpen.Tool.BacnetCommunicationFramework.Interfaces.File;
    using Honeywell.CPOpen.Tool.BacnetCommunicationFramework.Interfaces.SynchronousApis;
    using Honeywell.CPOpen.Tool.ICS.Core.Interfaces;
    using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Logger;
    using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
    using System;

    /// <summary>
    /// class Application Download Bacnet Handler
    /// </summary>
    public class ApplicationDownloaderBacnetHandler : IApplicationDownloaderBacnetHandler
    {
        /// <summary>
        /// Used only to read the device status that decides whether a download may start.
        /// </summary>
        private ISynchronousBasicDeviceDetailsRetriever _synchronousBasicDeviceDetailsRetriever;

        /// <summary>
        /// Performs the actual transfer and calls back into OnApplicationDownloadComplete when it
        /// finishes.
        /// </summary>
        private IBacnetApplicationDownloader _applicationDownload;

        private IApplicationDownloadProgressEventBroker _applicationDownloadProgressEventBroker;

        /// <summary>
        /// Set by Download and read by FileProgresscallback. It stays null until the first Download
        /// call, so progress arriving before then is only logged.
        /// </summary>
        private Action<FileProgressData> _applicationDownloadProgressCallback;

        /// <summary>
        /// Set by Download and read by both completion paths: the local pre-check failures and the
        /// downloader's completion.
        /// </summary>
        private Action<FileDownloadResult> _applicationDownloadStatusCallback;

        /// <summary>
        /// Initializes a new instance of the <see cref="ApplicationDownloaderBacnetHandler" /> class.
        /// </summary>
        /// <param name="synchronousBasicDeviceDetailsRetriever">The synchronous basic device details.</param>
        /// <param name="applicationDownload">The application download.</param>
        /// <param name="applicationDownloadProgressEventBroker">The application download progress event broker.</param>
        public ApplicationDownloaderBacnetHandler(
                                                ISynchronousBasicDeviceDetailsRetriever synchronousBasicDeviceDetailsRetriever,
                                                IBacnetApplicationDownloader applicationDownload,
                                                IApplicationDownloadProgressEventBroker applicationDownloadProgressEventBroker)
        {
            this._synchronousBasicDeviceDetailsRetriever = synchronousBasicDeviceDetailsRetriever;
            this._applicationDownload = applicationDownload;
            this._applicationDownloadProgressEventBroker = applicationDownloadProgressEventBroker;
            // The subscription is made once for the handler's lifetime, so progress from every
            // download passes through FileProgresscallback whether or not a Download call is
            // active.
            this._applicationDownloadProgressEventBroker.Subscribe<FileProgressData>(this.FileProgresscallback);
        }

        /// <summary>
        /// Downloads the binaries.
        /// </summary>
        /// <param name="deviceInstanceId">The device instance id.</param>
        /// <param name="applicationBinariesPath">The app binaries path
        /// applicationBinariesPath.</param>
        /// <param name="password">The password.</param>
        /// <param name="applicationDownloadProgress">The callback function to call to get download progress.</param>
        /// <param name="applicationDownloadStatus">The callback function to call on completion of application download.</param>
        public void Download(
                               int deviceInstanceId,
                               string applicationBinariesPath,
                               string password,
                               Action<FileProgressData> applicationDownloadProgress,
                               Action<FileDownloadResult> applicationDownloadStatus)
        {
            // These are stored before the status check so the early-failure paths below can report
            // through the new status callback.
            this._applicationDownloadProgressCallback = applicationDownloadProgress;
            this._applicationDownloadStatusCallback = applicationDownloadStatus;

            BacnetProperty deviceStatus = this._synchronousBasicDeviceDetailsRetriever.GetDeviceStatus(deviceInstanceId.ToUInt());

            // A missing response and an error response are both treated as the device being
            // unreachable.
            if (deviceStatus == null
                || deviceStatus.IsError)
            {
                // The null-conditional operators are needed because deviceStatus may be null here,
                // in which case both codes log as empty text.
                Logger.Error("DownloadBinaries", () => "Download Binaries ERROR, Error code: " + deviceStatus?.ErrorCode + " Error class: " + deviceStatus?.ErrorClass);
                this.InvokeApplicationDownloadStatusCallback(deviceInstanceId, "Unable to communicate to the device. Please check if device is online");
                return;
            }
            else if ((deviceStatus.Value == "2") || (deviceStatus.Value == "3"))
            {
                // The status value is compared as a string. Any other value, including a
                // non-numeric one, falls through to the download.
                Logger.Error("DownloadBinaries", () => "Download Binaries ERROR, device status: " + deviceStatus.Value);
                this.InvokeApplicationDownloadStatusCallback(deviceInstanceId, "Unable to download the application to the device. Please check the device status");
                return; // Error to the user.
            }

            // The password is forwarded unchanged. Completion arrives asynchronously through
            // OnApplicationDownloadComplete, not as a return value.
            this._applicationDownload.DownloadBinaries(applicationBinariesPath, deviceInstanceId.ToUInt(), this.OnApplicationDownloadComplete, password);
        }

        /// <summary>
        /// Called when [application download complete].
        /// </summary>
        /// <param name="obj">The object.</param>
        private void OnApplicationDownloadComplete(FileDownloadResult obj)
        {
            // Only failures that carry a reason are logged. The result is forwarded to the caller
            // in every case, success or failure.
            if (!obj.IsDownloadComplete 
                && !string.IsNullOrEmpty(obj.ReasonForFailure))
            {
                Logger.Error("DownloadBinaries", () => "DDownload Binaries ERROR  (OnApplicationDownloadComplete), Reson  " + obj.ReasonForFailure);
            }

            if (this._applicationDownloadStatusCallback != null)
            {
                this._applicationDownloadStatusCallback(obj);
            }
        }

        /// <summary>
        /// Called when file download progress is reported.
        /// </summary>
        /// <param name="fileProgress">The file progress.</param>
        private void FileProgresscallback(FileProgressData fileProgress)
        {
            // Progress is logged before being forwarded, so it is recorded even when no caller
            // callback is set.
            Logger.Info("DownloadBinaries", () => "Application download In progress. File Type: " + fileProgress.FileType + " File Download:-  " + fileProgress.PercentageDownloaded + " (" +  fileProgress.DeviceInstance.ToString() + " )");

            if (this._applicationDownloadProgressCallback != null)
            {
                this._applicationDownloadProgressCallback(fileProgress);
            }
        }

        /// <summary>
        /// Invokes the application download status callback.
        /// </summary>
        /// <param name="deviceInstanceId">The device instance id.</param>
        /// <param name="message">The message.</param>
        private void InvokeApplicationDownloadStatusCallback(int deviceInstanceId, string message)
        {
            // Error class and code are both zero, so ErrorDetailsProvider.IsError would report no
            // error for this property. The failure is signalled only by IsDownloadComplete being
            // false and by ReasonForFailure.
            FileDownloadResult fileDownloadResult = new FileDownloadResult()
            {
                DeviceInstance = deviceInstanceId.ToUInt(),
                FileType = string.Empty,
                IsDownloadComplete = false,
                ReasonForFailure = message,
                BacnetProperty = new BacnetProperty() { ErrorClass = 0, ErrorCode = 0 }
            };

            // The caller may pass a null status callback. In that case the failure is only visible
            // in the log.
            if (this._applicationDownloadStatusCallback != null)
            {
                this._applicationDownloadStatusCallback(fileDownloadResult);
            }
        }
    }
}
