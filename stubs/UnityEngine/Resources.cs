// Stand-in for the Unity engine (UnityEngine): Resources, prefabs built in code by registered builders, and TextAsset data files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine {
    public class TextAsset : Object {
        internal TextAsset(string name, byte[] bytes) {
            this.name = name;
            this.bytes = bytes;
        }

        public byte[] bytes { get; private set; }
        public string text { get { return Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF'); } }
    }

    /// <summary>
    /// Load finds a registered builder for the path (its object is built once, on first load, and
    /// cached; everything created while it runs is an asset: never live, no lifecycle calls) or else
    /// a data file under the output's Resources folder, as a TextAsset.
    /// </summary>
    public static class Resources {
        static readonly string[] _extensions = { ".json", ".txt", ".bytes", ".xml", "" };
        static readonly Dictionary<string, Func<Object>> _builders = new Dictionary<string, Func<Object>>();
        static readonly Dictionary<string, Object> _cache = new Dictionary<string, Object>();
        /// <summary>More than 0 while a builder runs.</summary>
        internal static int building;

        /// <summary>Stand-in API: registers the builder of the asset at path (replacing any earlier one); a builder may return the prefab's root GameObject or a component of it.</summary>
        public static void Register(string path, Func<Object> builder) {
            _builders[path] = builder;
            _cache.Remove(path);
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        /// <summary>The asset at path as systemTypeInstance (a prefab's component when a component type is asked for); null when there is none.</summary>
        public static Object Load(string path, Type systemTypeInstance) {
            Object asset;
            if (!_cache.TryGetValue(path, out asset)) {
                asset = Build(path) ?? ReadText(path);
                if (asset is Component) { asset = ((Component)asset).gameObject; }
                if (asset == null) { return null; }
                _cache[path] = asset;
            }
            if (systemTypeInstance.IsInstanceOfType(asset)) { return asset; }
            if (asset is GameObject && typeof(Component).IsAssignableFrom(systemTypeInstance)) { return ((GameObject)asset).GetComponent(systemTypeInstance); }
            return null;
        }

        static Object Build(string path) {
            Func<Object> builder;
            if (!_builders.TryGetValue(path, out builder)) { return null; }
            building++;
            try {
                return builder();
            } finally {
                building--;
            }
        }

        static Object ReadText(string path) {
            string root = Path.Combine(AppContext.BaseDirectory, "Resources");
            foreach (string extension in _extensions) {
                string file = Path.Combine(root, path + extension);
                if (File.Exists(file)) { return new TextAsset(Path.GetFileName(path), File.ReadAllBytes(file)); }
            }
            return null;
        }

        internal static void ClearCache() { _cache.Clear(); }
    }
}
