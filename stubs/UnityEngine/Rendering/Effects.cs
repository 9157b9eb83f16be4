// Stand-in for the Unity engine (UnityEngine.ParticleSystem, UnityEngine.Light): effect components keep their
// settings and play state; no particle or light exists.
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        private bool m_IsPlaying;
        private bool m_EmissionEnabled = true;
        private float m_StartSize = 1f;
        private float m_StartSpeed = 5f;
        private Color m_StartColor = Color.white;

        // A view of the emission settings of its particle system, as in Unity.
        public struct EmissionModule
        {
            private readonly ParticleSystem m_System;

            internal EmissionModule(ParticleSystem system) { m_System = system; }

            public bool enabled
            {
                get { return m_System.m_EmissionEnabled; }
                set { m_System.m_EmissionEnabled = value; }
            }
        }

        public EmissionModule emission { get { return new EmissionModule(this); } }

        public bool isPlaying { get { return m_IsPlaying; } }

        public float startSize { get { return m_StartSize; } set { m_StartSize = value; } }
        public float startSpeed { get { return m_StartSpeed; } set { m_StartSpeed = value; } }
        public Color startColor { get { return m_StartColor; } set { m_StartColor = value; } }

        public void Play() { m_IsPlaying = true; }
        public void Stop() { m_IsPlaying = false; }

        // Without particles the system is alive while it plays.
        public bool IsAlive() { return m_IsPlaying; }
    }

    public sealed class Light : Behaviour
    {
        private float m_Intensity = 1f;

        public float intensity { get { return m_Intensity; } set { m_Intensity = value; } }
    }
}
