/*
 * Builds the initializer chain from the given factory and runs it. Initializer wraps every failing
 * step in a BaseException, which is logged as fatal and swallowed so startup carries on, while
 * errors from Build itself propagate.
 */
using Honeywell.CPOpen.Tool.ICS.Core.Init;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Logger;

namespace Honeywell.CPOpen.Tool.ICS.Core
{
    public class CoreApplication
    {
        AbstractInitializerFactory _factory;

        public CoreApplication(AbstractInitializerFactory factory)
        {
            _factory = factory;
        }

        public void Initialize()
        {
            var initializer = _factory.Build();
            try
            {
                initializer.Initialize();
            }
            catch (BaseException ex)
            {
                Logger.Fatal("AppInitialization", () => ex.Message);
            }
        }
    }
}
