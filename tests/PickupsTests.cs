/*
 * Boots the game through the Hops helper, lays out pickups and tiles on the start chunk, hops the
 * goat and checks score, grass meter, goat state and pool reuse. Hops.Boot takes a layout callback
 * for the start chunk and a second callback run before the scene loads, where player prefs are
 * set. GrassMeterTests then checks the meter's drain, visibility, blinking and starving on the
 * same kind of booted game.
 */
using UnityEngine;
using Xunit;

public class PickupsTests {
    [Theory]
    [InlineData(false, 1)]
    [InlineData(true, 2)]
    public void CoinAddsToTheCountDoubledWithTheGoldenGoat(bool golden, int gain) {
        // The prefs callback runs before the scene, so owning the golden goat is known when the
        // coin is collected: gain 1 without it, 2 with it.
        Hops.Boot(null, () => {
            if (golden) {
                PlayerPrefs.SetInt("owns_golden_goat", 1);
            }
        });
        TileLogic tile = Hops.Tile(0, 1);
        Assert.IsType<CoinPickup>(tile.GetPickup());
        int before = Score.singleton.coins;
        // Hopping up-left lands on Tile(0, 1) and collects its coin, leaving the tile empty.
        Hops.Hop("ul");
        Assert.Equal(before + gain, Score.singleton.coins);
        Assert.Null(tile.GetPickup());
    }

    [Fact]
    public void TallGrassRefillsTheMeterOnTopOfTheGroundsGrass() {
        Hops.Boot(start => Hops.PlacePickup(start, "Start", "tall_grass", 1, 1));
        Hops.Hop("ur");
        // Waiting until the meter is below 60 leaves room for the 9-point gain under the full 100
        // the meter starts at.
        TestGame.RunUntil(() => Hops.grass < 60f);
        Assert.IsType<GrassPickup>(Hops.Tile(1, 1).GetPickup());
        // Ground 5 and tall grass 4, less a tick's drain.
        Assert.InRange(Hops.LandingGain("ul"), 8.7f, 9f);
        Assert.Null(Hops.Tile(1, 1).GetPickup());
    }

    /// <summary>
    /// For five seconds the goat outlives the storm strikes under it and the meter it filled stays
    /// locked; then the next strike kills it.
    /// </summary>
    [Fact]
    public void SuperGoatCanGivesFiveSecondsOfInvulnerabilityOnAFullLockedMeter() {
        Hops.Boot(start => {
            Hops.PlacePickup(start, "Start", "tall_grass", 4, 4);
            Hops.PlacePickup(start, "Pickups", "super_goat", 1, 0);
            Hops.SetTile(start, 1, 1, "storm");
        });
        Goat goat = TestGame.goat;
        Hops.Hop("ur");
        float start = Time.time;
        // Picking up the super goat can sets the flag and fills the meter to 100 at once.
        Assert.True(goat.superGoat);
        Assert.Equal(100f, Hops.grass);

        Hops.Hop("ul");
        PeriodicComponent storm = Hops.Tile(1, 1).GetComponent<PeriodicComponent>();
        bool struck = false;
        // The wait ends when the flag drops, within 300 frames; struck records that a strike came
        // while it still held.
        TestGame.RunUntil(() => {
            struck |= storm.IsPerforming();
            return !goat.superGoat;
        }, 300);
        Assert.True(struck);
        // The flag lasts 5 s from the pickup, give or take 0.05 s.
        Assert.InRange(Time.time - start, 4.95f, 5.05f);
        Assert.True(goat.IsAlive());
        // Only the jump's own cost came off.
        Assert.Equal(99f, Hops.grass);

        // After the flag drops the next strike is fatal and the meter drains again, hence below
        // 99.
        TestGame.RunUntil(() => !goat.IsAlive(), 300);
        Assert.Equal(DeathInfo.DeathBy.Lightning, TestGame.game.deathInfo.deathBy);
        Assert.True(Hops.grass < 99f);
    }

    [Fact]
    public void SpringboardLaunchesTheGoatOverObstaclesToTheNextSafeTile() {
        Hops.Boot(start => {
            Hops.PlacePickup(start, "Start", "tall_grass", 4, 4);
            Hops.PlacePickup(start, "Springboard", "springboard", 1, 0);
            Hops.SetTile(start, 1, 1, "obstacle");
            Hops.SetTile(start, 1, 2, "obstacle");
        });
        Hops.Hop("ur");
        // The obstacles on (1, 1) and (1, 2) are passed over and the goat lands on (1, 3); the
        // springboard stays on its tile for another use.
        Assert.Same(Hops.Tile(1, 3), TestGame.goat.currentTile);
        Assert.Equal(4, TestGame.goat.worldY);
        Assert.True(TestGame.goat.IsAlive());
        Assert.IsType<Springboard>(Hops.Tile(1, 0).GetPickup());
    }

