using System;
using System.Collections.Generic;
using System.Linq;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Sync;
using Honeywell.CPOpen.Tool.ICS.Core.Sync.EntityProcessor;
using Honeywell.CPOpen.Tool.ICS.DAL.Interfaces;
using Honeywell.CpOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.DAL.Models;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util.IoC;
using Honeywell.CPOpen.Tool.Server.Interfaces.Common;
using Honeywell.CPOpen.Tool.Server.Interfaces.Models.Sync;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Logger;

namespace Honeywell.CPOpen.Tool.ICS.Core.Sync
{
    /// <summary>
    /// ChangeSetDataUpdater class implements IChangeSetDataUpdater
    /// </summary>
    public class ChangesetDataUpdater : IChangesetDataUpdater
    {
        /// <summary>
        /// The ChangeSet entity processors
        /// </summary>
        private readonly IEnumerable<IChangesetEntityProcessor> _changesetEntityProcessors;

        /// <summary>
        /// The transaction coordinator
        /// </summary>
        private readonly ITransactionCoordinator _transactionCoordinator;

        /// <summary>
        /// The repository
        /// </summary>
        private readonly IRepository<ProjectVersion> _repository;

        /// <summary>
        /// The controller service
        /// </summary>
        private readonly IControllerService _controllerService;

        /// <summary>
        /// The project service
        /// </summary>
        private readonly IProjectService _projectService;

        /// <summary>
        /// The project change tracking service
        /// </summary>
        private readonly IChangeTrackingService _projectChangeTrackingService;

        /// <summary>
        /// Occurs when [on data type updated].
        /// </summary>
        public event EventHandler<string> onDataTypeUpdated;

        /// <summary>
        /// Occurs when [on progress percent updated].
        /// </summary>
        public event EventHandler<int> onProgressPercentUpdated; 

