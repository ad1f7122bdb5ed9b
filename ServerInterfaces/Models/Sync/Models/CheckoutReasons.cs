using System;

namespace Honeywell.CPOpen.Tool.Server.Interfaces.Models.Sync.Models
{
    /// <summary>
    /// A reason a checkout can be recorded with. Member names are the property names used in changeset values.
    /// </summary>
    public class CheckoutReasons
    {
        public Guid ReasonGuid { get; set; }

        public Guid ProjectId { get; set; }
    }
}
