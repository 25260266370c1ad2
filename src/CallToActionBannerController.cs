using UnityEngine;

/// <summary>
/// The post-game offers. After a death at most one banner shows, the first of: a free gift ready,
/// the win prize when a crate is affordable, the free trial, the progressive offer.
/// </summary>
public class CallToActionBannerController : MonoBehaviour {

    public FreeTrialItemUI freeTrialItem;
    public ProgressiveOfferUI progressiveOffer;
    public CallToActionBanner freeGift;
    public CallToActionBanner winPrize;
    public WatchToEarnCoinSpawner coinSpawner;

    private const string WIN_PRIZE_IGNORED_KEY = "win_prize_ignored";

    /// <summary>
    /// Hides whatever shows first, so calling it again (back from the free gift) picks afresh. A
    /// win prize passed up with Play is skipped once, which gives the other offers their turn.
    /// </summary>
    public void Show() {
        Hide();

        if (FreeGiftController.IsGiftReady()) {
            freeGift.Show();
        }
        else if (GachaScreen.HasEnoughCoins() && !IsWinPrizeIgnored()) {
            winPrize.Show();
        }
        else if (freeTrialItem.CanShow()) {
            freeTrialItem.Show();
        }
        else if (progressiveOffer.CanShow()) {
            progressiveOffer.Show();
        }

        PlayerPrefs.SetInt(WIN_PRIZE_IGNORED_KEY, 0);
    }

    public void Hide() {
        freeGift.Hide();
        winPrize.Hide();
        freeTrialItem.Hide();
        progressiveOffer.Hide();

        CallToActionBanner.isShowingSomething = false;
    }

    public void PlayerDied() {
        freeTrialItem.PlayerDied();
        progressiveOffer.PlayerDied();
    }

    /// <summary>
    /// Called by the HUD before it hides the banners: Play while the win prize shows ignores it.
    /// </summary>
    public void PlayPressed() {
        if (winPrize.gameObject.activeSelf) {
            PlayerPrefs.SetInt(WIN_PRIZE_IGNORED_KEY, 1);
        }
    }

    public void RewardFlyingCoins(int amount) {
        coinSpawner.SpawnCoins(amount);
    }

    /// <summary>
    /// True from Play pressed over the win prize until the next Show; FreeTrialItemUI gives its
    /// first offer then.
    /// </summary>
    public static bool IsWinPrizeIgnored() {
        return PlayerPrefs.GetInt(WIN_PRIZE_IGNORED_KEY, 0) == 1;
    }
}
