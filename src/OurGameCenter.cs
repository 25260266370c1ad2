using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Achievements and the leaderboard. Per-run counters (reset by BeginPlay) and saved totals unlock
/// the ids of VALRALINAchievement, each once for good; an unlock waits in a queue until it is taken
/// (NextQueuedAchievement, or DisplayAchievements after a death) and then goes to Social and to
/// tracking. Thresholds are the numbers the ids end with. Lives in an AppServices prefab.
/// </summary>
public class OurGameCenter : MonoBehaviour {
    const string LEADERBOARD_ID = "HighScore";
    const string UNLOCKED_KEY = "gc_unlocked_";
    const string TOTAL_KEY = "gc_total_";

    static readonly Dictionary<DeathInfo.DeathBy, string> deathAchievements = new Dictionary<DeathInfo.DeathBy, string> {
        { DeathInfo.DeathBy.Lightning, "DeathLightning" },
        { DeathInfo.DeathBy.Log, "DeathLog" },
        { DeathInfo.DeathBy.Boulder, "DeathBoulder" },
        { DeathInfo.DeathBy.Drowning, "DeathWater" },
        { DeathInfo.DeathBy.Starving, "DeathGrass" },
    };

    static Queue<VALRALINAchievement> _queue = new Queue<VALRALINAchievement>();
    static int _coinsAtStart;
    static int _hops;
    static int _tallGrass;
    static int _fallingTiles;
    static int _consecutiveSpringboards;
    static bool _springboardJumped;
    static HashSet<string> _lightningTiles = new HashSet<string>();

    static OurGameCenter _singleton;

    public static OurGameCenter singleton {
        get { return _singleton; }
    }

    void Awake() {
        _singleton = this;
    }

    ////////// Sign-in, leaderboard and achievement UI

    /// <summary>
    /// With promptSignIn false only a player who signed in before (OurTracking saved the alias)
    /// is signed in again.
    /// </summary>
    public static void CheckAuthentication(bool promptSignIn) {
        SignIn(promptSignIn, null);
    }

    public static void ShowLeaderboards() {
        SignIn(true, Social.ShowLeaderboardUI);
    }

    public static void ShowAchievements() {
        SignIn(true, Social.ShowAchievementsUI);
    }

    static void SignIn(bool promptSignIn, Action onSignedIn) {
        if (Social.localUser.authenticated) {
            if (onSignedIn != null) {
                onSignedIn();
            }
            return;
        }
        if (!promptSignIn && !PlayerPrefs.HasKey("GameCenterAlias")) {
            return;
        }
        Social.localUser.Authenticate((bool success) => {
            Debug.Log("OurGameCenter sign-in: " + success);
            if (success) {
                OurTracking.SetUser(Social.localUser.userName);
                if (onSignedIn != null) {
                    onSignedIn();
                }
            }
        });
    }

    ////////// Run events

    public static void BeginPlay() {
        _coinsAtStart = Score.singleton.coins;
        _hops = 0;
        _tallGrass = 0;
        _fallingTiles = 0;
        _consecutiveSpringboards = 0;
        _springboardJumped = false;
        _lightningTiles.Clear();
    }

    /// <summary>Coins gained since BeginPlay.</summary>
    public static int CoinsEarned() {
        return Score.singleton.coins - _coinsAtStart;
    }

    /// <summary>
    /// Called after the tile's pickup, so a springboard there has already called SpringboardJump
    /// and the chain of springboards goes on; any other landing ends it.
    /// </summary>
    public static void PlayerEnteredTile(TileLogic tile) {
        _hops++;
        if (!_springboardJumped) {
            _consecutiveSpringboards = 0;
        }
        _springboardJumped = false;

        if (tile is StormTileLogic) {
            _lightningTiles.Add(tile.worldX + "," + tile.worldZ);
            Check("LightningSquares", _lightningTiles.Count, 5);
        }
    }

    public static void SpringboardJump(JumpDistance distance) {
        _springboardJumped = true;
        _consecutiveSpringboards++;
        Check("SpringBoards", _consecutiveSpringboards, 6);
        Check("JumpSquaresUp", distance.vertical, 4);
        Check("JumpSquaresForward", distance.horizontal, 6);
    }

    public static void PickedUpTallGrass() {
        _tallGrass++;
        Check("GameTallGrass", _tallGrass, 10);
        Check("TotalTallGrass", AddToTotal("tallgrass", 1), 1000);
    }

    public static void PickedUpSuperGoat() {
        Check("TotalCans", AddToTotal("cans", 1), 100);
    }

    public static void TriggeredFallingTile() {
        _fallingTiles++;
        Check("FallingSquares", _fallingTiles, 10);
    }

    /// <summary>Counts the goats (hats) the player owns.</summary>
    public static void PurchasedHat() {
        Check("TotalHats", ItemCatalog.singleton.GetItemsOwnedCount(), 5);
    }

    /// <summary>The altitude reached is the run's meters and its score on the leaderboard.</summary>
    public static void PlayerDied(DeathInfo deathInfo) {
        int meters = Score.singleton.score;
        int coins = CoinsEarned();
        Check("GameMeters", meters, 10, 100, 500, 1000);
        Check("GameGold", coins, 100);
        Check("TotalMeters", AddToTotal("meters", meters), 10000);
        Check("TotalGold", AddToTotal("gold", coins), 1000);

        // At most one landing: the first hop's tile killed the goat, or it never landed.
        if (_hops <= 1) {
            Unlock("DeathFirstHop", 1);
        }
        string deathId;
        if (deathAchievements.TryGetValue(deathInfo.deathBy, out deathId)) {
            Unlock(deathId, 1);
        }

        Social.ReportScore(meters, LEADERBOARD_ID, (bool success) => {
            Debug.Log("OurGameCenter ReportScore " + meters + ": " + success);
        });
    }

    ////////// Achievements

    /// <summary>Takes the next unlocked achievement and reports it; null when none waits.</summary>
    public static VALRALINAchievement NextQueuedAchievement() {
        if (_queue.Count == 0) {
            return null;
        }
        VALRALINAchievement achievement = _queue.Dequeue();
        Social.ReportProgress(achievement.id, achievement.percent, (bool success) => {
            Debug.Log("OurGameCenter ReportProgress " + achievement.id + ": " + success);
        });
        OurTracking.SendEvent("gamecenter_achievement", new Dictionary<string, object> {
            { "identifier", achievement.id },
            { "percent", achievement.percent },
        });
        return achievement;
    }

    /// <summary>Reports every achievement unlocked since the last call.</summary>
    public void DisplayAchievements() {
        while (NextQueuedAchievement() != null) {
        }
    }

    static void Check(string idPrefix, int value, params int[] thresholds) {
        foreach (int threshold in thresholds) {
            if (value >= threshold) {
                Unlock(idPrefix + threshold, threshold);
            }
        }
    }

    static void Unlock(string id, int compareValue) {
        if (PlayerPrefs.GetInt(UNLOCKED_KEY + id) == 1) {
            return;
        }
        PlayerPrefs.SetInt(UNLOCKED_KEY + id, 1);
        PlayerPrefs.Save();

        VALRALINAchievement achievement = new VALRALINAchievement(id);
        achievement.compareValue = compareValue;
        achievement.percent = 100;
        _queue.Enqueue(achievement);
        Debug.Log("OurGameCenter unlocked " + id + ": " + achievement.name);
    }

    static int AddToTotal(string counter, int amount) {
        int total = PlayerPrefs.GetInt(TOTAL_KEY + counter) + amount;
        PlayerPrefs.SetInt(TOTAL_KEY + counter, total);
        return total;
    }
}
