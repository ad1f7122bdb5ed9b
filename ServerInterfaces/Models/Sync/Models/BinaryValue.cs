using System;

namespace Honeywell.CPOpen.Tool.Server.Interfaces.Models.Sync.Models
{
    /// <summary>
    /// Checkout of one BinaryValue point. Member names are the property names used in changeset values.
    /// </summary>
    public class BinaryValue
    {
        public Guid DataPointId { get; set; }
    }
}
