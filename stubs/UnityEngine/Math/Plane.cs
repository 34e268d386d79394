// Stand-in for Unity's UnityEngine.Plane: a plane through a point; keeps its normal.
using System;

namespace UnityEngine
{
    public struct Plane
    {
        Vector3 m_Normal;

        public Plane(Vector3 inNormal, Vector3 inPoint)
        {
            m_Normal = inNormal.normalized;
        }

        public Vector3 normal { get { return m_Normal; } }
    }
}
