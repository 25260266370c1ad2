using UnityEngine;

/// <summary>
/// The free gift's chest: drops in, then opens and, after a short delay, counts its reward up on
/// the coin total.
/// </summary>
public class FreeGiftChest : MonoBehaviour {

    public Animator chestAnimator;
    public float coinCountDelay = 0.5f;

    private HudCoins _coinsTotal;
    private int _reward;
    private float _countRemaining;

    public void Drop() {
        chestAnimator.Play("drop", 0, 0f);
    }

    /// <summary>
    /// The reward is counted as Score.AddCoins granted it, doubled with the golden goat, so the
    /// total ends on the saved balance.
    /// </summary>
    public void Open(int reward, HudCoins coinsTotal) {
        chestAnimator.Play("open", 0, 0f);

        _reward = ItemCatalog.singleton.HasGoldenGoat() ? reward * 2 : reward;
        _coinsTotal = coinsTotal;
        _countRemaining = coinCountDelay;
    }

    void Update() {
        // A total still set means the count-up is pending.
        if (_coinsTotal != null) {
            _countRemaining -= Time.deltaTime;
            if (_countRemaining <= 0) {
                _coinsTotal.SetCoins(_coinsTotal.coinCount + _reward, true);
                _coinsTotal = null;
            }
        }
    }
}
