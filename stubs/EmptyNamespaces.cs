// Stand-in for InControl, ModestTree (Zenject), LanteTec and ModelView: the game imports these
// namespaces but uses no type from them. A namespace exists for another assembly only if it holds a
// type, hence the internal marker class in each.
namespace InControl
{
    internal static class NamespaceMarker
    {
    }
}

namespace ModestTree
{
    internal static class NamespaceMarker
    {
    }
}

namespace LanteTec
{
    internal static class NamespaceMarker
    {
    }
}

namespace ModelView
{
    internal static class NamespaceMarker
    {
    }
}
