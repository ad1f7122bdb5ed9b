/*
 * Drives two-way project sync with Studio through the client adapter, and records each outcome
 * through the project and changeset services. Export sends the latest local changeset and, on
 * success, stamps the project's sync time and clears its change tracking. Import asks Studio for
 * its open project, then fetches changesets newer than the locally stored version and hands them
 * to the changeset updater. The full-download variant asks from Guid.Empty instead. Binary import
 * only runs when Studio's open project matches the local one. Every operation first points the
 * adapter at the given Studio address. Status text from the adapter, the updater and the import
 * steps is forwarded through one event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Sync;
using Honeywell.CPOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Core.Sync.ClientAdapter;
using Honeywell.CPOpen.Tool.ICS.Core.Util;
using Honeywell.CPOpen.Tool.ICS.DAL.Interfaces;
using Honeywell.CPOpen.Tool.ICS.DAL.Models;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Logger;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util.IoC;
using Honeywell.CPOpen.Tool.Server.Interfaces.Common;
using Honeywell.CPOpen.Tool.Server.Interfaces.Models.Sync;

namespace Honeywell.CPOpen.Tool.ICS.Core.Sync
{
    public class SyncCoordinator : ISyncCoordinator
    {
        private readonly IStudioClientAdapter _studioClientAdapter;
        private readonly IChangesetDataUpdater _changesetDataUpdater;
        private readonly IProjectService _projectService;
        private readonly IChangesetDataRetriever _changesetDataRetriever;
        /// <summary>
        /// Carries plain status strings: connection status from the adapter, data-type progress
        /// from the updater and the import progress message raised in this class.
        /// </summary>
        public event EventHandler<string> OnOperationStatusChanged;

        public SyncCoordinator(IStudioClientAdapter studioClientAdapter, IChangesetDataUpdater changesetDataUpdater,
                               IProjectService projectService, IChangesetDataRetriever changesetDataRetriever)
        {
            _studioClientAdapter = studioClientAdapter;
            _changesetDataUpdater = changesetDataUpdater;
            _projectService = projectService;
            _changesetDataRetriever = changesetDataRetriever;
            // Subscribing in the constructor lets status from both collaborators reach
            // OnOperationStatusChanged from the moment the coordinator exists.
            _changesetDataUpdater.onDataTypeUpdated += _changesetDataUpdater_onDataTypeUpdated;
            _studioClientAdapter.onConnectionEstablished += _studioClientAdapter_onConnectionEstablished;
        }

        private void _studioClientAdapter_onConnectionEstablished(object sender, string connectionStatus)
        {
            OperationStatusChanged(connectionStatus);
        }

        private void _changesetDataUpdater_onDataTypeUpdated(object sender, string status)
        {
            OperationStatusChanged(status);
        }

        public ExportResult ExportChangesetToStudio(string ipAddressOfStudio, string passcode, int projectId)
        {
            try
            {
                // The address is set before any other adapter call, because each call below goes
                // to that host.
                _studioClientAdapter.SetIpAddressOfStudio(ipAddressOfStudio);
                var changeset = _changesetDataRetriever.GetLatestChangeset(projectId);
                // An empty changeset returns Synced without an export call to Studio.
                if (changeset.ChangesetItems.Count <= 0)
                {
                    return ExportResult.Synced;
                }

                var exportVersionId = _studioClientAdapter.ExportChangesetToStudio(changeset, passcode);
                // The adapter signals a failed export with an empty version GUID, so no local
                // state is changed in that case.
                if (exportVersionId == Guid.Empty)
                {
                    return ExportResult.Fail;
                }
                // The integer from the updater is cast straight to ExportResult below, so its
                // values must match that enum's values.
                var result = _changesetDataUpdater.UpdateProjectVersion(projectId, exportVersionId.ToString(), false);
                if (result == (int)ExportResult.Success)
                {
                    var projctModel = _projectService.GetById(projectId);
                    projctModel.LastSyncedDateTime = DateTimeExtensions.ToStringICS(DateTime.Now);
                    // The sync time is stored as text from local DateTime.Now, formatted by
                    // ToStringICS.
                    _projectService.Save(projctModel, true);
                    // Change tracking is cleared only after the project save, so if anything
                    // earlier fails, the tracked items stay for the next export.
                    _changesetDataUpdater.DeleteChangeTrackingItem(projectId);
                }
                return (ExportResult)result;
            }
            catch (BaseException ex)
            {
                // Only BaseException is caught here; the logged message prefers the inner
                // exception, and the caller just sees Fail.
                Logger.Fatal("Exception", () => string.Format("Message: {0}\n Stacktrace: {1} at time {2}", (ex.InnerException ?? ex).Message, ex.StackTrace, TimeProvider.GetCurrentTime()));
                return ExportResult.Fail;
            }
        }

        public ImportFileOperationStatus GetBinaryFiles(string ipAddress, int projectId,IList<string> controllerList, string passcode)
        {
            _studioClientAdapter.SetIpAddressOfStudio(ipAddress);
            // These reads and the open-project check run outside the try, so exceptions from them
            // are not turned into Failed.
            var project = _projectService.GetById(projectId);
            var dbGuid = project.Guid;
            var currentProject = _studioClientAdapter.GetCurrentOpenProject(passcode);
            if (currentProject?.Project == null)
            {
                return ImportFileOperationStatus.Failed;
            }
            // The comparison is ordinal string equality against Guid.ToString(), which gives
            // lowercase hyphenated text, so a stored Guid in another case or format counts as a
            // mismatch.
            if (dbGuid != currentProject.Project.ProjectGuid.ToString())
            {
                return ImportFileOperationStatus.Failed;
            }
            try
            {
                ImportBinariesOperationResultAsList importBinariesOperationResult = _studioClientAdapter.ImportBinary(controllerList,projectId);
                if (importBinariesOperationResult.ImportBinariesOperationStatus == ImportFileOperationStatus.Successful)
                {
                   // A successful binary import still reports Failed unless the updater also
                   // stores the binary details.
                   return _changesetDataUpdater.UpdateControllerBinaryDetails(importBinariesOperationResult.BinaryDetails) ? ImportFileOperationStatus.Successful : ImportFileOperationStatus.Failed;
                }
                // Any non-successful status from the adapter is passed through unchanged.
                return importBinariesOperationResult.ImportBinariesOperationStatus;
            }
            catch (BaseException ex)
            {
                Logger.Fatal("Exception", () => string.Format("Message: {0}\n Stacktrace: {1} at time {2}", (ex.InnerException ?? ex).Message, ex.StackTrace, TimeProvider.GetCurrentTime()));
                return ImportFileOperationStatus.Failed;
            }
        }

        public InsertOperationResult DownloadLatestVersionFromStudio(string ipAddressOfStudio, string passcode, int selectedProjectId)
        {
            // The result starts as completed and is replaced by the updater's result when the
            // import runs.
            var resultOfInsertOperation = new InsertOperationResult { IsCompleted = true };
            try
            {
                _studioClientAdapter.SetIpAddressOfStudio(ipAddressOfStudio);
                Logger.Info("ChangesetDataUpdater", () => "ImportCPOProject : IMPORT WORKFLOW : Start @ :" + TimeProvider.GetCurrentTime());

                var openProject = _studioClientAdapter.GetCurrentOpenProject(passcode);
                if (!openProject.IsCompleted)
                {
                    // A failed open-project query becomes a plain Exception, which the
                    // BaseException catch below does not handle, so it propagates to the caller.
                    throw new Exception(string.Join(":", openProject.ErrorMessages.ToArray()));
                }
                var projectEntity = _projectService.GetByGuid(openProject.Project.ProjectGuid);

                // A positive selectedProjectId requires Studio's open project to already exist
                // locally with that same id. Zero or negative skips the check, which lets a
                // project with no local row through; GetCurrentVersionOfProject then returns
                // Guid.Empty.
                if (selectedProjectId > 0)
                {
                    if (projectEntity == null || projectEntity.Id != selectedProjectId)
                    {
                        resultOfInsertOperation.IsCompleted = false;
                        resultOfInsertOperation.IsVersionInvalid = true;
                        return resultOfInsertOperation;
                    }
                    
                }

                // The stored version is the base from which Studio returns newer changesets.
                var latestProjectVersionInDB = GetCurrentVersionOfProject(openProject.Project.ProjectGuid);

                var changesets = _studioClientAdapter.GetLatestChangesets(openProject.Project.ProjectGuid, latestProjectVersionInDB, passcode);
                // The project name is updated from Studio before the changesets are applied.
                _changesetDataUpdater.UpdateProjectName(openProject.Project.Name, openProject.Project.ProjectGuid.ToString());
                OperationStatusChanged("Received data.Initializing import...");
                resultOfInsertOperation = _changesetDataUpdater.UpdateProjectDataFromChangesetAsync(openProject.Project.ProjectGuid, changesets, ServerType.NcpOpen);
                Logger.Info("ChangesetDataUpdater", () => "ImportCPOProject : IMPORT WORKFLOW : End @ :" + TimeProvider.GetCurrentTime());
                if (resultOfInsertOperation.IsCompleted)
                {
                    // The project is read again by GUID rather than reusing projectEntity, which
                    // was loaded before the import and is null when no local row existed then.
                    var projectCoreModel = _projectService.GetByGuid(openProject.Project.ProjectGuid);
                    resultOfInsertOperation.Id = projectCoreModel.Id;
                    projectCoreModel.LastSyncedDateTime = DateTimeExtensions.ToStringICS(DateTime.Now);
                    _projectService.Save(projectCoreModel, false);
                }
                return resultOfInsertOperation;
            }
            catch (BaseException ex)
            {
                resultOfInsertOperation.IsCompleted = false;
                resultOfInsertOperation.ErrorMessages = new List<string> {ex.Message};
                // IsVersionInvalid is set only when the exception's UserMessage contains this
                // exact text; other failures just carry the exception message.
                if (!string.IsNullOrEmpty(ex.UserMessage) && ex.UserMessage.Contains("Provided version is not valid."))
                {
                    resultOfInsertOperation.IsVersionInvalid = true;
                }
                return resultOfInsertOperation;

            }
        }

        /// <summary>
        /// Follows DownloadLatestVersionFromStudio but without the selected-project check, and
        /// passes Guid.Empty as the base version. Guid.Empty is the same value
        /// GetCurrentVersionOfProject returns when no local version exists.
        /// </summary>
        public InsertOperationResult FullDownloadFromStudioInCaseOfSyncOrReimportFailure(string ipAddressOfStudio, string passcode)
        {
            var resultOfInsertOperation = new InsertOperationResult { IsCompleted = true };
            try
            {
                _studioClientAdapter.SetIpAddressOfStudio(ipAddressOfStudio);
                Logger.Info("ChangesetDataUpdater", () => "Full download : IMPORT WORKFLOW : Start @ :" + TimeProvider.GetCurrentTime());

                var openProject = _studioClientAdapter.GetCurrentOpenProject(passcode);
                if (!openProject.IsCompleted)
                {
                    throw new Exception(string.Join(":", openProject.ErrorMessages.ToArray()));
                }

                var changesets = _studioClientAdapter.GetLatestChangesets(openProject.Project.ProjectGuid, Guid.Empty, passcode);
                _changesetDataUpdater.UpdateProjectName(openProject.Project.Name, openProject.Project.ProjectGuid.ToString());
                OperationStatusChanged("Received data.Initializing import...");
                resultOfInsertOperation = _changesetDataUpdater.UpdateProjectDataFromChangesetAsync(openProject.Project.ProjectGuid, changesets, ServerType.NcpOpen);
                Logger.Info("ChangesetDataUpdater", () => "Full Download : IMPORT WORKFLOW : End @ :" + TimeProvider.GetCurrentTime());
                if (resultOfInsertOperation.IsCompleted)
                {
                    // Read again by GUID after the import, and its Id is returned to the caller.
                    var projctModel = _projectService.GetByGuid(openProject.Project.ProjectGuid);
                    resultOfInsertOperation.Id = projctModel.Id;
                    projctModel.LastSyncedDateTime = DateTimeExtensions.ToStringICS(DateTime.Now);
                    _projectService.Save(projctModel, false);
                }
                return resultOfInsertOperation;
            }
            catch (BaseException ex)
            {
                resultOfInsertOperation.IsCompleted = false;
                resultOfInsertOperation.ErrorMessages = new List<string> { ex.Message };
                // The same UserMessage text test as the incremental import decides
                // IsVersionInvalid.
                if (!string.IsNullOrEmpty(ex.UserMessage) && ex.UserMessage.Contains("Provided version is not valid."))
                {
                    resultOfInsertOperation.IsVersionInvalid = true;
                }
                return resultOfInsertOperation;
            }
        }

        /// <summary>
        /// Returns Guid.Empty when the project has no local row, when it has no ProjectVersion row,
        /// or when CurrentVersionId does not parse. If several ProjectVersion rows exist, the first
        /// one returned is used.
        /// </summary>
        private Guid GetCurrentVersionOfProject(Guid projectGuid)
        {
            Guid latestProjectVersion = Guid.Empty;

            var existingProject = _projectService.GetByGuid(projectGuid);
            
            if (existingProject == null)
            {
                return latestProjectVersion;
            }

            // The repository is resolved from the IoC wrapper on each call rather than injected
            // through the constructor.
            ProjectVersion projectVersion = InversionOfControlWrapper.GetInstance().Create<IRepository<ProjectVersion>>()
                                 .Where(x => x.ProjectId == existingProject.Id)
                                 .FirstOrDefault();

            if (projectVersion != null)
            {
                Guid.TryParse(projectVersion.CurrentVersionId, out latestProjectVersion);
            }

            return latestProjectVersion;
        }

        /// <summary>
        /// Virtual so a subclass can intercept status changes; the null-conditional Invoke does
        /// nothing when no handler is attached.
        /// </summary>
        protected virtual void OperationStatusChanged(string status)
        {
            OnOperationStatusChanged?.Invoke(this, status);
        }
    }
}
