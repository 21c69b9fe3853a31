// Stand-in for the namespaces of the Unity engine's newer input system, which 007 imports but takes
// nothing from: a namespace only exists with a type in it.
namespace UnityEngine.InputSystem
{
    internal static class Namespace
    {
    }
}

namespace UnityEngine.InputSystem.UI
{
    internal static class Namespace
    {
    }
}
