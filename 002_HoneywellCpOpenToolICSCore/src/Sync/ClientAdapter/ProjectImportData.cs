/*
 * Describes a sync pull reply: ProjectData carries Base64 changeset data, and when it is null only
 * the two version fields are read.
 */
namespace Honeywell.CPOpen.Tool.ICS.Core.Sync.ClientAdapter
{
    public class ProjectImportData
    {
        public string ProjectId { get; set; }
        public string ProjectData { get; set; }
        public string ProjectDataFile { get; set; }
        public string LatestVersionUniqueId { get; set; }
        public int LatestVersionId { get; set; }
    }
}
