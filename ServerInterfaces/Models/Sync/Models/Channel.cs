using System;

namespace Honeywell.CPOpen.Tool.Server.Interfaces.Models.Sync.Models
{
    /// <summary>
    /// A field bus channel of a controller. Member names are the property names used in changeset values.
    /// </summary>
    public class Channel
    {
        public Guid ChannelGuid { get; set; }

        public Guid ControllerId { get; set; }
    }
}
