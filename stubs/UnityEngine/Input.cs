// Stand-in for the Unity engine (UnityEngine): Input, the touches and keys the host sets for a frame (Host.SetTouches, Host.PressKey).
using System.Collections.Generic;

namespace UnityEngine {
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    /// <summary>Unity's key codes (same values); KeyCode.Escape is the Android back button.</summary>
    public enum KeyCode {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow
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
