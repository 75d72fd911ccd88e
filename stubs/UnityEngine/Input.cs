// Stand-in for Unity's UnityEngine.Input (the engine is not on this machine): the host sets the
// pointer and presses or releases buttons and keys between frames; a press or release is seen by the
// next frame only, as in Unity, and EngineHost.Reset clears everything.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Escape = 27,
    }

    public static class Input
    {
        static readonly HashSet<int> s_Buttons = new HashSet<int>();
        static readonly HashSet<int> s_ButtonsUp = new HashSet<int>();
        static readonly HashSet<KeyCode> s_KeysDown = new HashSet<KeyCode>();
        static bool s_AnyDown;

        /// <summary>The pointer in screen pixels; set by the host.</summary>
        public static Vector3 mousePosition { get; set; }

        public static bool GetMouseButton(int button)
        {
            return s_Buttons.Contains(button);
        }

        public static bool GetMouseButtonUp(int button)
        {
            return s_ButtonsUp.Contains(button);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return s_KeysDown.Contains(key);
        }

        /// <summary>Whether a key or mouse button went down this frame.</summary>
        public static bool anyKeyDown
        {
            get { return s_AnyDown; }
        }

        /// <summary>Host: presses a mouse button (held until released).</summary>
        public static void PressMouseButton(int button)
        {
            if (s_Buttons.Add(button))
                s_AnyDown = true;
        }

        /// <summary>Host: releases a mouse button.</summary>
        public static void ReleaseMouseButton(int button)
        {
            if (s_Buttons.Remove(button))
                s_ButtonsUp.Add(button);
        }

        /// <summary>Host: presses a key for the next frame.</summary>
        public static void PressKey(KeyCode key)
        {
            s_KeysDown.Add(key);
            s_AnyDown = true;
        }

        /// <summary>Ends a frame: the presses and releases it saw are over.</summary>
        internal static void EndFrame()
        {
            s_ButtonsUp.Clear();
            s_KeysDown.Clear();
            s_AnyDown = false;
        }

        internal static void Reset()
        {
            EndFrame();
            s_Buttons.Clear();
            mousePosition = Vector3.zero;
        }
    }
}
