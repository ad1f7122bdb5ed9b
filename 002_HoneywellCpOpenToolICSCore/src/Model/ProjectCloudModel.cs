/*
 * Carries a project's name, description, creation date and several identifiers as plain strings,
 * on top of what BaseCoreModel supplies. There is no constructor, so each value is null until
 * assigned.
 */
using Honeywell.CPOpen.Tool.ICS.Core.Model;

namespace Honeywell.CpOpen.Tool.ICS.Core.Model
{
    public class ProjectCloudModel : BaseCoreModel
    {
        public string ProjectName { get; set; }
        public string ProjectDescription { get; set; }
        public string CreationDate { get; set; }
        public string CliendId { get; set; }
        public string UserId { get; set; }
        public string EntityGuid { get; set; }
        public string ProjectGuid { get; set; }
        public string EntityType { get; set; }
    }
}
