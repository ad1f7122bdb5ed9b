using System;

namespace Honeywell.CPOpen.Tool.Server.Interfaces.Models.Sync
{
    /// <summary>
    /// The version the cloud created for a pushed changeset.
    /// </summary>
    public class CloudExportResult
    {
        public Guid ProjectVersionUniqueId { get; set; }

        public int ProjectVersionId { get; set; }
    }
}
