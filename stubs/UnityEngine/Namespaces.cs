// Stand-in for the Unity engine (UnityEngine): namespaces the scripts import without using any
// of their types. A namespace only exists in a compiled library through a type, hence the markers.
namespace UnityEngine.SceneManagement
{
    internal static class NamespaceMarker { }
}

namespace UnityEngine.EventSystems
{
    internal static class NamespaceMarker { }
}

namespace UnityEngine.SocialPlatforms
{
    internal static class NamespaceMarker { }
}
