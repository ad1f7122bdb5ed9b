/*
 * Declares whole-project cloud operations: getting the project list, importing binaries,
 * downloading the latest or all versions, and exporting a changeset. Each call takes its own
 * token, and all but the export also take the service address.
 */
using System;
using System.Collections.Generic;
using Honeywell.CPOpen.Tool.ICS.Core.Sync.ClientAdapter;

namespace Honeywell.CPOpen.Tool.ICS.Core.Interfaces
{
    /// <summary>
    /// Imports, syncs and exports a project with the cloud sync service.
    /// </summary>
    public interface ICloudSyncCoordinator
    {
        /// <summary>
        /// Progress comes as status text and a percentage alongside the calls.
        /// </summary>
        event EventHandler<string> OnOperationStatusChanged;
        event EventHandler<int> OnProgressPercentChanged;
        event EventHandler OnTokenExpired;
        event EventHandler<string> OnServiceNotAvailable;
        CloudConnectCompletionStatus GetCloudProjectList(string url, string token);
        /// <summary>
        /// Refers to the project by its int id, while the downloads below use its Guid.
        /// </summary>
        ImportFileOperationStatus ImportBinaries(string url, string token, int projectId, List<string> selectedControllers);
        InsertOperationResult DownloadLatestVersionFromCloud(string url, string token, Guid projectGuid);
        InsertOperationResult DownloadAllFromCloud(string url, string token, Guid projectGuid);
        /// <summary>
        /// Takes the project's int id, its Guid as a string and a token, but no address.
        /// </summary>
        CloudExportStatus ExportChangesetToStudio(int projectId, string projectGuid, string token);
    }
}
