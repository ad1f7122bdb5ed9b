using System;

namespace Honeywell.CPOpen.Tool.Server.Interfaces.Models.Sync.Models
{
    /// <summary>
    /// Installation comments for a controller. Member names are the property names used in changeset values.
    /// </summary>
    public class InstallChecklist
    {
        public string ControllerInstallationComment { get; set; }

        public string NetworkInstallationComment { get; set; }

        public string PointWiringComment { get; set; }

        public string PowerLineInstallation { get; set; }

        public Guid ProjectId { get; set; }

        public Guid ControllerId { get; set; }
    }
}
