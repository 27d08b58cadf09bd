// Stand-in for Unity's UnityEngine.PlayerPrefs: ints and strings by key, kept as JSON in
// <persistentDataPath>/PlayerPrefs.json, written on every change.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Loads the JSON store on first use, caching it until Load runs again, and rewrites the whole
    /// file after every set, unlike Unity, which writes at quit or on Save.
    /// </summary>
    public static class PlayerPrefs
    {
        sealed class Store
        {
            public Dictionary<string, int> Ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, string> Strings { get; set; } = new Dictionary<string, string>();
        }

        static Store s_store;

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Store Data
        {
            get
            {
                if (s_store == null) Load();
                return s_store;
            }
        }

        /// <summary>Reads the file of the current persistentDataPath (empty when there is none).</summary>
        internal static void Load()
        {
            s_store = File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) ?? new Store() : new Store();
        }

        public static int GetInt(string key) => Data.Ints.TryGetValue(key, out var v) ? v : 0;
        public static string GetString(string key) => Data.Strings.TryGetValue(key, out var v) ? v : "";

        public static void SetInt(string key, int value) { Data.Strings.Remove(key); Data.Ints[key] = value; Save(); }
        public static void SetString(string key, string value) { Data.Ints.Remove(key); Data.Strings[key] = value ?? ""; Save(); }

        public static void Save() => File.WriteAllText(FilePath, JsonSerializer.Serialize(Data));
    }
}
