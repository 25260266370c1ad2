// Stand-in for the Unity engine (UnityEngine): Application, Screen, Debug, Random and QualitySettings.
using System;
using System.IO;

namespace UnityEngine {
    public enum RuntimePlatform {
        OSXPlayer = 1, IPhonePlayer = 8, Android = 11
    }

    /// <summary>An Android player; OpenURL and Quit are recorded on Host (openedURLs, quitRequested).</summary>
    public static class Application {
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static string dataPath { get { return Path.Combine(AppContext.BaseDirectory, "Data"); } }
        public static int targetFrameRate { get; set; } = -1;

        public static void OpenURL(string url) {
            Debug.Log("Application.OpenURL: " + url);
            Host.openedURLs.Add(url);
        }

        public static void Quit() {
            Debug.Log("Application.Quit");
            Host.quitRequested = true;
        }
    }

    /// <summary>The host sets the size (1080 x 1920 by default).</summary>
    public static class Screen {
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
    }

    /// <summary>Writes to standard error.</summary>
    public static class Debug {
        public static void Log(object message, Object context = null) { Console.Error.WriteLine(message); }
        public static void LogWarning(object message, Object context = null) { Console.Error.WriteLine("Warning: " + message); }
        public static void LogError(object message, Object context = null) { Console.Error.WriteLine("Error: " + message); }
        public static void LogException(Exception exception, Object context = null) { Console.Error.WriteLine("Exception: " + exception); }
    }

    /// <summary>A System.Random underneath; InitState reseeds it (Host.Reset seeds it with 0).</summary>
    public static class Random {
        static System.Random _random = new System.Random(0);

        public static void InitState(int seed) { _random = new System.Random(seed); }

        /// <summary>min inclusive, max exclusive; min when max is not above it.</summary>
        public static int Range(int min, int max) { return max > min ? _random.Next(min, max) : min; }

        /// <summary>Between min and max inclusive.</summary>
        public static float Range(float min, float max) { return min + (max - min) * value; }

        /// <summary>Between 0 and 1 inclusive.</summary>
        public static float value { get { return (float)(_random.Next() / (double)(int.MaxValue - 1)); } }
    }

    /// <summary>The project's three levels; Fantastic until set. Kept with the PlayerPrefs, as Unity keeps it between launches.</summary>
    public static class QualitySettings {
        const string Key = "UnityGraphicsQuality";

        public static string[] names { get { return new[] { "Fastest", "Normal", "Fantastic" }; } }
        public static int GetQualityLevel() { return PlayerPrefs.GetInt(Key, 2); }
        public static void SetQualityLevel(int index) { PlayerPrefs.SetInt(Key, Math.Max(0, Math.Min(index, 2))); }
    }
}
