/*
 * Registers the Android-side initializers. Each Build or Initialize method adds one initializer to
 * the Initializer it is given, and the database and HockeyApp initializers receive the context
 * passed to the constructor. The order of additions follows the order in which the caller invokes
 * these methods.
 */
using Honeywell.CPOpen.Tool.BacnetCommunicationFramework.Init;
using Honeywell.CPOpen.Tool.ICS.Core.Init;
using Honeywell.CPOpen.Tool.ICS.Presentation.Init;
using Android.Content;

namespace Honeywell.CpOpen.Tool.ICS.Android.Init
{
    public class ApplicationBuilder : ApplicationBuilderBase
    {
        /// <summary>
        /// Kept only to hand to the initializers that need a context.
        /// </summary>
        private Context _context;
        public ApplicationBuilder(Context context)
        {
            _context = context;
        }

        public void BuildPlatformDependencies(Initializer initializer)
        {
            initializer.Add(new PlatformSpecificInitializer());
        }

        public void BuildBacnetDependencies(Initializer initializer)
        {
            initializer.Add(new BacnetInitializer());
        }

        public void BuildDatabaseDependency(Initializer initializer)
        {
            initializer.Add(new DatabaseInitializer(_context));
        }

        public void BuildHockeyAppDependency(Initializer initializer)
        {
            initializer.Add(new HockeyAppInitializer(_context));
        }

        public void InitializeNetwork(Initializer initializer)
        {
            initializer.Add(new NetworkInitializer());
        }
    }
}
