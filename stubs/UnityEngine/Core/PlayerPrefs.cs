// Stand-in for UnityEngine.PlayerPrefs (Unity engine): int/float/string settings kept in playerprefs.json under Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static string loadedFrom;

        static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");

        internal static void Unload() { values = null; loadedFrom = null; }

        static Dictionary<string, object> Values
        {
            get
            {
                var file = FilePath;
                if (values != null && loadedFrom == file) return values;
                values = new Dictionary<string, object>();
                loadedFrom = file;
                if (File.Exists(file))
                {
                    try
                    {
                        foreach (var p in JObject.Parse(File.ReadAllText(file)).Properties())
                        {
                            if (p.Value.Type == JTokenType.Integer) values[p.Name] = (int)p.Value;
                            else if (p.Value.Type == JTokenType.Float) values[p.Name] = (float)p.Value;
                            else if (p.Value.Type == JTokenType.String) values[p.Name] = (string)p.Value;
                        }
                    }
                    catch (System.Exception e) { Debug.LogWarning("PlayerPrefs: cannot read " + file + ": " + e.Message); }
                }
                return values;
            }
        }

        static T Get<T>(string key, T defaultValue) => Values.TryGetValue(key, out var v) && v is T t ? t : defaultValue;
        /// <summary>
        /// Each set writes the whole file at once, unlike Unity, which keeps changes in memory
        /// until Save is called or the application quits.
        /// </summary>
        static void Set(string key, object value) { Values[key] = value; Save(); }

        public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);
        public static float GetFloat(string key, float defaultValue = 0f) => Get(key, defaultValue);
        public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue);
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value ?? "");
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }

        public static void Save()
        {
            var obj = new JObject();
            foreach (var kv in Values) obj[kv.Key] = JToken.FromObject(kv.Value);
            File.WriteAllText(FilePath, obj.ToString());
        }
    }
}
