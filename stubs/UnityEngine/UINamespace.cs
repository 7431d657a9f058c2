// Stand-in for the Unity engine: the UnityEngine.UI namespace, imported by scripts that use nothing from it.
namespace UnityEngine.UI
{
    internal static class NamespaceMarker { }
}
