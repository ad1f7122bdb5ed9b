using System;

namespace Honeywell.CPOpen.Tool.Server.Interfaces.Models.Sync.Models
{
    /// <summary>
    /// One recorded point checkout. Member names are the property names used in changeset values.
    /// </summary>
    public class CheckoutTestHistory
    {
        public Guid TestHistoryGuid { get; set; }

        public Guid ProjectId { get; set; }

        public Guid DataPointId { get; set; }
    }
}
