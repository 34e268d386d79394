// Stand-in for Unity's UnityEngine.MeshFilter: keeps the mesh reference; draws nothing.
// (Unity's `mesh` getter would copy the mesh; meshes here are blank, so it returns the same one.)
namespace UnityEngine
{
    public sealed class MeshFilter : Component
    {
        Mesh assigned;

        public Mesh mesh { get { return assigned; } set { assigned = value; } }
    }
}
