using Honeywell.CPOpen.Tool.ICS.Core.Init;

namespace Honeywell.CPOpen.Tool.ICS.Presentation.Init
{
    /// <summary>
    /// Adds the platform-independent start-up steps: logging, the database layer, and the
    /// services, coordinators and presenters the screens resolve. The platform builder derives
    /// from it and adds its own steps around these.
    /// </summary>
    public class ApplicationBuilderBase
    {
        public void BuildLogger(Initializer initializer)
        {
            initializer.Add(new LoggerInitializer());
        }

        /// <summary>
        /// Must run before the step that opens the database, which resolves IDatabaseSetupHandler.
        /// </summary>
        public void BuildDatabaseDependencies(Initializer initializer)
        {
            initializer.Add(new DatabaseDependenciesInitializer());
        }

        /// <summary>
        /// Must run after the platform and BACnet steps, whose registrations it builds on.
        /// </summary>
        public void BuildCommonDependencies(Initializer initializer)
        {
            initializer.Add(new CommonDependenciesInitializer());
        }
    }
}
