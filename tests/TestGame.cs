using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine stand-in is one process-wide world: tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the game as the player joins it: a fresh engine, the Resources registered, the same scene,
/// frames, and the player's own commands for input.
/// </summary>
static class TestGame {
    /// <summary>
    /// Starts the game on an empty engine and runs it to Gameplay / Waiting. With no url the
    /// version check asks a local port where nothing listens.
    /// </summary>
    public static void Boot(string versionUrl = null, Action beforeScene = null) {
        Host.Reset();
        if (beforeScene != null) {
            beforeScene();
        }
        GamePlayer.BuildScene(versionUrl ?? "http://127.0.0.1:9/version.json");
        RunUntil(() => AppStates.singleton.currentState == AppStates.State.Gameplay
            && GameController.singleton.currentState == GameController.State.Waiting);
    }

    /// <summary>
    /// Runs frames until the condition holds; a little real time passes between frames, so
    /// requests on other threads and the version check's real-time wait can finish.
    /// </summary>
    public static void RunUntil(Func<bool> condition, int maxFrames = 1500) {
        for (int i = 0; i < maxFrames; i++) {
            if (condition()) {
                return;
            }
            Host.RunFrame(GamePlayer.FrameLength());
            Thread.Sleep(1);
        }
        Assert.True(condition(), "condition not reached in " + maxFrames + " frames");
    }

    public static void Frames(int count) {
        GamePlayer.RunFrames(count);
    }

    /// <summary>
    /// A player command (tap, swipe, touches, key, click, pause, resume, show ...); fails on the
    /// player's error messages.
    /// </summary>
    public static string Do(string command) {
        string output = GamePlayer.Execute(command);
        Assert.False(output != null && !command.StartsWith("show"), output);
        return output;
    }

    public static GameController game {
        get { return GameController.singleton; }
    }

    public static Goat goat {
        get { return GameController.singleton.goat; }
    }

    /// <summary>The live object of that name (active or not), or null.</summary>
    public static GameObject Find(string name) {
        foreach (GameObject go in Host.liveObjects) {
            if (go.name == name) {
                return go;
            }
        }
        return null;
    }

    public static string TextOf(string name) {
        return Find(name).GetComponent<Text>().text;
    }

    public static bool IsActive(string name) {
        GameObject go = Find(name);
        return go != null && go.activeInHierarchy;
    }

    /// <summary>Boots with first play done, so the waiting game shows its play buttons.</summary>
    public static void BootPastFirstPlay(Action beforeScene = null) {
        Boot(null, () => {
            PlayerPrefs.SetInt("ftue_hud_complete", 1);
            if (beforeScene != null) {
                beforeScene();
            }
        });
    }

    public static void RunUntilWaiting() {
        RunUntil(() => AppStates.singleton.currentState == AppStates.State.Gameplay
            && game.currentState == GameController.State.Waiting);
    }

    /// <summary>Clicks the button once it shows and takes clicks (bars and screens animate in).</summary>
    public static void Click(string name) {
        RunUntil(() => GamePlayer.FindButton(name) != null);
        Do("click " + name);
    }

    /// <summary>
    /// Hops down-left (right of the bottom-left button strip, which takes no moves before play
    /// begins) until the goat dies, closes the high-score popup and waits for the post-game
    /// buttons and banner.
    /// </summary>
    public static void DieAndReachPostGame() {
        RunUntil(() => {
            if (goat.currentState == Character.State.Idle) {
                GamePlayer.Execute("tap 300 100");
            }
            Button close = GamePlayer.FindButton("HighScoreCloseButton");
            if (close != null) {
                close.onClick.Invoke();
            }
            return game.currentState == GameController.State.DeadPostGameUI;
        }, 3000);
    }
}

/// <summary>
/// A web server on 127.0.0.1 (a free port) that answers each request through the given handler.
/// </summary>
sealed class LocalServer : IDisposable {
    private readonly HttpListener listener = new HttpListener();
    private readonly Thread thread;
    public readonly List<string> requests = new List<string>();
    public readonly string url;

    public LocalServer(Action<HttpListenerRequest, HttpListenerResponse> handler) {
        int port = FreePort();
        url = "http://127.0.0.1:" + port + "/";
        listener.Prefixes.Add(url);
        listener.Start();
        thread = new Thread(() => {
            while (listener.IsListening) {
                HttpListenerContext context;
                try {
                    context = listener.GetContext();
                } catch (Exception) {
                    return;
                }
                lock (requests) {
                    requests.Add(context.Request.HttpMethod + " " + context.Request.Url.PathAndQuery);
                }
                try {
                    handler(context.Request, context.Response);
                    context.Response.Close();
                } catch (Exception) {
                    context.Response.Abort();
                }
            }
        });
        thread.IsBackground = true;
        thread.Start();
    }

    /// <summary>A server that answers every request with this status and body.</summary>
    public static LocalServer Answering(int status, string body) {
        return new LocalServer((request, response) => Write(response, status, body));
    }

    public static void Write(HttpListenerResponse response, int status, string body) {
        byte[] bytes = Encoding.UTF8.GetBytes(body);
        response.StatusCode = status;
        response.OutputStream.Write(bytes, 0, bytes.Length);
    }

    static int FreePort() {
        System.Net.Sockets.TcpListener probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    public void Dispose() {
        listener.Stop();
        listener.Close();
    }
}
