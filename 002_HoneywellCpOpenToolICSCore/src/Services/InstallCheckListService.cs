namespace Honeywell.CPOpen.Tool.ICS.Core.Services
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Honeywell.CpOpen.Tool.ICS.Core;
    using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
    using Honeywell.CPOpen.Tool.ICS.Core.Model;
    using Honeywell.CPOpen.Tool.ICS.DAL.Interfaces;
    using Honeywell.CPOpen.Tool.ICS.DAL.Models;
    using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;
    using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Logger;
    using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;

    /// <summary>
    /// The InstallCheckList service
    /// </summary>
    public class InstallCheckListService : BaseService<InstallChecklistCoreModel, InstallChecklist>, IInstallCheckListService
    {
        /// <summary>
        /// The controller service
        /// </summary>
        private readonly IControllerService _controllerService;

        /// <summary>
        /// The transaction coordinator
        /// </summary>
        private readonly ITransactionCoordinator _transactionCoordinator;

        /// <summary>
        /// Initializes a new instance of the <see cref="InstallCheckListService" /> class.
        /// </summary>
        /// <param name="installCheckListRepository">The installation check list repository.</param>
        /// <param name="controllerService">The controller service.</param>
        /// <param name="transactionCoordinator">The transaction coordinator.</param>
        public InstallCheckListService(IRepository<InstallChecklist> installCheckListRepository, IControllerService controllerService, ITransactionCoordinator transactionCoordinator) : base(installCheckListRepository)
        {
            _controllerService = controllerService;
            _transactionCoordinator = transactionCoordinator;
        }

        /// <summary>
        /// Deletes the specified model.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <returns>Whether the model was deleted or not</returns>
        /// <exception cref="System.ArgumentNullException">model</exception>
        public override bool Delete(InstallChecklistCoreModel model)
        {
            if (model == null)
            {
                throw new ArgumentNullException(nameof(model));
            }

            // The base delete is keyed by the controller id, so the checklist row is located
            // through its controller rather than by a checklist id.
            return base.Delete(model.ControllerId);
        }

        /// <summary>
        /// Creates the specified model.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <param name="trackChanges">if set to <c>true</c> [track changes].</param>
        /// <returns>Whether the model was created or not</returns>
        /// <exception cref="System.ArgumentNullException">model</exception>
        public override bool Create(InstallChecklistCoreModel model, bool trackChanges = true)
        {
            if (model == null)
            {
                throw new ArgumentNullException(nameof(model));
            }

            // The controller update and the checklist insert share one transaction, so a failure
            // in either step rolls back both and leaves the controller status unchanged.
            try
            {
                _transactionCoordinator.BeginTransaction();
                // The controller is marked Installed only when all four checks pass; an incomplete
                // checklist is still created but leaves the controller status untouched.
                if (model.IsControllerInstalled && model.IsNetworkInstalled && model.IsPowerLineInstalled && model.IsPointWired)
                {
                    var controller = _controllerService.GetById(model.ControllerId);
                    if (controller == null)
                    {
                        // A checklist whose controller no longer exists is not created; the
                        // transaction is rolled back before anything else is written.
                        _transactionCoordinator.RollBack();
                        return false;
                    }

                    controller.InstallationStatus = (int)InstallationStatus.Installed;
                    if (!_controllerService.Save(controller, trackChanges))
                    {
                        _transactionCoordinator.RollBack();
                        return false;
                    }
                }

                // The checklist is written after the controller is saved, so a failed checklist
                // insert must roll back the controller change made above.
                var result = base.Create(model, trackChanges);
                if (!result)
                {
                    _transactionCoordinator.RollBack();
                }
                else
                {
                    _transactionCoordinator.Commit();
                }

                return result;
            }
            catch (Exception ex)
            {
                // The error is logged and the transaction rolled back before rethrowing, so
                // callers still see the original exception.
                Logger.Fatal("Exception", () => $"Message: {ex.Message}\n Stacktrace: {ex.StackTrace} at time {TimeProvider.GetCurrentTime()}");
                _transactionCoordinator.RollBack();
                throw;
            }
        }

        /// <summary>
        /// Create or update all entities
        /// </summary>
        /// <param name="models">List of entities</param>
        /// <param name="trackChanges">Track changes flag</param>
        /// <returns>Result</returns>
        public override bool CreateAll(IList<InstallChecklistCoreModel> models, bool trackChanges = true)
        {
            if (models == null)
            {
                throw new ArgumentNullException(nameof(models));
            }

            // An empty list needs no transaction and counts as success.
            if (!models.Any())
            {
                return true;
            }

            try
            {
                _transactionCoordinator.BeginTransaction();
                // Controllers are updated one by one inside a single transaction; one missing or
                // unsaved controller rolls back the whole batch, including controllers already
                // updated earlier in the loop.
                foreach (var installationCheckListModel in models)
                {
                    if (installationCheckListModel.IsControllerInstalled && installationCheckListModel.IsNetworkInstalled && installationCheckListModel.IsPowerLineInstalled && installationCheckListModel.IsPointWired)
                    {
                        var controller = _controllerService.GetById(installationCheckListModel.ControllerId);
                        if (controller == null)
                        {
                            _transactionCoordinator.RollBack();
                            return false;
                        }

                        controller.InstallationStatus = (int)InstallationStatus.Installed;
                        if (!_controllerService.Save(controller, trackChanges))
                        {
                            _transactionCoordinator.RollBack();
                            return false;
                        }
                    }
                }

                // All checklists are created only after every controller update succeeded, so the
                // batch is all or nothing.
                var result = base.CreateAll(models, trackChanges);
                if (!result)
                {
                    _transactionCoordinator.RollBack();
                }
                else
                {
                    _transactionCoordinator.Commit();
                }

                return result;
            }
            catch (Exception ex)
            {
                Logger.Fatal("Exception", () => $"Message: {ex.Message}\n Stacktrace: {ex.StackTrace} at time {TimeProvider.GetCurrentTime()}");
                _transactionCoordinator.RollBack();
                throw;
            }
        }

        /// <summary>
        /// Saves the specified model.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <param name="trackChanges">if set to <c>true</c> [track changes].</param>
        /// <returns>
        /// Whether the model was saved or not
        /// </returns>
        public override bool Save(InstallChecklistCoreModel model, bool trackChanges = true)
        {
            try
            {
                // Unlike Create, this path also sets the controller back to NotInstalled when a
                // check is cleared. The two saves do not share a transaction, so the checklist may
                // stay saved when the status update fails.
                return base.Save(model, trackChanges) && UpdateInstallationStatus(model);
            }
            catch (Exception)
            {
                // Any exception, including a null model, is swallowed and reported as a plain
                // false.
                return false;
            }
        }

        /// <summary>
        /// Gets the collection of entities for the specified filter
        /// </summary>
        /// <param name="filter">Search filter </param>
        /// <returns>List of ientities</returns>
        public IEnumerable<InstallChecklistCoreModel> GetFiltered(InstallChecklistSearchParameters filter)
        {
            if (filter == null)
            {
                throw new ArgumentNullException(nameof(filter));
            }

            // The repository holds query state, so NewQuery resets earlier filters before new
            // Where clauses are added; each Where narrows the same query.
            Repository.NewQuery();
            if (filter.ProjectId.HasValue)
            {
                Repository.Where(ic => ic.ProjectId == filter.ProjectId);
            }

            if (filter.ControlelrId.HasValue)
            {
                Repository.Where(ic => ic.ControllerId == filter.ControlelrId);
            }

            return ObjectMapper.GetInstance().Map<InstallChecklistCoreModel, InstallChecklist>(Repository);
        }

        /// <summary>
        /// Gets the stored entity for the controller of the specified entity.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <returns>The stored installation checklist</returns>
        protected override InstallChecklist GetOriginalEntity(InstallChecklist entity)
        {
            // The stored checklist is matched by controller id, not by its own id, so each
            // controller is expected to have at most one checklist.
            Repository.NewQuery();

            return Repository.Where(i => i.ControllerId == entity.ControllerId).FirstOrDefault();
        }

        /// <summary>
        /// Updates the installation status.
        /// </summary>
        /// <param name="installChecklist">The installation checklist.</param>
        /// <returns>Whether the installation status was updated or not</returns>
        private bool UpdateInstallationStatus(InstallChecklistCoreModel installChecklist)
        {
            // Status is derived from all four checks: any false flag yields NotInstalled.
            int installationStatus = installChecklist.IsControllerInstalled && installChecklist.IsNetworkInstalled && installChecklist.IsPowerLineInstalled && installChecklist.IsPointWired ? (int)InstallationStatus.Installed : (int)InstallationStatus.NotInstalled;
            var controller = _controllerService.GetById(installChecklist.ControllerId);
            if (controller == null)
            {
                return false;
            }

            controller.InstallationStatus = installationStatus;
            return _controllerService.Save(controller);
        }
    }
}
