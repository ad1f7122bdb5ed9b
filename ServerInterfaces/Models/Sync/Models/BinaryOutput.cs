using System;

namespace Honeywell.CPOpen.Tool.Server.Interfaces.Models.Sync.Models
{
    /// <summary>
    /// Checkout of one BinaryOutput point. Member names are the property names used in changeset values.
    /// </summary>
    public class BinaryOutput
    {
        public Guid DataPointId { get; set; }
    }
}