    [Fact]
    public void PickupComesBackWhenItsChunkIsReused() {
        Hops.Boot();
        TileLogic tile = Hops.Tile(0, 1);
        Pickup coin = tile.GetPickup();
        Hops.Hop("ul");
        // A collected coin is only deactivated, not destroyed, which lets it return.
        Assert.False(coin.gameObject.activeSelf);

        // Restart reuses the same tile object, and its coin comes back active under it and counts
        // once more.
        Hops.Restart();
        Assert.Same(tile, Hops.Tile(0, 1));
        Pickup back = tile.GetPickup();
        Assert.IsType<CoinPickup>(back);
        Assert.True(back.gameObject.activeInHierarchy);
        Assert.Same(tile.transform, back.transform.parent);
        int coins = Score.singleton.coins;
        Hops.Hop("ul");
        Assert.Equal(coins + 1, Score.singleton.coins);
    }

    /// <summary>
    /// Incidences 0.3 and 0.2 spawn a coin 30% and tall grass 20% of the reuses, nothing otherwise,
    /// each time one its pool got back: no pickup is ever made anew.
    /// </summary>
    [Fact]
    public void SpawnerRollsItsIncidencesOnEachChunkReuseFromThePools() {
        Hops.Boot();
        TileLogic tile = Hops.Tile(2, 2);
        Chunk chunk = tile.transform.parent.GetComponent<Chunk>();
        TileSpawnsPickup2 spawner = new TileSpawnsPickup2();
        spawner.pickups = new[] { Incidence("coin", 0.3f), Incidence("tall_grass", 0.2f) };
        tile.pickupSpawners = new[] { spawner };
        // The live object count is taken before the loop so the end can show that no pickup was
        // created.
        int liveObjects = Host.liveObjects.Count;

        int coins = 0, grass = 0;
        // Over 2000 reuses the expected counts are 0.3 × 2000 = 600 coins and 0.2 × 2000 = 400
        // grass; the ±60 ranges are about three standard deviations wide (√(2000 × 0.3 × 0.7) ≈
        // 20.5 and √(2000 × 0.2 × 0.8) ≈ 17.9).
        for (int i = 0; i < 2000; i++) {
            // DoRecycle must leave the tile empty before each DoReuse rolls again.
            chunk.DoRecycle();
            Assert.Null(tile.GetPickup());
            chunk.DoReuse();
            Pickup pickup = tile.GetPickup();
            if (pickup != null) {
                coins += pickup is CoinPickup ? 1 : 0;
                grass += pickup is GrassPickup ? 1 : 0;
                Assert.Same(tile.transform, pickup.transform.parent);
            }
        }
        Assert.InRange(coins, 540, 660);
        Assert.InRange(grass, 340, 460);
        Assert.Equal(liveObjects, Host.liveObjects.Count);
    }

    /// <summary>
    /// Builds one spawner entry from a pool prefab id and its chance per reuse.
    /// </summary>
    static TileSpawnsPickup2.PickupIncidence Incidence(string id, float incidence) {
        TileSpawnsPickup2.PickupIncidence pickup = new TileSpawnsPickup2.PickupIncidence();
        pickup.prefabId = id;
        pickup.incidence = incidence;
        return pickup;
    }
}

public class GrassMeterTests {
    [Fact]
    public void MeterDrainsOncePlayBeginsShowsAtHalfBlinksNearEmptyAndStarvesTheGoat() {
        Hops.Boot();
        GrassMeter meter = GrassMeter.singleton;
        GameObject view = meter.viewRoot.gameObject;
        // 60 idle frames on the waiting game leave the meter full: drain starts only with the
        // first hop.
        TestGame.Frames(60);
        Assert.Equal(100f, meter.amount);

        Hops.Hop("ul");
        float before = meter.amount;
        TestGame.Frames(30);
        // 0.1 a tick, 50 ticks a second.
        Assert.InRange(before - meter.amount, 4.9f, 5.1f);
        Assert.False(view.activeSelf);
        // The meter view stays hidden above half and appears the frame after the amount reaches
        // 50.
        TestGame.RunUntil(() => meter.amount <= 50f);
        TestGame.Frames(1);
        Assert.True(view.activeSelf);

        // A gain below half is highlighted.
        Hops.Hop("ur");
        // The highlight shows right after the landing gain and is gone within 10 frames.
        Assert.True(meter.highlight.gameObject.activeSelf);
        TestGame.Frames(10);
        Assert.False(meter.highlight.gameObject.activeSelf);

        // Below 9 the view blinks, so 30 frames see it both hidden and shown.
        TestGame.RunUntil(() => meter.amount <= 9f, 600);
        bool hidden = false, shown = false;
        for (int i = 0; i < 30; i++) {
            TestGame.Frames(1);
            hidden |= !view.activeSelf;
            shown |= view.activeSelf;
        }
        Assert.True(hidden && shown);

        TestGame.RunUntil(() => meter.amount == 0f, 600);
        float empty = Time.time;
        TestGame.RunUntil(() => TestGame.goat.currentGoatState == Goat.GoatState.Starving, 600);
        // The two seconds' grace, give or take a frame.
        Assert.InRange(Time.time - empty, 1.95f, 2.05f);
        Assert.Equal(DeathInfo.DeathBy.Starving, TestGame.game.deathInfo.deathBy);
        // After starving, the game reaches its DeadDelay state within 300 frames.
        TestGame.RunUntil(() => TestGame.game.currentState == GameController.State.DeadDelay, 300);
    }
}
