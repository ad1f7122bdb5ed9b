using System;

namespace Honeywell.CPOpen.Tool.Server.Interfaces.Models.Sync.Models
{
    /// <summary>
    /// A project. Member names are the property names used in changeset values.
    /// </summary>
    public class Project
    {
        public Guid ProjectGuid { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }
    }
}
