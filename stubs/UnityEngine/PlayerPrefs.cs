// Stand-in for the Unity engine (UnityEngine): PlayerPrefs, kept in memory and saved to the file the host names.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine {
    /// <summary>
    /// Ints and strings by key, in memory. Setting filePath loads that file when it exists (and is not empty);
    /// Save writes it (JSON: {"ints":{..},"strings":{..}}) when filePath is set.
    /// </summary>
    public static class PlayerPrefs {
        static readonly Dictionary<string, object> _values = new Dictionary<string, object>();
        static string _filePath;

        /// <summary>Stand-in API: the file Save writes; setting it loads the file if it exists.</summary>
        public static string filePath {
            get { return _filePath; }
            set {
                _filePath = value;
                if (value != null && File.Exists(value) && new FileInfo(value).Length > 0) { Read(value); }
            }
        }

        public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
        public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
        public static void SetInt(string key, int value) { _values[key] = value; }
        public static void SetString(string key, string value) { _values[key] = value; }
        public static bool HasKey(string key) { return _values.ContainsKey(key); }
        public static void DeleteKey(string key) { _values.Remove(key); }

        public static void Save() {
            if (_filePath == null) { return; }
            File.WriteAllText(_filePath, JsonSerializer.Serialize(new {
                ints = Section<int>(), strings = Section<string>()
            }));
        }

        static T Get<T>(string key, T defaultValue) {
            object value;
            return _values.TryGetValue(key, out value) && value is T ? (T)value : defaultValue;
        }

        static Dictionary<string, T> Section<T>() {
            return _values.Where(p => p.Value is T).ToDictionary(p => p.Key, p => (T)p.Value);
        }

        static void Read(string path) {
            _values.Clear();
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path))) {
                foreach (JsonProperty p in doc.RootElement.GetProperty("ints").EnumerateObject()) { _values[p.Name] = p.Value.GetInt32(); }
                foreach (JsonProperty p in doc.RootElement.GetProperty("strings").EnumerateObject()) { _values[p.Name] = p.Value.GetString(); }
            }
        }

        internal static void Reset() {
            _values.Clear();
            _filePath = null;
        }
    }
}
