// Stand-in for Unity's UnityEngine.ParticleSystem: no particles; the modules keep their settings and
// Play/Stop keep the playing state. While it plays with collision on, Physics.Simulate sends it
// OnParticleCollision for the colliders within shape.radius of it.
using System;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        float m_Duration = 5f;
        bool m_PlayOnAwake = true;
        MinMaxCurve m_RateOverTime = new MinMaxCurve(10f);
        Mesh m_ShapeMesh;
        float m_ShapeRadius = 1f;
        bool m_CollisionEnabled;

        // Null until Play or Stop is called: then the system plays if main.playOnAwake says so.
        [NonSerialized] bool? m_Playing;

        public bool isPlaying { get { return m_Playing ?? m_PlayOnAwake; } }

        public MainModule main { get { return new MainModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }
        public ShapeModule shape { get { return new ShapeModule(this); } }
        public CollisionModule collision { get { return new CollisionModule(this); } }

        // Like Unity, Play and Stop also act on the particle systems among the children.
        public void Play()
        {
            foreach (var ps in GetComponentsInChildren<ParticleSystem>(true)) ps.m_Playing = true;
        }

        public void Stop()
        {
            foreach (var ps in GetComponentsInChildren<ParticleSystem>(true)) ps.m_Playing = false;
        }

        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }

            public float duration { get { return ps.m_Duration; } set { ps.m_Duration = value; } }
            public bool playOnAwake { get { return ps.m_PlayOnAwake; } set { ps.m_PlayOnAwake = value; } }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem ps;
            internal EmissionModule(ParticleSystem ps) { this.ps = ps; }

            public MinMaxCurve rateOverTime { get { return ps.m_RateOverTime; } set { ps.m_RateOverTime = value; } }
        }

        public struct ShapeModule
        {
            readonly ParticleSystem ps;
            internal ShapeModule(ParticleSystem ps) { this.ps = ps; }

            public Mesh mesh { get { return ps.m_ShapeMesh; } set { ps.m_ShapeMesh = value; } }
            /// <summary>Here also the reach of the particles for OnParticleCollision.</summary>
            public float radius { get { return ps.m_ShapeRadius; } set { ps.m_ShapeRadius = value; } }
        }

        public struct CollisionModule
        {
            readonly ParticleSystem ps;
            internal CollisionModule(ParticleSystem ps) { this.ps = ps; }

            public bool enabled { get { return ps.m_CollisionEnabled; } set { ps.m_CollisionEnabled = value; } }
        }

        [Serializable]
        public struct MinMaxCurve
        {
            float m_Constant;

            public MinMaxCurve(float constant) { m_Constant = constant; }

            public float constant { get { return m_Constant; } }

            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }
    }
}
