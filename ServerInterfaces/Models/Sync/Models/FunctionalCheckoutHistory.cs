using System;

namespace Honeywell.CPOpen.Tool.Server.Interfaces.Models.Sync.Models
{
    /// <summary>
    /// One recorded functional checkout of a sequence step. Member names are the property names used in changeset values.
    /// </summary>
    public class FunctionalCheckoutHistory
    {
        public Guid TestHistoryGuid { get; set; }

        public Guid PlantID { get; set; }

        public Guid SegmentID { get; set; }

        public Guid ProjectId { get; set; }

        public Guid SOOId { get; set; }

        public int CheckoutStatusId { get; set; }
    }
}
