using System;

namespace Honeywell.CPOpen.Tool.Server.Interfaces.Models.Sync.Models
{
    /// <summary>
    /// The point groups of one control loop of a plant. Member names are the property names used in changeset values.
    /// </summary>
    public class DataPointGroup
    {
        public Guid PlantGuid { get; set; }

        public Guid ControlLoopID { get; set; }

        public Guid ProjectId { get; set; }
    }
}
