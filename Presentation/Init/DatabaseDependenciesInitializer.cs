/*
 * Initialize fetches the container and first registers one SQLiteDatabase object that it creates
 * on the spot. It then registers setup, transaction coordinator and change tracker as singletons,
 * and the initialiser and setup handler per resolve. Last, it maps one generic repository per
 * model type through RegisterRepository. The two namespace aliases choose which model namespace
 * each repository type comes from.
 */
using Honeywell.CpOpen.Tool.ICS.Core.Coordinator;
using Honeywell.CPOpen.Tool.ICS.Core.Init;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces;
using Honeywell.CPOpen.Tool.ICS.DAL.Interfaces;
using Honeywell.CPOpen.Tool.ICS.DAL.Repositories;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util.IoC;
using Honeywell.CPOpen.Tool.ICS.Presentation.Interfaces;
using Honeywell.CPOpen.Tool.ICS.Presentation.Presenters;
using Models = Honeywell.CPOpen.Tool.ICS.DAL.Models;
using PointModels = Honeywell.CpOpen.Tool.ICS.DAL.Models;

namespace Honeywell.CPOpen.Tool.ICS.Presentation.Init
{
    /// <summary>
    /// Registers the database layer: one shared database that every repository, the transaction
    /// coordinator and the change tracker work on, a new repository per resolve (a repository
    /// holds its current query), and the setup that opens and upgrades the database file.
    /// </summary>
    public class DatabaseDependenciesInitializer : BaseInitializer
    {
        public override void Initialize()
        {
            var container = InversionOfControlWrapper.GetInstance();
            // The database object is created here, at registration, and handed over as it is, so
            // every resolve returns this same object. The file itself is only opened later,
            // through IDatabaseSetupHandler.Initialise.
            container.RegisterInstance(new SQLiteDatabase());
            container.RegisterSingleton<IDatabaseSetup, DatabaseSetup>();
            container.RegisterSingleton<ITransactionCoordinator, TransactionCoordinator>();
            container.RegisterSingleton<IChangeTrackerSubscriber, ChangeTracker>();
            container.Register<IDatabaseInitialiser, DatabaseInitialiser>();
            container.Register<IDatabaseSetupHandler, DatabaseSetupHandler>();

            // The first block uses the PointModels alias and the rest use Models. Both aliases are
            // needed because the two namespaces differ in the case of CpOpen and CPOpen.
            RegisterRepository<PointModels.Accumulator>();
            RegisterRepository<PointModels.AnalogFlag>();
            RegisterRepository<PointModels.AnalogInput>();
            RegisterRepository<PointModels.AnalogOutput>();
            RegisterRepository<PointModels.AnalogValue>();
            RegisterRepository<PointModels.BinaryFlag>();
            RegisterRepository<PointModels.BinaryInput>();
            RegisterRepository<PointModels.BinaryOutput>();
            RegisterRepository<PointModels.BinaryValue>();
            RegisterRepository<PointModels.MultiStateValue>();
            RegisterRepository<PointModels.Project>();
            RegisterRepository<PointModels.Subnet>();
            RegisterRepository<PointModels.Channel>();
            RegisterRepository<PointModels.Controller>();
            RegisterRepository<PointModels.Plant>();
            RegisterRepository<PointModels.DataPoint>();
            RegisterRepository<Models.ChangeTracking>();
            RegisterRepository<Models.CheckoutReasons>();
            RegisterRepository<Models.CheckoutTestHistory>();
            RegisterRepository<Models.DataPointFCPosition>();
            RegisterRepository<Models.DataPointGroup>();
            RegisterRepository<Models.FunctionalCheckoutHistory>();
            RegisterRepository<Models.FunctionalCheckoutReasonMapper>();
            RegisterRepository<Models.HistoryReasonMapper>();
            RegisterRepository<Models.InstallChecklist>();
            RegisterRepository<Models.OverviewData>();
            RegisterRepository<Models.ParameterPoint>();
            RegisterRepository<Models.ProjectVersion>();
            RegisterRepository<Models.Segment>();
            RegisterRepository<Models.SOO>();
            RegisterRepository<Models.User>();
        }

        private static void RegisterRepository<T>() where T : class, new()
        {
            // This maps the generic repository once per model. For example, T = Models.User maps
            // IRepository<User> to Repository<User>.
            InversionOfControlWrapper.GetInstance().Register<IRepository<T>, Repository<T>>();
        }
    }
}
