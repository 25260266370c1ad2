/*
 * Plays a seeded game level to check how the mountain is built. The tests cover which chunks
 * stream in around the goat as it climbs, how tiles and altitudes are looked up, and how chunks
 * take tiles from the active tileset, mirror, show flagpoles and spawn pickups. They also cover
 * how the altitude text rounds, how a difficulty curve maps altitude to incidence, and which
 * prefabs the level draws from pools low and high up. Boot fixes the seed and rebuilds the level
 * so the layout repeats. Helpers find chunk instances among the host's live objects, telling
 * placed chunks from parked ones by height, and climb the goat hop by hop over plain ground.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class WorldTests {
    /// <summary>
    /// Boots, then rebuilds the level from fresh pools on a fixed seed (the boot's frame count
    /// follows the real-time version check), so the mountain is the same each run.
    /// </summary>
    static void Boot() {
        TestGame.BootPastFirstPlay();
        // Seeding right before Reset makes every chunk choice and mirror in the rebuilt level
        // follow from seed 1.
        UnityEngine.Random.InitState(1);
        TestGame.game.Reset(true);
        // Resetting, then the controls skip their first frame.
        TestGame.Frames(2);
    }

    static Level level {
        get { return TestGame.game.level; }
    }

    /// <summary>The live chunk instances; pooled ones are parked 1000 below.</summary>
    static List<Chunk> Chunks(bool parked) {
        List<Chunk> chunks = new List<Chunk>();
        // Pooled chunks stay live objects, so only height tells them apart: at or below -1000
        // counts as parked.
        foreach (GameObject go in Host.liveObjects) {
            Chunk chunk = go.GetComponent<Chunk>();
            if (chunk != null && (chunk.transform.position.y <= -1000f) == parked) {
                chunks.Add(chunk);
            }
        }
        return chunks;
    }

    /// <summary>A chunk instance of the prefab, pooled if one is.</summary>
    static Chunk FirstChunk(string prefabName) {
        // Find returns null if the prefab has no instance at all.
        List<Chunk> chunks = Chunks(true);
        chunks.AddRange(Chunks(false));
        return chunks.Find(c => c.prefabRef.name == prefabName);
    }

    static bool ShowsFlagpole(Chunk chunk) {
        Flagpole flagpole = chunk.GetComponentInChildren<Flagpole>(true);
        // The search includes inactive children, and activeInHierarchy counts a flagpole hidden by
        // itself or by a parent as absent.
        return flagpole != null && flagpole.gameObject.activeInHierarchy;
    }

    static bool FlagpoleAltitude(int worldY) {
        // A flagpole belongs at every ten up to 50, then at 75, then at every hundred up to 300.
        return Array.IndexOf(new[] { 10, 20, 30, 40, 50, 75, 100, 200, 300 }, worldY) >= 0;
    }

    static string AltitudeText() {
        return TestGame.Find("AltitudeText").GetComponent<TextMesh>().text;
    }

    /// <summary>
    /// Hops up (right when it can, else left) onto plain ground, never onto a springboard, until
    /// the goat reaches the altitude.
    /// </summary>
    static void ClimbTo(int altitude) {
        Goat goat = TestGame.goat;
        // A safe step is ground exactly one above the goat with no springboard on it; a missing
        // tile is null and never safe.
        Func<TileLogic, bool> safe = tile => tile != null && tile.id == "ground" && tile.worldY == goat.worldY + 1
            && !(tile.GetPickup() is Springboard);
        while (goat.worldY < altitude) {
            bool right = safe(level.GetTileAt(goat.worldX + 1, goat.worldZ));
            // Right is tried first, then left; if neither is safe the climb cannot go on and the
            // test fails, naming the position.
            Assert.True(right || safe(level.GetTileAt(goat.worldX, goat.worldZ + 1)), "no ground up from " + goat.worldX + "," + goat.worldZ);
            // The tap position picks the direction: the right-hand tap hops along x, the left-hand
            // tap along z.
            TestGame.Do(right ? "tap 800 1000" : "tap 300 1000");
            // Enemies are the enemies' job: the spawner that the first hop started is stopped.
            TestGame.game.GetComponent<EnemySpawner>().Reset();
            // Waits up to 150 frames for the hop to land or for the goat to die.
            TestGame.RunUntil(() => goat.currentState == Character.State.Idle || !goat.IsAlive(), 150);
            Assert.True(goat.IsAlive(), "died of " + TestGame.game.deathInfo.deathBy);
        }
    }

    [Fact]
    public void ChunksStreamInAroundTheClimbingGoatWithFlagpolesTheOffscreenAltitudeAndAFollowingCamera() {
        Boot();
        // At boot only the chunks covering tiles 0 to 9 on each axis are loaded, so x = 10 has no
        // tile.
        Assert.Null(level.GetTileAt(10, 0));
        Assert.Equal("0", AltitudeText());
        // The chunk whose base is at altitude 10 already shows its flagpole.
        Assert.Contains(Chunks(false), c => c.worldY == 10 && ShowsFlagpole(c));

        // Thirty frames give the level time to finish streaming around the new position.
        ClimbTo(16);
        TestGame.Frames(30);
        Goat goat = TestGame.goat;
        // Chunk coordinates are tile coordinates divided by the chunk size, and the level's centre
        // chunk must match the goat's.
        int cx = goat.worldX / Chunk.sizeRight, cz = goat.worldZ / Chunk.sizeLeft;
        Assert.Equal(new[] { cx, cz }, new[] { level.worldChunkX, level.worldChunkZ });
        // Ground at (x, z) stands at x + z, so at altitude 16 the goat is at least two chunks out;
        // for example x 16, z 0 is chunk (3, 0).
        Assert.True(cx + cz >= 2);
        // The 3 x 3 chunks around the goat's are in; those left behind went back to their pools.
        for (int gx = cx - 2; gx <= cx + 2; gx++) {
            for (int gz = cz - 2; gz <= cz + 2; gz++) {
                // Chunks are 5 tiles wide, so (gx * 5 + 2, gz * 5 + 2) is the middle tile of chunk
                // (gx, gz) in the 5 x 5 block checked.
                TileLogic tile = level.GetTileAt(gx * 5 + 2, gz * 5 + 2);
                // Negative chunk coordinates never load, so near an edge fewer than nine chunks
                // are present.
                bool around = Math.Abs(gx - cx) <= 1 && Math.Abs(gz - cz) <= 1 && gx >= 0 && gz >= 0;
                Assert.True(around == (tile != null), "chunk " + gx + "," + gz);
                Assert.True(tile == null || tile.worldX == gx * 5 + 2 && tile.worldZ == gz * 5 + 2);
            }
        }
        foreach (Chunk chunk in Chunks(false)) {
            // No placed chunk lies outside the 3 x 3 block, and each one's flagpole matches its
            // base altitude.
            Assert.True(Math.Abs(chunk.worldX / 5 - cx) <= 1 && Math.Abs(chunk.worldZ / 5 - cz) <= 1, chunk.name);
            Assert.True(FlagpoleAltitude(chunk.worldY) == ShowsFlagpole(chunk), chunk.name + " at " + chunk.worldY);
        }
        // At altitude 16 the text rounds to the nearest ten, giving 20.
        Assert.Equal("20", AltitudeText());

        GameCamera gameCamera = TestGame.game.gameCamera;
        // After following for 30 frames, the camera rig sits within 0.01 of the goat.
        Assert.True((goat.transform.position - gameCamera.transform.position).magnitude < 0.01f);
        Transform view = gameCamera.view.transform;
        Vector3 rest = view.localPosition;
        // Shake moves the view's local position on the next frame, and within 20 frames it is back
        // exactly at rest.
        gameCamera.Shake();
        TestGame.Frames(1);
        Assert.NotEqual(rest, view.localPosition);
        TestGame.Frames(20);
        Assert.Equal(rest, view.localPosition);
    }

    [Fact]
    public void GetTileAtAndGetAltitudeAtFindEachTileOfTheLoadedChunks() {
        Boot();
        // Scanning -1 to 12 covers the loaded tiles 0 to 9 and some tiles outside them on every
        // side.
        for (int x = -1; x <= 12; x++) {
            for (int z = -1; z <= 12; z++) {
                TileLogic tile = level.GetTileAt(x, z);
                if (x < 0 || z < 0 || x >= 10 || z >= 10) {
                    Assert.Null(tile);
                    // Where no chunk is loaded, GetAltitudeAt returns -999.
                    Assert.Equal(-999, level.GetAltitudeAt(x, z));
                    continue;
                }
                Assert.Equal(new[] { x, z }, new[] { tile.worldX, tile.worldZ });
                Assert.Equal(tile.worldY, level.GetAltitudeAt(x, z));
                if (tile.id == "ground") {
                    // Ground rises one per step along either axis, so plain ground at (3, 4)
                    // stands at 7.
                    Assert.Equal(x + z, tile.worldY);
                }
            }
        }
    }

    [Fact]
    public void AChunkReplacesItsTilesFromTheTilesetAndTurnsItsPickupsIntoSpawners() {
        Boot();
        Chunk start = FirstChunk("Start");
        // Once the chunk is set up, no replacement markers or pickup objects remain in it.
        Assert.Empty(start.GetComponentsInChildren<TileReplacement>(true));
        Assert.Empty(start.GetComponentsInChildren<Pickup>(true));
        // A 5 x 5 chunk holds 25 tiles, indexed as tileGrid[x][z], and the start chunk is plain
        // ground rising as x + z.
        Assert.Equal(25, start.tiles.Length);
        for (int x = 0; x < 5; x++) {
            for (int z = 0; z < 5; z++) {
                TileLogic tile = start.tileGrid[x][z];
                Assert.Equal(new[] { x, x + z, z }, new[] { tile.x, tile.y, tile.z });
                Assert.IsType<GroundTileLogic>(tile);
            }
        }
        // Its layout holds tall grass at (1, 0) and a coin at (0, 1), spawned when it is in use.
        Chunk first = level.GetTileAt(0, 0).transform.parent.GetComponent<Chunk>();
        Assert.IsType<GrassPickup>(first.tileGrid[1][0].GetPickup());
        Assert.IsType<CoinPickup>(first.tileGrid[0][1].GetPickup());
        Assert.Null(first.tileGrid[1][1].GetPickup());
        // The spawner keeps the prefab id it will spawn.
        Assert.Equal("tall_grass", first.tileGrid[1][0].pickupSpawners[0].pickups[0].prefabId);
    }

    [Fact]
    public void MirrorSwapsXAndZOfTilesGridAndPickupRotationsAndTwiceRestores() {
        Boot();
        Chunk chunk = FirstChunk("Springboard");
        TileLogic[] tiles = chunk.tiles;
        // Positions and grid coordinates are saved for comparison after mirroring.
        Vector3[] positions = Array.ConvertAll(tiles, t => t.transform.localPosition);
        int[] xs = Array.ConvertAll(tiles, t => t.x);
        int[] zs = Array.ConvertAll(tiles, t => t.z);
        // The springboard tile is the one with a spawner, and its yaw shows how pickup rotations
        // mirror.
        TileLogic board = Array.Find(tiles, t => t.pickupSpawners.Length > 0);
        float yaw = board.pickupSpawners[0].rotation.y;

        chunk.Mirror();
        for (int i = 0; i < tiles.Length; i++) {
            // Mirroring swaps each tile's local x and z and its grid coordinates, and files the
            // tile in tileGrid under the new pair.
            Assert.Equal(new Vector3(positions[i].z, positions[i].y, positions[i].x), tiles[i].transform.localPosition);
            Assert.Equal(new[] { zs[i], xs[i] }, new[] { tiles[i].x, tiles[i].z });
            Assert.Same(tiles[i], chunk.tileGrid[tiles[i].x][tiles[i].z]);
        }
        // The yaw becomes 90 minus itself, so 0 turns into 90, and a second mirror gives back the
        // start value.
        Assert.Equal(90f - yaw, board.pickupSpawners[0].rotation.y);

        chunk.Mirror();
        for (int i = 0; i < tiles.Length; i++) {
            Assert.Equal(positions[i], tiles[i].transform.localPosition);
            Assert.Same(tiles[i], chunk.tileGrid[xs[i]][zs[i]]);
        }
        Assert.Equal(yaw, board.pickupSpawners[0].rotation.y);
    }

    [Fact]
    public void AFlagpoleStandsAtEveryTenUpToFiftyAt75AndAtEveryHundred() {
        Boot();
        Chunk chunk = FirstChunk("Ground");
        // Moving one Ground chunk through these altitudes, including -100 and back to 0, checks
        // that setting worldY shows or hides the flagpole each time.
        foreach (int worldY in new[] { 0, 5, 10, 20, 30, 40, 50, 55, 60, 70, 75, 80, 90, 100, 150, 200, 250, 300, -100, 0 }) {
            chunk.worldY = worldY;
            Assert.True(FlagpoleAltitude(worldY) == ShowsFlagpole(chunk), "worldY " + worldY);
        }
    }

    [Fact]
    public void TheOffscreenTextShowsTheAltitudeToTheNearestTenWith65To85As75() {
        Boot();
        Goat goat = TestGame.goat;
        // Each pair is a goat altitude and its expected text: the nearest ten, except that 65 to
        // 85 all read 75, so 14 reads 10 and 86 reads 90.
        foreach (int[] step in new[] { new[] { 14, 10 }, new[] { 16, 20 }, new[] { 64, 60 }, new[] { 65, 75 }, new[] { 85, 75 }, new[] { 86, 90 }, new[] { 123, 120 } }) {
            // At x and z 0 only the altitude changes, and one frame lets the text update.
            goat.MoveTo(0, step[0], 0);
            TestGame.Frames(1);
            Assert.True(step[1].ToString() == AltitudeText(), "altitude " + step[0] + ": " + AltitudeText());
        }
    }

    /// <summary>
    /// The altitude, clamped to [scaleMin, scaleMax], samples the curve at its share of the range;
    /// a disabled curve or a range too narrow gives 0; Init widens an unset range to 0..1000.
    /// </summary>
    [Theory]
    [InlineData(true, 0, 100, 50, 0.5f)]
    [InlineData(true, 0, 100, -10, 0f)]
    [InlineData(true, 0, 100, 250, 1f)]
    [InlineData(true, 100, 200, 150, 0.5f)]
    [InlineData(false, 0, 100, 50, 0f)]
    [InlineData(true, 10, 11, 10, 0f)]
    [InlineData(true, 0, 0, 500, 0.5f)]
    public void TheDifficultyCurveGivesTheIncidenceAtAnAltitude(bool enabled, int scaleMin, int scaleMax, int altitude, float incidence) {
        // On this linear 0-to-1 curve, range 100 to 200 at altitude 150 gives 0.5, -10 and 250
        // clamp to 0 and 1, range 10 to 11 gives 0, and range 0 to 0 widens to 0..1000, so 500
        // gives 0.5.
        ChunkDifficulty.DifficultyData data = new ChunkDifficulty.DifficultyData();
        data.id = "test";
        data.enabled = enabled;
        data.altitudeDistribution = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
        data.scaleMin = scaleMin;
        data.scaleMax = scaleMax;
        data.Init();
        // The values are compared to four decimal places.
        Assert.Equal(incidence, data.ComputeIncidenceForAltitude(altitude), 4);
    }

    /// <summary>
    /// Level starts at chunk (0, 0) with the start chunk, then weights the others by their curve at
    /// the chunk's altitude (only easy and medium low down, hard ones high up), takes them from
    /// pools and mirrors some of the mirrorable ones.
    /// </summary>
    [Fact]
    public void ChunksComeFromPoolsWeightedByTheirCurvesAtTheirAltitudeAndSometimesMirrored() {
        Boot();
        // low tallies the chunks above altitude 0 right after each reset; high tallies the chunks
        // near altitude 90 after the goat is moved there.
        Dictionary<string, int> low = new Dictionary<string, int>(), high = new Dictionary<string, int>();
        int mirrored = 0, straight = 0, instances = 0;
        for (int run = 0; run < 20; run++) {
            // Each of the 20 runs rebuilds the level from the random state the previous run left.
            TestGame.game.Reset(false);
            TestGame.Frames(2);
            foreach (Chunk chunk in Chunks(false)) {
                // The start prefab appears at chunk (0, 0) and nowhere else.
                Assert.True((chunk.worldX == 0 && chunk.worldZ == 0) == (chunk.prefabRef.name == "Start"), chunk.name);
                if (chunk.worldY > 0) {
                    low[chunk.prefabRef.name] = (low.ContainsKey(chunk.prefabRef.name) ? low[chunk.prefabRef.name] : 0) + 1;
                }
            }
            // Far up the mountain the level follows the goat one chunk a frame.
            TestGame.goat.MoveTo(45, 90, 45);
            // Thirty frames are enough for the grid around the goat's new position to finish
            // filling.
            TestGame.Frames(30);
            foreach (Chunk chunk in Chunks(false)) {
                // Chunk bases near the goat lie between 80 and 100.
                Assert.InRange(chunk.worldY, 80, 100);
                high[chunk.prefabRef.name] = (high.ContainsKey(chunk.prefabRef.name) ? high[chunk.prefabRef.name] : 0) + 1;
                // Authored row by row, the second tile starts at (1, 0); mirrored it is at (0, 1).
                bool isMirrored = chunk.tiles[1].x == 0;
                // Only prefabs marked canBeMirrored may come out mirrored, and the mirrored and
                // straight counts are kept for them alone.
                Assert.True(chunk.canBeMirrored || !isMirrored, chunk.name);
                if (chunk.canBeMirrored) {
                    mirrored += isMirrored ? 1 : 0;
                    straight += isMirrored ? 0 : 1;
                }
            }
            // Records the most instances alive at one time, placed and parked together.
            instances = Math.Max(instances, Chunks(false).Count + Chunks(true).Count);
        }

        Func<Dictionary<string, int>, string[], int> count = (tally, names) => {
            int n = 0;
            foreach (string name in names) {
                n += tally.ContainsKey(name) ? tally[name] : 0;
            }
            return n;
        };
        string[] easy = { "Ground", "Pickups", "Springboard" }, hard = { "Water", "Storm" };
        Assert.Equal(0, count(low, hard));
        // There are 60 low chunks in all, three a run besides the start over 20 runs, and more
        // than 70% of them must be easy.
        Assert.True(count(low, easy) > 0.7f * 60, "easy low " + count(low, easy));
        Assert.True(high.ContainsKey("Water") && high.ContainsKey("Storm") && high.ContainsKey("Crumbling"));
        // High up there are 180 chunks, nine a run; more than a quarter must be hard and fewer
        // than 35% easy.
        Assert.True(count(high, hard) > 0.25f * 180 && count(high, easy) < 0.35f * 180, "hard " + count(high, hard) + " easy " + count(high, easy));
        Assert.True(mirrored > 10 && straight > 10, mirrored + " mirrored, " + straight + " not");
        // Hundreds of chunks were placed; pooled, no prefab needs more instances than a 3 x 3 grid.
        Assert.InRange(instances, 16, 8 * 9);
    }

    [Fact]
    public void ATilesetTakesWhatItLacksFromDefaultAndItsTilesReplaceTheChunks() {
        Boot();
        TilesetCatalog catalog = TilesetCatalog.singleton;
        // Setting the id changes nothing until ApplyTileset runs.
        catalog.activeTilesetId = "night";
        Assert.Equal("Tilesets/Default/Music", catalog.GetPrefabPathForId("music"));
        catalog.ApplyTileset();
        // The night tileset supplies its own music, falls back to Default for the camera, and
        // leaves the shared tile path unchanged.
        Assert.Equal("Tilesets/Night/Music", catalog.GetPrefabPathForId("music"));
        Assert.Equal("Tilesets/Default/Camera", catalog.GetPrefabPathForId("camera"));
        Assert.Equal("Tiles/Storm", catalog.GetPrefabPathForId("storm"));

        catalog.activeTilesetId = "unknown";
        // An unknown id falls back to Default entirely.
        catalog.ApplyTileset();
        Assert.Equal("Tilesets/Default/Music", catalog.GetPrefabPathForId("music"));
        Assert.NotNull(catalog.Instantiate("flagpole").GetComponent<Flagpole>());

        catalog.activeTilesetId = "blocktoy";
        catalog.ApplyTileset();
        Assert.Equal("Tilesets/Default/Music", catalog.GetPrefabPathForId("music"));
        // The level is rebuilt so chunks are set up again with the blocktoy tiles.
        TestGame.game.Reset(true);
        TestGame.Frames(2);
        TileLogic[] storm = Array.FindAll(FirstChunk("Storm").tiles, t => t.id == "storm");
        Assert.NotEmpty(storm);
        // Every storm tile in the rebuilt Storm chunk carries the blocktoy storm view.
        Assert.All(storm, t => Assert.NotNull(t.GetComponentInChildren<BlockToyStormTileView>()));
    }
}
