// Stand-in for the Unity engine (UnityEngine, UnityEngine.SocialPlatforms): the game-services platform (sign-in, achievements, leaderboards); calls are kept and logged.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms {
    public interface ILocalUser {
        bool authenticated { get; }
        string userName { get; }
        void Authenticate(Action<bool> callback);
    }
}

namespace UnityEngine {
    /// <summary>Not signed in until Authenticate, which signs in a local player. Every callback answers true.</summary>
    public static class Social {
        class LocalUser : ILocalUser {
            public bool authenticated { get; set; }
            public string userName { get { return authenticated ? "Player" : ""; } }

            /// <summary>
            /// Signs in at once and always passes true, whereas a real platform's sign-in can fail
            /// and pass false.
            /// </summary>
            public void Authenticate(Action<bool> callback) {
                authenticated = true;
                Debug.Log("Social: signed in as " + userName);
                if (callback != null) { callback(true); }
            }
        }

        static readonly LocalUser _localUser = new LocalUser();

        /// <summary>Stand-in records: achievement progress, scores and the platform screens shown ("achievements", "leaderboard").</summary>
        public static readonly List<(string id, double progress)> reportedProgress = new List<(string, double)>();
        public static readonly List<(long score, string board)> reportedScores = new List<(long, string)>();
        public static readonly List<string> uiShown = new List<string>();

        public static ILocalUser localUser { get { return _localUser; } }

        /// <summary>
        /// Any achievement id is accepted and answered with true; nothing is sent to a platform.
        /// </summary>
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) {
            Debug.Log("Social: progress " + progress + " on " + achievementID);
            reportedProgress.Add((achievementID, progress));
            if (callback != null) { callback(true); }
        }

        public static void ReportScore(long score, string board, Action<bool> callback) {
            Debug.Log("Social: score " + score + " on " + board);
            reportedScores.Add((score, board));
            if (callback != null) { callback(true); }
        }

        /// <summary>
        /// Only logs and records the request; unlike Unity on a device, no platform screen appears.
        /// </summary>
        public static void ShowAchievementsUI() {
            Debug.Log("Social: achievements UI");
            uiShown.Add("achievements");
        }

        public static void ShowLeaderboardUI() {
            Debug.Log("Social: leaderboard UI");
            uiShown.Add("leaderboard");
        }

        internal static void Reset() {
            _localUser.authenticated = false;
            reportedProgress.Clear();
            reportedScores.Clear();
            uiShown.Clear();
        }
    }
}
