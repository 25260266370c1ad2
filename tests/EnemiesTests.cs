using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class EnemiesTests {
    static List<Enemy> Enemies() {
        List<Enemy> enemies = new List<Enemy>();
        foreach (Character character in TestGame.game.characterManager.characters) {
            if (character is Enemy) {
                enemies.Add((Enemy)character);
            }
        }
        return enemies;
    }

    /// <summary>
    /// Before the scene: only this enemy, spawned at (goat + distance, goat + offset) or the other
    /// way round, every period ticks, hopping only the ways given ("ul", "ur", "dl", "dr").
    /// </summary>
    static void Spawning(string enemy, int distance, int offset, int period, params string[] ways) {
        EnemySpawner spawner = Resources.Load<GameObject>("Gameplay").GetComponent<EnemySpawner>();
        spawner.enemyIds = new[] { enemy };
        spawner.distanceFromGoat = distance;
        spawner.randomRangeMin = offset;
        spawner.randomRangeMax = offset + 1;
        spawner.periodMin = period;
        spawner.periodMax = period + 1;
        Enemy.AI ai = Resources.Load<GameObject>(enemy == "log" ? "Enemies/Log" : "Enemies/Boulder").GetComponent<Enemy>().aiParams;
        List<string> allowed = new List<string>(ways);
        ai.moveUpLeft = allowed.Contains("ul");
        ai.moveUpRight = allowed.Contains("ur");
        ai.moveDownLeft = allowed.Contains("dl");
        ai.moveDownRight = allowed.Contains("dr");
    }

    [Fact]
    public void EnemyAppearsBesideTheGoatEveryFewSecondsOncePlayBeginsHopsAndIsRemoved() {
        Hops.Boot(null, null, true);
        TestGame.Frames(200);
        Assert.Empty(Enemies());

        Hops.Tap("ur");
        TestGame.RunUntil(() => Enemies().Count > 0, 5);
        Enemy first = Enemies()[0];
        // Five tiles off on one axis, one to five on the other, from the goat's (0, 0).
        int near = Mathf.Min(first.worldX, first.worldZ);
        Assert.Equal(5, Mathf.Max(first.worldX, first.worldZ));
        Assert.InRange(near, 1, 5);

        // The next one comes 180 to 359 ticks later; meanwhile the first hops.
        int x = first.worldX, z = first.worldZ;
        bool hopped = false;
        int ticks = 0;
        while (!Enemies().Exists(e => e != first)) {
            Host.RunFrame(Time.fixedDeltaTime);
            hopped |= first.worldX != x || first.worldZ != z;
            ticks++;
            Assert.True(ticks < 400);
        }
        Assert.InRange(ticks, 180, 359);
        Assert.True(hopped);

        // Dead ones (off the edge, stuck, sunk or smashing the goat) are removed.
        List<Enemy> seen = new List<Enemy>();
        TestGame.RunUntil(() => {
            seen.AddRange(Enemies().FindAll(e => !seen.Contains(e)));
            return seen.Exists(e => e == null);
        }, 1500);
        Enemy removed = seen.Find(e => e == null);
        Assert.Equal(Enemy.EnemyState.Dead, removed.currentEnemyState);
        Assert.DoesNotContain(removed, TestGame.game.characterManager.characters);
    }

    /// <summary>
    /// A boulder that comes down on a goat kills it outright, with no slow motion: standing, or
    /// hopping up into it from below; a goat hit mid-hop stays dead when its jump would land.
    /// </summary>
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void EnemyLandingOnAGoatKillsItOutright(bool midHop) {
        if (midHop) {
            // The first move begins play; the boulder spawns at (2, 0) and hops down onto (1, 0).
            Hops.Boot(null, () => Spawning("boulder", 2, 0, 1000, "dl"), true);
            Hops.Tap("ur");
        } else {
            // The goat's first move, into the obstacle, begins play without leaving (0, 0);
            // boulders come from (1, 1) down one way or the other.
            Hops.Boot(start => Hops.SetTile(start, 1, 0, "obstacle"), () => Spawning("boulder", 1, 1, 60, "dl", "dr"), true);
            Hops.Hop("ur");
        }
        TestGame.RunUntil(() => !TestGame.goat.IsAlive(), 1500);
        Assert.Equal(Character.State.Dying, TestGame.goat.currentState);
        TestGame.Frames(120);
        Assert.Equal(Goat.GoatState.Dead, TestGame.goat.currentGoatState);
        Assert.Equal(DeathInfo.DeathBy.Boulder, TestGame.game.deathInfo.deathBy);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(0, Score.singleton.score);
        Assert.True(TestGame.IsActive("Tombstone(Clone)"));
    }

    /// <summary>
    /// A goat on (1, 0) jumps down to (0, 0) as a log rises there from below: it is level or above
    /// at the contact, so it flails off in slow motion and the log goes with it; a super goat
    /// smashes the log and lands.
    /// </summary>
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void GoatJumpingDownIntoARisingLogFlailsInSlowMotionUnlessSuper(bool super) {
        Hops.Boot(start => {
            if (super) {
                Hops.PlacePickup(start, "Start", "tall_grass", 4, 4);
                Hops.PlacePickup(start, "Pickups", "super_goat", 1, 0);
            }
        }, () => Spawning("log", -1, -1, 100, "ul"), true);
        Goat goat = TestGame.goat;
        Hops.Hop("ur");
        Assert.Equal(super, goat.superGoat);
        TestGame.RunUntil(() => Enemies().Exists(e => e.worldX == 0 && e.worldZ == -1), 300);
        Enemy log = Enemies().Find(e => e.worldX == 0 && e.worldZ == -1);
        Hops.Tap("dl");
        TestGame.RunUntil(() => log.currentState == Character.State.Dead || !goat.IsAlive(), 300);
        Assert.Equal(Character.State.Dead, log.currentState);
        if (super) {
            Assert.True(goat.IsAlive());
            Assert.Equal(1f, Time.timeScale);
        } else {
            Assert.Equal(Goat.GoatState.Flailing, goat.currentGoatState);
            Assert.Equal(DeathInfo.DeathBy.Log, TestGame.game.deathInfo.deathBy);
            Assert.True(Time.timeScale < 1f);
        }
        TestGame.RunUntil(() => log == null, 30);
        Assert.DoesNotContain(log, TestGame.game.characterManager.characters);
        if (super) {
            TestGame.RunUntil(Hops.Settled);
            Assert.Same(Hops.Tile(0, 0), goat.currentTile);
        }
    }

    /// <summary>
    /// The first log spawns on the goat's tile as the goat hops away and can only hop up-left: into
    /// an obstacle it is stuck and dies after a few still frames, into water it sinks and dies.
    /// </summary>
    [Theory]
    [InlineData("obstacle")]
    [InlineData("water")]
    public void StuckOrSinkingEnemyDiesAndIsRemoved(string tile) {
        Hops.Boot(start => Hops.SetTile(start, 0, 1, tile), () => Spawning("log", 0, 0, 1000, "ul"), true);
        Hops.Tap("ur");
        TestGame.RunUntil(() => Enemies().Count > 0, 5);
        Enemy log = Enemies()[0];
        bool moved = false, sank = false;
        TestGame.RunUntil(() => {
            moved |= log.worldZ != 0;
            sank |= log.currentState == Character.State.Sinking;
            return log == null;
        }, 300);
        Assert.Equal(tile == "water", moved);
        Assert.Equal(tile == "water", sank);
        Assert.DoesNotContain(log, TestGame.game.characterManager.characters);
        Assert.True(TestGame.goat.IsAlive());
    }
}
