// Part of the Unity engine stand-in (the engine is not on this machine): Unity's serialized fields,
// used to clone objects (Instantiate), to read assets from JSON and to build scene objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags k_Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// <summary>The fields Unity serializes on a type: public or [SerializeField], not static, readonly or [NonSerialized].</summary>
        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            List<FieldInfo> fields = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                if (t.Assembly == typeof(Object).Assembly && t.Namespace == "UnityEngine" && t != type && IsEngineBase(t))
                    break;
                foreach (FieldInfo f in t.GetFields(k_Fields))
                {
                    if (f.IsInitOnly || f.IsNotSerialized || f.IsDefined(typeof(CompilerGeneratedAttribute)))
                        continue;
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && IsSerializable(f.FieldType))
                        fields.Add(f);
                }
            }
            return fields;
        }

        static bool IsEngineBase(Type t)
        {
            return t == typeof(MonoBehaviour) || t == typeof(Behaviour) || t == typeof(Component) || t == typeof(ScriptableObject);
        }

        static bool IsSerializable(Type t)
        {
            // Here a nested array such as int[][] passes this check, and a list of lists passes
            // the List<> check on the next line; Unity's serializer skips fields of both kinds.
            if (t.IsArray)
                return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return IsSerializable(t.GetGenericArguments()[0]);
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
                return true;
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsGenericType || t.IsInterface || t.IsAbstract)
                return false;
            return t.IsSerializable || (t.IsValueType && t.Namespace == "UnityEngine");
        }

        internal static Object CloneAsset(Object original)
        {
            Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
            CopyFields(original, copy, new Dictionary<Object, Object>(), 0);
            return copy;
        }

        /// <summary>Clones an object with its children and components; references inside the tree point at the clones.</summary>
        internal static GameObject CloneTree(GameObject source, out Dictionary<Object, Object> map)
        {
            map = new Dictionary<Object, Object>();
            GameObject clone = CloneShape(source, null, map);
            foreach (KeyValuePair<Object, Object> pair in map.ToArray())
            {
                if (pair.Key is Component c && !(c is Transform))
                    CopyFields(c, pair.Value, map, 0);
                if (pair.Key is RectTransform rt)
                    CopyFields(rt, pair.Value, map, 0);
            }
            return clone;
        }

        static GameObject CloneShape(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(source.name, true);
            go.tag = source.tag;
            go.layer = source.layer;
            if (!source.activeSelf)
                go.SetActive(false);
            if (source.transform is RectTransform)
                go.AddComponentQuiet(typeof(RectTransform));
            Transform t = go.transform;
            t.localPosition = source.transform.localPosition;
            t.localRotation = source.transform.localRotation;
            t.localScale = source.transform.localScale;
            if (parent != null)
                t.SetParent(parent, false);
            map[source] = go;
            map[source.transform] = t;
            foreach (Component c in source.ComponentList)
            {
                if (c is Transform || c.m_Destroyed)
                    continue;
                Component copy = go.AddComponentQuiet(c.GetType());
                if (c is Behaviour b)
                    ((Behaviour)copy).SetEnabledQuiet(b.enabled);
                map[c] = copy;
            }
            foreach (Transform child in source.transform.Children)
                CloneShape(child.gameObject, t, map);
            return go;
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in SerializedFields(from.GetType()))
                f.SetValue(to, CopyValue(f.GetValue(from), map, depth));
        }

        static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            switch (value)
            {
                // A null field stays null in the copy. Unity's serializer instead gives a field of
                // a serializable class type a new instance after cloning.
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case string _:
                    return value;
                case Array array:
                {
                    Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++)
                        copy.SetValue(CopyValue(array.GetValue(i), map, depth), i);
                    return copy;
                }
                case IList list when value.GetType().IsGenericType:
                {
                    IList copy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list)
                        copy.Add(CopyValue(item, map, depth));
                    return copy;
                }
            }
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || depth > 7 || (t.IsValueType && t.Namespace == "UnityEngine"))
                return value;
            object result = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true)
                : RuntimeHelpers.GetUninitializedObject(t);
            CopyFields(value, result, map, depth + 1);
            return result;
        }
    }
}
