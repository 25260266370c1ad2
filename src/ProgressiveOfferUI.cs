using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Progressive offer: a bonus level played with the offer's goat, where grass gains shrink as
/// coins come in (GrassMeter, GroundTileLogic), then a debriefing of the coins earned. Offered
/// once ten deaths have passed since it last showed.
/// </summary>
public class ProgressiveOfferUI : MonoBehaviour {

    public enum State {
        Offer,
        BonusLevel,
        Debriefing,
        Done
    }

    public const string FLO_GOAT_ID = "flo_goat";

    public GameObject offerRoot;
    public GameObject debriefingRoot;
    public Text offerLabel;
    public Text bonusCoinsLabel;

    public event Action OnOfferPressed;

    public State currentState {
        get { return _currentState; }
    }
    private State _currentState = State.Done;
    private int _bonusCoins;

    // Static, as GrassMeter and GroundTileLogic ask without a reference to the banner.
    private static bool _bonusLevel;
    private static int _coinsAtStart;

    private const string DEATH_COUNT_KEY = "progressive_offer_death_count";
    private const int DEATHS_TO_SHOW = 10;

    public static ItemData GetFloGoat() {
        return ItemCatalog.singleton.GetItemById(FLO_GOAT_ID);
    }

    /// <summary>
    /// True from the offer being taken until the run with its goat ends.
    /// </summary>
    public static bool IsBonusLevel() {
        return _bonusLevel;
    }

    /// <summary>
    /// Coins gained since the offer was taken (golden goat doubling included).
    /// </summary>
    public static int CoinsEarned() {
        return Score.singleton.coins - _coinsAtStart;
    }

    void SetState(State newState) {
        offerRoot.SetActive(newState == State.Offer);
        debriefingRoot.SetActive(newState == State.Debriefing);

        if (newState == State.Offer) {
            offerLabel.text = string.Format("Play a bonus level\nwith {0}", GetFloGoat().name);
        }
        else if (newState == State.BonusLevel) {
            _bonusLevel = true;
            _coinsAtStart = Score.singleton.coins;
        }
        else if (newState == State.Debriefing) {
            _bonusLevel = false;
            bonusCoinsLabel.text = string.Format("Bonus level complete!\n{0} coins earned", _bonusCoins);
        }

        _currentState = newState;
    }

    public void OfferButtonPressed() {
        SetState(State.BonusLevel);

        // Let the HUD switch to the offer's goat
        if (OnOfferPressed != null) {
            OnOfferPressed();
        }
    }

    /// <summary>
    /// The debriefing waits for the next Show; Play (or back from a menu) then calls StopOffer and
    /// restores the selected goat.
    /// </summary>
    public void StopOffer() {
        _bonusLevel = false;
        _currentState = State.Done;
    }

    public void Hide() {
        gameObject.SetActive(false);
    }

    public void Show() {
        ResetDeathCount();

        gameObject.SetActive(true);

        CallToActionBanner.isShowingSomething = true;

        SetState(currentState == State.Debriefing ? State.Debriefing : State.Offer);
    }

    /// <summary>
    /// Always shows to debrief a finished bonus level.
    /// </summary>
    public bool CanShow() {
        return currentState == State.Debriefing || GetDeathCount() >= DEATHS_TO_SHOW;
    }

    /// <summary>
    /// The end of a bonus run is tracked with the coins it earned, then debriefed.
    /// </summary>
    public void PlayerDied() {
        PlayerPrefs.SetInt(DEATH_COUNT_KEY, GetDeathCount() + 1);

        if (currentState == State.BonusLevel) {
            _bonusCoins = CoinsEarned();

            Dictionary<string, object> parameters = new Dictionary<string, object> {
                { "bonus_coins", _bonusCoins }
            };
            OurTracking.SendEvent("progressive_completed", parameters);

            SetState(State.Debriefing);
        }
    }

    private int GetDeathCount() {
        return PlayerPrefs.GetInt(DEATH_COUNT_KEY, 0);
    }

    private void ResetDeathCount() {
        PlayerPrefs.SetInt(DEATH_COUNT_KEY, 0);
    }
}
