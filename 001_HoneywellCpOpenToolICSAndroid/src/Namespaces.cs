// Namespaces that the screens import without using a type from them; a namespace exists only
// when a type is declared in it.

namespace Honeywell.CPOpen.Tool.ICS.Core.Constants
{
    internal static class NamespaceMarker
    {
    }
}

namespace Honeywell.CPOpen.Tool.Configurator.Android
{
    internal static class NamespaceMarker
    {
    }
}

namespace Honeywell.CpOpen.Tool.ICS.Android.Views
{
    internal static class NamespaceMarker
    {
    }
}

namespace Honeywell.CpOpen.Tool.ICS.Android.UserControls
{
    internal static class NamespaceMarker
    {
    }
}

namespace Honeywell.CpOpen.Tool.ICS.Android.Adapters
{
    internal static class NamespaceMarker
    {
    }
}

namespace Honeywell.CpOpen.Tool.ICS.Android.ViewHolder
{
    internal static class NamespaceMarker
    {
    }
}
