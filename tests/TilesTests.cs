using System;
using UnityEngine;
using Xunit;

/// <summary>
/// Plays hops on a first chunk the test lays out: the "Chunks/Start" prefab is edited before the
/// scene is built (a tile's id, a pickup moved in from another chunk), so the level builds it
/// through its own pools, replacements and spawners. Unless asked for, enemies stay out of the way.
/// </summary>
static class Hops {
    public static void Boot(Action<Chunk> editStart = null, Action beforeScene = null, bool enemies = false) {
        TestGame.Boot(null, () => {
            GameResources.RegisterAll();
            if (!enemies) {
                // Enemies spawn far off in nowhere and fall away.
                Resources.Load<GameObject>("Gameplay").GetComponent<EnemySpawner>().distanceFromGoat = 1000;
            }
            if (beforeScene != null) {
                beforeScene();
            }
            if (editStart != null) {
                editStart(Resources.Load<Chunk>("Chunks/Start"));
            }
        });
        // The controls skip their first frame after a reset.
        TestGame.Frames(2);
        // A bonus level left running by an earlier test would change the grass gains.
        if (ProgressiveOfferUI.IsBonusLevel()) {
            TestGame.Find("ProgressiveOfferBanner").GetComponent<ProgressiveOfferUI>().StopOffer();
        }
    }

    public static void SetTile(Chunk start, int x, int z, string id) {
        foreach (TileReplacement tile in start.GetComponentsInChildren<TileReplacement>()) {
            if (At(tile.transform, x, z)) {
                tile.id = id;
            }
        }
    }

    /// <summary>Moves the first pickup of that id found in the chunk prefab onto (x, z) of start.</summary>
    public static Transform PlacePickup(Chunk start, string fromChunk, string id, int x, int z) {
        foreach (Pickup pickup in Resources.Load<Chunk>("Chunks/" + fromChunk).GetComponentsInChildren<Pickup>()) {
            if (pickup.name == id) {
                pickup.transform.SetParent(start.transform, false);
                pickup.transform.localPosition = new Vector3(x, x + z, z);
                return pickup.transform;
            }
        }
        return null;
    }

    static bool At(Transform t, int x, int z) {
        return Mathf.RoundToInt(t.localPosition.x) == x && Mathf.RoundToInt(t.localPosition.z) == z;
    }

    /// <summary>Taps for a move: "ul", "ur", "dl" or "dr" (left half, right half, low down).</summary>
    public static void Tap(string dir) {
        TestGame.Do("tap " + (dir[1] == 'l' ? "100" : "900") + (dir[0] == 'u' ? " 1000" : " 100"));
    }

    /// <summary>Taps for a move and runs until the goat stops moving.</summary>
    public static void Hop(string dir) {
        Tap(dir);
        TestGame.RunUntil(Settled);
    }

    /// <summary>Hops and returns what the grass meter gained in the frame the goat landed.</summary>
    public static float LandingGain(string dir) {
        Tap(dir);
        for (int i = 0; i < 300; i++) {
            float before = grass;
            TestGame.Frames(1);
            if (Settled()) {
                return grass - before;
            }
        }
        throw new Exception("the goat did not land");
    }

    /// <summary>Ends the run (the goat hops down-left into nowhere) and plays again.</summary>
    public static void Restart() {
        TestGame.DieAndReachPostGame();
        TestGame.Click("PlayButton");
        TestGame.RunUntil(() => TestGame.game.currentState == GameController.State.Waiting);
        TestGame.Frames(2);
    }

    public static bool Settled() {
        Character.State s = TestGame.goat.currentState;
        return !TestGame.goat.IsMoving() && s != Character.State.PreparingForJumpUp
            && s != Character.State.PreparingForJumpDown && s != Character.State.PreparingForJumpFlat;
    }

    public static TileLogic Tile(int x, int z) {
        return TestGame.game.level.GetTileAt(x, z);
    }

    public static float grass {
        get { return GrassMeter.singleton.amount; }
    }
}

public class TilesTests {
    /// <summary>A goat that lands on a crumbling, storm, block-drop storm or water tile dies of it.</summary>
    [Theory]
    [InlineData("falling", false, Goat.GoatState.FallingTile, DeathInfo.DeathBy.FallingTile)]
    [InlineData("storm", false, Goat.GoatState.Burnt, DeathInfo.DeathBy.Lightning)]
    [InlineData("storm", true, Goat.GoatState.Flailing, DeathInfo.DeathBy.Lightning)]
    [InlineData("water", false, Goat.GoatState.Drowning, DeathInfo.DeathBy.Drowning)]
    public void HazardTileKillsTheGoatThatLandsOnIt(string tile, bool blockToy, Goat.GoatState dying, DeathInfo.DeathBy cause) {
        Hops.Boot(start => Hops.SetTile(start, 1, 0, tile), () => {
            if (blockToy) {
                PlayerPrefs.SetInt("owns_block_goat", 1);
                PlayerPrefs.SetString("selected_item_id", "block_goat");
            }
        });
        Hops.Hop("ur");
        Assert.Same(Hops.Tile(1, 0), TestGame.goat.currentTile);
        Assert.Equal(1, TestGame.goat.worldX);

        TestGame.RunUntil(() => !TestGame.goat.IsAlive(), 300);
        Assert.Equal(dying, TestGame.goat.currentGoatState);
        DeathInfo info = TestGame.game.deathInfo;
        Assert.Equal(cause, info.deathBy);
        Assert.Equal("Start(Clone)", info.lastChunkName);
        Assert.Equal("start", info.lastChunkDifficulty);
        if (tile == "storm") {
            Assert.True(Hops.Tile(1, 0).GetComponent<PeriodicComponent>().IsPerforming());
        }
        // The block-drop knocks the goat back in slow motion.
        Assert.Equal(blockToy, Time.timeScale < 1f);
        TestGame.RunUntil(() => TestGame.game.currentState == GameController.State.DeadDelay, 300);
        Assert.Equal(Goat.GoatState.Dead, TestGame.goat.currentGoatState);
    }

