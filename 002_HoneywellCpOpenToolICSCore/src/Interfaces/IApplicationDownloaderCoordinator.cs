/*
 * Declares the download of application binaries to a controller and the mapping between discovered
 * controllers and project controllers.
 */
using System;
using Honeywell.CPOpen.Tool.BacnetCommunicationFramework.Interfaces.Application;
using Honeywell.CPOpen.Tool.BacnetCommunicationFramework.Interfaces.File;

namespace Honeywell.CPOpen.Tool.ICS.Core.Interfaces
{
    /// <summary>
    /// Downloads applications to controllers and maps discovered controllers to project controllers.
    /// </summary>
    public interface IApplicationDownloaderCoordinator
    {
        /// <summary>
        /// Same arguments as the BACnet handler's Download; progress and the outcome come only
        /// through the two callbacks.
        /// </summary>
        void Download(int deviceInstanceId, string applicationBinariesPath, string password,
                      Action<FileProgressData> applicationDownloadProgressCallback,
                      Action<FileDownloadResult> applicationDownloadStatusCallback);
        /// <summary>
        /// Takes a unique id and returns a controller id as an int.
        /// </summary>
        int GetControllerWithMatchingUniqueId(string uniqueId);
        /// <summary>
        /// Takes the project controller's id and returns nothing.
        /// </summary>
        void ResetMappedDeviceInstance(int controllerId);
    }
}
