// Stand-in for game namespaces that 007 imports but takes nothing from: a namespace only exists
// with a type in it.
namespace Effects
{
    internal static class Namespace
    {
    }
}

namespace Reflection
{
    internal static class Namespace
    {
    }
}
