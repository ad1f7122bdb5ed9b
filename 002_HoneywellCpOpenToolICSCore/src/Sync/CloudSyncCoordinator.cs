/*
 * Coordinates cloud sync for a local project: importing controller binaries, pulling the latest or
 * full changeset from the cloud into the local database, and pushing local tracked changes back.
 * Status, progress, token-expiry and service-unavailable notifications from the cloud adapter and
 * changeset updater are re-raised as this class's own events, subscribed once in the constructor.
 * The one cloud adapter holds the URL and token, so each public operation sets them before making
 * calls. After a successful download or export, the project's LastSyncedDateTime is stamped and
 * saved. Export also deletes the change-tracking rows, so the next export starts from an empty
 * changeset.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Honeywell.CPOpen.Tool.Server.Interfaces.Models.Sync;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Sync;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common;
using ICSEntityType = Honeywell.CPOpen.Tool.ICS.Interfaces.Common.EntityType;
using EntityType = Honeywell.CPOpen.Tool.Server.Interfaces.Common.EntityType;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
using System.Linq;
using Honeywell.CPOpen.Tool.Server.Interfaces.Common;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces;
using Honeywell.CPOpen.Tool.ICS.Core.Sync.ClientAdapter;
using Honeywell.CPOpen.Tool.ICS.Core.Utilities;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Logger;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util.IoC;
using Honeywell.CpOpen.Tool.ICS.Core.Model;
using ICSProject = Honeywell.CPOpen.Tool.ICS.DAL.Models.Project;
using ICSProjectVersion = Honeywell.CPOpen.Tool.ICS.DAL.Models.ProjectVersion;
using ICSRepository = Honeywell.CPOpen.Tool.ICS.DAL.Interfaces.IRepository<Honeywell.CPOpen.Tool.ICS.DAL.Models.ProjectVersion>;
namespace Honeywell.CPOpen.Tool.ICS.Core.Sync
{
    /// <summary>
    /// Methods catch BaseException and turn it into failure results, except ImportBinaries, which
    /// rethrows it; any other exception from the download or export paths propagates to the caller.
    /// </summary>
    public class CloudSyncCoordinator : ICloudSyncCoordinator
    {
        public event EventHandler<string> OnOperationStatusChanged;
        public event EventHandler<int> OnProgressPercentChanged;
        public event EventHandler OnTokenExpired;
        public event EventHandler<string> OnServiceNotAvailable;

        private readonly IFileManager _fileManager;
        private readonly ICloudAdapter _cloudAdapter;
        private readonly IChangesetDataUpdater _changesetDataUpdater;
        private readonly IProjectService _projectService;
        private readonly IChangesetDataRetriever _changesetDataRetriever;

        public CloudSyncCoordinator(ICloudAdapter cloudAdapter, 
                                 IChangesetDataUpdater changesetDataUpdater,
                                 IProjectService projectService,
                                 IChangesetDataRetriever changesetDataRetriever,
                                 IFileManager fileManager)
        {
            _cloudAdapter = cloudAdapter;
            _changesetDataUpdater = changesetDataUpdater;
            _fileManager = fileManager;
            _projectService = projectService;
            _changesetDataRetriever = changesetDataRetriever;
            _changesetDataUpdater.onDataTypeUpdated += _changesetDataUpdater_onDataTypeUpdated;
            _changesetDataUpdater.onProgressPercentUpdated += _changesetDataUpdater_onProgressPercentUpdated;
            _cloudAdapter.onConnectionEstablished += _studioClientAdapter_onConnectionEstablished;
            _cloudAdapter.OnTokenExpired += OnCloudAdapterTokenExpired;
            _cloudAdapter.OnServiceNotAvailable += OnCloudAdapterServiceNotAvailable;
            
        }
    
        public CloudConnectCompletionStatus GetCloudProjectList(string url, string token)
        {
            _cloudAdapter.SetCloudUrl(url);
            _cloudAdapter.SetAuthToken(token);
            return _cloudAdapter.GetCloudProjectList();
        }
        /// <summary>
        /// Returns Failed if the stored project Guid cannot be parsed, or if decompression yields
        /// no binary details. Any non-successful status from the adapter is returned unchanged. On
        /// success the result depends on whether the updater accepts the extracted binary details.
        /// </summary>
        public ImportFileOperationStatus ImportBinaries(string url, string token,int projectId, List<string> selectedControllers)
        {        
            try            
            {
                _cloudAdapter.SetCloudUrl(url);
                _cloudAdapter.SetAuthToken(token);
                Guid projectGuid;
                bool isValidGuid = Guid.TryParse(_projectService.GetById(projectId).Guid,out projectGuid);
                if (!isValidGuid)
                {
                  return ImportFileOperationStatus.Failed;
                }
                var gzipStreamResult = _cloudAdapter.ImportBinaries(projectGuid, selectedControllers);
                if (gzipStreamResult.ImportBinariesOperationStatus == ImportFileOperationStatus.Successful)
                {                 
                    // Extracts into a folder named after the project under the personal directory;
                    // the name is escaped so it is usable as a path part.
                    var binaryDetails = _fileManager.DecompressGZipToDirectory(gzipStreamResult.BinariesStream,
                        Path.Combine(_fileManager.PersonalDirPath,
                            FilePathHelper.EscapeFilePathPart(_projectService.GetById(projectId).ProjectName)));
                    if ((binaryDetails == null) || (binaryDetails.Count == 0))
                    {
                        return ImportFileOperationStatus.Failed;
                    }
                    return (_changesetDataUpdater.UpdateControllerBinaryDetails(binaryDetails)
                  ? ImportFileOperationStatus.Successful
                  : ImportFileOperationStatus.Failed);
                }
                return gzipStreamResult.ImportBinariesOperationStatus;
            }
            catch (BaseException)
            {
                throw;
            }
            catch (Exception exception)
            {
                // Non-BaseException failures, not only decompression errors, are wrapped in a
                // BaseException with the same message and the original as inner exception.
                throw new BaseException(exception.Message, exception, string.Format("Failed to decompress gzip to directory."));
            }
           
        }
        private void _studioClientAdapter_onConnectionEstablished(object sender, string connectionStatus)
        {
            OperationStatusChanged(connectionStatus);
        }

        private void OnCloudAdapterTokenExpired(object sender, EventArgs e)
        {
            TokenExpired();
        }
        private void OnCloudAdapterServiceNotAvailable(object sender, string message)
        {
            ServiceNotAvailable(message);
        }
    
        private void _changesetDataUpdater_onDataTypeUpdated(object sender, string status)
        {
            OperationStatusChanged(status);
        }

        private void _changesetDataUpdater_onProgressPercentUpdated(object sender, int percent)
        {
            ProgressPercentChanged(percent);
        }
        /// <summary>
        /// Requests only changes since the local version when the project exists locally; otherwise
        /// localVersionGuid stays Guid.Empty, which DownloadAllFromCloud also uses to fetch
        /// everything.
        /// </summary>
        public InsertOperationResult DownloadLatestVersionFromCloud(string url, string token, Guid projectGuid)
        {
            const ServerType KDownloadLatestSource = ServerType.Cloud;
            InsertOperationResult result = new InsertOperationResult { IsCompleted = true };
            try
            {
                _cloudAdapter.SetCloudUrl(url);
                _cloudAdapter.SetAuthToken(token);
                Logger.Info("ChangesetDataUpdater", () => { return "ImportCPOProject : IMPORT WORKFLOW : Start @ :" + TimeProvider.GetCurrentTime(); });
                Guid localVersionGuid = Guid.Empty;
                if (IsProjectPresent(projectGuid))
                {
                    localVersionGuid = GetCurrentVersionOfProject(projectGuid);
                }
                var serverErrorMessages = new List<string>();
                // Server-side errors come back through the list rather than as exceptions; any
                // entry aborts before local data is touched.
                var changeset = _cloudAdapter.GetLatestChangesets(projectGuid, localVersionGuid, serverErrorMessages);
                
                if(serverErrorMessages.Count>0)
                {
                  result.IsCompleted = false;
                  result.ErrorMessages = serverErrorMessages;
                  return result;
                } 
                OperationStatusChanged("Received data.Initializing import...");
                result = _changesetDataUpdater.UpdateProjectDataFromChangesetAsync(projectGuid, changeset, KDownloadLatestSource);
                Logger.Info("ChangesetDataUpdater", () => { return "ImportCPOProject : IMPORT WORKFLOW : End @ :" + TimeProvider.GetCurrentTime(); });
                if (result.IsCompleted)
                {
                    var project = _projectService.GetByGuid(projectGuid);
                    result.Id = project.Id;
                    project.LastSyncedDateTime = System.DateTime.Now.ToStringICS();
                    _projectService.Save(project, false);
                }
                else
                {
                    // If applying the incremental changeset fails, the whole project is downloaded
                    // again from version Guid.Empty, and that result is returned instead.
                    return DownloadAllFromCloud(url, token, projectGuid);
                }
                return result;
            }
            catch (BaseException ex)
            {
                result.IsCompleted = false;
                result.ErrorMessages = new List<string> { ex.Message };
                // This particular server message is surfaced as IsVersionInvalid so callers can
                // tell a stale local version apart from other failures.
                if (!string.IsNullOrEmpty(ex.UserMessage) && ex.UserMessage.Contains("Provided version is not valid."))
                {
                    result.IsVersionInvalid = true;
                }
                return result;
            }
           
        }

        /// <summary>
        /// Same flow as the incremental download, but always from version Guid.Empty and with no
        /// further fallback when the update does not complete.
        /// </summary>
        public InsertOperationResult DownloadAllFromCloud(string url, string token, Guid projectGuid)
        {
            const ServerType KDownloadSource = ServerType.Cloud;
            InsertOperationResult result = new InsertOperationResult { IsCompleted = true };
            try
            {
                _cloudAdapter.SetCloudUrl(url);
                _cloudAdapter.SetAuthToken(token);
                Logger.Info("ChangesetDataUpdater", () => { return "ImportCPOProject : IMPORT WORKFLOW : Start @ :" + TimeProvider.GetCurrentTime(); });

                Guid localVersionGuid = Guid.Empty;
                var serverErrorMessages = new List<string>();
                var changeset = _cloudAdapter.GetLatestChangesets(projectGuid, localVersionGuid, serverErrorMessages);

                if(serverErrorMessages.Count>0)
                {
                  result.IsCompleted = false;
                  result.ErrorMessages = serverErrorMessages;
                  return result;  
                }

                OperationStatusChanged("Received data.Initializing import...");
               
                result = _changesetDataUpdater.UpdateProjectDataFromChangesetAsync(projectGuid, changeset, KDownloadSource);

                Logger.Info("ChangesetDataUpdater", () => { return "ImportCPOProject : IMPORT WORKFLOW : End @ :" + TimeProvider.GetCurrentTime(); });
                if(result.IsCompleted)
                {
                   var project = _projectService.GetByGuid(projectGuid);
                    result.Id = project.Id;
                    project.LastSyncedDateTime = System.DateTime.Now.ToStringICS();
                    _projectService.Save(project, false);
                }
                
                return result;
            }
            catch (BaseException ex)
            {
                result.IsCompleted = false;
                result.ErrorMessages = new List<string> { ex.Message };
                return result;
            }
           
        }
      
        /// <summary>
        /// Only the token is set here, not the URL. An empty changeset returns Synced with no
        /// ExportGuid and no cloud call; the upload is based on the project's current local version
        /// Guid.
        /// </summary>
        public CloudExportStatus ExportChangesetToStudio(int projectId, string projectGuid, string token)
        {
            var result = new CloudExportStatus
            {
                Result = ExportResult.Synced,
                ErrorMessages = new List<string>()
            };
            try
            {
                _cloudAdapter.SetAuthToken(token);
                var changeset = _changesetDataRetriever.GetLatestChangeset(projectId);

                if (changeset.ChangesetItems.Count <= 0)
                {
                    return result;
                }

                var exportStatus = _cloudAdapter.ExportChangesetToCloud(changeset, GetCurrentVersionOfProject(Guid.Parse(projectGuid)));

                // On Fail or ExpiredToken the adapter's own status object is returned, so its
                // error messages reach the caller and no local state changes.
                if (exportStatus.Result == ExportResult.Fail || exportStatus.Result == ExportResult.ExpiredToken)
                {
                    return exportStatus;
                }
                else
                {
                    result.ExportGuid = exportStatus.ExportGuid;
                }

                // Tracking rows are deleted only when the version update reports affected rows;
                // otherwise the result is still Synced but the same changes remain pending.
                if (_changesetDataUpdater.UpdateProjectVersion(projectId, result.ExportGuid.ToString(), false) > 0)
                {
                    var projectCoreModel = _projectService.GetById(projectId);
                    projectCoreModel.LastSyncedDateTime = System.DateTime.Now.ToStringICS();
                    _projectService.Save(projectCoreModel, true);
                    _changesetDataUpdater.DeleteChangeTrackingItem(projectId);
                }
                return result;
            }
            catch (BaseException ex)
            {
                Logger.Fatal("Exception", () => string.Format("Message: {0}\n Stacktrace: {1} at time {2}", (ex.InnerException ?? ex).Message, ex.StackTrace, TimeProvider.GetCurrentTime()));
                result.Result = ExportResult.Fail;
                result.ErrorMessages.Add(ex.Message);
                return result;
            }
        }

        /// <summary>
        /// Returns Guid.Empty when the project has no version row or its CurrentVersionId is not a
        /// valid Guid. A new repository is created from the container on each call.
        /// </summary>
        private Guid GetCurrentVersionOfProject(Guid projectGuid)
        {
            Guid currentVersionOfProject = Guid.Empty;
            var existingProject = _projectService.GetByGuid(projectGuid);
            var repository = InversionOfControlWrapper.GetInstance().Create<ICSRepository>();
            repository.NewQuery();
            var existingProjectVersion =repository
                                    .Where(x => x.ProjectId == existingProject.Id)
                                    .FirstOrDefault();
            if (existingProjectVersion != null)
                Guid.TryParse(existingProjectVersion.CurrentVersionId, out currentVersionOfProject);
            return currentVersionOfProject;
        }

        /// <summary>
        /// Any exception from the lookup is logged and treated as not present, which sends the
        /// download down the full-version path.
        /// </summary>
        private bool IsProjectPresent(Guid projectGuid)
        {
            bool isProjectPresent = false;
            try
            {
                var existingProject = _projectService.GetByGuid(projectGuid);
                if (existingProject != null)
                {
                    isProjectPresent = true;
                }
            }
            catch (Exception ex)
            {                           
                Logger.Fatal("Exception", () => string.Format("Message: {0}\n Stacktrace: {1} at time {2}", ex.Message, ex.StackTrace, TimeProvider.GetCurrentTime()));                     
            }
            return isProjectPresent;
        }

        protected virtual void OperationStatusChanged(string status)
        {
            OnOperationStatusChanged?.Invoke(this, status);
        }

        protected virtual void ProgressPercentChanged(int percent)
        {
            OnProgressPercentChanged?.Invoke(this, percent);
        }
        protected virtual void TokenExpired()
        {
           // default(EventArgs) is null, so subscribers receive a null EventArgs.
           OnTokenExpired?.Invoke(this, default(EventArgs));
        }
        protected virtual void ServiceNotAvailable(string message)
        {
            OnServiceNotAvailable?.Invoke(this, message);
        }
    }
}
