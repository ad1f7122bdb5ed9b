using System;

namespace Honeywell.CPOpen.Tool.Server.Interfaces.Models.Sync.Models
{
    /// <summary>
    /// A segment of a plant's sequence of operation. Member names are the property names used in changeset values.
    /// </summary>
    public class Segment
    {
        public Guid SegmentGuid { get; set; }

        public string SegmentName { get; set; }

        public Guid ProjectID { get; set; }

        public Guid PlantID { get; set; }
    }
}