        /// <summary>
        /// Gets the change set entity processors.
        /// </summary>
        /// <value>
        /// The change set entity processors.
        /// </value>
        private IEnumerable<IChangesetEntityProcessor> ChangesetEntityProcessors
        {
            get
            {
                // Processors run in ascending execution order, so entities that others depend on
                // can be written first; the order is recomputed on every enumeration.
                return _changesetEntityProcessors.OrderBy(x => x.GetExecutionOrder());
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ChangesetDataUpdater" /> class.
        /// </summary>
        /// <param name="transactionCoordinator">The transaction coordinator.</param>
        /// <param name="repository">The repository.</param>
        /// <param name="projectService">The project service.</param>
        /// <param name="projectChangeTrackingService">The project change tracking service.</param>
        /// <param name="controllerService">The controller service.</param>
        public ChangesetDataUpdater(ITransactionCoordinator transactionCoordinator, IRepository<ProjectVersion> repository, IProjectService projectService, IChangeTrackingService projectChangeTrackingService, IControllerService controllerService)
        {
            // Processors come from the IoC container rather than the constructor, so every
            // registered IChangesetEntityProcessor takes part.
            _changesetEntityProcessors = InversionOfControlWrapper.GetInstance().CreateAll<IChangesetEntityProcessor>();
            _transactionCoordinator = transactionCoordinator;
            _repository = repository;
            _controllerService = controllerService;
            _projectService = projectService;
            _projectChangeTrackingService = projectChangeTrackingService;
        }

        /// <summary>
        /// Updates the name of the project.
        /// </summary>
        /// <param name="projectName">Name of the project.</param>
        /// <param name="projectGuid">The project unique identifier.</param>
        /// <returns></returns>
        public DatabaseOperationResult UpdateProjectName(string projectName, string projectGuid)
        {
            // Throws FormatException for a null or malformed GUID; an unknown project is reported
            // as success.
            var guid = Guid.Parse(projectGuid);
            var project = _projectService.GetByGuid(guid);
            if (project == null)
            {
                return DatabaseOperationResult.Success;
            }

            // Skips the save when the name is unchanged.
            if (project.ProjectName == projectName)
            {
                return DatabaseOperationResult.Success;
            }

            project.ProjectName = projectName;
            return _projectService.Save(project, true) ? DatabaseOperationResult.Success : DatabaseOperationResult.UpdateFailed;
        }

        /// <summary>
        /// Updates the version of the project.
        /// </summary>
        /// <param name="id">The project identifier.</param>
        /// <param name="lastestVersion">Latest version of a project.</param>
        /// <param name="inTransaction">Boolean to indicate that the save should be performed within the transaction.</param>
        /// <returns></returns>
        public int UpdateProjectVersion(int id, string lastestVersion, bool inTransaction = false)
        {
            // Resets any filter left on the shared repository before querying.
            _repository.NewQuery();
            var projectVersion = _repository.Where(x => x.ProjectId == id).FirstOrDefault();
            if (projectVersion == null)
            {
                projectVersion = new ProjectVersion();
                projectVersion.ProjectId = id;
                projectVersion.CloudVersionId = 0;
                projectVersion.CurrentVersionId = lastestVersion;
                // A new version row starts with CloudVersionId 0; the return value is the
                // repository's operation code.
                return inTransaction ? _repository.Insert(projectVersion, true).OperationResult : _repository.Insert(projectVersion, false).OperationResult;  
            }

            projectVersion.CurrentVersionId = lastestVersion;
            // Inside a transaction no original entity is passed; outside it the stored copy is
            // fetched for change comparison.
            return inTransaction ? (int)_repository.Update(projectVersion, null) : (int)_repository.Update(projectVersion, _repository.GetOriginalEntity(projectVersion));        
        }

        /// <summary>
        /// Updates the project data from ChangeSet asynchronous.
        /// </summary>
        /// <param name="projectGuid">The project unique identifier.</param>
        /// <param name="changeset">The changeset.</param>
        /// <param name="serverType">Server type.</param>
        /// <returns></returns>
        public InsertOperationResult UpdateProjectDataFromChangesetAsync(Guid projectGuid, Changeset changeset, ServerType serverType)
        {
            var result = new InsertOperationResult { IsCompleted = true };

            // All three passes and the version update share this transaction, so any failure rolls
            // back every change from the changeset.
            _transactionCoordinator.BeginTransaction(true);

            try
            {
                var project = _projectService.GetByGuid(projectGuid);
                if (project != null)
                {
                    // Caches are scoped to the project when it already exists locally, and cleared
                    // in finally whatever the outcome.
                    DataCacheHolder.BuildCaches(project.Id, project.Guid);
                }
                else
                {
                    DataCacheHolder.BuildCaches();
                }

                Logger.Info("ChangesetDataUpdater", () => "ImportCPOProject : UpdateProjectDataFromChangesetAsync : Start @ :" + TimeProvider.GetCurrentTime());
                var processedChangesetsCount = 0;

                // Adds run before edits and edits before removes; processedChangesetsCount carries
                // across all three passes so progress keeps rising over the whole changeset.
                ProcessChangesets(projectGuid, changeset.ChangesetItems, Honeywell.CPOpen.Tool.Server.Interfaces.Common.Operation.Add, ref processedChangesetsCount, ProgressPercentUpdated);
                ProcessChangesets(projectGuid, changeset.ChangesetItems, Honeywell.CPOpen.Tool.Server.Interfaces.Common.Operation.Edit, ref processedChangesetsCount, ProgressPercentUpdated);
                ProcessChangesets(projectGuid, changeset.ChangesetItems, Honeywell.CPOpen.Tool.Server.Interfaces.Common.Operation.Remove, ref processedChangesetsCount, ProgressPercentUpdated);

                // Looked up again after the add pass because a newly imported project only exists
                // from that point; a missing project throws and rolls back.
                var currentProjectId = _projectService.GetByGuid(changeset.ProjectId).Id;
                var projectVersionCode = this.UpdateProjectVersion(currentProjectId, changeset.ProjectLocalVersionId, true);

                // Anything other than 1 is treated as failure, which aborts and rolls back the
                // whole import.
                if (projectVersionCode != 1)
                {
                    throw new BaseException("Error Occured while updating version");
                }

                _transactionCoordinator.Commit();
            }
            catch (Exception ex)
            {
                // Failure is reported through the result rather than rethrown; the detailed
                // exception only goes to the log.
                var message = "Failed to update data  from " + serverType.ToString();
                Logger.Fatal("ChangesetDataUpdater", () => string.Format("Message: {0}\n Stacktrace: {1} at time {2}", ex.Message, ex.StackTrace, TimeProvider.GetCurrentTime()));
                _transactionCoordinator.RollBack();
                result.IsCompleted = false;
                result.ErrorMessages = new List<string> { message };
            }
            finally
            {
                DataCacheHolder.ClearCaches();
            }

            return result;
        }

        /// <summary>
        /// Processes the change sets.
        /// </summary>
        /// <param name="projectGuid">The project unique identifier.</param>
        /// <param name="changesets">The ChangeSets.</param>
        /// <param name="operation">The operation.</param>
        /// <param name="processedChangesetsCount">The processed changesets count.</param>
        /// <param name="progressCallback">The progress callback.</param>
        private void ProcessChangesets(Guid projectGuid, IEnumerable<ChangesetItem> changesets, Operation operation, ref int processedChangesetsCount, Action<int> progressCallback)
        {
            // Counts every item of every operation, so percent is relative to the whole changeset;
            // for example 30 adds of 120 items give 25 after the add pass.
            int totalChangesetsCount = changesets.Count();

            var operationMessage = string.Empty;
            switch (operation)
            {
                case Operation.Add:
                    operationMessage = "Importing ";
                    break;
                case Operation.Edit:
                case Operation.Remove:
                    operationMessage = "Updating ";
                    break;
            }

            foreach (var changesetItemProcessor in ChangesetEntityProcessors)
            {
                Logger.Info("ChangesetDataUpdater", () => "ImportCPOProject : ProcessChangesets : Start @ :" + TimeProvider.GetCurrentTime());
                // Each processor gets only the items of the current operation whose entity type it
                // supports; items matching no processor are never processed or counted.
                var changesetItemsSupportedByProcessor = changesets.Where(x => x.Operation == operation).Where(x => changesetItemProcessor.IsEntityTypeSupported(x.EntityType)).ToList();

               
                Logger.Debug("ChangesetDataUpdater", () => "ImportCPOProject : ProcessChangesets : changesetItemsSupportedByProcessor.Any" + changesetItemsSupportedByProcessor.Any().ToString());
                if (changesetItemsSupportedByProcessor.Any())
                {
                    Logger.Debug("ChangesetDataUpdater", () => "ImportCPOProject : ProcessChangesets : changesetItemsSupportedByProcessor EntityType" + changesetItemsSupportedByProcessor[0].EntityType.ToString());
                    // The status text uses the first item's entity type, even if the processor
                    // handles several types.
                    var entityTypeName = changesetItemsSupportedByProcessor[0].EntityType.ToString();
                    this.DataTypeUpdated(operationMessage + entityTypeName + "(s) data...");
                    changesetItemProcessor.ProcessAsync(changesetItemsSupportedByProcessor, projectGuid);
                    //Updates the current processed changesets count.
                    processedChangesetsCount = processedChangesetsCount + changesetItemsSupportedByProcessor.Count();
                }

                //Update the percentage of the total sync operations.
                var percent = totalChangesetsCount == 0 ? 100 : (int)(processedChangesetsCount / (double)totalChangesetsCount * 100);
                if (progressCallback != null)
                {
                    //Updating the progress text and status bar.
                    progressCallback(percent);
                }
            }
        }

        /// <summary>
        /// Updates the controller binary details.
        /// </summary>
        /// <param name="controllers">The controller.</param>
        /// <returns></returns>
        public bool UpdateControllerBinaryDetails(IList<BinaryDetails> controllers)
        {
            try
            {
                // All controller updates commit together; any exception rolls them all back and
                // returns false.
                _transactionCoordinator.BeginTransaction(false);

                foreach (var controller in controllers)
                {
                    var controllerEntity = _controllerService.GetByGuid(controller.ControllerGuid);

                    // Controllers not found locally are skipped without failing the batch.
                    if (controllerEntity != null)
                    {
                        controllerEntity.LastBinaryGenerated = controller.BinaryDate;
                        controllerEntity.LastBinaryGeneratedSize = controller.BinaryFileSize;
                        // The boolean result of Save is ignored; only an exception marks the batch
                        // as failed.
                        _controllerService.Save(controllerEntity, false);
                    }
                }

                _transactionCoordinator.Commit();
            }
            catch (Exception ex)
            {
                Logger.Fatal("Exception", () => string.Format("Message: {0}\n Stacktrace: {1} at time {2}", ex.Message, ex.StackTrace, TimeProvider.GetCurrentTime()));
                _transactionCoordinator.RollBack();
                return false;
            }

            return true;
        }

        /// <summary>
        /// Deletes the change tracking item.
        /// </summary>
        /// <param name="projectId">The project identifier.</param>
        public void DeleteChangeTrackingItem(int projectId)
        {
            // Deletes each tracking item one by one, outside any transaction started here, so a
            // failure part way leaves earlier deletions in place.
            var items = _projectChangeTrackingService.GetFiltered(new ChangeTrackingSearchParameters
            {
                ProjectId = projectId
            });

            foreach (var item in items)
            {
                _projectChangeTrackingService.Delete(item);
            }
        }

        /// <summary>
        /// Invokes data updated event
        /// </summary>
        /// <param name="dataType">the data type being updated</param>
        protected virtual void DataTypeUpdated(string dataType)
        {
            if (this.onDataTypeUpdated != null)
            {
                this.onDataTypeUpdated(this, dataType);
            }
        }

        /// <summary>
        /// Invokes progress update event
        /// </summary>
        /// <param name="percent">percent</param>
        protected virtual void ProgressPercentUpdated(int percent)
        {
            if (this.onProgressPercentUpdated != null)
            {
                this.onProgressPercentUpdated(this, percent);
            }
        }
    }
}
