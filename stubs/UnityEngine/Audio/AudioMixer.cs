// Stand-in for Unity's UnityEngine.Audio mixer types (the engine is not on this machine): nothing is
// heard; a mixer keeps the exposed parameter values set on it and the snapshot last transitioned to.
// The mixer asset is not here, so a snapshot exists once it is looked up by name.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public enum AudioMixerUpdateMode
    {
        Normal,
        UnscaledTime,
    }

    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> m_Values = new Dictionary<string, float>();
        readonly Dictionary<string, AudioMixerSnapshot> m_Snapshots = new Dictionary<string, AudioMixerSnapshot>();

        public AudioMixerUpdateMode updateMode { get; set; }

        /// <summary>The snapshot last transitioned to (null before any), for the host to read.</summary>
        public AudioMixerSnapshot CurrentSnapshot { get; internal set; }

        public bool SetFloat(string name, float value)
        {
            m_Values[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value)
        {
            return m_Values.TryGetValue(name, out value);
        }

        public AudioMixerSnapshot FindSnapshot(string name)
        {
            if (!m_Snapshots.TryGetValue(name, out AudioMixerSnapshot snapshot))
            {
                snapshot = new AudioMixerSnapshot { name = name, audioMixer = this };
                m_Snapshots[name] = snapshot;
            }
            return snapshot;
        }
    }

    public class AudioMixerSnapshot : Object
    {
        public AudioMixer audioMixer { get; internal set; }

        public void TransitionTo(float timeToReach)
        {
            audioMixer.CurrentSnapshot = this;
        }
    }

    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer { get; internal set; }
    }
}
