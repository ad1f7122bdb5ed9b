/*
 * Declares a per-entity-type changeset processor. It reports which EntityType values it supports
 * and its ChangesetEntityExecutionOrder, applies items for a project Guid, prepares items for
 * retrieval by project id, and maps an id to a Guid.
 */
using Honeywell.CPOpen.Tool.Server.Interfaces.Common;
using Honeywell.CPOpen.Tool.Server.Interfaces.Models.Sync;
using System;
using System.Collections.Generic;

namespace Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Sync
{
    public interface IChangesetEntityProcessor
    {
        void ProcessAsync(IEnumerable<ChangesetItem> changesetItems, Guid projectGuid);
        bool IsEntityTypeSupported(EntityType entityType);
        ChangesetEntityExecutionOrder GetExecutionOrder();
        void ProcessChangesetForRetrieval(IList<ChangesetItem> changesetItems, int projectId);
        Guid GetGuidForEntityId(int id);
    }
}
