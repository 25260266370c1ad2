using System;
using UnityEngine;
using Xunit;

/// <summary>
/// Moves and waits shared by the app-shell tests (PostGameTests, ScreensTests, SettingsTests).
/// Taps start right of the bottom-left button strip, which takes no moves before play begins.
/// </summary>
static class ShellKit {
    public const string UpRight = "tap 800 1000";
    public const string UpLeft = "tap 300 1000";
    public const string DownLeft = "tap 300 100";

    /// <summary>
    /// One hop once the goat stands still (a frame later: the controls skip their first frame
    /// after a reset); waits until it lands or dies.
    /// </summary>
    public static void Hop(string tap) {
        TestGame.RunUntil(() => TestGame.goat.currentState == Character.State.Idle);
        TestGame.Frames(1);
        int x = TestGame.goat.worldX, z = TestGame.goat.worldZ;
        TestGame.Do(tap);
        TestGame.RunUntil(() => !TestGame.goat.IsAlive()
            || TestGame.goat.currentState == Character.State.Idle && (TestGame.goat.worldX != x || TestGame.goat.worldZ != z));
    }

    public static bool MusicPlaying() {
        return AppStates.singleton.music.audioSource.isPlaying;
    }

    /// <summary>Hops down-left off the first chunk until the goat is dead.</summary>
    public static void Die() {
        TestGame.RunUntil(() => {
            if (TestGame.goat.currentState == Character.State.Idle) {
                GamePlayer.Execute(DownLeft);
            }
            return TestGame.goat.currentGoatState == Goat.GoatState.Dead;
        }, 3000);
    }
}

public class PostGameTests {
    static readonly string[] Banners = { "FreeGiftBanner", "WinPrizeBanner", "FreeTrialBanner", "ProgressiveOfferBanner" };

    [Fact]
    public void DeathShowsCauseTombstoneAndHighScoreThenPostGameWherePlayStartsAFreshRun() {
        TestGame.Boot();
        ShellKit.Hop(ShellKit.UpLeft);
        ShellKit.Die();
        TestGame.RunUntil(() => TestGame.game.currentState == GameController.State.DeadHighScore);

        Assert.Equal(DeathInfo.DeathBy.Precipice, TestGame.game.deathInfo.deathBy);
        Assert.Equal("Death by precipice", TestGame.TextOf("DeathMessageLabel"));
        Assert.Equal("NEW TOP!", TestGame.TextOf("HighScoreMessageLabel"));
        Assert.Equal("1", TestGame.TextOf("HighScoreScoreLabel"));
        Assert.True(TestGame.IsActive("TombstoneCloud(Clone)"));
        Assert.Equal(1, PlayerPrefs.GetInt("high_score"));
        Assert.Equal(1, PlayerPrefs.GetInt("coin_count"));

        TestGame.Do("click HighScoreCloseButton");
        TestGame.RunUntil(() => !TestGame.IsActive("HighScorePopup(Clone)"));
        Assert.Equal(GameController.State.DeadPostGameUI, TestGame.game.currentState);
        Assert.NotNull(GamePlayer.FindButton("PlayButton"));
        Assert.True(System.Array.FindAll(Banners, TestGame.IsActive).Length <= 1);

        TestGame.Do("click PlayButton");
        TestGame.RunUntil(() => TestGame.game.currentState == GameController.State.Waiting);
        Assert.True(TestGame.goat.IsAlive());
        Assert.Equal(new[] { 0, 0, 0 }, new[] { TestGame.goat.worldX, TestGame.goat.worldY, TestGame.goat.worldZ });
        Assert.Equal(0, Score.singleton.score);
        Assert.Equal(1, Score.singleton.highScore);
        Assert.Null(TestGame.Find("TombstoneCloud(Clone)"));
    }

    /// <summary>A first play that ends on its first hop ends first play: no hints, the altitude and buttons show.</summary>
    [Fact]
    public void TheFirstDeathEndsFirstPlayEvenOnTheFirstHop() {
        TestGame.Boot();
        TestGame.DieAndReachPostGame();
        TestGame.Click("PlayButton");
        TestGame.RunUntilWaiting();
        TestGame.Frames(30);

        Assert.False(TestGame.IsActive("FtueOverlay(Clone)"));
        Assert.Equal("Alt 0m", TestGame.TextOf("ScoreLabel"));
        Assert.NotNull(GamePlayer.FindButton("ItemsButton"));
    }

    /// <summary>
    /// A starving goat dies where it stands: a tombstone on a plain tile, a cloud marker over a
    /// sinking one.
    /// </summary>
    [Theory]
    [InlineData(false, "Tombstone(Clone)")]
    [InlineData(true, "TombstoneCloud(Clone)")]
    public void StarvingLeavesTheTombstoneTheTileCallsFor(bool sinks, string tombstone) {
        TestGame.Boot();
        ShellKit.Hop(ShellKit.UpRight);
        TestGame.goat.currentTile.sinks = sinks;
        GrassMeter.singleton.AddGrass(-GrassMeter.singleton.maxGrassCount);
        TestGame.RunUntil(() => TestGame.game.currentState == GameController.State.DeadHighScore);

        Assert.Equal("Starved to death", TestGame.TextOf("DeathMessageLabel"));
        Assert.True(TestGame.IsActive(tombstone));
    }

