// Stand-in for Unity's UnityEngine.Application (the engine is not on this machine): the host sets the
// data folder and whether the network is reachable; the log is written to the console.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// Mimics Unity's Application without the engine: values Unity reads from the device or build
    /// can be set here, logged messages are kept in Log, and Reset restores the defaults.
    /// </summary>
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16,
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork,
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public delegate void LowMemoryCallback();

        static string s_PersistentDataPath;

        public static event LogCallback logMessageReceived;
        public static event LowMemoryCallback lowMemory;

        /// <summary>Every message logged since the last reset, for the host to read.</summary>
        public static readonly List<string> Log = new List<string>();

        public static bool isEditor
        {
            get { return false; }
        }

        public static bool isPlaying
        {
            get { return true; }
        }

        /// <summary>
        /// These are read-only in Unity; here the host sets platform, version, identifier,
        /// productName and internetReachability.
        /// </summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        public static string version { get; set; } = "1.0";
        public static string identifier { get; set; } = "com.example.coffee";
        public static string productName { get; set; } = "Coffee";
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.NotReachable;

        /// <summary>The URLs the game has asked to open, for the host to read.</summary>
        public static readonly List<string> OpenedUrls = new List<string>();

        /// <summary>
        /// Unity gives a fixed folder for each app; this stub makes a new temporary one on the
        /// first read.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                if (s_PersistentDataPath == null)
                    s_PersistentDataPath = Path.Combine(Path.GetTempPath(), "unity-standin", Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(s_PersistentDataPath);
                return s_PersistentDataPath;
            }
            set { s_PersistentDataPath = value; }
        }

        public static void OpenURL(string url)
        {
            OpenedUrls.Add(url);
        }

        public static void Quit()
        {
            EngineHost.Quit();
        }

        internal static void RaiseLowMemory()
        {
            lowMemory?.Invoke();
        }

        internal static void Write(LogType type, object message, string stackTrace)
        {
            string text = message == null ? "Null" : message.ToString();
            Log.Add(type + ": " + text);
            if (EngineHost.Echo)
                Console.WriteLine(type == LogType.Log ? text : "[" + type + "] " + text);
            logMessageReceived?.Invoke(text, stackTrace ?? "", type);
        }

        internal static void Reset()
        {
            logMessageReceived = null;
            lowMemory = null;
            Log.Clear();
            OpenedUrls.Clear();
            // A data folder that the stand-in made for itself goes with the reset.
            string own = Path.Combine(Path.GetTempPath(), "unity-standin");
            if (s_PersistentDataPath != null && s_PersistentDataPath.StartsWith(own, StringComparison.Ordinal) && Directory.Exists(s_PersistentDataPath))
                Directory.Delete(s_PersistentDataPath, true);
            s_PersistentDataPath = null;
            platform = RuntimePlatform.Android;
            internetReachability = NetworkReachability.NotReachable;
            targetFrameRate = -1;
            runInBackground = false;
        }
    }
}
