// Stand-in for Unity's UnityEngine.ScriptableObject (the engine is not on this machine).
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            Messages.Find(type, "Awake")?.Invoke(so, null);
            Messages.Find(type, "OnEnable")?.Invoke(so, null);
            return so;
        }
    }
}