    [Fact]
    public void GroundGivesGrassOnTheFirstLandingOnlyUntilItsChunkIsReused() {
        Hops.Boot();
        TileLogic tile = Hops.Tile(0, 1);
        GroundTileView view = (GroundTileView)tile.tileView;
        Assert.InRange(Hops.LandingGain("ul"), 4.7f, 5f);
        Assert.Equal(1, tile.scoreCollected);
        Assert.False(view.disableElement.element.activeSelf);
        Assert.True(view.enableElement.element.activeSelf);

        Hops.Hop("dr");
        Assert.True(Hops.LandingGain("ul") < 0f);
        Assert.Equal(2, tile.scoreCollected);
        Assert.False(view.disableElement.element.activeSelf);

        Hops.Restart();
        Assert.Same(tile, Hops.Tile(0, 1));
        Assert.Equal(0, tile.scoreCollected);
        Assert.True(view.disableElement.element.activeSelf);
        Assert.False(view.enableElement.element.activeSelf);
    }

    [Fact]
    public void ObstacleBlocksAndAJumpIntoNowhereFallsTenLevelsToDeath() {
        Hops.Boot(start => Hops.SetTile(start, 1, 0, "obstacle"));
        Goat goat = TestGame.goat;
        Hops.Hop("ur");
        Assert.Same(Hops.Tile(0, 0), goat.currentTile);
        Assert.Equal(0, goat.worldY);

        Hops.Hop("dl");
        Assert.Equal(Character.State.Falling, goat.currentState);
        TestGame.RunUntil(() => goat.worldY <= -10, 300);
        Assert.True(goat.IsAlive());
        TestGame.RunUntil(() => goat.IsDead(), 300);
        // One level down to where the tile would be, then ten levels of fall.
        Assert.Equal(-11, goat.worldY);
        Assert.Equal(DeathInfo.DeathBy.Precipice, TestGame.game.deathInfo.deathBy);
    }

    [Fact]
    public void CrumblingTileSparesAGoatThatHopsOffInTimeAndStandsAgainOnReuse() {
        Hops.Boot(start => Hops.SetTile(start, 1, 0, "falling"));
        TileLogic tile = Hops.Tile(1, 0);
        Hops.Hop("ur");
        Assert.False(tile.safe);
        Assert.Equal(1, tile.y);

        Hops.Hop("ul");
        TestGame.Frames(30);
        Assert.Equal(-9999, tile.y);
        Assert.True(TestGame.goat.IsAlive());
        Assert.Same(Hops.Tile(1, 1), TestGame.goat.currentTile);

        Hops.Restart();
        Assert.Same(tile, Hops.Tile(1, 0));
        Assert.Equal(1, tile.y);
        Hops.Hop("ur");
        Assert.Same(tile, TestGame.goat.currentTile);
    }

    [Fact]
    public void CompareOperatorsHoldBelowAtAndAboveTheirValue() {
        // Whether each operator holds for 1, 2 and 3 against the value 2.
        var cases = new[] {
            (Compare.Operator.Equal, "-+-"), (Compare.Operator.NotEqual, "+-+"), (Compare.Operator.Less, "+--"),
            (Compare.Operator.LessOrEqual, "++-"), (Compare.Operator.Greater, "--+"), (Compare.Operator.GreaterOrEqual, "-++"),
        };
        foreach (var c in cases) {
            Compare compare = new Compare();
            compare.op = c.Item1;
            compare.value = 2;
            string holds = "";
            for (int input = 1; input <= 3; input++) {
                holds += compare.Evaluate(input) ? "+" : "-";
            }
            Assert.Equal(c.Item2, holds);
        }
    }

    /// <summary>A springboard launch into nowhere is put down to the trampoline, super or not.</summary>
    [Theory]
    [InlineData(false, DeathInfo.DeathBy.TrampolineNotSuper)]
    [InlineData(true, DeathInfo.DeathBy.Trampoline)]
    public void SpringboardIntoNowhereIsRecordedAsATrampolineDeath(bool super, DeathInfo.DeathBy cause) {
        Hops.Boot(start => {
            // Facing down-left from (0, 1): nothing lies that way.
            Hops.PlacePickup(start, "Springboard", "springboard", 0, 1).localRotation = Quaternion.Euler(0f, 270f, 0f);
            if (super) {
                Hops.PlacePickup(start, "Pickups", "super_goat", 1, 0);
            }
        });
        if (super) {
            Hops.Hop("ur");
            Hops.Hop("ul");
            Assert.True(TestGame.goat.superGoat);
            Hops.Hop("dl");
        } else {
            Hops.Hop("ul");
        }
        TestGame.RunUntil(() => TestGame.goat.IsDead(), 600);
        Assert.Equal(cause, TestGame.game.deathInfo.deathBy);
    }
}
