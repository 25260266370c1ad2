/*
 * Drives the booted game's screens through TestGame's click, key and app pause commands and checks
 * state, time scale, active screens, music and the selected item. ShellKit.Hop starts a run first
 * wherever the check needs one, since pausing, back and music act differently while waiting. The
 * Countdown and OnBones helpers read the countdown labels and the goat's bone attachments so tests
 * compare plain strings.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ScreensTests {
    /// <summary>The countdown label showing now ("3", "2", "1"), or null.</summary>
    static string Countdown() {
        // The labels are checked in order 3, 2, 1, and the first drawn in exactly white is taken
        // as the one showing; a label in any other colour counts as hidden.
        foreach (string name in new[] { "Countdown3Label", "Countdown2Label", "Countdown1Label" }) {
            Text label = TestGame.Find(name).GetComponent<Text>();
            if (label.color.Equals(Color.white)) {
                return label.text;
            }
        }
        return null;
    }

    [Fact]
    public void PauseButtonOrBackStopsTimeAndResumingCountsThreeTwoOne() {
        TestGame.Boot();
        ShellKit.Hop(ShellKit.UpRight);
        TestGame.Do("click PauseButton");
        float grass = GrassMeter.singleton.amount;
        // 30 frames at time scale 0 leave the meter untouched, showing the run is frozen and not
        // just covered by the screen.
        TestGame.Frames(30);

        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(grass, GrassMeter.singleton.amount);
        Assert.True(TestGame.IsActive("PauseScreen(Clone)"));
        Assert.False(TestGame.IsActive("PauseButton"));

        TestGame.Do("click ResumeButton");
        List<string> shown = new List<string>();
        // The countdown is sampled every frame and each number logged once until time runs again;
        // 20000 frames bounds the wait.
        TestGame.RunUntil(() => {
            string number = Countdown();
            if (number != null && !shown.Contains(number)) {
                shown.Add(number);
            }
            return Time.timeScale == 1f;
        }, 20000);
        Assert.Equal(new[] { "3", "2", "1" }, shown);
        Assert.True(TestGame.IsActive("PauseButton"));
        TestGame.Frames(30);
        // Once time is back the meter drains again.
        Assert.True(GrassMeter.singleton.amount < grass);

        // Back during a run pauses just like the pause button.
        TestGame.Do("key Escape");
        Assert.True(TestGame.game.hud.IsPaused());
        Assert.Equal(0f, Time.timeScale);
    }

    /// <summary>
    /// Coming back to the app pauses a run but not the waiting game; back while paused starts the
    /// countdown.
    /// </summary>
    [Fact]
    public void ReturningToTheAppPausesOnlyARun() {
        TestGame.Boot();
        // pause and resume stand for the app going to the background and coming back; while
        // waiting no pause follows.
        TestGame.Do("pause");
        TestGame.Do("resume");
        Assert.False(TestGame.game.hud.IsPaused());

        ShellKit.Hop(ShellKit.UpRight);
        TestGame.Do("pause");
        TestGame.Do("resume");
        // The same round trip during a run leaves the game paused with time stopped.
        Assert.True(TestGame.game.hud.IsPaused());
        Assert.Equal(0f, Time.timeScale);

        TestGame.Do("key Escape");
        // Back from the pause starts the countdown, showing 3 at once.
        Assert.Equal("3", Countdown());
    }

    [Fact]
    public void BackWhileWaitingAsksToExitNoReturnsYesQuits() {
        TestGame.Boot();
        TestGame.Do("key Escape");
        Assert.Equal(GameController.State.ExitAppConfirmation, TestGame.game.currentState);
        Assert.True(TestGame.IsActive("ExitAppPopup(Clone)"));

        // No returns to Waiting at once, while the popup leaves over the following frames.
        TestGame.Click("ExitNoButton");
        Assert.Equal(GameController.State.Waiting, TestGame.game.currentState);
        TestGame.RunUntil(() => !TestGame.IsActive("ExitAppPopup(Clone)"));
        Assert.False(Host.quitRequested);

        // The second Escape closes the popup the first opened, so the pair ends in Waiting.
        TestGame.Do("key Escape");
        TestGame.Do("key Escape");
        Assert.Equal(GameController.State.Waiting, TestGame.game.currentState);

        TestGame.Do("key Escape");
        TestGame.Click("ExitYesButton");
        Assert.True(Host.quitRequested);
    }

    [Fact]
    public void ItemScreenPlaysAnOwnedGoatWithItsSkinTilesetAndMusicAndGoesBack() {
        // Owning a goat not yet chosen shows the items notification before the screen is opened.
        TestGame.BootPastFirstPlay(() => PlayerPrefs.SetInt("owns_night_goat", 1));
        Assert.True(TestGame.IsActive("ItemsNotification"));

        TestGame.Click("ItemsButton");
        TestGame.RunUntil(() => AppStates.singleton.currentState == AppStates.State.ItemSelection);
        Assert.True(TestGame.IsActive("ItemSelectionScreen(Clone)"));
        Assert.Equal("Goat", TestGame.TextOf("ItemNameLabel"));
        Assert.False(ShellKit.MusicPlaying());
        // The list goes Goat, then a locked Golden Goat with no play button, then two more steps
        // to the owned Night Goat.
        TestGame.Do("click ItemNextButton");
        Assert.Equal("Golden Goat", TestGame.TextOf("ItemNameLabel"));
        Assert.Equal("Locked", TestGame.TextOf("ItemOwnedLabel"));
        Assert.Null(GamePlayer.FindButton("ItemPlayButton"));
        TestGame.Do("click ItemNextButton");
        TestGame.Do("click ItemNextButton");
        Assert.Equal("Night Goat", TestGame.TextOf("ItemNameLabel"));
        TestGame.Do("click ItemPlayButton");
        TestGame.RunUntilWaiting();

        // Playing the Night Goat swaps skin, tileset, music and stored selection, and clears the
        // notification.
        Assert.True(TestGame.goat.GetComponentInChildren<GoatView>().name.StartsWith("NightGoat"));
        Assert.Equal("night", TilesetCatalog.singleton.activeTilesetId);
        Assert.Equal("NightMusic(Clone)", AppStates.singleton.music.name);
        Assert.True(ShellKit.MusicPlaying());
        Assert.Equal("night_goat", PlayerPrefs.GetString("selected_item_id"));
        Assert.False(TestGame.IsActive("ItemsNotification"));

        TestGame.Click("ItemsButton");
        TestGame.RunUntil(() => AppStates.singleton.currentState == AppStates.State.ItemSelection);
        Assert.Equal("Night Goat", TestGame.TextOf("ItemNameLabel"));
        // Reopening shows the stored selection, and back keeps the night skin.
        TestGame.Do("click ItemBackButton");
        TestGame.RunUntilWaiting();
        Assert.True(TestGame.goat.GetComponentInChildren<GoatView>().name.StartsWith("NightGoat"));
    }

    /// <summary>"part:bone" for everything on the goat's bones.</summary>
    static string OnBones() {
        List<string> parts = new List<string>();
        // Each bone's children are listed, one "name:boneId" per attached part.
        foreach (AttachToBones.BoneKeyTransformPair pair in TestGame.goat.GetComponentInChildren<AttachToBones>().bones) {
            foreach (Transform part in pair.bone) {
                parts.Add(part.name + ":" + pair.boneId);
            }
        }
        return string.Join(" ", parts);
    }

    /// <summary>
    /// Parts that name a bone go on it; an item with none goes whole on the head; a new item
    /// clears the old one's parts.
    /// </summary>
    [Fact]
    public void ItemPartsGoOnTheirNamedBonesAndLeaveWithTheItem() {
        TestGame.BootPastFirstPlay(() => {
            PlayerPrefs.SetInt("owns_party_goat", 1);
            PlayerPrefs.SetInt("owns_gentleman_goat", 1);
            PlayerPrefs.SetString("selected_item_id", "party_goat");
        });
        Assert.Equal("PartyHat:head Scarf:neck Cape:back", OnBones());

        TestGame.Click("ItemsButton");
        TestGame.RunUntil(() => AppStates.singleton.currentState == AppStates.State.ItemSelection);
        // Previous from the party goat reaches the gentleman goat, which puts a whole TopHat
        // instance on the head and leaves none of the party parts.
        TestGame.Do("click ItemPreviousButton");
        TestGame.Do("click ItemPlayButton");
        TestGame.RunUntilWaiting();
        Assert.Equal("TopHat(Clone):head", OnBones());
    }

    /// <summary>Random plays an owned goat and leaves "random" as the selection.</summary>
    [Fact]
    public void RandomPlaysAnOwnedGoat() {
        TestGame.BootPastFirstPlay(() => PlayerPrefs.SetInt("owns_night_goat", 1));
        TestGame.Click("ItemsButton");
        TestGame.RunUntil(() => AppStates.singleton.currentState == AppStates.State.ItemSelection);
        TestGame.Do("click ItemRandomButton");
        TestGame.RunUntilWaiting();

        string skin = TestGame.goat.GetComponentInChildren<GoatView>().name;
        // The default and the night goat are the only owned ones, and the tileset follows
        // whichever skin came up.
        Assert.Contains(skin, new[] { "DefaultGoat", "NightGoat(Clone)" });
        Assert.Equal(skin == "DefaultGoat" ? "default" : "night", TilesetCatalog.singleton.activeTilesetId);
        Assert.Equal("random", PlayerPrefs.GetString("selected_item_id"));
    }

    [Fact]
    public void MusicPlaysInGameStopsOnTheItemScreenAndPausesWithTheGame() {
        TestGame.BootPastFirstPlay();
        Assert.True(ShellKit.MusicPlaying());
        TestGame.Click("ItemsButton");
        TestGame.RunUntil(() => AppStates.singleton.currentState == AppStates.State.ItemSelection);
        Assert.False(ShellKit.MusicPlaying());
        TestGame.Do("click ItemBackButton");
        TestGame.RunUntilWaiting();
        Assert.True(ShellKit.MusicPlaying());

        ShellKit.Hop(ShellKit.UpRight);
        TestGame.Do("click PauseButton");
        // Pausing stops the music, and back, which starts the countdown, brings it back at once.
        Assert.False(ShellKit.MusicPlaying());
        TestGame.Do("key Escape");
        Assert.True(ShellKit.MusicPlaying());
    }

    /// <summary>With music off the track neither starts nor comes back after a pause.</summary>
    [Fact]
    public void MusicOffStaysSilent() {
        // The music pref at 0 is set before the scene loads.
        TestGame.Boot(null, () => PlayerPrefs.SetInt("music", 0));
        Assert.False(ShellKit.MusicPlaying());
        ShellKit.Hop(ShellKit.UpRight);
        TestGame.Do("click PauseButton");
        TestGame.Do("key Escape");
        Assert.False(ShellKit.MusicPlaying());
    }

    [Theory]
    [InlineData(1, true)]
    [InlineData(0, false)]
    public void JumpSoundPlaysOnlyWithSfxOn(int sfx, bool plays) {
        TestGame.Boot(null, () => PlayerPrefs.SetInt("sfx", sfx));
        ShellKit.Hop(ShellKit.UpRight);
        // Any of the goat's jump sources playing counts as the sound.
        Assert.Equal(plays, Array.Exists(TestGame.goat.jumpSfx, s => s.isPlaying));
    }

    /// <summary>
    /// TransitionIn calls back once covered (at once when already covered), TransitionOut once
    /// uncovered (at once when already uncovered); a later call replaces a waiting callback, and
    /// transitions run while time is stopped.
    /// </summary>
    [Fact]
    public void TransitionCallsBackOnceCoveredOrUncovered() {
        TestGame.Boot();
        GameObject go = UnityEngine.Object.Instantiate(Resources.Load("UI/GameTransition_Simple", typeof(GameObject))) as GameObject;
        TransitionAnimatorController transition = go.GetComponent<TransitionAnimatorController>();
        List<string> calls = new List<string>();
        // Time is stopped first so the transition has to run without scaled time.
        Time.timeScale = 0f;

        // The overlay starts uncovered, so TransitionOut calls back at once; the first
        // TransitionIn waits and is replaced by the second.
        transition.TransitionOut(c => calls.Add("out at once"));
        transition.TransitionIn(c => calls.Add("replaced"));
        transition.TransitionIn(c => calls.Add("covered"));
        Assert.Equal(new[] { "out at once" }, calls);
        TestGame.Frames(10);
        // Covered now, so TransitionIn calls back at once; TransitionOut waits, and after 3 frames
        // only three calls are logged.
        transition.TransitionIn(c => calls.Add("in at once"));
        transition.TransitionOut(c => calls.Add("uncovered"));
        TestGame.Frames(3);
        Assert.Equal(3, calls.Count);
        TestGame.Frames(10);

        Assert.Equal(new[] { "out at once", "covered", "in at once", "uncovered" }, calls);
    }

    /// <summary>
    /// A state name is parsed ignoring case; "None" is refused and an unknown name throws.
    /// </summary>
    [Fact]
    public void SetStateByNameIgnoresCaseAndRefusesNone() {
        TestGame.Boot();
        // Lowercase "settings" still matches State.Settings and opens its screen.
        AppStates.singleton.SetState("settings");
        Assert.Equal(AppStates.State.Settings, AppStates.singleton.currentState);
        Assert.True(TestGame.IsActive("SettingsScreen(Clone)"));

        // "None" leaves the state as it was; "Lobby" is no member of the state enum, so parsing
        // throws ArgumentException.
        AppStates.singleton.SetState("None");
        Assert.Equal(AppStates.State.Settings, AppStates.singleton.currentState);
        Assert.Throws<ArgumentException>(() => AppStates.singleton.SetState("Lobby"));
    }
}
