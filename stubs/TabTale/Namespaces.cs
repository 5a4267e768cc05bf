// Stand-in for the TabTale framework: namespaces the game imports without using a type of theirs. A
// namespace exists for another assembly only if it holds a type, hence the internal marker class.
namespace TabTale.MenuCore
{
    internal static class NamespaceMarker
    {
    }
}

namespace TabTale.Plugins.Ga
{
    internal static class NamespaceMarker
    {
    }
}

namespace TabTale.Plugins.GoogleMobileVer3
{
    internal static class NamespaceMarker
    {
    }
}
