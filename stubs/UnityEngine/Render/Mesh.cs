// Stand-in for Unity's UnityEngine.Mesh: a blank asset with a name; holds no geometry.
namespace UnityEngine
{
    public sealed class Mesh : Object
    {
    }
}
