using System;

namespace Honeywell.CPOpen.Tool.Server.Interfaces.Models.Sync.Models
{
    /// <summary>
    /// Checkout of one BinaryInput point. Member names are the property names used in changeset values.
    /// </summary>
    public class BinaryInput
    {
        public Guid DataPointId { get; set; }
    }
}