    /// <summary>
    /// The popup needs 70% of the best: one metre ties a best of 1 (no new top) and misses a best
    /// of 2, which goes straight to the post-game buttons.
    /// </summary>
    [Theory]
    [InlineData(1, true)]
    [InlineData(2, false)]
    public void HighScorePopupNeedsSeventyPercentOfTheBest(int best, bool popup) {
        TestGame.Boot(null, () => PlayerPrefs.SetInt("high_score", best));
        ShellKit.Hop(ShellKit.UpRight);
        ShellKit.Die();
        bool shown = false;
        TestGame.RunUntil(() => {
            shown |= TestGame.game.currentState == GameController.State.DeadHighScore;
            return TestGame.game.currentState == GameController.State.DeadHighScore
                || TestGame.game.currentState == GameController.State.DeadPostGameUI;
        });

        Assert.Equal(popup, shown);
        if (popup) {
            Assert.Equal("GREAT SCORE!", TestGame.TextOf("HighScoreMessageLabel"));
        }
    }

    [Fact]
    public void HighScorePopupFormatsTheScoreAndNamesEachCause() {
        TestGame.Boot();
        HighScorePopup popup = TestGame.game.hud.highScorePopup;
        DeathInfo info = new DeathInfo();
        foreach (int score in new[] { 999, 1005, 12345 }) {
            Score.singleton.SetScore(score);
            popup.SetDeathInfo(info);
            Assert.Equal(score.ToString("#,0", System.Globalization.CultureInfo.InvariantCulture), popup.scoreLabel.text);
        }
        Assert.Equal("NEW TOP!", popup.scoreMessageLabel.text);
        Assert.Equal("R.I.P.", popup.deathMessageLabel.text);

        object[][] causes = {
            new object[] { DeathInfo.DeathBy.FallingTile, "default", "Died by crumbling ground" },
            new object[] { DeathInfo.DeathBy.SpringboardToNowhere, "default", "Killed by level design" },
            new object[] { DeathInfo.DeathBy.SupergoatImpossibleJump, "default", "Leap of Fate" },
            new object[] { DeathInfo.DeathBy.Lightning, "default", "Killed by lightning" },
            new object[] { DeathInfo.DeathBy.Lightning, "temple", "Killed by spikes" },
            new object[] { DeathInfo.DeathBy.Lightning, "blocktoy", "Killed by crushing block" },
            new object[] { DeathInfo.DeathBy.Boulder, "default", "Boulder Bashed" },
            new object[] { DeathInfo.DeathBy.Log, "default", "Leveled by Log" },
            new object[] { DeathInfo.DeathBy.Drowning, "default", "Death by drowning" },
        };
        Score.singleton.ResetForNewGame();
        Score.singleton.SetScore(5);
        foreach (object[] cause in causes) {
            info.deathBy = (DeathInfo.DeathBy)cause[0];
            TilesetCatalog.singleton.activeTilesetId = (string)cause[1];
            popup.SetDeathInfo(info);
            Assert.Equal((string)cause[2], popup.deathMessageLabel.text);
        }
        Assert.Equal("GREAT SCORE!", popup.scoreMessageLabel.text);
    }

    /// <summary>
    /// Close raises OnClosed once per show, even when pressed again while the popup goes out;
    /// the popup then deactivates itself.
    /// </summary>
    [Fact]
    public void PopupClosesOnceAndThenDeactivates() {
        TestGame.Boot();
        APopup popup = TestGame.game.hud.exitAppPopup;
        int closed = 0;
        popup.OnClosed += p => closed++;
        popup.Show();
        TestGame.Frames(30);
        popup.Close();
        popup.Close();
        Assert.Equal(1, closed);
        Assert.True(popup.gameObject.activeSelf);

        TestGame.Frames(30);
        Assert.False(popup.gameObject.activeSelf);
        popup.Close();
        Assert.Equal(1, closed);
    }

    /// <summary>
    /// During first play zero altitudes and coins and the best show nothing; afterwards they show.
    /// </summary>
    [Fact]
    public void HudBlanksZeroLabelsOnlyDuringFirstPlay() {
        TestGame.Boot();
        HUD hud = TestGame.game.hud;
        string[] firstPlay = Labels(hud);
        PlayerPrefs.SetInt("ftue_hud_complete", 1);
        string[] later = Labels(hud);

        Assert.Equal(new[] { "", "Alt 3m", "", "", "4" }, firstPlay);
        Assert.Equal(new[] { "Alt 0m", "Alt 3m", "Best 5m", "0", "4" }, later);
    }

    static string[] Labels(HUD hud) {
        string[] labels = new string[5];
        hud.SetScore(0);
        labels[0] = hud.scoreLabel.text;
        hud.SetScore(3);
        labels[1] = hud.scoreLabel.text;
        hud.SetHighScore(5);
        labels[2] = hud.highScoreLabel.text;
        hud.SetCoins(0);
        labels[3] = hud.coinMeter.label.text;
        hud.SetCoins(4);
        labels[4] = hud.coinMeter.label.text;
        return labels;
    }
}
