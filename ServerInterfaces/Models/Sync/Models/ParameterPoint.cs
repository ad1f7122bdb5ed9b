using System;

namespace Honeywell.CPOpen.Tool.Server.Interfaces.Models.Sync.Models
{
    /// <summary>
    /// A parameter point of a controller. Member names are the property names used in changeset values.
    /// </summary>
    public class ParameterPoint
    {
        public Guid ParameterPointGuid { get; set; }

        public Guid ControllerID { get; set; }

        public Guid PlantGuid { get; set; }

        public Guid ProjectId { get; set; }

        public int ID { get; set; }
    }
}
