// Stand-in for Unity's UnityEngine.SceneManagement (the engine is not on this machine): scenes hold no
// content here; loading one records it as loaded (single mode destroys every object that
// DontDestroyOnLoad did not keep) and raises sceneLoaded, at the next frame as in Unity.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive,
    }

    public struct Scene
    {
        internal int m_Handle;
        internal string m_Path;

        public int handle
        {
            get { return m_Handle; }
        }

        public string path
        {
            get { return m_Path ?? ""; }
        }

        public string name
        {
            get { return System.IO.Path.GetFileName(path); }
        }

        public int buildIndex
        {
            // Always -1 in this stub, unlike Unity, which gives the scene's index in the build
            // settings for a scene listed there.
            get { return -1; }
        }

        public bool isLoaded
        {
            get
            {
                int h = m_Handle;
                return SceneManager.s_Loaded.Any(s => s.m_Handle == h);
            }
        }

        public bool IsValid()
        {
            return m_Handle != 0;
        }

        public GameObject[] GetRootGameObjects()
        {
            int h = m_Handle;
            return GameObject.AllLive().Where(g => g.transform.parent == null && g.scene.m_Handle == h).ToArray();
        }

        public override bool Equals(object other)
        {
            return other is Scene s && s.m_Handle == m_Handle;
        }

        public override int GetHashCode()
        {
            return m_Handle;
        }

        public static bool operator ==(Scene a, Scene b)
        {
            return a.m_Handle == b.m_Handle;
        }

        public static bool operator !=(Scene a, Scene b)
        {
            return a.m_Handle != b.m_Handle;
        }
    }

    public static class SceneManager
    {
        internal static readonly List<Scene> s_Loaded = new List<Scene>();
        static readonly List<(string path, LoadSceneMode mode, AsyncOperation op)> s_Pending = new List<(string, LoadSceneMode, AsyncOperation)>();
        static int s_NextHandle = 1;
        static Scene s_Active;

        internal static readonly Scene DontDestroyScene = new Scene { m_Handle = -1, m_Path = "DontDestroyOnLoad" };

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static int sceneCount
        {
            get { return s_Loaded.Count; }
        }

        public static Scene GetSceneAt(int index)
        {
            return s_Loaded[index];
        }

        public static Scene GetActiveScene()
        {
            return s_Active;
        }

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded)
                return false;
            s_Active = scene;
            return true;
        }

        public static Scene GetSceneByName(string name)
        {
            return s_Loaded.FirstOrDefault(s => s.name == name || s.path == name);
        }

        public static void LoadScene(string sceneName)
        {
            LoadScene(sceneName, LoadSceneMode.Single);
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            s_Pending.Add((sceneName, mode, new AsyncOperation()));
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return LoadSceneAsync(sceneName, LoadSceneMode.Single);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            AsyncOperation op = new AsyncOperation();
            // Progress is a fixed 0.5 while activation is allowed and 0.9 while it is held back,
            // not a measure of loading as in Unity.
            op.m_Progress = () => op.allowSceneActivation ? 0.5f : 0.9f;
            s_Pending.Add((sceneName, mode, op));
            return op;
        }

        /// <summary>The first scene, the one the host starts in.</summary>
        internal static void Reset(string firstScene)
        {
            s_Pending.Clear();
            s_Loaded.Clear();
            sceneLoaded = null;
            s_Active = new Scene { m_Handle = s_NextHandle++, m_Path = firstScene };
            s_Loaded.Add(s_Active);
        }

        /// <summary>Loads the scenes asked for since the last frame (called by EngineHost at the start of a frame).</summary>
        internal static void ProcessPending()
        {
            foreach (var pending in s_Pending.ToArray())
            {
                if (!pending.op.allowSceneActivation)
                    continue;
                s_Pending.Remove(pending);
                Load(pending.path, pending.mode);
                pending.op.Complete();
            }
        }

        static void Load(string path, LoadSceneMode mode)
        {
            // Any name gives a new empty scene in this stub, unlike Unity, which loads only scenes
            // in the build settings. No sceneUnloaded or activeSceneChanged event is raised here.
            Scene scene = new Scene { m_Handle = s_NextHandle++, m_Path = path };
            if (mode == LoadSceneMode.Single)
            {
                foreach (GameObject go in GameObject.AllLive())
                {
                    if (go.transform.parent == null && go.scene.m_Handle != DontDestroyScene.m_Handle)
                        go.DestroyNow();
                }
                s_Loaded.Clear();
                s_Active = scene;
                Time.timeSinceLevelLoad = 0f;
            }
            s_Loaded.Add(scene);
            sceneLoaded?.Invoke(scene, mode);
        }
    }
}
