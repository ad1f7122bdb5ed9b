/*
 * Checks that the app's startup container can build everything the app asks of it. The first test
 * opens a fresh database and gets the container. Through reflection it calls the parameterless
 * generic Create for each type in Resolved, then for IRepository<T> of every concrete entity
 * class. Every failure is collected before one assertion, and the test then checks that two
 * services come back as one shared instance. The second test compares the registered changeset
 * processors, by class name, with the concrete processor classes that no other processor class
 * derives from.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Honeywell.CPOpen.Tool.BacnetCommunicationFramework.Interfaces;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Sync;
using Honeywell.CPOpen.Tool.ICS.DAL.Interfaces;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util.IoC;
using Honeywell.CPOpen.Tool.ICS.Presentation.Interfaces;
using Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels;
using Tests.Support;
using Xunit;
using Models = Honeywell.CPOpen.Tool.ICS.DAL.Models;

namespace Tests
{
    /// <summary>
    /// Runs one at a time with the other tests in the App collection, because all of them use the
    /// same container and open database.
    /// </summary>
    [Collection(AppCollection.Name)]
    public class AppStartTests
    {
        // What the screens and Core resolve, less the platform's own types, and a repository per table.
        private static readonly Type[] Resolved =
        {
            typeof(IOpenProjectManager), typeof(IUserService), typeof(IProjectService), typeof(ISubnetService), typeof(IChannelService),
            typeof(IControllerService), typeof(IOverviewControllerService), typeof(IPlantService), typeof(ISegmentService), typeof(ISOOService),
            typeof(IDataPointService), typeof(IDataPointGroupService), typeof(IParameterPointService), typeof(IPointHistoryService),
            typeof(IHistoryReasonMapperService), typeof(ICheckoutReasonService), typeof(IFunctionalCheckoutHistoryService),
            typeof(IFunctionalCheckoutReasonMapperService), typeof(IInstallCheckListService), typeof(IOverviewService),
            typeof(IDatabaseSetupHandler), typeof(IBacnetCommunicationInitializer), typeof(IAsynchronousBacnetRequestSender),
            typeof(IEulaPresenter), typeof(ICloudSyncPresenter), typeof(IStudioSyncPresenter), typeof(ISharedNetworkPresenter),
            typeof(IControllerPropertiesPresenter), typeof(IApplicationDownloaderPresenter), typeof(IOverviewPresenter),
            typeof(IPointSummaryPresenter), typeof(IFCInputPointSummaryPresenter), typeof(IFCOutputPointSummaryPresenter),
            typeof(IPointCheckoutPresenter<AiPointCheckoutViewModel>), typeof(IPointCheckoutPresenter<AoPointCheckoutViewModel>),
            typeof(IPointCheckoutPresenter<AvPointCheckoutViewModel>), typeof(IPointCheckoutPresenter<BiPointCheckoutViewModel>),
            typeof(IPointCheckoutPresenter<BoPointCheckoutViewModel>), typeof(IPointCheckoutPresenter<BvPointCheckoutViewModel>),
            typeof(IPointCheckoutPresenter<MiPointCheckoutViewModel>), typeof(IPointCheckoutPresenter<MoPointCheckoutViewModel>),
            typeof(IPointCheckoutPresenter<MvPointCheckoutViewModel>), typeof(IPointCheckoutPresenter<AccPointCheckoutViewModel>),
            typeof(IEventEnrollmentPresenter<EventEnrollmentViewModel>), typeof(IEventEnrollmentPresenter<ElapsedTimeEEViewModel>),
            typeof(IEventEnrollmentPresenter<ChangeOfStateCountEEViewModel>)
        };

        [Fact]
        public void The_builder_registers_every_type_the_app_resolves_sharing_the_network_presenter_and_open_project()
        {
            // Every resolution below happens with a freshly initialised copy of the bundled
            // database open, as on a first run.
            TestApp.OpenNewDatabase();
            var container = InversionOfControlWrapper.GetInstance();
            // Type.EmptyTypes selects the overload of Create that takes no arguments;
            // MakeGenericMethod closes it over each type in turn.
            var create = typeof(InversionOfControlWrapper).GetMethod(nameof(InversionOfControlWrapper.Create), Type.EmptyTypes);
            var failed = new List<string>();
            // IsSubclassOf leaves out BaseEntity itself, and abstract entities are skipped; a
            // concrete entity E gives IRepository<E>.
            foreach (var type in Resolved.Concat(typeof(Models.BaseEntity).Assembly.GetTypes()
                .Where(t => t.IsSubclassOf(typeof(Models.BaseEntity)) && !t.IsAbstract).Select(t => typeof(IRepository<>).MakeGenericType(t))))
            {
                try
                {
                    // A null result makes Assert.NotNull throw inside the try, so a registration
                    // that yields null is recorded like one that throws.
                    Assert.NotNull(create.MakeGenericMethod(type).Invoke(container, null));
                }
                catch (Exception e)
                {
                    // Invoke wraps an exception thrown by Create in a TargetInvocationException,
                    // so the inner message carries the container's reason; e is used itself when
                    // nothing is wrapped, as with the assertion above.
                    failed.Add(type.Name + ": " + (e.InnerException ?? e).Message);
                }
            }

            // Asserting only after the loop reports every type that failed in one run, not just
            // the first.
            Assert.Empty(failed);
            // Assert.Same compares references, so each pair of calls must return the very same
            // object.
            Assert.Same(TestApp.Create<ISharedNetworkPresenter>(), TestApp.Create<ISharedNetworkPresenter>());
            Assert.Same(TestApp.Create<IOpenProjectManager>(), TestApp.Create<IOpenProjectManager>());
        }

        [Fact]
        public void Every_changeset_entity_processor_is_registered_once()
        {
            TestApp.OpenNewDatabase();
            // Only the class names are kept, so a class registered twice shows up as a repeated
            // name.
            var processors = InversionOfControlWrapper.GetInstance().CreateAll<IChangesetEntityProcessor>().Select(p => p.GetType().Name);
            // Only the interface's own assembly is searched, and only concrete classes count.
            var types = typeof(IChangesetEntityProcessor).Assembly.GetTypes()
                .Where(t => typeof(IChangesetEntityProcessor).IsAssignableFrom(t) && t.IsClass && !t.IsAbstract).ToList();
            // A processor type that others derive from is only their common part.
            var leaves = types.Where(t => !types.Any(other => other.BaseType == t)).Select(t => t.Name);

            // Both sides are sorted so registration order doesn't matter, while Equal still
            // compares counts, so a missing, extra or duplicated processor fails.
            Assert.Equal(leaves.OrderBy(n => n), processors.OrderBy(n => n));
        }
    }
}
