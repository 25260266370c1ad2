using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The host's part of the game: builds the scene Unity would load, runs frames at the game's frame
/// rate in real time, and feeds the commands read from standard input (one a line) to the engine
/// stand-in. The game's own classes do the rest.
/// </summary>
public static class GamePlayer {
    /// <summary>
    /// The scene: one root object holding AppStates, OurVersionChecker, Score and
    /// OurSocialSharing. A null url keeps the version checker's own.
    /// </summary>
    public static GameObject BuildScene(string versionUrl) {
        GameResources.RegisterAll();

        GameObject root = new GameObject("App");
        root.SetActive(false);
        root.AddComponent<AppStates>();
        OurVersionChecker versionChecker = root.AddComponent<OurVersionChecker>();
        if (versionUrl != null) {
            versionChecker.url = versionUrl;
        }
        root.AddComponent<Score>();
        root.AddComponent<OurSocialSharing>();
        root.SetActive(true);
        return root;
    }

    /// <summary>
    /// The length of one frame at the game's target frame rate (60 until the game sets one).
    /// </summary>
    public static float FrameLength() {
        int rate = Application.targetFrameRate > 0 ? Application.targetFrameRate : 60;
        return 1f / rate;
    }

    /// <summary>
    /// True in the player: frames keep to real time at the game's frame rate, as on a device, so
    /// real-time waits (the version check's timeout) pass as they would there. Tests run frames
    /// back to back.
    /// </summary>
    public static bool realTime = false;

    public static void RunFrames(int count) {
        Stopwatch clock = Stopwatch.StartNew();
        double due = 0;
        for (int i = 0; i < count; i++) {
            if (realTime) {
                double ahead = due - clock.Elapsed.TotalSeconds;
                if (ahead > 0) {
                    Thread.Sleep(TimeSpan.FromSeconds(ahead));
                }
                due += FrameLength();
            }
            Host.RunFrame(FrameLength());
        }
    }

