/*
 * One startup step; Initializer calls Initialize on each step in the order the steps were added.
 */
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.BacnetController;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util.IoC;

namespace Honeywell.CPOpen.Tool.ICS.Core.Init
{
    public abstract class BaseInitializer
    {
        public abstract void Initialize();
    }
}
