// Stand-in for Unity's UnityEngine.BoxCollider: a box (center, size in local units) for the plain physics.
namespace UnityEngine
{
    public class BoxCollider : Collider
    {
        Vector3 m_Center = Vector3.zero;
        Vector3 m_Size = Vector3.one;

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public Vector3 size { get { return m_Size; } set { m_Size = value; } }

        internal override Bounds WorldBounds() { return BoxBounds(m_Center, m_Size); }
    }
}
