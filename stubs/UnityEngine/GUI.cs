// Stand-in for the Unity engine (UnityEngine): immediate-mode GUI; labels drawn in OnGUI are recorded in Host.guiLabels.
namespace UnityEngine {
    public static class GUI {
        public static Color color { get; set; } = Color.white;

        public static void Label(Rect position, string text) { Host.guiLabels.Add(text); }
    }

    public static class GUILayout {
        public static void Label(string text) { Host.guiLabels.Add(text); }
        public static void BeginArea(Rect screenRect) { }
        public static void EndArea() { }
    }
}
