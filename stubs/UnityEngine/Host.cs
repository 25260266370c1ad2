// Stand-in for the Unity engine (UnityEngine): Host, the part of the engine the player and the tests drive.
using System.Collections.Generic;

namespace UnityEngine {
    /// <summary>
    /// The host API (stand-in only; Unity has no such class):
    /// <list type="bullet">
    /// <item>Reset() — destroys every live object at once (no callbacks) and returns the engine to a
    /// just-started state: PlayerPrefs empty with no filePath, Time 0 (timeScale 1, fixedDeltaTime
    /// 0.02, frameCount 0), no input, Screen 1080 x 1920, targetFrameRate -1, quality Fantastic,
    /// Random seeded with 0, Social signed out, records cleared, Resources cache emptied (builders kept).</item>
    /// <item>RunFrame(seconds) — one frame: Time.deltaTime = seconds x timeScale; Start where due;
    /// FixedUpdate once per Time.fixedDeltaTime of scaled time accumulated; Update; coroutines; due
    /// Invokes; LateUpdate; OnGUI (guiLabels holds its labels); then due destroys, and the frame's
    /// touches and key presses are cleared.</item>
    /// <item>SetTouches(touches) — the touches of the next frame only.</item>
    /// <item>PressKey(key) — GetKeyDown for the next frame, GetKey until ReleaseKey(key).</item>
    /// <item>SendApplicationPause(paused), SendApplicationQuit() — OnApplicationPause(bool) /
    /// OnApplicationQuit to every active, enabled MonoBehaviour (quit then saves PlayerPrefs, as Unity does).</item>
    /// <item>quitRequested (Application.Quit), openedURLs (Application.OpenURL), guiLabels (the last OnGUI pass),
    /// soundsPlayed (the clip names of AudioSource.Play and PlayClipAtPoint; the host clears it).</item>
    /// <item>liveObjects — every live GameObject, active or not, in creation order; prefab assets are
    /// never in it. (Object.FindObjectsOfType returns only the active ones, as in Unity.)</item>
    /// </list>
    /// Other stand-in API: Resources.Register, PlayerPrefs.filePath, Screen.width/height setters,
    /// Random.InitState, Social.reportedProgress/reportedScores/uiShown.
    /// </summary>
    public static class Host {
        public static bool quitRequested;
        public static readonly List<string> openedURLs = new List<string>();
        public static readonly List<string> guiLabels = new List<string>();
        public static readonly List<string> soundsPlayed = new List<string>();
        static double _fixedBacklog;

        public static IReadOnlyList<GameObject> liveObjects { get { return GameObject.live; } }

        public static void Reset() {
            foreach (GameObject go in GameObject.live) {
                go.destroyed = true;
                foreach (Component c in go.components) { c.destroyed = true; }
            }
            GameObject.live.Clear();
            Object.pendingDestroys.Clear();
            Coroutine.Clear();
            MonoBehaviour.ClearInvokes();
            Resources.ClearCache();
            PlayerPrefs.Reset();
            Time.Reset();
            _fixedBacklog = 0;
            Input.EndFrame();
            Input.keysHeld.Clear();
            Screen.width = 1080;
            Screen.height = 1920;
            Application.targetFrameRate = -1;
            Random.InitState(0);
            GUI.color = Color.white;
            Social.Reset();
            quitRequested = false;
            openedURLs.Clear();
            guiLabels.Clear();
            soundsPlayed.Clear();
        }

        public static void RunFrame(float seconds) {
            Time.frameCount++;
            Time.frameDelta = seconds * Time.timeScale;
            Time.now += Time.frameDelta;
            foreach (MonoBehaviour mb in Behaviours()) { mb.Ready(); }
            _fixedBacklog += Time.frameDelta;
            while (Time.fixedDeltaTime > 0f && _fixedBacklog >= Time.fixedDeltaTime - 1e-6) {
                _fixedBacklog -= Time.fixedDeltaTime;
                foreach (MonoBehaviour mb in Behaviours()) {
                    if (!mb.Ready()) { continue; }
                    Time.inFixedStep = true;
                    mb.Send("FixedUpdate");
                    Time.inFixedStep = false;
                }
            }
            foreach (MonoBehaviour mb in Behaviours()) {
                if (mb.Ready()) { mb.Send("Update"); }
            }
            Coroutine.RunAll();
            MonoBehaviour.RunInvokes();
            foreach (MonoBehaviour mb in Behaviours()) {
                if (mb.isOn && mb.started) { mb.Send("LateUpdate"); }
            }
            guiLabels.Clear();
            foreach (MonoBehaviour mb in Behaviours()) {
                if (mb.isOn && mb.started) { mb.Send("OnGUI"); }
            }
            Object.ProcessDestroys();
            Input.EndFrame();
        }

        public static void SetTouches(params Touch[] touches) { Input.frameTouches = (Touch[])touches.Clone(); }

        public static void PressKey(KeyCode key) {
            Input.keysDown.Add(key);
            Input.keysHeld.Add(key);
        }

        public static void ReleaseKey(KeyCode key) { Input.keysHeld.Remove(key); }

        public static void SendApplicationPause(bool paused) {
            foreach (MonoBehaviour mb in Behaviours()) { mb.Send("OnApplicationPause", paused); }
        }

        public static void SendApplicationQuit() {
            foreach (MonoBehaviour mb in Behaviours()) { mb.Send("OnApplicationQuit"); }
            PlayerPrefs.Save();
        }

        /// <summary>The active, enabled MonoBehaviours of live objects, in creation and component order.</summary>
        static List<MonoBehaviour> Behaviours() {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in GameObject.live) {
                if (go.destroyed || !go.activeInHierarchy) { continue; }
                foreach (Component c in go.components) {
                    if (c is MonoBehaviour && ((MonoBehaviour)c).isOn) { list.Add((MonoBehaviour)c); }
                }
            }
            return list;
        }
    }
}
