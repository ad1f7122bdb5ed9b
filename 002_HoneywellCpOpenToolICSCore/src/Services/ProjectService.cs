/*
 * Deletes a project and the records that refer to it, on top of a generic repository-backed
 * service whose ordering is set to project name. The constructor stores the transaction
 * coordinator and starts change tracking through the subscriber before any other call can run.
 * Delete first looks the project up. It then removes the project row and, only if that succeeds,
 * removes the rows in each dependent table whose ProjectId matches, resolving each repository from
 * the container at the moment it is used. Whether to commit or roll back depends on the project
 * row's result, and any exception forces a rollback.
 */
using System;
using System.Linq.Expressions;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
using Honeywell.CPOpen.Tool.ICS.Core.Model;
using Honeywell.CpOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.DAL.Interfaces;
using Honeywell.CPOpen.Tool.ICS.DAL.Models;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Logger;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util.IoC;
using Honeywell.CpOpen.Tool.ICS.Core;
using Project = Honeywell.CpOpen.Tool.ICS.DAL.Models.Project;

namespace Honeywell.CPOpen.Tool.ICS.Core.Services
{
	public class ProjectService : BaseService<ProjectCoreModel, Project>, IProjectService
	{
		private IChangeTrackerSubscriber _subscriber;
		private readonly ITransactionCoordinator _transactionCoordinator;
		/// <summary>
		/// The project repository goes to the base service, and Delete later reaches it as
		/// Repository.
		/// </summary>
		public ProjectService (IRepository<Project> projectRepository, IChangeTrackerSubscriber subscriber, ITransactionCoordinator transactionCoordinator)
			: base (projectRepository)
		{
			_transactionCoordinator = transactionCoordinator;

            _subscriber = subscriber;
            // Change tracking is started in the constructor, so every ProjectService instance
            // created begins its own subscription.
            _subscriber.SubscribeChangeTracking();

            // Sets the ordering expression inherited from the base service to sort by ProjectName.
            OrderByExpression = p => p.ProjectName;
		}

