// Stand-in for Unity's UnityEngine.Collision: the other side of a contact, as given to OnCollisionEnter.
namespace UnityEngine
{
    public class Collision
    {
        readonly Collider m_Collider;

        internal Collision(Collider other) { m_Collider = other; }

        public Transform transform { get { return m_Collider.transform; } }
    }
}
