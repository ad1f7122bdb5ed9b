using System;

namespace Honeywell.CPOpen.Tool.Server.Interfaces.Models.Sync.Models
{
    /// <summary>
    /// A controller, on a subnet or on a channel of a plant controller. Member names are the property names used in changeset values.
    /// </summary>
    public class Controller
    {
        public Guid ControllerGuid { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public int ControllerTypeId { get; set; }

        public Guid SubnetId { get; set; }

        public Guid ChannelId { get; set; }

        public Guid PlantControllerId { get; set; }
    }
}
