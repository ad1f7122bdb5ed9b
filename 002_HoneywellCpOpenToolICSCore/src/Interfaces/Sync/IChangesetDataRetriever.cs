/*
 * Declares retrieval of changeset items for a project Guid given as a string, the latest changeset
 * by project id, and a check of whether the app is synced.
 */
using Honeywell.CPOpen.Tool.Server.Interfaces.Models.Sync;
using System.Collections.Generic;

namespace Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Sync
{
    public interface IChangesetDataRetriever
    {
        IList<ChangesetItem> RetrieveChangesetFromChangeTrackingEntity(string projectGuid);
        Changeset GetLatestChangeset(int projectId);
        bool IsAppSynced(int projectId);
    }
}
