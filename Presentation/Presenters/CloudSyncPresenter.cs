/*
 * Passes cloud sync calls to the cloud sync coordinator and re-raises its four events with this
 * presenter as sender. Every call except the export reads the cloud address from the CloudUrl
 * preference. GetCloudProjectList joins the cloud's list with the local projects by GUID through
 * the project service. One sync view model is created with the presenter and handed to every
 * caller.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Honeywell.CPOpen.Tool.ICS.Core;
using Honeywell.CpOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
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
        /// <summary>
        /// The preference is read fresh on each call, so a changed address applies from the next
        /// call on.
        /// </summary>
        private const string CloudUrlKey = "CloudUrl";

        private readonly ICloudSyncCoordinator _cloudSyncCoordinator;
        private readonly IUserPreferences _userPreferences;
        private readonly IProjectService _projectService;
        /// <summary>
        /// Every caller of GetSyncViewModel gets this same instance and so shares its state.
        /// </summary>
        private readonly SyncViewModel _syncViewModel = new SyncViewModel();

        public event EventHandler OnTokenExpired;

        public event EventHandler<string> OnServiceNotAvailable;

        public event EventHandler<string> OnImportSyncProgress;

        public event EventHandler<int> OnProgressPercentChanged;

        public CloudSyncPresenter(ICloudSyncCoordinator cloudSyncCoordinator, IUserPreferences userPreferences, IProjectService projectService)
        {
            _projectService = projectService;
            _cloudSyncCoordinator = cloudSyncCoordinator;
            _userPreferences = userPreferences;
            // These subscriptions are made once and never removed. Each handler swaps the
            // coordinator as sender for this presenter and passes the payload unchanged.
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
            // Guid.Parse throws on a null or malformed project guid before the coordinator is
            // called. ImportFromCloud behaves the same way.
            return _cloudSyncCoordinator.DownloadLatestVersionFromCloud(url, token, Guid.Parse(projectGuid));
        }

        /// <summary>
        /// The cloud's projects, each marked downloaded (with its local id) when it is on this
        /// device; null when the list could not be had.
        /// </summary>
        public List<ProjectCoreModel> GetCloudProjectList(string token)
        {
            var status = _cloudSyncCoordinator.GetCloudProjectList(_userPreferences.GetValue<string>(CloudUrlKey), token);
            // Any of these cases returns null rather than an empty list, so callers can tell a
            // failed request from a cloud with no projects.
            if (status == null || !status.IsCompleted || status.ProjectList == null)
            {
                return null;
            }
            return status.ProjectList.Select(cloudProject =>
            {
                // A cloud guid that does not parse is treated as not downloaded, and the project
                // service is not asked.
                var local = Guid.TryParse(cloudProject.ProjectGuid, out Guid guid) ? _projectService.GetByGuid(guid) : null;
                return new ProjectCoreModel
                {
                    Id = local?.Id ?? 0,
                    Guid = cloudProject.ProjectGuid,
                    ProjectName = cloudProject.ProjectName,
                    ProjectDescription = cloudProject.ProjectDescription,
                    // The list parses this date, so a local project's stored time is written in a layout any parser reads.
                    LastSyncedDateTime = local != null ? local.LastSyncedDateTime.ParseDateTimeICS().ToString("s", CultureInfo.InvariantCulture) : cloudProject.CreationDate,
                    DownloadStatus = local == null ? ProjectCoreModel.ProjectStatus.NotDownloaded : ProjectCoreModel.ProjectStatus.Downloaded
                };
            }).ToList();
        }

        public InsertOperationResult ImportFromCloud(string projectGuid, string token)
        {
            string url = _userPreferences.GetValue<string>(CloudUrlKey);
            return _cloudSyncCoordinator.DownloadAllFromCloud(url, token, Guid.Parse(projectGuid));
        }

        public ImportFileOperationStatus ImportBinaries(int projectId, string token, List<string> controllerGuids)
        {
            return _cloudSyncCoordinator.ImportBinaries(_userPreferences.GetValue<string>(CloudUrlKey), token, projectId, controllerGuids);
        }

        public CloudExportStatus ExportLatestChangeset(int projectId, string projectGuid, string token)
        {
            // The coordinator receives only the project id, guid and token, not the cloud address
            // from the preferences.
            return _cloudSyncCoordinator.ExportChangesetToStudio(projectId, projectGuid, token);
        }
    }
}
