/*
 * Declares the calls to the cloud sync service: project list, pulling changesets, exporting a
 * changeset and importing controller binaries. The service address and token are set separately,
 * since no other call takes them.
 */
using System;
using System.Collections.Generic;
using Honeywell.CPOpen.Tool.ICS.Core.Sync.ClientAdapter;
using Honeywell.CPOpen.Tool.Server.Interfaces.Models.Sync;

namespace Honeywell.CPOpen.Tool.ICS.Core.Interfaces
{
    /// <summary>
    /// Talks to the cloud sync service: project list, pull, push and controller binaries.
    /// </summary>
    public interface ICloudAdapter
    {
        /// <summary>
        /// Connection, token expiry and service unavailability come as events, not as results of
        /// the calls.
        /// </summary>
        event EventHandler<string> onConnectionEstablished;
        event EventHandler OnTokenExpired;
        event EventHandler<string> OnServiceNotAvailable;
        CloudConnectCompletionStatus GetCloudProjectList();
        /// <summary>
        /// Takes the project and its current version id along with a list of strings.
        /// </summary>
        Changeset GetLatestChangesets(Guid projectGuid, Guid projectCurrentVersionId, IList<string> listOfErrors);
        /// <summary>
        /// The export also names the project's current version id.
        /// </summary>
        CloudExportStatus ExportChangesetToCloud(Changeset changeset, Guid projectCurrentVersionId);
        ImportBinariesOperationResultAsStream ImportBinaries(Guid projectGuid, IList<string> selectedControllerList);
        /// <summary>
        /// These two setters are the only way the address and token reach this adapter.
        /// </summary>
        void SetCloudUrl(string url);
        void SetAuthToken(string token);
    }
}
