using System;

namespace Honeywell.CPOpen.Tool.Server.Interfaces.Models.Sync.Models
{
    /// <summary>
    /// Checkout of one BinaryFlag point. Member names are the property names used in changeset values.
    /// </summary>
    public class BinaryFlag
    {
        public Guid DataPointId { get; set; }
    }
}
