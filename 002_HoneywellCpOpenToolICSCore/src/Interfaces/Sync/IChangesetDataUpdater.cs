/*
 * Declares the writer of changeset data into local storage. It covers project version and name
 * updates, deletion of change-tracking items, controller binary details, and applying a whole
 * changeset, with events for progress text and percentage.
 */
using Honeywell.CPOpen.Tool.ICS.DAL.Interfaces;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common;
using Honeywell.CPOpen.Tool.Server.Interfaces.Common;
using Honeywell.CPOpen.Tool.Server.Interfaces.Models.Sync;
using System;
using System.Collections.Generic;

namespace Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Sync
{
    public interface IChangesetDataUpdater
    {
        int UpdateProjectVersion(int id, string lastestVersion, bool inTransaction = false);
        void DeleteChangeTrackingItem(int projectId);
        bool UpdateControllerBinaryDetails(IList<BinaryDetails> controllers);
        InsertOperationResult UpdateProjectDataFromChangesetAsync(Guid projectGuid, Changeset changeset, ServerType serverType);
        /// <summary>
        /// The lower-case event names onDataTypeUpdated and onProgressPercentUpdated must be
        /// matched exactly; progress arrives as an int.
        /// </summary>
        event EventHandler<string> onDataTypeUpdated;
        event EventHandler<int> onProgressPercentUpdated;

        /// <summary>
        ///   For updating the project name without calling properties
        /// </summary>
        DatabaseOperationResult UpdateProjectName(string projectName, string projectGuid);
    }
}
