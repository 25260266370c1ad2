/*
 * Tests that boot the game scene. One test checks what the waiting screen shows on a first play
 * and on a later play, and where the default goat starts. The others point the boot's version
 * check at a local server that answers with a chosen status and body, then check whether the boot
 * stops at RequiresUpdate or goes on to Gameplay. BootAgainst always calls Host.Reset before it
 * builds the scene. It returns only once the app state has settled, so the tests can assert on it
 * right away.
 */
using UnityEngine;
using Xunit;

public class BootTests {
    /// <summary>
    /// The version JSON serves this constant, and the test reads it back as the last URL the update
    /// button opened.
    /// </summary>
    const string UpdateUrl = "market://details?id=goat.update";

    /// <summary>
    /// The title, description and button text are the strings that the RequiresUpdate screen test
    /// expects to see in its labels. Only the version part changes from one case to the next.
    /// </summary>
    static string VersionJson(string version) {
        return "{\"minimum_version\": {\"version\": \"" + version + "\", \"title\": \"Update needed\","
            + " \"description\": \"A new mountain awaits.\", \"buttontext\": \"Get it\","
            + " \"url\": {\"android_url\": \"" + UpdateUrl + "\"}}}";
    }

    /// <summary>Starts the scene against the url and runs until the boot settles in Gameplay or RequiresUpdate.</summary>
    static void BootAgainst(string url) {
        Host.Reset();
        GamePlayer.BuildScene(url);
        // Because && binds tighter than ||, this stops as soon as the app reaches RequiresUpdate.
        // In Gameplay it waits until GameController has also reached Waiting.
        TestGame.RunUntil(() => AppStates.singleton.currentState == AppStates.State.RequiresUpdate
            || AppStates.singleton.currentState == AppStates.State.Gameplay
            && GameController.singleton.currentState == GameController.State.Waiting);
    }

    /// <summary>
    /// Runs once with no saved progress and once with the ftue_hud_complete pref already set, which
    /// is the returning-player case.
    /// </summary>
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void BootReachesWaitingWithTheHudAndTheDefaultGoatOnTheFirstTile(bool firstPlay) {
        // The pref has to be written before the scene is built, so it is set in beforeScene. In
        // the first-play case the key is never set.
        TestGame.Boot(beforeScene: () => {
            if (!firstPlay) {
                PlayerPrefs.SetInt("ftue_hud_complete", 1);
            }
        });
        // The waiting bar slides in (its own play button is dropped in this layout).
        TestGame.Frames(30);

        // On a first play only the two tap hints show, ItemsButton is absent and the score label
        // is empty. Otherwise the overlay is off and the labels show zero values.
        if (firstPlay) {
            Assert.True(TestGame.IsActive("FtueLeftTapLabel"));
            Assert.True(TestGame.IsActive("FtueRightTapLabel"));
            Assert.Null(GamePlayer.FindButton("ItemsButton"));
            Assert.Equal("", TestGame.TextOf("ScoreLabel"));
        } else {
            Assert.False(TestGame.IsActive("FtueOverlay(Clone)"));
            Assert.Equal("Alt 0m", TestGame.TextOf("ScoreLabel"));
            Assert.Equal("Best 0m", TestGame.TextOf("HighScoreLabel"));
            Assert.Equal("0", TestGame.TextOf("CoinsLabel"));
            Assert.NotNull(GamePlayer.FindButton("ItemsButton"));
            Assert.NotNull(GamePlayer.FindButton("SettingsButton"));
        }
        // The pause button stays hidden in both cases while the game waits for the first tap.
        Assert.False(TestGame.IsActive("PauseButton"));

        Goat goat = TestGame.goat;
        Assert.Equal("default", ItemCatalog.singleton.GetSelectedItem().id);
        Assert.Equal("default", TilesetCatalog.singleton.activeTilesetId);
        Assert.Equal("DefaultGoat", goat.GetComponent<ViewReplacement>().viewReference.name);
        // The goat starts at the world origin, idle, on the very tile object that the level
        // returns for (0, 0), and that tile's id is "ground".
        Assert.Equal(new[] { 0, 0, 0 }, new[] { goat.worldX, goat.worldY, goat.worldZ });
        Assert.Equal(Goat.GoatState.Idle, goat.currentGoatState);
        Assert.Same(TestGame.game.level.GetTileAt(0, 0), goat.currentTile);
        Assert.Equal("ground", goat.currentTile.id);
    }

    [Fact]
    public void ANewerMinimumVersionStopsAtTheRequiresUpdateScreenWhoseButtonOpensTheStore() {
        // The server answers 200 with minimum version 0.3.0. That is newer than 0.2.21, the
        // version named in the theory below, so the boot should stop at RequiresUpdate.
        using (LocalServer server = LocalServer.Answering(200, VersionJson("0.3.0"))) {
            BootAgainst(server.url + "version.json");
            TestGame.Frames(30);

            Assert.Equal(AppStates.State.RequiresUpdate, AppStates.singleton.currentState);
            Assert.Equal("Update needed", TestGame.TextOf("UpdateTitleLabel"));
            Assert.Equal("A new mountain awaits.", TestGame.TextOf("UpdateDescriptionLabel"));
            Assert.Equal("Get it", TestGame.TextOf("UpdateButtonLabel"));
            // The update screen replaces play, so the game object is inactive while it is shown.
            Assert.False(TestGame.game.gameObject.activeInHierarchy);

            TestGame.Do("click UpdateButton");
            // Clicking the button opens the android_url from the JSON, which the test reads as the
            // most recent entry in Host.openedURLs.
            Assert.Equal(UpdateUrl, Host.openedURLs[Host.openedURLs.Count - 1]);
        }
    }

    /// <summary>
    /// Against version 0.2.21: no server, an error status or a body that is not JSON go on to play
    /// even when they name a newer version; otherwise the parts compare left to right, and a
    /// smaller or non-numeric part settles it as no update.
    /// </summary>
    [Theory]
    [InlineData(0, "9.0.0", false)]
    [InlineData(500, "9.0.0", false)]
    [InlineData(200, null, false)]
    [InlineData(200, "0.2.21", false)]
    [InlineData(200, "0.2.20", false)]
    [InlineData(200, "1.0.0", true)]
    [InlineData(200, "1.0", true)]
    [InlineData(200, "0.3.0", true)]
    [InlineData(200, "0.2.22", true)]
    [InlineData(200, "-1.9.99", false)]
    [InlineData(200, "0.1.99", false)]
    [InlineData(200, "0.3.x", false)]
    public void TheVersionCheckAsksForAnUpdateOnlyForANewerVersion(int status, string version, bool requiresUpdate) {
        // When version is null, the body is HTML that contains a version-like text. This checks
        // that a body which is not JSON is not searched for a version.
        string body = version == null ? "<html>9.0.0 Service Unavailable</html>" : VersionJson(version);
        using (LocalServer server = LocalServer.Answering(status, body)) {
            // A status of 0 sends the boot to a URL off the local server, which is the no-server
            // case. The server is disposed once the boot settles, and the state is asserted
            // afterwards.
            BootAgainst(status == 0 ? "http://127.0.0.1:9/version.json" : server.url + "version.json");
        }

        // Example: "0.2.22" against 0.2.21 compares 0 = 0, then 2 = 2, then 22 > 21, so an update
        // is needed. "0.1.99" stops at 1 < 2, so none is needed. "1.0" is decided by its first
        // part, 1 > 0.
        AppStates.State expected = requiresUpdate ? AppStates.State.RequiresUpdate : AppStates.State.Gameplay;
        Assert.Equal(expected, AppStates.singleton.currentState);
    }
}
