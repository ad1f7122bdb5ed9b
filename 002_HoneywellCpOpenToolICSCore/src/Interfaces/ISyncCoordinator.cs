/*
 * Declares the sync coordinator for download, export and binary fetch against a studio endpoint,
 * plus the status enum for binary fetches. Unlike the client adapter, each method takes the
 * address and passcode itself.
 */
using Honeywell.CPOpen.Tool.ICS.Core.Sync;
using System;
using System.Collections.Generic;
namespace Honeywell.CPOpen.Tool.ICS.Core.Interfaces
{
    public enum ImportFileOperationStatus
    {
        Successful,
        Failed,
        /// <summary>
        /// NoContent is separate from Failed, so callers can tell an empty result apart from an
        /// error.
        /// </summary>
        NoContent
    }
    public interface ISyncCoordinator
    {
        InsertOperationResult DownloadLatestVersionFromStudio(string ipAddressOfStudio, string passcode, int selectedProjectId);
        ExportResult ExportChangesetToStudio(string ipAddressOfStudio, string passcode, int projectId);
        ImportFileOperationStatus GetBinaryFiles(string ipAdress, int projectId, IList<string> controllerList, string passcode);

        /// <summary>
        /// Status changes are reported as plain strings.
        /// </summary>
        event EventHandler<string> OnOperationStatusChanged;
        
        InsertOperationResult FullDownloadFromStudioInCaseOfSyncOrReimportFailure(string ipAddressOfStudio, string passcode);
    }
}
