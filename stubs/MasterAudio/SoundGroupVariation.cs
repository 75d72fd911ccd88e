// Stand-in for Dark Tonic's MasterAudio SoundGroupVariation (audio middleware; not on this
// machine): nothing is heard. A variation keeps whether it plays, its volume, its fade and the clip
// position jumped to; fades run on the frame loop's real-time clock.
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    public class SoundGroupVariation
    {
        public bool useFades;
        public float fadeInTime;
        public float fadeOutTime;
        public bool useRandomStartTime;

        readonly string m_GroupName;
        bool m_Playing;
        float m_Volume;
        float m_FadeFrom;
        float m_FadeTo;
        float m_FadeStart;
        float m_FadeTime = -1f;
        bool m_StopAfterFade;

        internal SoundGroupVariation(string groupName)
        {
            m_GroupName = groupName;
        }

        public string SoundGroupName
        {
            get { return m_GroupName; }
        }

        public bool IsPlaying
        {
            get
            {
                Refresh();
                return m_Playing;
            }
        }

        /// <summary>The current volume (0..1), for the host to read.</summary>
        public float Volume
        {
            get
            {
                Refresh();
                return m_Volume;
            }
        }

        /// <summary>The clip position last jumped to, for the host to read.</summary>
        public float Position { get; private set; }

        internal void Play(float volume)
        {
            m_Playing = true;
            Position = 0f;
            m_FadeTime = -1f;
            m_StopAfterFade = false;
            m_Volume = volume;
            if (useFades && fadeInTime > 0f)
            {
                m_Volume = 0f;
                FadeToVolume(volume, fadeInTime);
            }
        }

        internal void Stop()
        {
            m_Playing = false;
            m_FadeTime = -1f;
        }

        /// <summary>Brings the fade up to the current time; a finished fade-out stops the variation.</summary>
        void Refresh()
        {
            if (m_FadeTime < 0f)
                return;
            float t = m_FadeTime == 0f ? 1f : (Time.realtimeSinceStartup - m_FadeStart) / m_FadeTime;
            m_Volume = Mathf.Lerp(m_FadeFrom, m_FadeTo, t);
            if (t < 1f)
                return;
            m_FadeTime = -1f;
            if (m_StopAfterFade)
                m_Playing = false;
        }

        public void JumpToTime(float timeToJumpTo)
        {
            Position = timeToJumpTo;
        }

        public void AdjustVolume(float volumePercentage)
        {
            m_FadeTime = -1f;
            m_StopAfterFade = false;
            m_Volume = volumePercentage;
        }

        public void FadeToVolume(float newVolume, float fadeTime)
        {
            Refresh();
            m_FadeFrom = m_Volume;
            m_FadeTo = newVolume;
            m_FadeStart = Time.realtimeSinceStartup;
            m_FadeTime = Mathf.Max(0f, fadeTime);
            m_StopAfterFade = false;
        }

        /// <summary>Fades out over fadeOutTime when the variation uses fades, otherwise stops at once.</summary>
        public void FadeOutNow()
        {
            FadeOutNow(useFades ? fadeOutTime : 0f);
        }

        public void FadeOutNow(float fadeTime)
        {
            if (!IsPlaying)
                return;
            FadeToVolume(0f, fadeTime);
            m_StopAfterFade = true;
            Refresh();
        }
    }
}
