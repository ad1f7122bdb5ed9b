using System;

namespace Honeywell.CPOpen.Tool.Server.Interfaces.Models.Sync.Models
{
    /// <summary>
    /// One step of a sequence of operation. Member names are the property names used in changeset values.
    /// </summary>
    public class SOO
    {
        public Guid SOOID { get; set; }

        public int DisplaySequence { get; set; }

        public string TextLang1 { get; set; }

        public Guid SegmentID { get; set; }

        public Guid ProjectID { get; set; }

        public Guid PlantID { get; set; }

        public string LibOptionId { get; set; }

        public bool IsDeleted { get; set; }
    }
}
