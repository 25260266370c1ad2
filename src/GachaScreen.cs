/*
 * Runs a coin-paid mystery crate screen as a small state machine, where each state decides which
 * UI groups and labels are visible. Enabling the object only raises a flag, so the next Update
 * performs setup: it refreshes the coin labels and returns to WaitingForTap. Paying deducts coins
 * and starts Animating. Once animatingStateDuration has passed, Update draws a random item and
 * either grants it (PresentingItem) or, if it is already owned, shows a try-again state, then
 * sends a tracking event. Button handlers raise the back, play and share events with the drawn
 * item.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class GachaScreen : MonoBehaviour {
  public event System.Action OnBackPressed;
  public event System.Action<ItemData> OnPlayPressed;
  public event System.Action<ItemData,bool> OnSharePressed;
  public Canvas foregroundUIRoot;
  public GameObject waitingForTapGroup;
  public GameObject presentingItemGroup;
  public Button shareButton;
  public Button payCoinsButton;
  public Button crateCentralButton;
  public Text itemNameLabel;
  public Text newLabel;
  public Text openLabel;
  public Text tryAgainLabel;
  public FlareReset flareGroup;
  public Text costLabel1;
  public Text costLabel2;
  public GachaCrateAndGoatUI crateAndGoatGroup;
  public UICoinMeter coinMeterPrefab;
  public AudioClip crateOpenSfx;
  public float animatingStateDuration = 1f;

  /// <summary>
  /// Static and shared by every instance, so HasEnoughCoins and both cost labels read the same
  /// value.
  /// </summary>
  public static int coinCostPerGacha = 100;
  
  enum State {
    WaitingForTap,
    Animating,
    PresentingItem,
    TryAgain,
    TryAgainNoCoins
  }

  State currentState;
  float stateElapsedTime;
  UICoinMeter _coinMeter;
  ItemData randomItem;
  bool alreadyOwned;
  /// <summary>
  /// Set in OnEnable and consumed in the next Update, so each time the screen is enabled it
  /// restarts from WaitingForTap with the current coin count.
  /// </summary>
  bool setupNeeded;
  
  void OnEnable() {
    setupNeeded = true;
  }

  void Setup() {
    setupNeeded = false;
    UpdateCoins();
    SetState(State.WaitingForTap);
    shareButton.gameObject.SetActive(true && FeatureFlags.SOCIAL_SHARE_ENABLED);
  }

  /// <summary>
  /// Visibility table keyed by state. For example, TryAgainNoCoins shows the item group, the item
  /// name and the try-again label, but hides the crate button. Resetting stateElapsedTime here
  /// makes the Animating timer count from the moment of payment.
  /// </summary>
  void SetState(State newState) {
    waitingForTapGroup.SetActive(newState == State.WaitingForTap || newState == State.TryAgain);
    presentingItemGroup.SetActive(newState == State.PresentingItem || newState == State.TryAgainNoCoins);
    itemNameLabel.gameObject.SetActive(
        newState == State.PresentingItem ||
        newState == State.TryAgain ||
        newState == State.TryAgainNoCoins);
    openLabel.gameObject.SetActive(newState == State.WaitingForTap);
    newLabel.gameObject.SetActive(newState == State.PresentingItem);
    tryAgainLabel.gameObject.SetActive(newState == State.TryAgain || newState == State.TryAgainNoCoins);
    crateCentralButton.gameObject.SetActive(newState == State.WaitingForTap || newState == State.PresentingItem || newState == State.TryAgain);

    if (newState == State.WaitingForTap) {
      crateAndGoatGroup.Reset();
      flareGroup.Reset();
    } else if (newState == State.Animating) {
      // Reset precedes Open so the opening animation always starts from a closed crate.
      crateAndGoatGroup.Reset();
      crateAndGoatGroup.Open();
      if (SettingsScreen.SfxEnabled) {
        AudioSource.PlayClipAtPoint(crateOpenSfx, Vector3.zero);
      }
    }

    currentState = newState;
    stateElapsedTime = 0;
  }
  
  void Update() {
    if (setupNeeded) {
      Setup();
    }

    stateElapsedTime += Time.deltaTime;

    // SetState below leaves Animating, so each paid draw is resolved exactly once.
    if (currentState == State.Animating && stateElapsedTime >= animatingStateDuration) {
      randomItem = ItemCatalog.singleton.GetItemAtRandom(false);
      crateAndGoatGroup.goat.itemData = randomItem;
      itemNameLabel.text = randomItem.name;
      alreadyOwned = false;

      // The coins were already deducted in HandlePayCoinsButtonPressed, so a duplicate draw still
      // costs coinCostPerGacha.
      if (ItemCatalog.singleton.DoesPlayerOwnItem(randomItem.id)) {
        if (HasEnoughCoins()) {
          SetState(State.TryAgain);
        } else {
          SetState(State.TryAgainNoCoins);
        }
        // Kept after the draw because HandleSocialShareButtonPressed and the tracking event read
        // it.
        alreadyOwned = true;
      } else {
        SetState(State.PresentingItem);
        ItemCatalog.singleton.SetItemAsOwned(randomItem.id, true);
        OurGameCenter.PurchasedHat();
      }
      OurTracking.SendEvent("mysterybox_purchased", new Dictionary<string,object> {
        {"itemid", randomItem.id},
        {"sku", randomItem.sku},
        {"already_owned", alreadyOwned},
        {"cost", coinCostPerGacha},
      });

      // Recomputed after each draw so the pay button reflects whether another 100-coin roll is
      // affordable.
      payCoinsButton.interactable = HasEnoughCoins();
    } else if (currentState != State.Animating && AndroidUtil.BackPressed()) {
      HandleBackButtonPressed();
    }
  }

  void UpdateCoins() {
    _coinMeter.label.text = Score.singleton.coins.ToString();
    costLabel1.text = coinCostPerGacha + " coins";
    costLabel2.text = coinCostPerGacha + " coins";
  }

  public static bool HasEnoughCoins() {
    return Score.singleton.coins >= coinCostPerGacha;
  }

  void SubtractCoins() {
    Score.singleton.RemoveCoins(coinCostPerGacha);
  }

  /// <summary>
  /// Does nothing when coins are short. Otherwise the order is deduct, refresh labels, then
  /// animate.
  /// </summary>
  public void HandlePayCoinsButtonPressed() {
    if (HasEnoughCoins()) {
      SubtractCoins();
      UpdateCoins();
      SetState(State.Animating);
      flareGroup.FadeIn();
    }
  }

  public void HandleRollAgainButtonPressed() {
    SetState(State.WaitingForTap);
  }

  public void HandleBackButtonPressed() {
    if (OnBackPressed != null) {
      OnBackPressed();
    }
    flareGroup.FadeOut();
  }

  public void HandlePlayButtonPressed() {
    if (OnPlayPressed != null) {
      OnPlayPressed(randomItem);
    }
  }

  /// <summary>
  /// When an item is presented the crate acts as Play; in every other state it acts as pay. It is
  /// hidden in TryAgainNoCoins.
  /// </summary>
  public void HandleCratePressed() {
    if (currentState == State.PresentingItem) {
      HandlePlayButtonPressed();
    } else {
      HandlePayCoinsButtonPressed();
    }
  }

  public void HandleSocialShareButtonPressed() {
    if (OnSharePressed != null) {
      OnSharePressed(randomItem, alreadyOwned);
    }
  }

  void Awake() {
    InitCoinMeter();
  }

  /// <summary>
  /// Runs in Awake, before the first Update calls UpdateCoins, which needs _coinMeter. The label is
  /// moved under foregroundUIRoot with its local layout kept, and its scale is reset to 1.
  /// </summary>
  void InitCoinMeter() {
    _coinMeter = Instantiate(coinMeterPrefab) as UICoinMeter;
    _coinMeter.label.transform.SetParent(foregroundUIRoot.transform, false);
    _coinMeter.label.transform.localScale = Vector3.one;
  }
}
