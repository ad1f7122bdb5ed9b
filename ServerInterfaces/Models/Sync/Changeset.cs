using System;
using System.Collections.Generic;

namespace Honeywell.CPOpen.Tool.Server.Interfaces.Models.Sync
{
    /// <summary>
    /// Changes of one project together with the project version they lead to.
    /// </summary>
    public class Changeset
    {
        public Guid ProjectId { get; set; }

        public IList<ChangesetItem> ChangesetItems { get; set; }

        /// <summary>
        /// Unique id (Guid string) of the version these changes lead to.
        /// </summary>
        public string ProjectLocalVersionId { get; set; }

        /// <summary>
        /// Sequence number of that version on the server.
        /// </summary>
        public int ProjectServerVersionId { get; set; }
    }
}