    /// <summary>
    /// Carries out one command line; returns its output (show) or an error message, else null.
    /// </summary>
    public static string Execute(string line) {
        string[] words = line.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) {
            return null;
        }
        switch (words[0]) {
            case "frames":
                RunFrames(int.Parse(words[1]));
                break;
            case "tap":
                Touches(new[] { Point(words, 1) }, new[] { Point(words, 1) });
                break;
            case "swipe":
                Touches(new[] { Point(words, 1) }, new[] { Point(words, 3) });
                break;
            case "touches":
                Vector2[] fingers = new Vector2[int.Parse(words[1])];
                for (int i = 0; i < fingers.Length; i++) {
                    fingers[i] = new Vector2(Screen.width * (i + 1) / (fingers.Length + 1f), Screen.height / 2f);
                }
                Touches(fingers, fingers);
                break;
            case "key":
                KeyCode key;
                if (!Enum.TryParse(words[1], true, out key)) {
                    return "no key named " + words[1];
                }
                Host.PressKey(key);
                RunFrames(1);
                Host.ReleaseKey(key);
                break;
            case "click":
                Button button = FindButton(words[1]);
                if (button == null) {
                    return "no active, interactable button named " + words[1];
                }
                button.onClick.Invoke();
                break;
            case "pause":
                Host.SendApplicationPause(true);
                break;
            case "resume":
                Host.SendApplicationPause(false);
                break;
            case "quit":
                Host.SendApplicationQuit();
                Host.quitRequested = true;
                break;
            case "show":
                return Show();
            default:
                return "unknown command: " + words[0];
        }
        return null;
    }

    static Vector2 Point(string[] words, int index) {
        return new Vector2(float.Parse(words[index], CultureInfo.InvariantCulture), float.Parse(words[index + 1], CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// Fingers go down where they start (one frame), move to where they end (one frame, only when
    /// that differs) and lift there (one frame).
    /// </summary>
    static void Touches(Vector2[] from, Vector2[] to) {
        SetTouches(from, TouchPhase.Began);
        bool moves = false;
        for (int i = 0; i < from.Length; i++) {
            moves |= from[i] != to[i];
        }
        if (moves) {
            SetTouches(to, TouchPhase.Moved);
        }
        SetTouches(to, TouchPhase.Ended);
    }

    static void SetTouches(Vector2[] positions, TouchPhase phase) {
        Touch[] touches = new Touch[positions.Length];
        for (int i = 0; i < positions.Length; i++) {
            touches[i] = new Touch { fingerId = i, position = positions[i], phase = phase, tapCount = 1 };
        }
        Host.SetTouches(touches);
        RunFrames(1);
    }

    public static Button FindButton(string name) {
        foreach (GameObject go in Host.liveObjects) {
            if (go.name == name && go.activeInHierarchy) {
                Button button = go.GetComponent<Button>();
                if (button != null && button.isActiveAndEnabled && button.interactable) {
                    return button;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// What the screen holds: states, the goat, score and coins, active labels and buttons, the
    /// last OnGUI labels, the music and the sounds played since the last show, and what the device
    /// stand-ins were last asked.
    /// </summary>
    public static string Show() {
        StringBuilder s = new StringBuilder();
        s.AppendLine("AppStates: " + (AppStates.singleton != null ? AppStates.singleton.currentState.ToString() : "-"));
        GameController game = GameController.singleton;
        s.AppendLine("GameController: " + (game != null ? game.currentState.ToString() : "-"));
        if (game != null && game.goat != null) {
            Goat goat = game.goat;
            s.AppendLine("Goat: world (" + goat.worldX + ", " + goat.worldY + ", " + goat.worldZ + ") position " + goat.transform.position + " " + goat.currentGoatState);
        }
        if (Score.singleton != null) {
            s.AppendLine("Score: " + Score.singleton.score + " best " + Score.singleton.highScore + " coins " + Score.singleton.coins);
        }
        foreach (GameObject go in Host.liveObjects) {
            if (!go.activeInHierarchy) {
                continue;
            }
            Text text = go.GetComponent<Text>();
            if (text != null && text.isActiveAndEnabled && !string.IsNullOrEmpty(text.text)) {
                s.AppendLine("Text " + go.name + ": " + text.text.Replace("\n", " / "));
            }
            Button button = go.GetComponent<Button>();
            if (button != null && button.isActiveAndEnabled) {
                s.AppendLine("Button " + go.name + (button.interactable ? "" : " (not interactable)"));
            }
        }
        foreach (string label in Host.guiLabels) {
            s.AppendLine("GUI: " + label);
        }
        AudioSource music = null;
        foreach (MusicController controller in UnityEngine.Object.FindObjectsOfType<MusicController>()) {
            music = controller.audioSource;
        }
        s.AppendLine("Music: " + (music == null ? "" : music.clip.name + (music.isPlaying ? " playing" : music.isPaused ? " paused" : " stopped")));
        s.AppendLine("Sounds: " + string.Join(", ", Host.soundsPlayed.FindAll(name => music == null || name != music.clip.name)));
        Host.soundsPlayed.Clear();
        s.AppendLine("Alert: " + EtceteraAndroid.lastAlert);
        s.AppendLine("Share: " + EtceteraAndroid.lastShare);
        s.AppendLine("Opened URL: " + (Host.openedURLs.Count > 0 ? Host.openedURLs[Host.openedURLs.Count - 1] : ""));
        return s.ToString();
    }

    public static void Main(string[] args) {
        string versionUrl = null;
        string prefsFile = "prefs.json";
        for (int i = 0; i + 1 < args.Length; i += 2) {
            if (args[i] == "--version-url") {
                versionUrl = args[i + 1];
            } else if (args[i] == "--prefs") {
                prefsFile = args[i + 1];
            }
        }
        PlayerPrefs.filePath = prefsFile;
        realTime = true;
        BuildScene(versionUrl);

        BlockingCollection<string> lines = new BlockingCollection<string>();
        Thread reader = new Thread(() => {
            string line;
            while ((line = Console.In.ReadLine()) != null) {
                lines.Add(line);
            }
            lines.CompleteAdding();
        });
        reader.IsBackground = true;
        reader.Start();

        // Frames run in real time while no command waits; a command runs as soon as it arrives.
        Stopwatch clock = Stopwatch.StartNew();
        double nextFrame = 0;
        while (!Host.quitRequested) {
            string line;
            double wait = Math.Max(0, nextFrame - clock.Elapsed.TotalSeconds);
            if (lines.TryTake(out line, TimeSpan.FromSeconds(wait))) {
                string output = Execute(line);
                if (output != null) {
                    Console.WriteLine(output);
                }
                nextFrame = clock.Elapsed.TotalSeconds + FrameLength();
            } else if (lines.IsCompleted) {
                break;
            } else {
                Host.RunFrame(FrameLength());
                nextFrame += FrameLength();
            }
        }
    }
}
