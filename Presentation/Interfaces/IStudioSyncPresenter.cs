using System;
using System.Collections.Generic;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces;
using Honeywell.CPOpen.Tool.ICS.Core.Sync;

namespace Honeywell.CPOpen.Tool.ICS.Presentation.Interfaces
{
    /// <summary>
    /// Imports the project open in a Studio workstation, syncs a local project with it, and
    /// fetches controller binaries from it. Every call takes the workstation's address and
    /// passcode.
    /// </summary>
    public interface IStudioSyncPresenter
    {
        /// <summary>
        /// Progress texts of the running import or sync.
        /// </summary>
        event EventHandler<string> OnImportSyncProgress;

        /// <summary>
        /// Imports the workstation's open project: the changes after the local version, or the
        /// whole project when the workstation no longer knows that version.
        /// </summary>
        InsertOperationResult ImportFromStudio(string ipAddress, string passcode);

        /// <summary>
        /// Brings the local project up to date from the workstation, which must have that project
        /// open (IsVersionInvalid is set otherwise), then sends it the local changes.
        /// </summary>
        ExportResult SyncWithStudio(string ipAddress, string passcode, int projectId);

        ImportFileOperationStatus ImportBinaries(string ipAddress, string passcode, int projectId, IList<string> controllerGuids);
    }
}
