using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Flies reward coins from here to the HUD coin meter, launched one after another; each landing
/// counts its share up on the meter. The caller has already added the coins to Score.
/// </summary>
public class WatchToEarnCoinSpawner : MonoBehaviour {

    /// <summary>
    /// Coins still flying; FreeTrialItemUI waits for zero.
    /// </summary>
    public static int coinsInFlight;

    public GameObject coinPrefab;
    public int maxCoins = 10;
    public float spawnInterval = 0.1f;
    public float flightDuration = 0.8f;

    private class FlyingCoin {
        public GameObject coin;
        public int value;
        public float elapsed;
    }

    private List<FlyingCoin> _coins = new List<FlyingCoin>();

    public void SpawnCoins(int amount) {
        int count = Mathf.Min(amount, maxCoins);
        for (int i = 0; i < count; i++) {
            FlyingCoin flyingCoin = new FlyingCoin();
            flyingCoin.coin = Instantiate(coinPrefab, transform.position, Quaternion.identity) as GameObject;
            flyingCoin.coin.transform.SetParent(transform, true);
            // Shares add up to the amount, e.g. 250 as ten coins of 25; a remainder goes to the
            // first coins.
            flyingCoin.value = amount / count + (i < amount % count ? 1 : 0);
            // A negative time holds the coin at the start until its launch.
            flyingCoin.elapsed = -i * spawnInterval;
            _coins.Add(flyingCoin);
        }
        coinsInFlight += count;
    }

    void Update() {
        Vector3 target = GameController.singleton.hud.coinMeter.label.transform.position;

        for (int i = _coins.Count - 1; i >= 0; i--) {
            FlyingCoin flyingCoin = _coins[i];
            flyingCoin.elapsed += Time.deltaTime;
            float t = Mathf.Clamp01(flyingCoin.elapsed / flightDuration);
            flyingCoin.coin.transform.position = Vector3.Lerp(transform.position, target, t);

            if (t >= 1f) {
                Land(i);
            }
        }
    }

    void Land(int index) {
        FlyingCoin flyingCoin = _coins[index];
        _coins.RemoveAt(index);
        coinsInFlight--;
        Destroy(flyingCoin.coin);

        HudCoins hudCoins = GameController.singleton.hud.coinMeter.hudCoins;
        hudCoins.SetCoins(hudCoins.coinCount + flyingCoin.value, true);
    }

    /// <summary>
    /// Hidden mid-flight (the HUD leaves the screen), the rest land at once so coinsInFlight goes
    /// back to zero.
    /// </summary>
    void OnDisable() {
        for (int i = _coins.Count - 1; i >= 0; i--) {
            Land(i);
        }
    }
}
