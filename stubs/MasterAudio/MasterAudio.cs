// Stand-in for Dark Tonic's MasterAudio (DarkTonic.MasterAudio, audio middleware; not on this
// machine): nothing is heard. The component on the game's audio prefab answers the static API;
// sound groups are played and stopped by name and keep their state (playing, volume, fades, clip
// position). The prefab's groups and mixer are not here: a group exists once it is first named,
// with one variation, and the first group bus is routed to a fresh mixer.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

namespace DarkTonic.MasterAudio
{
    public class MasterAudio : MonoBehaviour
    {
        public class AudioInfo
        {
            public SoundGroupVariation Variation;
        }

        static MasterAudio s_Instance;

        public List<GroupBus> groupBuses = new List<GroupBus>();

        readonly Dictionary<string, SoundGroupVariation> m_Groups = new Dictionary<string, SoundGroupVariation>();

        public static List<GroupBus> GroupBuses
        {
            get { return s_Instance.groupBuses; }
        }

        void Awake()
        {
            s_Instance = this;
            // The game's audio prefab persists between scenes.
            DontDestroyOnLoad(gameObject);
            if (groupBuses.Count == 0)
            {
                AudioMixer mixer = new AudioMixer { name = "Mixer" };
                groupBuses.Add(new GroupBus { busName = "Master", mixerChannel = new AudioMixerGroup { name = "Master", audioMixer = mixer } });
            }
        }

        void OnDestroy()
        {
            if (s_Instance == this)
                s_Instance = null;
        }

        static SoundGroupVariation Group(string sType)
        {
            if (!s_Instance || string.IsNullOrEmpty(sType))
                return null;
            if (!s_Instance.m_Groups.TryGetValue(sType, out SoundGroupVariation variation))
            {
                variation = new SoundGroupVariation(sType);
                s_Instance.m_Groups[sType] = variation;
            }
            return variation;
        }

        public static PlaySoundResult PlaySound(string sType, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f)
        {
            SoundGroupVariation variation = Group(sType);
            if (variation == null)
                return null;
            variation.Play(volumePercentage);
            return new PlaySoundResult { SoundPlayed = true, ActingVariation = variation };
        }

        public static bool PlaySoundAndForget(string sType)
        {
            return PlaySound(sType) != null;
        }

        public static bool IsSoundGroupPlaying(string sType)
        {
            SoundGroupVariation variation = Group(sType);
            return variation != null && variation.IsPlaying;
        }

        public static void StopAllOfSound(string sType)
        {
            Group(sType)?.Stop();
        }

        public static List<AudioInfo> GetAllVariationsOfGroup(string sType)
        {
            SoundGroupVariation variation = Group(sType);
            return variation == null ? null : new List<AudioInfo> { new AudioInfo { Variation = variation } };
        }
    }

    [Serializable]
    public class GroupBus
    {
        public string busName;
        public AudioMixerGroup mixerChannel;
    }

    public class PlaySoundResult
    {
        public bool SoundPlayed { get; set; }
        public SoundGroupVariation ActingVariation { get; set; }
    }
}
