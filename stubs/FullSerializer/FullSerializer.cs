// Stand-in for the FullSerializer library's namespace: SaveManager only names it in a using line,
// so this holds one internal placeholder type that makes the namespace exist.
namespace FullSerializer
{
    internal static class NamespacePlaceholder { }
}
