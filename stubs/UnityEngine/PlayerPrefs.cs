// Stand-in for Unity's UnityEngine.PlayerPrefs (the engine is not on this machine): kept in a JSON file
// under Application.persistentDataPath, so a save outlives a restart.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_Values;
        static string s_LoadedFrom;

        static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
        }

        static Dictionary<string, object> Values
        {
            get
            {
                // The store is reread from the file whenever Application.persistentDataPath
                // changes, unlike Unity, whose stored prefs do not follow that path.
                if (s_Values == null || s_LoadedFrom != FilePath)
                {
                    s_LoadedFrom = FilePath;
                    s_Values = File.Exists(FilePath)
                        ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, object>();
                }
                return s_Values;
            }
        }

        static void Write()
        {
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values));
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value;
            // Each change is written to the file at once, unlike Unity, which writes prefs to disk
            // on Save and when the application quits.
            Write();
        }

        public static string GetString(string key)
        {
            return GetString(key, "");
        }

        public static string GetString(string key, string defaultValue)
        {
            return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = (long)value;
            Write();
        }

        public static int GetInt(string key)
        {
            return GetInt(key, 0);
        }

        public static int GetInt(string key, int defaultValue)
        {
            return Values.TryGetValue(key, out object v) && v is long l ? (int)l : defaultValue;
        }

        public static void SetFloat(string key, float value)
        {
            Values[key] = (double)value;
            Write();
        }

        public static float GetFloat(string key)
        {
            return GetFloat(key, 0f);
        }

        public static float GetFloat(string key, float defaultValue)
        {
            return Values.TryGetValue(key, out object v) && v is double d ? (float)d : defaultValue;
        }

        public static void DeleteKey(string key)
        {
            Values.Remove(key);
            Write();
        }

        public static void DeleteAll()
        {
            Values.Clear();
            Write();
        }

        public static void Save()
        {
            Write();
        }

        internal static void Reset()
        {
            s_Values = null;
            s_LoadedFrom = null;
        }
    }
}
