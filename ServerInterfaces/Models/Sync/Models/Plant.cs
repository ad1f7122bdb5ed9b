using System;

namespace Honeywell.CPOpen.Tool.Server.Interfaces.Models.Sync.Models
{
    /// <summary>
    /// A plant run by a controller. Member names are the property names used in changeset values.
    /// </summary>
    public class Plant
    {
        public Guid PlantGuid { get; set; }

        public string Name { get; set; }

        public Guid ControllerId { get; set; }

        public Guid ProjectId { get; set; }
    }
}
