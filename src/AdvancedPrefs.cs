using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace VelvilorEngine.Prefs
{
    /// <summary>
    /// Prefs kept in AdvancedPrefs.json in the data folder and written on every Set, so they last
    /// without a Save call. Ints, strings and bools are kept apart: one key can hold an int and a
    /// string at once. Missing keys read 0, "" and false.
    /// </summary>
    public static class AdvancedPrefs
    {
        private class Store
        {
            public Dictionary<string, int> Int { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, string> String { get; set; } = new Dictionary<string, string>();
            public Dictionary<string, bool> Bool { get; set; } = new Dictionary<string, bool>();
        }

        private static Store store;
        private static string storePath;

        // Reads the file again when the data folder has changed since the last read.
        private static Store Load()
        {
            string path = Path.Combine(Application.persistentDataPath, "AdvancedPrefs.json");
            if (store == null || path != storePath)
            {
                store = File.Exists(path) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(path)) : new Store();
                storePath = path;
            }
            return store;
        }

        private static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(storePath));
            File.WriteAllText(storePath, JsonSerializer.Serialize(store));
        }

        public static void SetInt(string key, int value)
        {
            Load().Int[key] = value;
            Save();
        }

        public static int GetInt(string key)
        {
            int value;
            return Load().Int.TryGetValue(key, out value) ? value : 0;
        }

        public static bool HasInt(string key)
        {
            return Load().Int.ContainsKey(key);
        }

        public static void SetString(string key, string value)
        {
            Load().String[key] = value;
            Save();
        }

        public static string GetString(string key)
        {
            string value;
            return Load().String.TryGetValue(key, out value) ? value : "";
        }

        public static bool HasString(string key)
        {
            return Load().String.ContainsKey(key);
        }

        public static void SetBool(string key, bool value)
        {
            Load().Bool[key] = value;
            Save();
        }

        public static bool GetBool(string key)
        {
            bool value;
            return Load().Bool.TryGetValue(key, out value) && value;
        }
    }
}
