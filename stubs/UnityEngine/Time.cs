// Stand-in for the Unity engine (UnityEngine): Time, frame time advanced by the host (Host.RunFrame) and the wall clock.
using System.Diagnostics;

namespace UnityEngine {
    public static class Time {
        static readonly Stopwatch _clock = Stopwatch.StartNew();
        /// <summary>Scaled game time in seconds, kept in double so long runs do not drift.</summary>
        internal static double now;
        internal static float frameDelta;
        internal static bool inFixedStep;

        /// <summary>Scaled seconds since the start, at the beginning of this frame.</summary>
        public static float time { get { return (float)now; } }
        /// <summary>This frame's scaled length; fixedDeltaTime inside FixedUpdate.</summary>
        public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : frameDelta; } }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; internal set; }
        /// <summary>The wall clock, not frame time.</summary>
        public static float realtimeSinceStartup { get { return (float)_clock.Elapsed.TotalSeconds; } }

        internal static void Reset() {
            now = 0;
            frameDelta = 0f;
            inFixedStep = false;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
            frameCount = 0;
        }
    }
}
