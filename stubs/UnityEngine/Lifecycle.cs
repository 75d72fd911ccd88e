// Part of the Unity engine stand-in (the engine is not on this machine): sends Unity's messages by
// reflection, private ones too, and follows the Awake/OnEnable/OnDisable order of activation.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo> s_Cache = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo Find(Type type, string name)
        {
            if (s_Cache.TryGetValue((type, name), out MethodInfo found))
                return found;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(flags))
                {
                    if (m.Name == name && !m.IsGenericMethodDefinition)
                    {
                        found = m;
                        break;
                    }
                }
                if (found != null)
                    break;
            }
            s_Cache[(type, name)] = found;
            return found;
        }

        internal static bool Has(Component c, string name)
        {
            return Find(c.GetType(), name) != null;
        }

        /// <summary>Calls the named message if the component has it; an exception is logged as Unity does.</summary>
        internal static object Send(Component c, string name, params object[] args)
        {
            MethodInfo m = Find(c.GetType(), name);
            if (m == null)
                return null;
            ParameterInfo[] ps = m.GetParameters();
            object[] callArgs = ps.Length == 0 ? null : new object[ps.Length];
            for (int i = 0; i < ps.Length; i++)
                callArgs[i] = i < args.Length ? args[i] : null;
            try
            {
                object result = m.Invoke(c, callArgs);
                if (result is System.Collections.IEnumerator routine && c is MonoBehaviour mb && IsEventMessage(name) && mb.gameObject.activeInHierarchy)
                    mb.StartCoroutine(routine);
                return result;
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        static bool IsEventMessage(string name)
        {
            // Only Start and the OnCollision and OnTrigger messages are run as coroutines when
            // they return an enumerator. Unity also lets some other messages, such as
            // OnBecameVisible, be coroutines, but here such a message is never started as one.
            return name == "Start" || name.StartsWith("OnCollision", StringComparison.Ordinal) || name.StartsWith("OnTrigger", StringComparison.Ordinal);
        }
    }

    internal static class Lifecycle
    {
        /// <summary>Sends Awake and OnEnable to one behaviour of an active object.</summary>
        internal static void Wake(MonoBehaviour mb)
        {
            if (!mb.m_Awoken)
            {
                mb.m_Awoken = true;
                Messages.Send(mb, "Awake");
            }
            if (mb.enabled && !mb.m_Destroyed && mb.gameObject.activeInHierarchy)
                Enable(mb);
        }

        internal static void Enable(MonoBehaviour mb)
        {
            if (mb.m_OnEnableSent)
                return;
            mb.m_OnEnableSent = true;
            EngineHost.Track(mb);
            Messages.Send(mb, "OnEnable");
        }

        internal static void Disable(MonoBehaviour mb)
        {
            if (!mb.m_OnEnableSent)
                return;
            mb.m_OnEnableSent = false;
            Messages.Send(mb, "OnDisable");
        }

        /// <summary>Sends the messages of an object that has become active in the hierarchy, children first as Unity does for each object.</summary>
        internal static void Activate(GameObject go)
        {
            foreach (Component c in go.ComponentList.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.m_Destroyed && go.activeInHierarchy)
                    Wake(mb);
            }
            foreach (Transform child in go.transform.Children.ToArray())
            {
                if (child.gameObject.activeSelf && go.activeInHierarchy)
                    Activate(child.gameObject);
            }
        }

        /// <summary>Sends OnDisable through an object that stops being active, and stops its coroutines.</summary>
        internal static void Deactivate(GameObject go)
        {
            foreach (Component c in go.ComponentList.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    Disable(mb);
                    mb.StopAllCoroutines();
                }
            }
            foreach (Transform child in go.transform.Children.ToArray())
            {
                if (child.gameObject.activeSelf)
                    Deactivate(child.gameObject);
            }
        }
    }
}
