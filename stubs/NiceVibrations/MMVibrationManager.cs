// Stand-in for More Mountains' Nice Vibrations (MoreMountains.NiceVibrations; not on this
// machine): nothing vibrates. The haptics the game asks for are kept in Played for the host to read.
using System.Collections.Generic;
using UnityEngine;

namespace MoreMountains.NiceVibrations
{
    public enum HapticTypes
    {
        Selection,
        Success,
        Warning,
        Failure,
        LightImpact,
        MediumImpact,
        HeavyImpact,
        RigidImpact,
        SoftImpact,
        None,
    }

    public static class MMVibrationManager
    {
        static MMVibrationManager()
        {
            EngineHost.Resetting += Reset;
        }

        /// <summary>The haptics played since the last reset, in order, for the host to read.</summary>
        public static readonly List<HapticTypes> Played = new List<HapticTypes>();

        public static bool HapticsInitialized { get; private set; }

        public static void iOSInitializeHaptics()
        {
            HapticsInitialized = true;
        }

        public static void Haptic(HapticTypes type)
        {
            Played.Add(type);
        }

        static void Reset()
        {
            Played.Clear();
            HapticsInitialized = false;
        }
    }
}
