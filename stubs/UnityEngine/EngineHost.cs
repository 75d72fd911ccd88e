// The host's part of the Unity engine stand-in (the engine is not on this machine). In Unity the
// engine runs the frame loop; here the example and the tests call this class, the game never does:
// it resets the whole stand-in, advances frames, raises the application messages and builds what a
// scene or prefab would hold.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal enum Phase
        {
            FixedUpdate,
            Update,
            EndOfFrame,
        }

        static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static readonly HashSet<MonoBehaviour> s_Tracked = new HashSet<MonoBehaviour>();
        static readonly List<(Object obj, float due)> s_Destroy = new List<(Object, float)>();

        /// <summary>The folder that Resources.Load reads (default: Resources beside the program).</summary>
        public static string ResourcesPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

        /// <summary>Whether the game's log is printed to the console.</summary>
        public static bool Echo { get; set; } = true;

        /// <summary>Raised at every reset, for the other stand-ins to clear their state.</summary>
        public static event Action Resetting;

        /// <summary>
        /// Destroys every object (sending OnDisable and OnDestroy), clears time, scenes, PlayerPrefs,
        /// the log and the data folder setting, and starts in a fresh scene.
        /// </summary>
        public static void Reset(string firstScene = "Scenes/Start")
        {
            foreach (GameObject go in GameObject.AllLive())
            {
                if (go.transform.parent == null)
                    go.DestroyNow();
            }
            GameObject.ResetAll();
            s_Behaviours.Clear();
            s_Tracked.Clear();
            s_Destroy.Clear();
            Time.Reset();
            Application.Reset();
            Screen.Reset();
            PlayerPrefs.Reset();
            Resources.Reset();
            Input.Reset();
            Shader.Reset();
            QualitySettings.Reset();
            SceneManagement.SceneManager.Reset(firstScene);
            Networking.UnityWebRequest.Reset();
            Resetting?.Invoke();
        }

        internal static void Track(MonoBehaviour mb)
        {
            if (s_Tracked.Add(mb))
                s_Behaviours.Add(mb);
        }

        internal static void QueueDestroy(Object obj, float delay)
        {
            s_Destroy.Add((obj, Time.time + delay));
        }

        /// <summary>Runs one frame: scene loads, Start, FixedUpdate and the physics step, Update, coroutines, Invoke, LateUpdate, end of frame, Destroy.</summary>
        public static void Step(float deltaTime = 1f / 60f)
        {
            Time.Advance(deltaTime);
            SceneManagement.SceneManager.ProcessPending();
            Networking.UnityWebRequest.Pump();
            RunStarts();
            while (Time.fixedTime + Time.fixedDeltaTime <= Time.time)
            {
                Time.fixedTime += Time.fixedDeltaTime;
                Broadcast("FixedUpdate");
                PhysicsHost.Simulate(Time.fixedDeltaTime);
                ResumeCoroutines(Phase.FixedUpdate);
            }
            RunStarts();
            Broadcast("Update");
            ResumeCoroutines(Phase.Update);
            foreach (MonoBehaviour mb in Live())
            {
                if (mb.gameObject.activeInHierarchy)
                    mb.RunInvokes();
            }
            Broadcast("LateUpdate");
            ResumeCoroutines(Phase.EndOfFrame);
            foreach (var pending in s_Destroy.ToArray())
            {
                if (pending.due <= Time.time)
                {
                    s_Destroy.Remove(pending);
                    if (pending.obj)
                        pending.obj.DestroyNow();
                }
            }
            s_Behaviours.RemoveAll(mb => mb.m_Destroyed);
            s_Tracked.RemoveWhere(mb => mb.m_Destroyed);
            Input.EndFrame();
        }

        /// <summary>Runs frames until the condition holds; false if it did not within maxFrames.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames = 10000, float deltaTime = 1f / 60f)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition())
                    return true;
                Step(deltaTime);
            }
            return condition();
        }

        /// <summary>Runs frames for the given span of unscaled time.</summary>
        public static void RunFor(float seconds, float deltaTime = 1f / 60f)
        {
            float end = Time.unscaledTime + seconds;
            while (Time.unscaledTime < end)
                Step(deltaTime);
        }

        static List<MonoBehaviour> Live()
        {
            return s_Behaviours.Where(mb => !mb.m_Destroyed).ToList();
        }

        static void RunStarts()
        {
            foreach (MonoBehaviour mb in Live())
            {
                if (!mb.m_Started && mb.m_OnEnableSent && !mb.m_Destroyed)
                {
                    mb.m_Started = true;
                    Messages.Send(mb, "Start");
                }
            }
        }

        static void Broadcast(string message)
        {
            foreach (MonoBehaviour mb in Live())
            {
                if (mb.m_Started && mb.m_OnEnableSent && !mb.m_Destroyed && Messages.Has(mb, message))
                    Messages.Send(mb, message);
            }
        }

        static void ResumeCoroutines(Phase phase)
        {
            foreach (MonoBehaviour mb in Live())
            {
                foreach (Coroutine c in mb.m_Coroutines.ToArray())
                {
                    if (!mb.m_Destroyed && c.IsReady(phase))
                        c.Advance();
                }
            }
        }

        /// <summary>Sends an application message (OnApplicationPause, OnApplicationFocus) to every live behaviour.</summary>
        static void SendToAll(string message, params object[] args)
        {
            foreach (MonoBehaviour mb in Live())
            {
                if (mb.gameObject.activeInHierarchy)
                    Messages.Send(mb, message, args);
            }
        }

        public static void Pause(bool paused)
        {
            SendToAll("OnApplicationPause", paused);
        }

        public static void Focus(bool focused)
        {
            SendToAll("OnApplicationFocus", focused);
        }

        public static void Quit()
        {
            SendToAll("OnApplicationQuit");
        }

        public static void LowMemory()
        {
            Application.RaiseLowMemory();
        }

        /// <summary>
        /// Builds what a scene would hold: a GameObject with the component whose null serialized
        /// references to a Component, GameObject or ScriptableObject are filled with blank
        /// placeholders (children named after the field, filled the same way to a small depth), except
        /// the fields named in leaveEmpty; null serialized strings load as "", as Unity's do.
        /// configure sets the designer's values before Awake runs.
        /// </summary>
        public static T Build<T>(string name = null, Action<T> configure = null, params string[] leaveEmpty) where T : Component
        {
            GameObject go = BuildObject(name ?? typeof(T).Name, new[] { typeof(T) }, leaveEmpty, true);
            T component = go.GetComponent<T>();
            configure?.Invoke(component);
            go.SetLiveInScene(SceneManagement.SceneManager.GetActiveScene());
            return component;
        }

        /// <summary>As Build, for one scene object holding several components (a LevelManager beside its LineDrawer).</summary>
        public static GameObject BuildWith(string name, Type[] components, Action<GameObject> configure = null, params string[] leaveEmpty)
        {
            GameObject go = BuildObject(name, components, leaveEmpty, true);
            configure?.Invoke(go);
            go.SetLiveInScene(SceneManagement.SceneManager.GetActiveScene());
            return go;
        }

        /// <summary>Builds an object with its placeholders, not yet in a scene (a prefab asset until it is placed).</summary>
        internal static GameObject BuildObject(string name, Type[] components, string[] leaveEmpty, bool asset)
        {
            GameObject go = new GameObject(name, asset);
            foreach (Type t in components)
            {
                Component c = go.GetComponent(t) ?? go.AddComponentQuiet(t);
                Fill(c, 0, leaveEmpty ?? new string[0]);
            }
            return go;
        }

        static void Fill(object target, int depth, string[] leaveEmpty)
        {
            GameObject owner = (target as Component)?.gameObject;
            foreach (FieldInfo f in Cloner.SerializedFields(target.GetType()))
            {
                Type t = f.FieldType;
                if (leaveEmpty.Contains(f.Name) || t.IsAbstract || (f.GetValue(target) is Object existing && existing))
                    continue;
                if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
                {
                    if (owner == null || depth > 1)
                        continue;
                    GameObject child = new GameObject(f.Name, true);
                    child.transform.SetParent(owner.transform, false);
                    if (t == typeof(GameObject))
                    {
                        f.SetValue(target, child);
                        continue;
                    }
                    Component c = child.GetComponent(t) ?? child.AddComponentQuiet(t);
                    f.SetValue(target, c);
                    Fill(c, depth + 1, leaveEmpty);
                }
                else if (typeof(ScriptableObject).IsAssignableFrom(t))
                {
                    f.SetValue(target, ScriptableObject.CreateInstance(t));
                }
                else if (t == typeof(string) && f.GetValue(target) == null)
                {
                    f.SetValue(target, string.Empty);
                }
            }
        }
    }
}
