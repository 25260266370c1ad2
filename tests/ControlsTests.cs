using System;
using UnityEngine;
using Xunit;

public class ControlsTests {
    // Screen spots (1080 x 1920): left or right half, above or below the goat's line (26%), the
    // top-right and bottom-left dead zones.
    static readonly string[][] Spots = {
        new[] { "UL", "300 1000" }, new[] { "UR", "800 1000" }, new[] { "DL", "300 200" }, new[] { "DR", "800 200" },
        new[] { "TR", "1000 1800" }, new[] { "BL", "100 100" },
    };

    /// <summary>Boots past first play with the given controls scheme saved, ready for input.</summary>
    static void Boot(AGoatControls.ControlSchemes scheme, Action beforeScene = null) {
        TestGame.BootPastFirstPlay(() => {
            PlayerPrefs.SetInt("settings_control_scheme", (int)scheme);
            if (beforeScene != null) {
                beforeScene();
            }
        });
        // The boot's frame count follows the real-time version check: enemies go by a fixed seed.
        UnityEngine.Random.InitState(1);
        // The controls skip their first frame after a reset.
        TestGame.Frames(2);
    }

    static string At(string spot) {
        return Array.Find(Spots, s => s[0] == spot)[1];
    }

    /// <summary>"tap UL" or "swipe DR" (a 200 px drag from the middle) as a player command.</summary>
    static string Gesture(string gesture) {
        string[] words = gesture.Split(' ');
        if (words[0] == "tap") {
            return "tap " + At(words[1]);
        }
        if (words.Length > 2) {
            return gesture;
        }
        int dx = words[1][1] == 'L' ? -200 : 200;
        int dy = words[1][0] == 'D' ? -200 : 200;
        return "swipe 540 1000 " + (540 + dx) + " " + (1000 + dy);
    }

    /// <summary>Runs the gesture and lets the hop (if any) land; returns the move as UL, UR, DL, DR or "-".</summary>
    static string Hop(string gesture) {
        Goat goat = TestGame.goat;
        int x = goat.worldX, z = goat.worldZ;
        TestGame.Do(Gesture(gesture));
        TestGame.RunUntil(() => goat.currentState == Character.State.Idle, 120);
        string move = (goat.worldX - x) + "," + (goat.worldZ - z);
        return move == "1,0" ? "UR" : move == "0,1" ? "UL" : move == "-1,0" ? "DL" : move == "0,-1" ? "DR" : move == "0,0" ? "-" : move;
    }

    [Fact]
    public void TheFirstTapHopsAndStartsTheRunAndTheLabelsShowTheBestAltitude() {
        Boot(AGoatControls.ControlSchemes.LeftRightTap_plus_Swipe);
        Assert.Equal(GameController.State.Waiting, TestGame.game.currentState);
        Assert.False(TestGame.IsActive("GrassMeter(Clone)"));

        Assert.Equal("UR", Hop("tap UR"));
        Assert.Equal(GameController.State.Playing, TestGame.game.currentState);
        Assert.True(TestGame.IsActive("PauseButton"));
        Assert.True(TestGame.IsActive("GrassMeter(Clone)"));
        Assert.NotEmpty(UnityEngine.Object.FindObjectsOfType<Enemy>());
        Assert.Equal(new[] { 1, 1, 0 }, new[] { TestGame.goat.worldX, TestGame.goat.worldY, TestGame.goat.worldZ });
        Assert.Equal("Alt 1m", TestGame.TextOf("ScoreLabel"));
        Assert.Equal("Best 1m", TestGame.TextOf("HighScoreLabel"));

        Assert.Equal("DL", Hop("tap DL"));
        Assert.Equal(0, TestGame.goat.worldY);
        Assert.Equal("Alt 1m", TestGame.TextOf("ScoreLabel"));
    }

    /// <summary>Each step is "gesture=move": the hop it gives in that scheme from a start at (0, 0).</summary>
    [Theory]
    [InlineData(AGoatControls.ControlSchemes.LeftRightTap_plus_Swipe, "tap BL=-", "tap UR=UR", "tap TR=-", "tap UL=UL", "tap DL=DL", "swipe DR=DR")]
    [InlineData(AGoatControls.ControlSchemes.FourWayTap_plus_Swipe, "swipe UR=UR", "tap UL=UL", "swipe DL=DL", "tap DR=DR")]
    [InlineData(AGoatControls.ControlSchemes.FourWayTap_only, "tap UR=UR", "tap UL=UL", "tap DL=DL", "tap DR=DR")]
    [InlineData(AGoatControls.ControlSchemes.Swipe_only, "tap UR=-", "swipe UR=UR", "swipe UL=UL", "swipe DL=DL", "swipe DR=DR")]
    [InlineData(AGoatControls.ControlSchemes.TapForward_plus_Swipe, "tap UL=UR", "swipe UL=UL", "tap DR=UL", "swipe DR=DR", "tap UL=DR")]
    public void EachSchemeTurnsTapsAndSwipesIntoDiagonalHops(AGoatControls.ControlSchemes scheme, params string[] steps) {
        Boot(scheme);
        Assert.Equal(scheme, AGoatControls.controlScheme);
        foreach (string step in steps) {
            string[] parts = step.Split('=');
            Assert.True(parts[1] == Hop(parts[0]), scheme + ": " + step);
        }
    }

