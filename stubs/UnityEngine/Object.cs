// Stand-in for Unity's UnityEngine.Object (the engine is not on this machine): identity, Unity's
// "== null" for destroyed objects, Instantiate, Destroy and the scene searches.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        static int s_NextId = 1;

        internal bool m_Destroyed;
        /// <summary>
        /// Ids count up from 1; Unity gives objects made at run time negative ids.
        /// </summary>
        int m_InstanceId = s_NextId++;
        string m_Name = "";

        public virtual string name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        public int GetInstanceID()
        {
            return m_InstanceId;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : (other == null && IsNull(this));
        }

        public override int GetHashCode()
        {
            return m_InstanceId;
        }

        static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.m_Destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn)
                return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Clone(original, null, null, null, false);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Clone(original, parent, null, null, false);
        }

        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object
        {
            return (T)Clone(original, parent, null, null, instantiateInWorldSpace);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Clone(original, null, position, rotation, true);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Clone(original, parent, position, rotation, true);
        }

        public static Object Instantiate(Object original)
        {
            return Clone(original, null, null, null, false);
        }

        public static Object Instantiate(Object original, Transform parent)
        {
            return Clone(original, parent, null, null, false);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Clone(original, null, position, rotation, true);
        }

        static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation, bool worldSpace)
        {
            if (IsNull(original))
                throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original is GameObject g ? g : (original as Component)?.gameObject;
            if (source == null)
            {
                Object copy = Cloner.CloneAsset(original);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            GameObject clone = Cloner.CloneTree(source, out Dictionary<Object, Object> map);
            clone.name = source.name + "(Clone)";
            Transform t = clone.transform;
            if (parent != null)
                t.SetParent(parent, worldSpace && position.HasValue);
            if (position.HasValue)
            {
                t.position = position.Value;
                t.rotation = rotation.Value;
            }
            clone.SetLiveInScene(parent != null ? parent.gameObject.scene : SceneManagement.SceneManager.GetActiveScene());
            return original is GameObject ? clone : map[original];
        }

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj))
                return;
            EngineHost.QueueDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (IsNull(obj))
                return;
            obj.DestroyNow();
        }

        internal virtual void DestroyNow()
        {
            m_Destroyed = true;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target is GameObject g ? g : (target as Component)?.gameObject;
            if (go == null)
                return;
            // A child moves its whole root here; Unity only warns that DontDestroyOnLoad needs a
            // root object, and moves nothing.
            go.transform.root.gameObject.MoveToScene(SceneManagement.SceneManager.DontDestroyScene);
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return FindObjectsOfType<T>().FirstOrDefault();
        }

        public static Object FindObjectOfType(Type type)
        {
            return FindObjectsOfType(type).FirstOrDefault();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject go in GameObject.AllLive())
            {
                if (!go.activeInHierarchy)
                    continue;
                if (type.IsInstanceOfType(go))
                    found.Add(go);
                foreach (Component c in go.ComponentList)
                {
                    if (type.IsInstanceOfType(c))
                        found.Add(c);
                }
            }
            return found.ToArray();
        }
    }
}
