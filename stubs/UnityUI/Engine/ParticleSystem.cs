// Stand-in for the Unity engine (UnityEngine.ParticleSystem): keeps whether it is playing (Play/Stop, for itself and the
// particle systems below it), its start size and color, and its emission module (a view that writes through to the
// system, as the engine's module structs do). No particle is simulated or drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        public struct EmissionModule
        {
            readonly ParticleSystem m_ParticleSystem;

            internal EmissionModule(ParticleSystem particleSystem)
            {
                m_ParticleSystem = particleSystem;
            }

            public bool enabled
            {
                get { return m_ParticleSystem.m_EmissionEnabled; }
                set { m_ParticleSystem.m_EmissionEnabled = value; }
            }
        }

        bool m_Playing;
        [SerializeField] bool m_EmissionEnabled = true;
        [SerializeField] float m_StartSize = 1f;
        [SerializeField] Color m_StartColor = Color.white;

        public EmissionModule emission
        {
            get { return new EmissionModule(this); }
        }

        public bool enableEmission
        {
            get { return m_EmissionEnabled; }
            set { m_EmissionEnabled = value; }
        }

        public float startSize
        {
            get { return m_StartSize; }
            set { m_StartSize = value; }
        }

        public Color startColor
        {
            get { return m_StartColor; }
            set { m_StartColor = value; }
        }

        public bool isPlaying { get { return m_Playing; } }

        // This system and every particle system in its children (inactive ones included), as Play/Stop reach them.
        IEnumerable<ParticleSystem> WithChildren()
        {
            if (gameObject == null) return new[] { this };
            return GetComponentsInChildren<ParticleSystem>(true);
        }

        public void Play()
        {
            foreach (ParticleSystem p in WithChildren()) p.m_Playing = true;
        }

        public void Stop()
        {
            foreach (ParticleSystem p in WithChildren()) p.m_Playing = false;
        }
    }
}
