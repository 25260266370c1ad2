/*
 * Opens the settings screen on a booted game and drives its buttons, checking labels, statics,
 * frame rate, music and stored prefs. OpenSettings boots past the first play with an optional
 * callback run before the scene, where prefs are set, and waits for the Settings state. Cycle
 * clicks a button repeatedly and records a label after each click, so a whole cycle is compared as
 * one list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class SettingsTests {
    /// <summary>
    /// beforeScene stays null when no prefs need setting.
    /// </summary>
    static void OpenSettings(Action beforeScene = null) {
        TestGame.BootPastFirstPlay(beforeScene);
        TestGame.Click("SettingsButton");
        TestGame.RunUntil(() => AppStates.singleton.currentState == AppStates.State.Settings);
    }

    /// <summary>Clicks the button and returns the label's text after each click.</summary>
    static List<string> Cycle(string button, string label, int clicks) {
        List<string> texts = new List<string>();
        for (int i = 0; i < clicks; i++) {
            TestGame.Do("click " + button);
            texts.Add(TestGame.TextOf(label));
        }
        return texts;
    }

    [Fact]
    public void SettingsToggleAndCycleTheirValuesAndBackReturnsToPlay() {
        OpenSettings();
        Assert.Equal("v. 0.2.21", TestGame.TextOf("SettingsVersionLabel"));

        // Turning sfx off clears the static flag and swaps the on button for the off one.
        TestGame.Do("click SettingsSfxOnButton");
        Assert.False(SettingsScreen.SfxEnabled);
        Assert.True(TestGame.IsActive("SettingsSfxOffButton"));
        Assert.False(TestGame.IsActive("SettingsSfxOnButton"));

        // The music buttons stop and restart playing at once.
        TestGame.Do("click SettingsMusicOnButton");
        Assert.False(ShellKit.MusicPlaying());
        Assert.True(TestGame.IsActive("SettingsMusicOffButton"));
        TestGame.Do("click SettingsMusicOffButton");
        Assert.True(ShellKit.MusicPlaying());

        Assert.Equal("Quality: Normal", TestGame.TextOf("SettingsQualityLabel"));
        // From Normal, three quality clicks go Fastest, Fantastic, Normal; from 60 the frame rate
        // goes 20, 30, 60, and Application.targetFrameRate ends at 60.
        Assert.Equal(new[] { "Quality: Fastest", "Quality: Fantastic", "Quality: Normal" },
            Cycle("SettingsQualityButton", "SettingsQualityLabel", 3));
        Assert.Equal("Frame Rate: 60", TestGame.TextOf("SettingsFrameRateLabel"));
        Assert.Equal(new[] { "Frame Rate: 20", "Frame Rate: 30", "Frame Rate: 60" },
            Cycle("SettingsFrameRateButton", "SettingsFrameRateLabel", 3));
        Assert.Equal(60, Application.targetFrameRate);

        Assert.Equal("Left/right tap + swipe", TestGame.TextOf("SettingsControlsLabel"));
        // Five clicks run through all five control schemes back to the starting one.
        Assert.Equal(new[] { "4-way tap + swipe", "4-way tap only", "Swipe only", "Tap forward + swipe", "Left/right tap + swipe" },
            Cycle("SettingsControlsButton", "SettingsControlsLabel", 5));

        TestGame.Do("click SettingsBackButton");
        TestGame.RunUntilWaiting();
        Assert.False(TestGame.IsActive("SettingsScreen(Clone)"));
    }

    /// <summary>
    /// Quality steps set the frame rate too: Fastest 30, the others 60. A stored rate outside the
    /// cycle starts it again at 30.
    /// </summary>
    [Fact]
    public void QualitySetsTheFrameRateAndAnOddRateCyclesBackToThirty() {
        // 45 is stored before the scene and shown as is, though it is not in the 20, 30, 60 cycle.
        OpenSettings(() => PlayerPrefs.SetInt("fps", 45));
        Assert.Equal("Frame Rate: 45", TestGame.TextOf("SettingsFrameRateLabel"));
        Assert.Equal(new[] { "Frame Rate: 30" }, Cycle("SettingsFrameRateButton", "SettingsFrameRateLabel", 1));
        // From Normal the quality clicks go Fastest, Fantastic, Normal, so the rate reads 30, 60,
        // 60.
        Assert.Equal(new[] { "Frame Rate: 30", "Frame Rate: 60", "Frame Rate: 60" },
            Cycle("SettingsQualityButton", "SettingsFrameRateLabel", 3));
    }

    [Fact]
    public void SettingsComeBackAfterARebootWithTheSamePrefs() {
        // A fresh temp file per run keeps these stored prefs apart from other tests, and finally
        // deletes it.
        string file = Path.Combine(Path.GetTempPath(), "settings-" + Guid.NewGuid() + ".json");
        Action prefs = () => PlayerPrefs.filePath = file;
        try {
            OpenSettings(prefs);
            TestGame.Do("click SettingsSfxOnButton");
            TestGame.Do("click SettingsMusicOnButton");
            // Fastest sets the rate to 30, so the frame rate click after it gives 60, as checked
            // after the reboot; the controls click moves to four-way tap plus swipe.
            TestGame.Do("click SettingsQualityButton");
            TestGame.Do("click SettingsFrameRateButton");
            TestGame.Do("click SettingsControlsButton");
            TestGame.Do("click SettingsBackButton");
            TestGame.RunUntilWaiting();

            // The statics are set to other values before the reboot so the asserts pass only if
            // the values are read back from the file.
            SettingsScreen.SfxEnabled = true;
            AGoatControls.controlScheme = AGoatControls.ControlSchemes.LeftRightTap_plus_Swipe;
            TestGame.Boot(null, prefs);
            Assert.False(SettingsScreen.SfxEnabled);
            Assert.False(ShellKit.MusicPlaying());
            Assert.Equal(60, Application.targetFrameRate);
            Assert.Equal(AGoatControls.ControlSchemes.FourWayTap_plus_Swipe, AGoatControls.controlScheme);

            TestGame.Click("SettingsButton");
            TestGame.RunUntil(() => AppStates.singleton.currentState == AppStates.State.Settings);
            Assert.True(TestGame.IsActive("SettingsSfxOffButton"));
            Assert.True(TestGame.IsActive("SettingsMusicOffButton"));
            Assert.Equal("Frame Rate: 60", TestGame.TextOf("SettingsFrameRateLabel"));
            Assert.Equal("Quality: Fastest", TestGame.TextOf("SettingsQualityLabel"));
            Assert.Equal("4-way tap + swipe", TestGame.TextOf("SettingsControlsLabel"));
        } finally {
            File.Delete(file);
        }
    }

    /// <summary>
    /// Before the economy has synced the player gets an alert; once synced the store is asked to
    /// restore, the button waits for its answer.
    /// </summary>
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void RestorePurchasesAlertsUntilSyncedElseAsksTheStore(bool synced) {
        OpenSettings();
        // Sync state and alert are set before the click, and the event count is taken so only this
        // click's events are checked.
        OurMECO.isSynchronized = synced;
        EtceteraAndroid.lastAlert = null;
        int events = Mixpanel.sentEvents.Count;
        TestGame.Do("click SettingsRestorePurchasesButton");

        if (synced) {
            Assert.Null(EtceteraAndroid.lastAlert);
            // Synced: the restore event is sent, restoration is blocked and the button hidden
            // until a frame has run.
            Assert.Equal("restore_purchases", Mixpanel.sentEvents[events].Key);
            Assert.False(OurMECO.allowPurchaseRestoration);
            Assert.Null(GamePlayer.FindButton("SettingsRestorePurchasesButton"));
            TestGame.Frames(1);
            Assert.True(OurMECO.allowPurchaseRestoration);
        } else {
            // Not synced: only the alert, and no event.
            Assert.StartsWith("Error Restoring Purchases: ", EtceteraAndroid.lastAlert);
            Assert.Equal(events, Mixpanel.sentEvents.Count);
        }
        // Either way the button is back a frame later.
        TestGame.Frames(1);
        Assert.NotNull(GamePlayer.FindButton("SettingsRestorePurchasesButton"));
    }

    /// <summary>
    /// Legal and (by five touches) advanced settings come back to settings by their button and by
    /// back; back on settings returns to play.
    /// </summary>
    [Fact]
    public void LegalAndAdvancedScreensReturnToSettings() {
        OpenSettings();
        // The first two rounds open Legal by its button and the last two open AdvancedSettings by
        // five touches; each leaves once by its back button and once by Escape.
        string[] ways = { "click LegalBackButton", "key Escape", "click AdvancedSettingsBackButton", "key Escape" };
        for (int i = 0; i < ways.Length; i++) {
            TestGame.Do(i < 2 ? "click SettingsLegalButton" : "touches 5");
            AppStates.State screen = i < 2 ? AppStates.State.Legal : AppStates.State.AdvancedSettings;
            Assert.Equal(screen, AppStates.singleton.currentState);
            Assert.True(TestGame.IsActive(i < 2 ? "LegalScreen(Clone)" : "AdvancedSettingsScreen(Clone)"));
            TestGame.Do(ways[i]);
            Assert.Equal(AppStates.State.Settings, AppStates.singleton.currentState);
            Assert.True(TestGame.IsActive("SettingsScreen(Clone)"));
        }
        // Back from Settings returns to the waiting game.
        TestGame.Do("key Escape");
        TestGame.RunUntilWaiting();
    }
}
