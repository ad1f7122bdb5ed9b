/*
 * Exercises the data layer against a new database per test, with services taken from
 * TestApp.Create. Tracked creates, saves and deletes write change-tracking rows, while calls
 * passed false write none. A rolled-back transaction undoes both the data and its change rows.
 * Point checkout details are upserted and deleted by data point id. UpgradeDatabase carries
 * project rows from an altered copy into the current schema. Changes reads back the change rows of
 * one project.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Honeywell.CpOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
using Honeywell.CPOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.DAL.Interfaces;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Honeywell.CPOpen.Tool.ICS.Presentation.Interfaces;
using Honeywell.CPOpen.Tool.Server.Interfaces.Common;
using SQLite;
using Tests.Support;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Tests in one xUnit collection never run in parallel, so classes sharing TestApp don't
    /// interfere.
    /// </summary>
    [Collection(AppCollection.Name)]
    public class DataLayerTests
    {
        private readonly IProjectService _projects;
        private readonly IControllerService _controllers;
        private readonly IOverviewDataService _overview;

        public DataLayerTests()
        {
            // xUnit builds a new instance for each test, so every test opens a database of its
            // own.
            TestApp.OpenNewDatabase();
            // Building the project service subscribes change tracking, as at start-up.
            _projects = TestApp.Create<IProjectService>();
            _controllers = TestApp.Create<IControllerService>();
            _overview = TestApp.Create<IOverviewDataService>();
        }

        [Fact]
        public void Tracked_writes_record_their_changes_and_untracked_writes_none()
        {
            var project = NewProject();
            // Passing false skips change tracking, so neither the project nor VAV-1 leaves a row.
            Assert.True(_projects.Create(project, false));
            var quiet = NewController(project.Id, "VAV-1");
            Assert.True(_controllers.Create(quiet, false));
            Assert.Empty(Changes(project.Id));

            var added = NewController(project.Id, "AHU-1");
            Assert.True(_controllers.Create(added));
            var rows = Changes(project.Id);
            // Rows are recorded per property, so every row of this create is an Add for the new
            // controller, and the name row is found by PropertyName.
            Assert.All(rows, r => Assert.True(r.EntityId == added.Id && r.Operation == Operation.Add));
            Assert.Equal("AHU-1", rows.Single(r => r.PropertyName == "ControllerName").PropertyNewValue);

            quiet.ControllerName = "VAV-2";
            Assert.True(_controllers.Save(quiet));
            // Only the changed property is recorded for an edit, giving exactly one row for VAV-1.
            var edit = Assert.Single(Changes(project.Id), r => r.EntityId == quiet.Id);
            Assert.Equal(new object[] { Operation.Edit, "ControllerName", "VAV-2" }, new object[] { edit.Operation, edit.PropertyName, edit.PropertyNewValue });
            quiet.ControllerName = "VAV-3";
            Assert.True(_controllers.Save(quiet, false));
            // The untracked save of VAV-3 records nothing and leaves the earlier VAV-2 row as it
            // was.
            Assert.Equal("VAV-2", Changes(project.Id).Single(r => r.EntityId == quiet.Id).PropertyNewValue);

            Assert.True(_controllers.Delete(added.Id));
            // After the delete, this controller has a single Remove row in place of its Add rows.
            Assert.Equal(Operation.Remove, Assert.Single(Changes(project.Id), r => r.EntityId == added.Id).Operation);
        }

        [Fact]
        public void A_rolled_back_transaction_leaves_nothing_of_the_writes_inside_it()
        {
            var project = NewProject();
            Assert.True(_projects.Create(project, false));
            var transactions = TestApp.Create<ITransactionCoordinator>();

            transactions.BeginTransaction();
            Assert.True(_controllers.Create(NewController(project.Id, "AHU-1")));
            transactions.RollBack();

            // The controller count, the project's overview row and the change rows must all show
            // nothing of the rolled-back create.
            Assert.Equal(0, _controllers.GetTotalControllersCount(project.Id));
            Assert.Null(_overview.GetByProjectId(project.Id));
            Assert.Empty(Changes(project.Id));
        }

        [Fact]
        public void Point_details_are_stored_found_and_deleted_by_their_data_point_id()
        {
            // Point changes are recorded under the open project's id, which is why Changes(7)
            // finds them below.
            TestApp.Create<IOpenProjectManager>().SetProjectId(7);
            var service = TestApp.Create<IPointCheckoutService<AiPointCheckoutCoreModel>>();
            var property = new EntityPropertyModel { Name = "HighLimit", Value = 80f, Source = Source.Controller };
            var point = new PointEntityModel
            {
                PointEntityCommonData = new PointEntityCommon { PointId = 42 },
                ListOfPropertyDetailsModel = new List<EntityPropertyModel> { property }
            };

            service.UpdateControllerValuesToDb(point);
            property.Value = 90f;
            // A second call with the same PointId updates the stored row, so GetById(42) reads 90.
            service.UpdateControllerValuesToDb(point);

            var stored = service.GetById(42);
            Assert.Equal(90f, stored.HighLimit);
            var change = Changes(7).Single(r => r.PropertyName == "HighLimit");
            // The float 90 is recorded as the text "90", under the analog input entity type and
            // the point id.
            Assert.Equal(new object[] { EntityType.AnalogInput, 42, "90" }, new object[] { change.EntityType, change.EntityId, change.PropertyNewValue });
            Assert.True(service.Delete(stored));
            Assert.Null(service.GetById(42));
        }

        [Fact]
        public void An_upgrade_keeps_the_project_rows_adds_missing_columns_and_restores_global_reasons()
        {
            // Works on a copy, so the master file stays intact as the upgrade's schema source.
            var live = Path.Combine(TestApp.NewTempDirectory(), "Master.db");
            File.Copy(TestApp.MasterDb, live);
            var guid = Guid.NewGuid().ToString();
            // Makes the copy look older: it gains an extra project row, loses a Controller column
            // and has its checkout reasons deleted.
            using (var old = new SQLiteConnection(live))
            {
                old.Execute("INSERT INTO Project (Guid, ProjectName) VALUES (?, 'Kept')", guid);
                old.Execute("ALTER TABLE Controller DROP COLUMN MappedDeviceInstance");
                old.Execute("DELETE FROM CheckoutReasons");
            }

            var handler = TestApp.Create<IDatabaseSetupHandler>();
            // The master is the schema source and the altered copy is the target; Initialise then
            // opens the upgraded file.
            handler.UpgradeDatabase(TestApp.MasterDb, live);
            Assert.True(handler.Initialise(live));

            var project = _projects.GetByGuid(Guid.Parse(guid));
            Assert.Equal("Kept", project.ProjectName);
            var controller = NewController(project.Id, "AHU-1");
            controller.MappedDeviceInstance = 1001;
            Assert.True(_controllers.Create(controller));
            // Reading 1001 back shows the dropped column exists again.
            Assert.Equal(1001, _controllers.GetById(controller.Id).MappedDeviceInstance);
            Assert.NotNull(TestApp.Create<ICheckoutReasonService>().GetByGuid(Guid.Parse("0ccd4875-ed8c-4dd0-a755-df485c1f76d7")));
        }

        private static ProjectCoreModel NewProject()
        {
            return new ProjectCoreModel { Guid = Guid.NewGuid().ToString(), ProjectName = "Site" };
        }

        private static ControllerCoreModel NewController(int projectId, string name)
        {
            return new ControllerCoreModel { ProjectId = projectId, ControllerName = name, Guid = Guid.NewGuid().ToString(), InstallationStatus = 1 };
        }

        private static List<ChangeTrackingCoreModel> Changes(int projectId)
        {
            // Called again after each step, so each assertion sees the current change rows.
            return TestApp.Create<IChangeTrackingService>().GetFiltered(new ChangeTrackingSearchParameters { ProjectId = projectId }).ToList();
        }
    }
}
