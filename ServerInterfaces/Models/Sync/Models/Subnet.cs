using System;

namespace Honeywell.CPOpen.Tool.Server.Interfaces.Models.Sync.Models
{
    /// <summary>
    /// A BACnet subnet of a project. Member names are the property names used in changeset values.
    /// </summary>
    public class Subnet
    {
        public Guid SubnetGuid { get; set; }

        public Guid ProjectId { get; set; }
    }
}
