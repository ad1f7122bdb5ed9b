// Stands in for the BACnet communication framework's application-download API: the downloader, its
// result, the progress broker, the per-file progress and the device-status read that precedes a download.
using System;
using Honeywell.CPOpen.Tool.BacnetCommunicationFramework.Interfaces.BacnetObjects;

namespace Honeywell.CPOpen.Tool.BacnetCommunicationFramework.Interfaces.Application
{
    /// <summary>
    /// Downloads the application files in a folder to a controller; returns at once and reports the
    /// end through the callback.
    /// </summary>
    public interface IBacnetApplicationDownloader
    {
        void DownloadBinaries(string applicationBinariesPath, uint deviceInstance, Action<FileDownloadResult> onComplete, string password);
    }

    /// <summary>
    /// Passes download progress from the downloader to whoever subscribed.
    /// </summary>
    public interface IApplicationDownloadProgressEventBroker
    {
        void Subscribe<T>(Action<T> handler);

        void Publish<T>(T data);
    }

    /// <summary>
    /// How a download ended: complete, or not complete with the reason.
    /// </summary>
    public class FileDownloadResult
    {
        public uint DeviceInstance { get; set; }

        public string FileType { get; set; }

        public bool IsDownloadComplete { get; set; }

        public string ReasonForFailure { get; set; }

        public BacnetProperty BacnetProperty { get; set; }
    }
}

namespace Honeywell.CPOpen.Tool.BacnetCommunicationFramework.Interfaces.File
{
    /// <summary>
    /// Progress of one file of a download.
    /// </summary>
    public class FileProgressData
    {
        /// <summary>
        /// The file type, its extension without the dot ("sch", "pnt", ...).
        /// </summary>
        public string FileType { get; set; }

        public double PercentageDownloaded { get; set; }

        public int PercentageDownloadedRoundOff { get; set; }

        public uint DeviceInstance { get; set; }
    }
}

namespace Honeywell.CPOpen.Tool.BacnetCommunicationFramework.Interfaces.SynchronousApis
{
    /// <summary>
    /// Reads basic device details and waits for the answer.
    /// </summary>
    public interface ISynchronousBasicDeviceDetailsRetriever
    {
        /// <summary>
        /// Reads the device's system status; the error fields are set when the device does not answer.
        /// </summary>
        BacnetProperty GetDeviceStatus(uint deviceInstance);
    }
}

namespace Honeywell.CPOpen.Tool.BacnetCommunicationFramework.Interfaces.ObjectCreate
{
    /// <summary>
    /// A configuration file type a controller accepts, and the File object it goes to.
    /// </summary>
    public class ConfigurationFilesDetails
    {
        public string FileType { get; set; }

        public uint InstanceId { get; set; }

        public string ObjectName { get; set; }
    }

    /// <summary>
    /// A firmware file type a controller accepts, and the File object it goes to.
    /// </summary>
    public class FirmwareFileDetails
    {
        public string FileType { get; set; }

        public uint InstanceId { get; set; }

        public string ObjectName { get; set; }
    }
}
