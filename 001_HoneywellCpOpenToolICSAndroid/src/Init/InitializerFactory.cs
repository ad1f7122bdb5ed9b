/*
 * Assembles the app's startup Initializer. One Initializer instance is passed through an
 * ApplicationBuilder bound to the factory's Android context. The builder steps run in a fixed
 * order, from the HockeyApp and platform steps through the logger, database, BACnet and common
 * steps to the network step, each receiving that same instance. The filled Initializer is then
 * returned to the caller.
 */
using Android.Content;
using Honeywell.CPOpen.Tool.ICS.Core.Init;

namespace Honeywell.CpOpen.Tool.ICS.Android.Init
{
    public class InitializerFactory : AbstractInitializerFactory
    {
        private Context _context;

        public InitializerFactory(Context context)
        {
            _context = context;
        }

        public override Initializer Build()
        {
            var initializer = new Initializer();
            var builder = new ApplicationBuilder(_context);

            builder.BuildHockeyAppDependency(initializer);
            builder.BuildPlatformDependencies(initializer);
            builder.BuildLogger(initializer);
            builder.BuildDatabaseDependencies(initializer);
            builder.BuildDatabaseDependency(initializer);
            builder.BuildBacnetDependencies(initializer);
            builder.BuildCommonDependencies(initializer);
            builder.InitializeNetwork(initializer);

            return initializer;
        }
    }
}
