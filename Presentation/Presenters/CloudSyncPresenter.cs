using System;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces;
using Honeywell.CPOpen.Tool.ICS.Core.Sync.ClientAdapter;
using Honeywell.CPOpen.Tool.ICS.Presentation.Interfaces;
using Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels;

namespace Honeywell.CPOpen.Tool.ICS.Presentation.Presenters
{
    /// <summary>
    /// Cloud sync of a project through one sync coordinator, whose events it passes on. The
    /// export goes to the address of the last download.
    /// </summary>
    public class CloudSyncPresenter : ICloudSyncPresenter
    {
        private const string CloudUrlKey = "CloudUrl";

        private readonly ICloudSyncCoordinator _cloudSyncCoordinator;
        private readonly IUserPreferences _userPreferences;
        private readonly SyncViewModel _syncViewModel = new SyncViewModel();

        public event EventHandler OnTokenExpired;

        public event EventHandler<string> OnServiceNotAvailable;

        public event EventHandler<string> OnImportSyncProgress;

        public event EventHandler<int> OnProgressPercentChanged;

        public CloudSyncPresenter(ICloudSyncCoordinator cloudSyncCoordinator, IUserPreferences userPreferences)
        {
            _cloudSyncCoordinator = cloudSyncCoordinator;
            _userPreferences = userPreferences;
            _cloudSyncCoordinator.OnTokenExpired += (sender, e) => OnTokenExpired?.Invoke(this, e);
            _cloudSyncCoordinator.OnServiceNotAvailable += (sender, message) => OnServiceNotAvailable?.Invoke(this, message);
            _cloudSyncCoordinator.OnOperationStatusChanged += (sender, status) => OnImportSyncProgress?.Invoke(this, status);
            _cloudSyncCoordinator.OnProgressPercentChanged += (sender, percent) => OnProgressPercentChanged?.Invoke(this, percent);
        }

        public SyncViewModel GetSyncViewModel()
        {
            return _syncViewModel;
        }

        public InsertOperationResult SyncFromCloud(string projectGuid, string token)
        {
            string url = _userPreferences.GetValue<string>(CloudUrlKey);
            return _cloudSyncCoordinator.DownloadLatestVersionFromCloud(url, token, Guid.Parse(projectGuid));
        }

        public CloudExportStatus ExportLatestChangeset(int projectId, string projectGuid, string token)
        {
            return _cloudSyncCoordinator.ExportChangesetToStudio(projectId, projectGuid, token);
        }
    }
}
