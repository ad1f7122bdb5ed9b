using System;

namespace Honeywell.CPOpen.Tool.Server.Interfaces.Models.Sync.Models
{
    /// <summary>
    /// A BACnet data point of a controller. Member names are the property names used in changeset values.
    /// </summary>
    public class Datapoint
    {
        public Guid DatapointGuid { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public string EngineeringUnit { get; set; }

        public string DeviceType { get; set; }

        public string Characteristics { get; set; }

        public string StateText { get; set; }

        public Guid ControllerId { get; set; }

        public Guid PlantId { get; set; }

        public Guid ProjectId { get; set; }
    }
}
