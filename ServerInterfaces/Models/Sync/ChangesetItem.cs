using System;
using System.Collections.Generic;
using Honeywell.CPOpen.Tool.Server.Interfaces.Common;

namespace Honeywell.CPOpen.Tool.Server.Interfaces.Models.Sync
{
    /// <summary>
    /// One change of one entity: its id, kind, operation and the property values by server name.
    /// </summary>
    public class ChangesetItem
    {
        public Guid EntityId { get; set; }

        public EntityType EntityType { get; set; }

        public Operation Operation { get; set; }

        public IDictionary<string, string> Values { get; set; }
    }
}