		public override bool Delete (int ProjectId)
		{
			// Looking the project up first means a missing ID ends the call with false and a log
			// entry before any transaction is opened. The loaded model also supplies the name used
			// in the exception log below.
			ProjectCoreModel project = GetById (ProjectId);
			if (project == null) {
				Logger.Error ("DeleteProject", () => "No project found with ID " + ProjectId + TimeProvider.GetCurrentTime ());
				return false;
			}

			DatabaseOperationResult deleteResult;
			try {
				// Everything from here until Commit or RollBack runs inside this one transaction.
				_transactionCoordinator.BeginTransaction (false);
				// Only the Id is set on the entity passed to the repository. The trailing false is
				// also passed to every child delete below.
				deleteResult = Repository.Delete (new Project (){ Id = ProjectId }, false);
				// Dependent rows are deleted only after the project row reports Success. The
				// return values of the child deletes are not inspected, so the commit depends on
				// the project result and on no exception being thrown.
				if (deleteResult == DatabaseOperationResult.Success) {
					// Delete all the records with the projectId.

    				InversionOfControlWrapper.GetInstance().Create<IRepository<Honeywell.CpOpen.Tool.ICS.DAL.Models.Accumulator>>().Delete(e => e.ProjectId == ProjectId, false);
					InversionOfControlWrapper.GetInstance().Create<IRepository<Honeywell.CpOpen.Tool.ICS.DAL.Models.AnalogFlag>>().Delete(e => e.ProjectId == ProjectId, false);
					InversionOfControlWrapper.GetInstance().Create<IRepository<Honeywell.CpOpen.Tool.ICS.DAL.Models.AnalogInput>>().Delete(e => e.ProjectId == ProjectId, false);
					InversionOfControlWrapper.GetInstance().Create<IRepository<Honeywell.CpOpen.Tool.ICS.DAL.Models.AnalogOutput>>().Delete(e => e.ProjectId == ProjectId, false);
					InversionOfControlWrapper.GetInstance().Create<IRepository<Honeywell.CpOpen.Tool.ICS.DAL.Models.AnalogValue>>().Delete(e => e.ProjectId == ProjectId, false);
					InversionOfControlWrapper.GetInstance().Create<IRepository<Honeywell.CpOpen.Tool.ICS.DAL.Models.BinaryFlag>>().Delete(e => e.ProjectId == ProjectId, false);
					InversionOfControlWrapper.GetInstance().Create<IRepository<Honeywell.CpOpen.Tool.ICS.DAL.Models.BinaryInput>>().Delete(e => e.ProjectId == ProjectId, false);
					InversionOfControlWrapper.GetInstance().Create<IRepository<Honeywell.CpOpen.Tool.ICS.DAL.Models.BinaryOutput>>().Delete(e => e.ProjectId == ProjectId, false);
					InversionOfControlWrapper.GetInstance().Create<IRepository<Honeywell.CpOpen.Tool.ICS.DAL.Models.BinaryValue>>().Delete(e => e.ProjectId == ProjectId, false);
					InversionOfControlWrapper.GetInstance().Create<IRepository<Honeywell.CPOpen.Tool.ICS.DAL.Models.ChangeTracking>>().Delete(e => e.ProjectId == ProjectId, false);
					InversionOfControlWrapper.GetInstance().Create<IRepository<CheckoutTestHistory>>().Delete(e => e.ProjectId == ProjectId, false);
					InversionOfControlWrapper.GetInstance().Create<IRepository<Honeywell.CpOpen.Tool.ICS.DAL.Models.Channel>>().Delete(e => e.ProjectId == ProjectId, false);
					InversionOfControlWrapper.GetInstance().Create<IRepository<CheckoutReasons>>().Delete(e => e.ProjectId == ProjectId, false);
					InversionOfControlWrapper.GetInstance().Create<IRepository<Honeywell.CpOpen.Tool.ICS.DAL.Models.Controller>>().Delete(e => e.ProjectId == ProjectId, false);
					InversionOfControlWrapper.GetInstance().Create<IRepository<Honeywell.CpOpen.Tool.ICS.DAL.Models.DataPoint>>().Delete(e => e.ProjectId == ProjectId, false);
					InversionOfControlWrapper.GetInstance().Create<IRepository<DataPointFCPosition>>().Delete(e => e.ProjectId == ProjectId, false);
					InversionOfControlWrapper.GetInstance().Create<IRepository<DataPointGroup>>().Delete(e => e.ProjectId == ProjectId, false);
					InversionOfControlWrapper.GetInstance().Create<IRepository<FunctionalCheckoutHistory>>().Delete(e => e.ProjectId == ProjectId, false);
                    InversionOfControlWrapper.GetInstance().Create<IRepository<FunctionalCheckoutReasonMapper>>().Delete(e => e.ProjectId == ProjectId, false);
                    InversionOfControlWrapper.GetInstance().Create<IRepository<HistoryReasonMapper>>().Delete(e => e.ProjectId == ProjectId, false);
					InversionOfControlWrapper.GetInstance().Create<IRepository<InstallChecklist>>().Delete(e => e.ProjectId == ProjectId, false);
					InversionOfControlWrapper.GetInstance().Create<IRepository<Honeywell.CpOpen.Tool.ICS.DAL.Models.MultiStateValue>>().Delete(e => e.ProjectId == ProjectId, false);
					InversionOfControlWrapper.GetInstance().Create<IRepository<ParameterPoint>>().Delete(e => e.ProjectId == ProjectId, false);
					InversionOfControlWrapper.GetInstance().Create<IRepository<Honeywell.CpOpen.Tool.ICS.DAL.Models.Plant>>().Delete(e => e.ProjectId == ProjectId, false);
					InversionOfControlWrapper.GetInstance().Create<IRepository<ProjectVersion>>().Delete(e => e.ProjectId == ProjectId, false);
					InversionOfControlWrapper.GetInstance().Create<IRepository<Segment>>().Delete(e => e.ProjectId == ProjectId, false);
					InversionOfControlWrapper.GetInstance().Create<IRepository<Honeywell.CpOpen.Tool.ICS.DAL.Models.Subnet>>().Delete(e => e.ProjectId == ProjectId, false);
					InversionOfControlWrapper.GetInstance().Create<IRepository<SOO>>().Delete(e => e.ProjectId == ProjectId, false);
					InversionOfControlWrapper.GetInstance().Create<IRepository<OverviewData>>().Delete(e => e.ProjectId == ProjectId, false);
					
					// Commit runs once, after every dependent table has been processed.
					_transactionCoordinator.Commit();
				} else {
					// The project row delete did not succeed, so no child rows were touched, the
					// transaction is undone and the final comparison returns false.
					_transactionCoordinator.RollBack();
				}    			
    		} catch (Exception exception) {
				// An exception from BeginTransaction, from the project delete or from any child
				// delete lands here.
				_transactionCoordinator.RollBack();
				// project is non-null here because the null case returned before the try block.
				Logger.Error("Exception", () => string.Format("Exception occurred during deletion of project {0}, Message: {1}\n Stacktrace: {2} at time {3}", project.ProjectName, exception.Message, exception.StackTrace, TimeProvider.GetCurrentTime()));
				return false;
			}

			// Returns true only when the project row delete returned Success and every later step
			// finished without throwing.
			return deleteResult == DatabaseOperationResult.Success;
		}
	}
}
