using System;

namespace Honeywell.CPOpen.Tool.Server.Interfaces.Models.Sync.Models
{
    /// <summary>
    /// Links a functional checkout to a reason. Member names are the property names used in changeset values.
    /// </summary>
    public class FunctionalCheckoutReasonMapper
    {
        public Guid HistoryReasonMappingGuid { get; set; }

        public Guid TestHistoryId { get; set; }

        public Guid ProjectId { get; set; }

        public Guid ReasonId { get; set; }
    }
}
