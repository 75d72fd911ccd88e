// Stand-in for Unity's UnityEngine.GameObject (the engine is not on this machine): components,
// active state, tag, layer, the Transform hierarchy and the scene it lives in.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        static readonly List<GameObject> s_Live = new List<GameObject>();

        internal readonly List<Component> ComponentList = new List<Component>();
        internal bool m_IsAsset;
        bool m_ActiveSelf = true;
        Scene m_Scene;

        /// <summary>
        /// Any string is accepted and compared as it is. In Unity, setting or comparing a tag that
        /// the project's tag list does not define raises an error.
        /// </summary>
        public string tag = "Untagged";
        /// <summary>
        /// Unity rejects a layer outside 0 to 31 with an error, but this field takes any int.
        /// </summary>
        public int layer;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, null)
        {
        }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            AddComponentQuiet(typeof(Transform));
            SetLiveInScene(SceneManager.GetActiveScene());
            if (components != null)
            {
                foreach (Type t in components)
                    AddComponent(t);
            }
        }

        /// <summary>Builds an object that is no part of a scene (a prefab asset or a clone in the making).</summary>
        internal GameObject(string name, bool asset)
        {
            this.name = name;
            m_IsAsset = asset;
            AddComponentQuiet(typeof(Transform));
        }

        internal static void ResetAll()
        {
            s_Live.Clear();
        }

        internal static List<GameObject> AllLive()
        {
            return s_Live.Where(g => !g.m_Destroyed && !g.m_IsAsset).ToList();
        }

        public Transform transform
        {
            get { return (Transform)ComponentList[0]; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public Scene scene
        {
            get { return transform.parent != null ? transform.root.gameObject.scene : m_Scene; }
        }

        public bool activeSelf
        {
            get { return m_ActiveSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (m_IsAsset || m_Destroyed || !m_ActiveSelf)
                    return false;
                Transform p = transform.parent;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }

        public bool CompareTag(string t)
        {
            return tag == t;
        }

        /// <summary>Puts a built object into a scene and sends it the messages of an object that becomes active.</summary>
        internal void SetLiveInScene(Scene s)
        {
            bool wasAsset = m_IsAsset;
            m_IsAsset = false;
            if (transform.parent == null)
                m_Scene = s;
            if (!s_Live.Contains(this))
                s_Live.Add(this);
            foreach (Transform child in transform.AllDescendants())
            {
                child.gameObject.m_IsAsset = false;
                if (!s_Live.Contains(child.gameObject))
                    s_Live.Add(child.gameObject);
            }
            if (wasAsset && activeInHierarchy)
                Lifecycle.Activate(this);
        }

        internal void MoveToScene(Scene s)
        {
            m_Scene = s;
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value)
                return;
            bool before = activeInHierarchy;
            m_ActiveSelf = value;
            bool after = activeInHierarchy;
            if (!before && after)
                Lifecycle.Activate(this);
            else if (before && !after)
                Lifecycle.Deactivate(this);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            Component c = AddComponentQuiet(type);
            if (activeInHierarchy && c is MonoBehaviour mb)
                Lifecycle.Wake(mb);
            return c;
        }

        /// <summary>Adds a component without sending it any message (building a scene object or a clone).</summary>
        internal Component AddComponentQuiet(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                {
                    if (t != null && GetComponent(t) == null)
                        AddComponentQuiet(t);
                }
            }
            if (type == typeof(RectTransform) && ComponentList.Count > 0 && !(ComponentList[0] is RectTransform))
            {
                RectTransform rt = new RectTransform();
                rt.CopyFrom((Transform)ComponentList[0]);
                rt.Attach(this);
                ComponentList[0] = rt;
                return rt;
            }
            if (type == typeof(Transform) && ComponentList.Count > 0)
                return ComponentList[0];
            Component c = (Component)Activator.CreateInstance(type, true);
            c.Attach(this);
            ComponentList.Add(c);
            return c;
        }

        internal void RemoveComponent(Component c)
        {
            ComponentList.Remove(c);
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in ComponentList)
            {
                if (!c.m_Destroyed && type.IsInstanceOfType(c))
                    return c;
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            return ComponentList.Where(c => !c.m_Destroyed).OfType<T>().ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> found = new List<T>();
            CollectInChildren(found, includeInactive);
            return found.ToArray();
        }

        void CollectInChildren<T>(List<T> found, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy && !m_IsAsset)
                return;
            found.AddRange(GetComponents<T>());
            foreach (Transform child in transform.Children)
                child.gameObject.CollectInChildren(found, includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            // Inactive objects are searched here too, while Unity's GetComponentInParent skips
            // inactive objects by default. GetComponentsInParent below does check
            // activeInHierarchy.
            for (Transform t = transform; t != null; t = t.parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null && !(c is Object o && o == null))
                    return c;
            }
            return default(T);
        }

        public T[] GetComponentsInParent<T>()
        {
            List<T> found = new List<T>();
            for (Transform t = transform; t != null; t = t.parent)
            {
                if (t.gameObject.activeInHierarchy)
                    found.AddRange(t.gameObject.GetComponents<T>());
            }
            return found.ToArray();
        }

        /// <summary>
        /// Nothing is reported when no component has the method. Unity's SendMessage, by default,
        /// logs an error when a message has no receiver.
        /// </summary>
        public void SendMessage(string methodName)
        {
            foreach (Component c in ComponentList.ToArray())
            {
                if (c is MonoBehaviour)
                    Messages.Send(c, methodName);
            }
        }

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                string[] parts = name.Trim('/').Split('/');
                GameObject root = AllLive().FirstOrDefault(g => g.transform.parent == null && g.name == parts[0] && g.activeInHierarchy);
                Transform t = root == null ? null : root.transform.Find(string.Join("/", parts.Skip(1)));
                return parts.Length == 1 ? root : (t != null && t.gameObject.activeInHierarchy ? t.gameObject : null);
            }
            return AllLive().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        /// <summary>
        /// A tag that is not defined gives null here, and FindGameObjectsWithTag gives an empty
        /// array. Unity throws a UnityException for such a tag.
        /// </summary>
        public static GameObject FindWithTag(string tag)
        {
            return FindGameObjectsWithTag(tag).FirstOrDefault();
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return AllLive().Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
        }

        internal override void DestroyNow()
        {
            if (m_Destroyed)
                return;
            if (activeInHierarchy)
                Lifecycle.Deactivate(this);
            foreach (Transform child in transform.Children.ToArray())
                child.gameObject.DestroyNow();
            foreach (Component c in ComponentList.ToArray())
            {
                if (c is MonoBehaviour mb && mb.m_Awoken)
                    Messages.Send(mb, "OnDestroy");
                c.m_Destroyed = true;
            }
            if (transform.parent != null)
                transform.parent.Children.Remove(transform);
            base.DestroyNow();
            s_Live.Remove(this);
        }
    }
}
