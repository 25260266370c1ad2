/*
 * Tests for the achievements, leaderboard, sign-in and analytics services, driven by booting the
 * game through TestGame and then either playing runs or calling the game center directly. Results
 * are read from process-wide recorders: Social's reported progress, scores and shown UI,
 * Mixpanel's sent events and WellezoTrack's calls. These recorders keep earlier tests' entries, so
 * a test notes their counts first and then skips past them to check only what it caused. Boot must
 * come first in each test, because it resets the host and builds the scene that the helpers play.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Economy;
using UnityEngine;
using Wellezo.Dravalin;
using Xunit;

/// <summary>Achievements and leaderboards, and tracking.</summary>
public class ServicesTests {
    /// <summary>
    /// Maps each death cause to the achievement id the climbing test expects for it. A cause that
    /// is not listed makes the lookup throw KeyNotFoundException, which fails the test.
    /// </summary>
    static readonly Dictionary<DeathInfo.DeathBy, string> deathIds = new Dictionary<DeathInfo.DeathBy, string> {
        { DeathInfo.DeathBy.Lightning, "DeathLightning" }, { DeathInfo.DeathBy.Log, "DeathLog" },
        { DeathInfo.DeathBy.Boulder, "DeathBoulder" }, { DeathInfo.DeathBy.Drowning, "DeathWater" },
        { DeathInfo.DeathBy.Starving, "DeathGrass" },
    };

    /// <summary>Down-left, just above the HUD's bottom-left corner (not a move while waiting): off the first chunk.</summary>
    const string downLeft = "tap 100 400";

    [Fact]
    public void ClimbingPast10MetersAndDyingUnlocksHopsAndTheDeathsAchievement() {
        TestGame.Boot();
        // These counts are taken before the run, so the later Skip calls look only at events and
        // calls that this run produced.
        int events = Mixpanel.sentEvents.Count;
        int calls = WellezoTrack.Singleton.calls.Count;
        ClimbTo(10);
        // No tap is given here, so the goat dies of whatever the level does to it and not by a
        // chosen move. That is why the expected death id is read from deathInfo afterwards.
        RunToPostGame();

        string deathId = deathIds[TestGame.game.deathInfo.deathBy];
        Assert.Contains(("GameMeters10", 100.0), Social.reportedProgress);
        Assert.Contains((deathId, 100.0), Social.reportedProgress);
        // The last score reported must be this run's final score, cast to long and paired with the
        // HighScore leaderboard.
        Assert.Equal(((long)Score.singleton.score, "HighScore"), Social.reportedScores.Last());
        // Each unlock is also sent to Mixpanel as a gamecenter_achievement event that carries the
        // id under identifier.
        List<object> tracked = Mixpanel.sentEvents.Skip(events).Where(e => e.Key == "gamecenter_achievement")
            .Select(e => e.Value["identifier"]).ToList();
        Assert.Contains("GameMeters10", tracked);
        Assert.Contains(deathId, tracked);
        Assert.Contains(WellezoTrack.Singleton.calls.Skip(calls), c => c.name == "game_actions"
            && (string)c.data["kingdom"] == "gamecenter_achievement" && (string)c.data["phylum"] == "GameMeters10");
    }

    /// <summary>
    /// A new player is offered the sign-in button after a run; signing in there shows the
    /// leaderboard and achievements and is remembered: the next launch signs the player in again.
    /// </summary>
    [Fact]
    public void LeaderboardButtonsFollowTheSignInState() {
        // Both boots point at the same temporary prefs file, so whatever the first launch saves
        // can be read by the relaunch.
        string prefs = Path.GetTempFileName();
        TestGame.Boot(null, () => PlayerPrefs.filePath = prefs);
        Assert.False(Social.localUser.authenticated);
        // The down-left tap steps off the first chunk, which ends the run quickly.
        RunToPostGame(downLeft);
        Assert.True(TestGame.IsActive("GooglePlayButton"));
        // While signed out, none of the signed-in buttons may show.
        Assert.False(TestGame.IsActive("AndroidLeaderboardButton") || TestGame.IsActive("AchievementsButton") || TestGame.IsActive("LeaderboardButton"));

        TestGame.Do("click GooglePlayButton");
        Assert.True(Social.localUser.authenticated);
        Assert.False(TestGame.IsActive("GooglePlayButton"));

        // DistinctID is cleared first, so the "Player" value checked after the relaunch must have
        // been set by that second boot.
        Mixpanel.DistinctID = null;
        TestGame.Boot(null, () => PlayerPrefs.filePath = prefs);
        File.Delete(prefs);
        Assert.True(Social.localUser.authenticated);
        Assert.Equal("Player", Mixpanel.DistinctID);
        RunToPostGame(downLeft);
        Assert.False(TestGame.IsActive("GooglePlayButton"));
        TestGame.Do("click AndroidLeaderboardButton");
        TestGame.Do("click AchievementsButton");
        // uiShown records the order of the clicks: leaderboard first, then achievements.
        Assert.Equal(new[] { "leaderboard", "achievements" }, Social.uiShown);
    }

    /// <summary>
    /// Each id unlocks once for good; per-run counters start again with each run while the totals
    /// add up across runs.
    /// </summary>
    [Fact]
    public void AchievementsUnlockOnceWithPerRunCountersAndKeptTotals() {
        TestGame.Boot();
        // This first call clears out anything queued during boot, so each later Reported call
        // returns only what the preceding run unlocked.
        Reported();
        DeathInfo fell = new DeathInfo { deathBy = DeathInfo.DeathBy.Precipice };
        DeathInfo starved = new DeathInfo { deathBy = DeathInfo.DeathBy.Starving };

        // 9 grass, 6000 meters and a fall unlock the four altitude ids and DeathFirstHop. Nine
        // grass stays below the 10 needed for a tall-grass unlock.
        Run(9, 6000, fell);
        Assert.Equal(new[] { "GameMeters10", "GameMeters100", "GameMeters500", "GameMeters1000", "DeathFirstHop" }, Reported());
        // The altitude ids are already unlocked and do not repeat. The total reaches 12000 meters,
        // which crosses 10000, and starving adds DeathGrass. Grass restarts at 9 for this run, so
        // the kept total of 18 does not count.
        Run(9, 6000, starved);
        Assert.Equal(new[] { "TotalMeters10000", "DeathGrass" }, Reported());
        // Ten grass in a single run unlocks GameTallGrass10. Falling a second time adds nothing.
        Run(10, 5, fell);
        Assert.Equal(new[] { "GameTallGrass10" }, Reported());
    }

    /// <summary>A run of the game center's counters: tall grass eaten, the altitude reached, the death.</summary>
    static void Run(int tallGrass, int meters, DeathInfo death) {
        // The score is reset before BeginPlay, as it is at the start of each new run.
        Score.singleton.ResetForNewGame();
        OurGameCenter.BeginPlay();
        for (int i = 0; i < tallGrass; i++) {
            OurGameCenter.PickedUpTallGrass();
        }
        // The altitude is set directly, before PlayerDied, so the death handling sees this run's
        // meters.
        Score.singleton.SetScore(meters);
        OurGameCenter.PlayerDied(death);
    }

    /// <summary>The ids reported for the achievements waiting in the queue.</summary>
    static List<string> Reported() {
        int before = Social.reportedProgress.Count;
        OurGameCenter.singleton.DisplayAchievements();
        // DisplayAchievements reports what is queued, and the new tail of reportedProgress gives
        // those ids in order.
        return Social.reportedProgress.Skip(before).Select(p => p.id).ToList();
    }

    [Fact]
    public void AppStartDeathScreensAndSharesReachTheAnalytics() {
        int events = 0;
        int calls = 0;
        // The counts are taken inside beforeScene, after Host.Reset, so app_started and the other
        // events sent while the scene builds are included.
        TestGame.Boot(null, () => {
            // A new process on a device that has 40 coins saved.
            OurTracking.didStart = false;
            OurTracking.sentLoadingFinished = false;
            Mixpanel.SuperProperties.Clear();
            PlayerPrefs.SetInt("coin_count", 40);
            events = Mixpanel.sentEvents.Count;
            calls = WellezoTrack.Singleton.calls.Count;
        });
        string version = OurVersionChecker.singleton.Version;
        Dictionary<string, object> started = Sent("app_started", events);
        Assert.Equal(true, started["first_time"]);
        Assert.Equal("Android", started["platform"]);
        Assert.Equal("1080x1920", started["resolution"]);
        Assert.Equal(version, started["version"]);
        Assert.Contains(Calls(calls), c => c.method == "LogInstall");
        Assert.Contains(Calls(calls), c => c.name == "sku" && (string)c.data["kingdom"] == version);
        Assert.True((double)Sent("loading_time", events)["elapsedTime"] >= 0);

        // Passing share makes RunToPostGame press the share button in the high-score popup.
        RunToPostGame(downLeft, true);
        TestGame.Do("click ItemsButton");
        TestGame.RunUntil(() => AppStates.singleton.currentState == AppStates.State.ItemSelection);

        Dictionary<string, object> death = Sent("death", events);
        Assert.Equal(TilesetCatalog.singleton.activeTilesetId, death["tileset"]);
        Assert.Equal("Precipice", death["deathtype"]);
        // Altitude is 0 because the downward tap leaves the first chunk before any climb.
        Assert.Equal(0, death["altitude"]);
        Assert.Equal(0, death["coins"]);
        Assert.Equal(AGoatControls.controlScheme, death["controls"]);
        Assert.Equal(1, death["music"]);
        Assert.Contains(Calls(calls), c => c.name == "game_actions" && (string)c.data["kingdom"] == "death"
            && (string)c.data["family"] == "Precipice");
        Assert.Contains(Calls(calls), c => c.method == "LogEconomy" && c.name == "coins" && c.amount == 0);
        Assert.Equal("HighScoreSharePressed", Sent("shared", events)["source"]);
        Assert.NotNull(Sent("itemselection", events));
    }

    /// <summary>
    /// first_time holds on the first launch only (the flag is saved); a scene reload in the same
    /// process sends no second app_started.
    /// </summary>
    [Fact]
    public void AppStartedIsFirstTimeOnlyOnTheFirstLaunchAndOncePerProcess() {
        string prefs = Path.GetTempFileName();
        // Expected first_time for each launch: true on the first and false on the relaunch. The
        // third launch reuses the process, so it sends no app_started and the expected value is
        // null.
        object[] firstTime = { true, false, null };
        for (int launch = 0; launch < 3; launch++) {
            int events = 0;
            int calls = 0;
            TestGame.Boot(null, () => {
                PlayerPrefs.filePath = prefs;
                // Only launches 0 and 1 clear didStart; launch 2 behaves as a scene reload inside
                // the same process.
                if (launch < 2) {
                    OurTracking.didStart = false;
                    Mixpanel.SuperProperties.Clear();
                }
                events = Mixpanel.sentEvents.Count;
                calls = WellezoTrack.Singleton.calls.Count;
            });
            Host.SendApplicationQuit();

            Dictionary<string, object> started = Sent("app_started", events);
            Assert.Equal(firstTime[launch], started == null ? null : started["first_time"]);
            // LogInstall is expected only on the first launch. LogVisit is expected on each new
            // process, so on launches 0 and 1.
            Assert.Equal(launch == 0, Calls(calls).Any(c => c.method == "LogInstall"));
            Assert.Equal(launch < 2, Calls(calls).Any(c => c.method == "LogVisit"));
        }
        File.Delete(prefs);
    }

    /// <summary>An unpaid purchase is not tracked; a paid one is, with its item.</summary>
    [Fact]
    public void OnlyAPaidPurchaseIsTrackedWithItsItem() {
        TestGame.Boot();
        ItemData golden = ItemCatalog.singleton.GetItemBySku("goat_golden");
        int events = Mixpanel.sentEvents.Count;
        // results collects each callback's success in call order. The final list, false then true,
        // shows that the first request was not paid and the second was.
        List<bool> results = new List<bool>();
        OurMECO.singleton.requestItemPurchase(golden, (success, error) => results.Add(success), null);
        TestGame.Frames(2);
        Assert.Null(Sent("purchase", events));

        OurMECO.singleton.requestItemPurchase(golden, (success, error) => results.Add(success), null);
        // Completing the pending purchase is what makes the second request a paid one.
        EconomyManager.GetInstance().CompletePendingPurchaseForTest();
        Assert.Equal(new[] { false, true }, results);
        Dictionary<string, object> purchase = Sent("purchase", events);
        Assert.Equal("success", purchase["mode"]);
        // The tracked itemid differs from the sku that was used to look the item up.
        Assert.Equal("golden_goat", purchase["itemid"]);
        Assert.Equal("goat_golden", purchase["sku"]);
        Assert.Equal(2.99f, purchase["price"]);
    }

    /// <summary>The properties of the last Mixpanel event of that name sent after the first count events, or null.</summary>
    static Dictionary<string, object> Sent(string name, int from) {
        // When nothing matches, LastOrDefault returns the default entry, and that entry's Value
        // gives the null.
        return Mixpanel.sentEvents.Skip(from).LastOrDefault(e => e.Key == name).Value;
    }

    static List<WellezoTrack.Call> Calls(int from) {
        return WellezoTrack.Singleton.calls.Skip(from).ToList();
    }

    /// <summary>Taps towards the higher plain ground tile until the altitude is reached.</summary>
    static void ClimbTo(int meters) {
        // On each frame where the goat stands alive, the landing altitude one step right (x+1) is
        // compared with one step left (z+1), and the higher side is tapped. For example, ground at
        // 3 on the right against a non-ground tile on the left sends the goat right, and ties also
        // go right.
        TestGame.RunUntil(() => {
            Goat goat = TestGame.goat;
            if (goat.IsAlive() && !goat.IsMoving()) {
                Level level = TestGame.game.level;
                int right = Landing(level, goat.worldX + 1, goat.worldZ);
                int left = Landing(level, goat.worldX, goat.worldZ + 1);
                TestGame.Do(right >= left ? "tap 900 1500" : "tap 200 1500");
            }
            return Score.singleton.score >= meters;
        }, 3000);
    }

    static int Landing(Level level, int x, int z) {
        TileLogic tile = level.GetTileAt(x, z);
        // -1000 makes a non-ground neighbour lose the comparison in ClimbTo to ground of ordinary
        // altitude.
        return tile is GroundTileLogic ? level.GetAltitudeAt(x, z) : -1000;
    }

    /// <summary>
    /// Runs until the post-game buttons show: taps (when given) each time the goat stands, and in
    /// the high-score popup shares first when asked, then closes it.
    /// </summary>
    static void RunToPostGame(string tap = null, bool share = false) {
        TestGame.RunUntil(() => {
            // The tap is given only while the goat is alive and still, so taps are not spent
            // during a hop.
            if (tap != null && TestGame.goat.IsAlive() && !TestGame.goat.IsMoving()) {
                GamePlayer.Execute(tap);
            }
            if (TestGame.game.currentState == GameController.State.DeadHighScore) {
                // A null result from Execute means the share click worked, so sharing stops.
                // Otherwise share stays true and the click is tried again on the next frame.
                if (share && GamePlayer.Execute("click HighScoreShareButton") == null) {
                    share = false;
                }
                GamePlayer.Execute("click HighScoreCloseButton");
            }
            // Waiting for ItemsButton as well as the state gives the post-game buttons time to
            // appear and take clicks.
            return TestGame.game.currentState == GameController.State.DeadPostGameUI && GamePlayer.FindButton("ItemsButton") != null;
        }, 5000);
    }
}
