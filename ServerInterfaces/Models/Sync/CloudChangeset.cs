using System;
using System.Collections.Generic;

namespace Honeywell.CPOpen.Tool.Server.Interfaces.Models.Sync
{
    /// <summary>
    /// Changes pushed to the cloud, with the version they were made on.
    /// </summary>
    public class CloudChangeset
    {
        public Guid ProjectId { get; set; }

        public IList<ChangesetItem> ChangesetItems { get; set; }

        public Guid ProjectUniqueVersionId { get; set; }

        public int ProjectVersionId { get; set; }
    }
}
