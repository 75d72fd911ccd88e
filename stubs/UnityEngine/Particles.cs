// Stand-in for Unity's particle systems (the engine is not on this machine): no particle is made or
// drawn; a system keeps its play state and simulated time as Play and Simulate set them, for it and
// its child systems.
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        bool m_Playing;
        bool m_Paused;
        float m_Time;

        public bool isPlaying
        {
            get { return m_Playing; }
        }

        public bool isPaused
        {
            get { return m_Paused; }
        }

        /// <summary>The playback position in seconds.</summary>
        public float time
        {
            get { return m_Time; }
        }

        /// <summary>Plays this system and its child systems.</summary>
        public void Play()
        {
            foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>())
            {
                ps.m_Playing = true;
                ps.m_Paused = false;
            }
        }

        /// <summary>Fast-forwards by t seconds (from zero when restarting), then pauses, as in Unity.</summary>
        public void Simulate(float t, bool withChildren = true, bool restart = true)
        {
            foreach (ParticleSystem ps in withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this })
            {
                ps.m_Time = restart ? t : ps.m_Time + t;
                ps.m_Playing = false;
                ps.m_Paused = true;
            }
        }
    }

    public sealed class ParticleSystemRenderer : Renderer
    {
    }
}
