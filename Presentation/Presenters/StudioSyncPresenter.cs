/*
 * Wraps an ISyncCoordinator for the screens that move project data to and from Studio: importing,
 * two-way syncing and fetching controller binaries. Each method is a short sequence of coordinator
 * calls. The coordinator's status messages are re-raised as OnImportSyncProgress, with the
 * presenter as sender, so listeners see progress from any of these operations.
 */
using System;
using System.Collections.Generic;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces;
using Honeywell.CPOpen.Tool.ICS.Core.Sync;
using Honeywell.CPOpen.Tool.ICS.Presentation.Interfaces;

namespace Honeywell.CPOpen.Tool.ICS.Presentation.Presenters
{
    public class StudioSyncPresenter : IStudioSyncPresenter
    {
        private readonly ISyncCoordinator _syncCoordinator;

        public event EventHandler<string> OnImportSyncProgress;

        public StudioSyncPresenter(ISyncCoordinator syncCoordinator)
        {
            _syncCoordinator = syncCoordinator;
            // Subscribed once here, so status from every coordinator operation, not only imports,
            // reaches OnImportSyncProgress listeners; with no listener attached, the message is
            // dropped.
            _syncCoordinator.OnOperationStatusChanged += (sender, status) => OnImportSyncProgress?.Invoke(this, status);
        }

        public InsertOperationResult ImportFromStudio(string ipAddress, string passcode)
        {
            InsertOperationResult result = _syncCoordinator.DownloadLatestVersionFromStudio(ipAddress, passcode, 0);
            // Falls back to a full download only when the incremental download stopped on an
            // invalid version; any other incomplete result is returned unchanged.
            if (!result.IsCompleted && result.IsVersionInvalid)
            {
                result = _syncCoordinator.FullDownloadFromStudioInCaseOfSyncOrReimportFailure(ipAddress, passcode);
            }

            return result;
        }

        /// <summary>
        /// Fail when the download fails; otherwise the result of sending the local changes.
        /// </summary>
        public ExportResult SyncWithStudio(string ipAddress, string passcode, int projectId)
        {
            InsertOperationResult result = _syncCoordinator.DownloadLatestVersionFromStudio(ipAddress, passcode, projectId);
            if (!result.IsCompleted)
            {
                return ExportResult.Fail;
            }

            return _syncCoordinator.ExportChangesetToStudio(ipAddress, passcode, projectId);
        }

        public ImportFileOperationStatus ImportBinaries(string ipAddress, string passcode, int projectId, IList<string> controllerGuids)
        {
            return _syncCoordinator.GetBinaryFiles(ipAddress, projectId, controllerGuids, passcode);
        }
    }
}
