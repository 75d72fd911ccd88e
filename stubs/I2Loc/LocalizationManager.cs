// Stand-in for I2 Localization's I2.Loc.LocalizationManager (the package is not on this machine).
// Terms come from the global source Resources/I2Languages, a JSON file mapping
// language -> term -> text. The first language in the file is current until a known one is set.
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        static Dictionary<string, Dictionary<string, string>> s_Languages;
        static string s_CurrentLanguage;

        static LocalizationManager()
        {
            EngineHost.Resetting += () =>
            {
                s_Languages = null;
                s_CurrentLanguage = null;
            };
        }

        /// <summary>Setting a language the source does not have keeps the current one, as I2 does.</summary>
        public static string CurrentLanguage
        {
            get
            {
                Load();
                return s_CurrentLanguage;
            }
            set
            {
                Load();
                if (value != null && s_Languages.ContainsKey(value))
                    s_CurrentLanguage = value;
            }
        }

        /// <summary>The term's text in the current language, or null when there is none.</summary>
        public static string GetTranslation(string Term)
        {
            Load();
            if (string.IsNullOrEmpty(Term) || s_CurrentLanguage == null)
                return null;
            return s_Languages[s_CurrentLanguage].TryGetValue(Term, out string text) ? text : null;
        }

        static void Load()
        {
            if (s_Languages != null)
                return;
            TextAsset source = Resources.Load<TextAsset>("I2Languages");
            s_Languages = source == null ? new Dictionary<string, Dictionary<string, string>>()
                : JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, string>>>(source.text);
            foreach (string language in s_Languages.Keys)
            {
                s_CurrentLanguage = language;
                break;
            }
        }
    }
}
