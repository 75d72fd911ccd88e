// Stand-in for Unity's UnityEngine.Resources (the engine is not on this machine). It reads the
// Resources folder that the host names: a TextAsset from <path>.json or .txt, a ScriptableObject
// from <path>.json (its serialized fields), a prefab from the placeholder file <path>.prefab.json
// that lists the component types the game reads from it and, where it names one, its layer. Art is
// a blank placeholder; what has no file is null, as in Unity.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();

        internal static void Reset()
        {
            s_Cache.Clear();
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static Object Load(string path, Type type)
        {
            string key = type.FullName + ":" + path;
            if (s_Cache.TryGetValue(key, out Object cached) && cached)
                return cached;
            Object loaded = LoadUncached(path, type);
            if (loaded != null)
            {
                loaded.name = Path.GetFileName(path);
                s_Cache[key] = loaded;
            }
            return loaded;
        }

        static Object LoadUncached(string path, Type type)
        {
            string file = Path.Combine(EngineHost.ResourcesPath, path);
            // Art types give a new blank instance whether or not a file exists at the path, unlike
            // Unity, which gives null for a path with no asset.
            if (type == typeof(Sprite) || type == typeof(Texture) || type == typeof(Texture2D) || type == typeof(Material) || type == typeof(AudioClip))
                return (Object)Activator.CreateInstance(type, true);
            if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                if (File.Exists(file + ".prefab.json"))
                {
                    GameObject prefab = BuildPrefab(Path.GetFileName(path), File.ReadAllText(file + ".prefab.json"));
                    return typeof(Component).IsAssignableFrom(type) ? prefab.GetComponent(type) : prefab;
                }
                if (type != typeof(Object))
                    return null;
            }
            string text = File.Exists(file + ".json") ? File.ReadAllText(file + ".json") : File.Exists(file + ".txt") ? File.ReadAllText(file + ".txt") : null;
            if (text == null)
                return null;
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                ScriptableObject so = ScriptableObject.CreateInstance(type);
                Populate(so, text);
                return so;
            }
            return new TextAsset(text);
        }

        static GameObject BuildPrefab(string name, string json)
        {
            JObject data = JObject.Parse(json);
            Type[] types = data["components"].Select(t => FindType((string)t)).ToArray();
            GameObject prefab = EngineHost.BuildObject(name, types, null, true);
            prefab.layer = (int?)data["layer"] ?? prefab.layer;
            return prefab;
        }

        internal static Type FindType(string name)
        {
            foreach (System.Reflection.Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type t = a.GetType(name) ?? a.GetTypes().FirstOrDefault(x => x.Name == name);
                if (t != null)
                    return t;
            }
            throw new TypeLoadException("No component type named " + name);
        }

        /// <summary>Fills an asset's serialized fields from JSON, as Unity reads a serialized asset.</summary>
        internal static void Populate(object target, string json)
        {
            JsonSerializerSettings settings = new JsonSerializerSettings { ContractResolver = new SerializedFieldsResolver() };
            JsonConvert.PopulateObject(json, target, settings);
        }

        class SerializedFieldsResolver : Newtonsoft.Json.Serialization.DefaultContractResolver
        {
            protected override List<System.Reflection.MemberInfo> GetSerializableMembers(Type objectType)
            {
                if (typeof(Object).IsAssignableFrom(objectType) || objectType.IsSerializable)
                    return Cloner.SerializedFields(objectType).Cast<System.Reflection.MemberInfo>().ToList();
                return base.GetSerializableMembers(objectType);
            }

            protected override Newtonsoft.Json.Serialization.JsonProperty CreateProperty(System.Reflection.MemberInfo member, MemberSerialization memberSerialization)
            {
                Newtonsoft.Json.Serialization.JsonProperty p = base.CreateProperty(member, memberSerialization);
                if (member is System.Reflection.FieldInfo)
                {
                    p.Readable = true;
                    p.Writable = true;
                }
                return p;
            }
        }

        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            return s_Cache.Values.OfType<T>().Concat(Object.FindObjectsOfType<T>()).Distinct().ToArray();
        }

        /// <summary>
        /// Does nothing and returns nothing in this stub, unlike Unity, which unloads assets
        /// nothing references and returns an AsyncOperation.
        /// </summary>
        public static void UnloadUnusedAssets()
        {
        }
    }
}
