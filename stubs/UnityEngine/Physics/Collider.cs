// Stand-in for Unity's UnityEngine.Collider: an on/off, trigger-or-solid shape with axis-aligned world bounds.
namespace UnityEngine
{
    public class Collider : Component
    {
        bool m_Enabled = true;
        bool m_IsTrigger;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }

        /// <summary>The Rigidbody on this object or the nearest parent that has one.</summary>
        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

        /// <summary>World axis-aligned box around the shape.</summary>
        public Bounds bounds { get { return WorldBounds(); } }

        // A plain Collider has no size: a point at the object's position.
        internal virtual Bounds WorldBounds() { return new Bounds(transform.position, Vector3.zero); }

        // The world axis-aligned box around a local box (center, size) of this object, turned and scaled.
        internal Bounds BoxBounds(Vector3 localCenter, Vector3 localSize)
        {
            Transform t = transform;
            Vector3 half = Vector3.Scale(localSize, t.lossyScale) * 0.5f;
            half = new Vector3(System.Math.Abs(half.x), System.Math.Abs(half.y), System.Math.Abs(half.z));
            Quaternion r = t.rotation;
            Vector3 ax = r * Vector3.right, ay = r * Vector3.up, az = r * Vector3.forward;
            Vector3 ext = new Vector3(
                System.Math.Abs(ax.x) * half.x + System.Math.Abs(ay.x) * half.y + System.Math.Abs(az.x) * half.z,
                System.Math.Abs(ax.y) * half.x + System.Math.Abs(ay.y) * half.y + System.Math.Abs(az.y) * half.z,
                System.Math.Abs(ax.z) * half.x + System.Math.Abs(ay.z) * half.y + System.Math.Abs(az.z) * half.z);
            return new Bounds(t.TransformPoint(localCenter), ext * 2f);
        }
    }
}
