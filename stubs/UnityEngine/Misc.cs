// Stand-in for the Unity engine (UnityEngine): render settings, system info and layers as plain values.
using System;

namespace UnityEngine {
    public static class RenderSettings {
        public static Color ambientLight { get; set; }
        public static Color fogColor { get; set; }
        public static float fogDensity { get; set; }
        public static float fogStartDistance { get; set; }
        public static float fogEndDistance { get; set; }
    }

    public static class SystemInfo {
        public static string deviceModel { get { return "Stand-in Device"; } }
        public static string operatingSystem { get { return "Android OS (stand-in)"; } }
    }

    public struct LayerMask {
        // Unity's built-in layers; the project adds none that the scripts name.
        static readonly string[] _layerNames = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };

        public static int NameToLayer(string layerName) {
            return Array.IndexOf(_layerNames, layerName);
        }
    }
}
