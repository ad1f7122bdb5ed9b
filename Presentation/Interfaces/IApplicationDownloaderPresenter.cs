using System;
using System.Threading.Tasks;
using Honeywell.CPOpen.Tool.BacnetCommunicationFramework.Interfaces.Application;
using Honeywell.CPOpen.Tool.BacnetCommunicationFramework.Interfaces.File;
using Honeywell.CPOpen.Tool.ICS.Presentation.Interfaces.UI;
using Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels;

namespace Honeywell.CPOpen.Tool.ICS.Presentation.Interfaces
{
    /// <summary>
    /// Downloads the application files of a controller to the device.
    /// </summary>
    public interface IApplicationDownloaderPresenter
    {
        /// <summary>
        /// Reads the device's model and firmware and checks that it takes an application
        /// download. A device that cannot be reached gives CommunicationFailed, after the dialog
        /// builder has told the user.
        /// </summary>
        Task<PrepareDownloadResult> PrepareDownloadAsync(ControllerViewModel controllerViewModel, IApplicationDownloadSetupDialogBuilder dialogBuilder);

        void Download(int deviceInstance, string binaryFilesPath, string password, Action<FileProgressData> progress, Action<FileDownloadResult> status);

        /// <summary>
        /// Device instance of the discovered controller with that unique id; 0 when none.
        /// </summary>
        int GetControllerWithMatchingUniqueId(string uniqueId);

        void ResetMappedDeviceInstance(int controllerId);
    }
}
