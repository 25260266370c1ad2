// Stand-in for the Unity engine (UnityEngine): Input, the touches and keys the host sets for a frame (Host.SetTouches, Host.PressKey).
using System.Collections.Generic;

namespace UnityEngine {
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    /// <summary>Unity's key codes (same values); KeyCode.Escape is the Android back button.</summary>
    public enum KeyCode {
        Escape = 27, I = 105, K = 107, L, N = 110, O, T = 116
    }

    public static class Input {
        internal static Touch[] frameTouches = new Touch[0];
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>(), keysHeld = new HashSet<KeyCode>();

        public static Touch[] touches { get { return (Touch[])frameTouches.Clone(); } }
        public static int touchCount { get { return frameTouches.Length; } }
        public static Touch GetTouch(int index) { return frameTouches[index]; }

        /// <summary>True only in the frame the key was pressed.</summary>
        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
        /// <summary>True while the key is held.</summary>
        public static bool GetKey(KeyCode key) { return keysHeld.Contains(key); }

        /// <summary>End of frame: the touches and key presses were for this frame only.</summary>
        internal static void EndFrame() {
            frameTouches = new Touch[0];
            keysDown.Clear();
        }
    }
}
