// Stand-in for the Unity engine: PlayerPrefs, kept in PlayerPrefs.json in the persistent data folder.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> values;
        private static string file;

        private static Dictionary<string, object> Values
        {
            get
            {
                // Prefs live in a JSON file that follows persistentDataPath, while Unity keeps
                // them in the platform's own store (such as the registry or a plist), independent
                // of that path.
                string path = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (values == null || path != file)
                {
                    file = path;
                    values = File.Exists(path)
                        ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(path))
                        : new Dictionary<string, object>();
                }
                return values;
            }
        }

        public static bool HasKey(string key) => Values.ContainsKey(key);

        public static int GetInt(string key, int defaultValue = 0) =>
            Values.TryGetValue(key, out object v) && v is long l ? (int)l : defaultValue;

        public static string GetString(string key, string defaultValue = "") =>
            Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;

        public static void SetInt(string key, int value) => Values[key] = (long)value;

        public static void SetString(string key, string value) => Values[key] = value;

        public static void Save()
        {
            if (values != null)
            {
                File.WriteAllText(file, JsonConvert.SerializeObject(values, Formatting.Indented));
            }
        }

        // Forgets unsaved values; the file is read again on next use.
        internal static void Drop()
        {
            values = null;
        }
    }
}