    [Fact]
    public void GoatControlsInTheGameplayPrefabHopByTapAreaAndSwipeDirection() {
        Boot(AGoatControls.ControlSchemes.LeftRightTap_plus_Swipe, () => {
            GameResources.RegisterAll();
            Resources.Register("Test/GoatControls", () => PrefabParts.Node<GoatControls>("GoatControls", null));
            Resources.Load<GameController>("Gameplay").controlsPrefab = Resources.Load<GoatControls>("Test/GoatControls");
        });
        Assert.NotNull(TestGame.game.GetComponentInChildren<GoatControls>());

        // Taps go down only in the lowest quarter; a swipe goes where it points; a 20 px drift is a tap.
        foreach (string step in new[] { "tap UR=UR", "tap UL=UL", "tap DL=DL", "swipe DR=DR", "swipe UL=UL", "swipe 300 1000 320 980=UL" }) {
            string[] parts = step.Split('=');
            Assert.True(parts[1] == Hop(parts[0]), step);
        }

        // A finger held still is one tap when it lifts.
        Goat goat = TestGame.goat;
        int x = goat.worldX;
        Touch touch = new Touch { fingerId = 0, position = new Vector2(800, 1000), phase = TouchPhase.Began, tapCount = 1 };
        for (int i = 0; i < 12; i++) {
            Host.SetTouches(touch);
            TestGame.Frames(1);
            touch.phase = i < 10 ? TouchPhase.Stationary : TouchPhase.Ended;
        }
        TestGame.Frames(120);
        Assert.Equal(x + 1, goat.worldX);
    }

    [Fact]
    public void AtMostTwoMovesQueueBehindAHop() {
        Boot(AGoatControls.ControlSchemes.LeftRightTap_plus_Swipe);
        Assert.Equal(2, TestGame.game.movementQueueLimit);
        Goat goat = TestGame.goat;
        TestGame.Do("tap " + At("UR"));
        TestGame.RunUntil(() => goat.IsMoving());
        for (int i = 0; i < 4; i++) {
            TestGame.Do("tap " + At("UR"));
        }
        TestGame.Frames(300);
        Assert.Equal(3, goat.worldX);
    }

    /// <summary>
    /// While a touch is held the goat crouches: toward the touched quarter (four-way taps), toward
    /// the side touched unless already heading down (tap forward), else toward where it faces.
    /// </summary>
    [Theory]
    [InlineData(AGoatControls.ControlSchemes.FourWayTap_plus_Swipe, "DL", Character.Direction.DownLeft)]
    [InlineData(AGoatControls.ControlSchemes.TapForward_plus_Swipe, "UL", Character.Direction.UpLeft)]
    [InlineData(AGoatControls.ControlSchemes.LeftRightTap_plus_Swipe, "DL", Character.Direction.UpRight)]
    public void AHeldTouchCrouches(AGoatControls.ControlSchemes scheme, string spot, Character.Direction direction) {
        Boot(scheme);
        Assert.Equal("UR", Hop("tap UR"));

        string[] xy = At(spot).Split(' ');
        Touch touch = new Touch { fingerId = 0, position = new Vector2(float.Parse(xy[0]), float.Parse(xy[1])), phase = TouchPhase.Began, tapCount = 1 };
        Host.SetTouches(touch);
        TestGame.Frames(1);
        for (int i = 0; i < 10; i++) {
            touch.phase = TouchPhase.Stationary;
            Host.SetTouches(touch);
            TestGame.Frames(1);
        }
        Assert.Equal(Goat.GoatState.Crouching, TestGame.goat.currentGoatState);
        Assert.Equal(direction, TestGame.goat.currentDirection);

        touch.phase = TouchPhase.Ended;
        Host.SetTouches(touch);
        TestGame.Frames(1);
        Assert.NotEqual(Character.State.Idle, TestGame.goat.currentState);
    }
}
