// Stand-in for Unity's UnityEngine.Rigidbody: a body that Physics.Simulate moves under gravity, forces and drag.
// Rotation is not simulated: torques only change angularVelocity, which is kept as state.
using System;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        Vector3 m_Velocity;
        Vector3 m_AngularVelocity;
        float m_Mass = 1f;
        float m_Drag;
        float m_AngularDrag = 0.05f;
        bool m_UseGravity = true;
        bool m_IsKinematic;
        RigidbodyConstraints m_Constraints;

        // Forces added since the last step; used up by the next one.
        [NonSerialized] Vector3 pendingForce;

        public Vector3 velocity { get { return m_Velocity; } set { m_Velocity = value; } }
        public Vector3 angularVelocity { get { return m_AngularVelocity; } set { m_AngularVelocity = value; } }
        public float drag { get { return m_Drag; } set { m_Drag = value; } }
        public float angularDrag { get { return m_AngularDrag; } set { m_AngularDrag = value; } }
        public bool useGravity { get { return m_UseGravity; } set { m_UseGravity = value; } }
        public bool isKinematic { get { return m_IsKinematic; } set { m_IsKinematic = value; } }
        public RigidbodyConstraints constraints { get { return m_Constraints; } set { m_Constraints = value; } }

        public Vector3 position { get { return transform.position; } set { transform.position = value; } }

        public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }

        public void AddForce(Vector3 force, ForceMode mode)
        {
            pendingForce += force;
        }

        public void AddTorque(Vector3 torque) { m_AngularVelocity += torque / m_Mass * Time.fixedDeltaTime; }

        public void AddRelativeTorque(Vector3 torque) { AddTorque(transform.rotation * torque); }

        /// <summary>
        /// A push away from the explosion point (moved down by upwardsModifier), falling off linearly
        /// to nothing at radius; a body farther than radius gets nothing.
        /// </summary>
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
        {
            Vector3 center = position;
            Vector3 origin = explosionPosition - new Vector3(0f, upwardsModifier, 0f);
            float distance = Vector3.Distance(center, explosionPosition);
            if (explosionRadius > 0f && distance > explosionRadius) return;
            Vector3 direction = (center - origin).normalized;
            if (direction == Vector3.zero) direction = Vector3.up;
            float falloff = explosionRadius > 0f ? 1f - distance / explosionRadius : 1f;
            AddForce(direction * (explosionForce * falloff), mode);
        }

        // One fixed step: forces, gravity and drag change the velocity, which moves the body.
        internal void Step(float dt)
        {
            Vector3 acceleration = pendingForce / m_Mass;
            pendingForce = Vector3.zero;
            if (m_IsKinematic) return;
            if (m_UseGravity) acceleration += Physics.gravity;
            m_Velocity += acceleration * dt;
            m_Velocity *= Math.Max(0f, 1f - m_Drag * dt);
            m_AngularVelocity *= Math.Max(0f, 1f - m_AngularDrag * dt);
            if ((m_Constraints & RigidbodyConstraints.FreezePositionX) != 0) m_Velocity.x = 0f;
            if ((m_Constraints & RigidbodyConstraints.FreezePositionY) != 0) m_Velocity.y = 0f;
            if ((m_Constraints & RigidbodyConstraints.FreezePositionZ) != 0) m_Velocity.z = 0f;
            if (m_Velocity != Vector3.zero) transform.position += m_Velocity * dt;
        }
    }
}
