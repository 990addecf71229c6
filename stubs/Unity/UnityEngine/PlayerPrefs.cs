// Stand-in for the Unity engine (not Unity's code): PlayerPrefs, kept in a JSON file in Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        class Store
        {
            public Dictionary<string, int> Ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> Floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> Strings { get; set; } = new Dictionary<string, string>();
        }

        static Store store;

        static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");

        static Store Prefs => store ??= File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) : new Store();

        internal static void Reload() => store = null;

        public static void SetInt(string key, int value) { DeleteKey(key); Prefs.Ints[key] = value; }
        public static void SetFloat(string key, float value) { DeleteKey(key); Prefs.Floats[key] = value; }
        public static void SetString(string key, string value) { DeleteKey(key); Prefs.Strings[key] = value; }
        public static int GetInt(string key, int defaultValue = 0) => Prefs.Ints.TryGetValue(key, out var v) ? v : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Prefs.Floats.TryGetValue(key, out var v) ? v : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Prefs.Strings.TryGetValue(key, out var v) ? v : defaultValue;
        public static bool HasKey(string key) => Prefs.Ints.ContainsKey(key) || Prefs.Floats.ContainsKey(key) || Prefs.Strings.ContainsKey(key);
        public static void DeleteKey(string key) { Prefs.Ints.Remove(key); Prefs.Floats.Remove(key); Prefs.Strings.Remove(key); }
        public static void DeleteAll() => store = new Store();
        /// <summary>
        /// Changes reach the file only through Save. Unity also writes the prefs when the
        /// application quits.
        /// </summary>
        public static void Save() => File.WriteAllText(FilePath, JsonSerializer.Serialize(Prefs));
    }
}
