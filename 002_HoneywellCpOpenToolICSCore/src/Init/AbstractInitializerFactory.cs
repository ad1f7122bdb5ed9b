/*
 * Subclasses decide which startup steps go into the Initializer that CoreApplication runs.
 */
namespace Honeywell.CPOpen.Tool.ICS.Core.Init
{
    public abstract class AbstractInitializerFactory
    {
        public abstract Initializer Build();
    }
}
