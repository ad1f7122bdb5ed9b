/*
 * Holds a project's name, description, download status, latest version id and sync state.
 */
using Honeywell.CPOpen.Tool.ICS.Core.Model;
using System;

namespace Honeywell.CpOpen.Tool.ICS.Core.Model
{
    public class ProjectCoreModel : BaseCoreModel
    {
        #region properties

        public string ProjectName { get; set; }
        public string ProjectDescription { get; set; }
        /// <summary>
        /// DownloadStatus defaults to NotDownloaded because that member has the value 0.
        /// </summary>
        public ProjectStatus DownloadStatus { get; set; }
        public Guid ProjectLatestVersionId { get; set; }
        /// <summary>
        /// IsSynced is an int rather than a bool, so callers compare it to numbers.
        /// </summary>
        public int IsSynced { get; set; }
        public string LastSyncedDateTime { get; set; }
        #endregion

        #region enums
        public enum ProjectStatus {
            NotDownloaded = 0x00,
            Downloaded = 0x01
        }
        #endregion
    }
}
