/*
 * Declares how application binaries are downloaded to a controller; progress and the final result
 * come through two callbacks rather than a return value.
 */
using System;
using Honeywell.CPOpen.Tool.BacnetCommunicationFramework.Interfaces.Application;
using Honeywell.CPOpen.Tool.BacnetCommunicationFramework.Interfaces.File;

namespace Honeywell.CPOpen.Tool.ICS.Core.Interfaces
{
    /// <summary>
    /// Downloads application binaries to a controller.
    /// </summary>
    public interface IApplicationDownloaderBacnetHandler
    {
        /// <summary>
        /// The device is named by its instance id; the path and password go with the request.
        /// </summary>
        void Download(int deviceInstanceId, string applicationBinariesPath, string password,
                      Action<FileProgressData> applicationDownloadProgress,
                      Action<FileDownloadResult> applicationDownloadStatus);
    }
}
