// Namespaces that the code imports or aliases without using a type from them; a namespace
// exists only when a type is declared in it.

namespace Honeywell.CPOpen.Tool.ICS.Interfaces.Common.EntityType
{
    internal static class NamespaceMarker
    {
    }
}

namespace Honeywell.CPOpen.Tool.ICS.Interfaces.Common.BacnetController
{
    internal static class NamespaceMarker
    {
    }
}
