/*
 * Runs the in-game heads-up display. Awake builds the meters, popups and first-run overlay from
 * prefabs. The HUD then keeps the score, best and coin labels current and switches the two
 * HUDBottomButtons sets between the play phase and the post-death phase. Button handlers hide the
 * banners and bottom buttons before raising the matching event, so subscribers decide what happens
 * next. Score changes and offer presses arrive through subscriptions made in Start and removed in
 * OnDestroy. PlayerPrefs flags ("ftue_hud_complete", "items_button_pressed",
 * "legal_banner_dismissed") control what is shown. Pausing goes through a PauseScreen that is
 * created on first use.
 */
using System;
using UnityEngine.UI;
using UnityEngine;

public class HUD : MonoBehaviour {

    public Text scoreLabel;
    public Text highScoreLabel;

    /// <summary>
    /// Awake exchanges these two when SWAP_ITEM_AND_LEADERBOARD_BUTTONS is set. After Awake, each
    /// field names the set used in that phase, not necessarily the object assigned in the
    /// inspector.
    /// </summary>
    public HUDBottomButtons playButtons;
    public HUDBottomButtons deadButtons;
    
    public RectTransform grassMeterAnchor;
    public Button pauseButton;

    /// <summary>
    /// Only one of these survives Awake: playButton2 is destroyed when the swap flag is set, and
    /// playButton1 otherwise.
    /// </summary>
    public Button playButton1;
    public Button playButton2;

    /// <summary>
    /// UpdateLeaderboardButtons decides which of these roots are active.
    /// HandleGooglePlayButtonPressed changes them after a successful sign-in.
    /// </summary>
    public GameObject genericLeaderboardButtonRoot;

    public GameObject androidLeaderboardButtonRoot;
    public GameObject androidAchievementsButtonRoot;
    public GameObject androidGooglePlayButtonRoot;
    public Button androidGooglePlayButton;

    public GameObject itemsNotification;

    public CallToActionBannerController callToActionBanners;

    public UICoinMeter coinMeterPrefab;
    public GrassMeter grassMeterPrefab;
    public HighScorePopup highScorePopupPrefab;
    public UIAchievementPopup achievementPopupPrefab;
    public YesNoPopup exitAppPopupPrefab;
    public FtueOverlay ftueOverlayPrefab;
    public LegalBanner legalBannerPrefab;
    public PauseScreen pauseScreenPrefab;

    /// <summary>
    /// Runtime instances created from the prefabs above and exposed read-only below. _exitAppPopup
    /// stays null unless SHOW_EXIT_APP_DIALOG is set.
    /// </summary>
    private UICoinMeter _coinMeter;
    private GrassMeter _grassMeter;
    private HighScorePopup _highScorePopup;
    private UIAchievementPopup _achievementPopup;
    private YesNoPopup _exitAppPopup;

    /// <summary>
    /// ftueOverlay is non-null only while the first-run overlay is in use. It is cleared by
    /// SetFtueComplete, or in PlayerMoved once the overlay has been deactivated. legalBanner holds
    /// the banner only until HideLegalBanner closes it. _pauseScreen is created by InitPause on the
    /// first Pause or Unpause.
    /// </summary>
    private FtueOverlay ftueOverlay;
    private APopup legalBanner;
    private PauseScreen _pauseScreen;

    /// <summary>
    /// Each event is raised only after a null check, so pressing a button with no subscriber only
    /// hides UI.
    /// </summary>
    public event Action OnItemsButtonPressed;
    public event Action OnPlayPressed;
    public event Action OnSettingsPressed;
    public event Action OnLeaderboardsButtonPressed;
    public event Action OnAchievementsButtonPressed;
    public event Action OnFreeGiftPressed;
    public event Action OnGachaPressed;
	public event Action<ItemData> OnFreeTrialItemPressed;

    public UICoinMeter coinMeter {
        get {
            return _coinMeter;
        }
    }

    public GrassMeter grassMeter {
        get {
            return _grassMeter;
        }
    }

    public HighScorePopup highScorePopup {
        get {
            return _highScorePopup;
        }
    }

    public UIAchievementPopup achievementPopup {
        get {
            return _achievementPopup;
        }
    }

    public YesNoPopup exitAppPopup {
        get {
            return _exitAppPopup;
        }
    }

    /// <summary>
    /// Returns the HUD to its pre-run look. It does this by blanking or zeroing the score,
    /// re-reading coins, refreshing the leaderboard buttons and items notification, and
    /// deactivating both button sets. It also re-shows the overlay if it is still held, and hides
    /// the pause button. The bottom buttons stay hidden until ShowPlayButtons is called.
    /// </summary>
    public void Reset() {
        SetScore(0);
        UpdateCoins();
        callToActionBanners.Hide();

        UpdateLeaderboardButtons();
        UpdateItemsNotification();

        InitBottomButtons();

        if (ftueOverlay != null) {
            ftueOverlay.ShowAll();
        }

        pauseButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Re-reads the coin count each time the HUD is enabled, because it can change while the HUD is
    /// hidden.
    /// </summary>
    void OnEnable() {
        UpdateCoins();
    }

    public void ShowPlayButtons() {
        // While the first-run flag is unset, the play buttons are never shown.
        if (!IsFtue()) {
            playButtons.Show();
        }
    }

    public void HidePlayButtons() {
        // IsShowing is true only in DelayIn, In or Idle, so a set that is already leaving or
        // hidden is left as it is.
        if (playButtons.IsShowing()) {
            playButtons.Hide();
        }
    }

    public void ShowDeadButtons() {
       deadButtons.Show();
    }

    public void HideDeadButtons() {
        if (deadButtons.IsShowing()) {
            deadButtons.Hide();
        }
    }

    /// <summary>
    /// Hides the overlay hint that matches the direction moved. The separator goes only when both
    /// side hints are gone. For example, UpRight first hides the right hint and keeps the
    /// separator. A later UpLeft hides the left hint, finds IsShowingRight false, and hides the
    /// separator.
    /// </summary>
    public void PlayerMoved(Character.Direction direction) {
        if (ftueOverlay != null) {
            // An overlay deactivated elsewhere is dropped, so Reset and later moves skip it.
            if (!ftueOverlay.gameObject.activeSelf) {
                ftueOverlay = null;
            }
            else if (direction == Character.Direction.UpLeft) {
                ftueOverlay.HideLeft();

                if (!ftueOverlay.IsShowingRight()) {
                    ftueOverlay.HideSeparator();
                }
            }
            else if (direction == Character.Direction.UpRight) {
                ftueOverlay.HideRight();

                if (!ftueOverlay.IsShowingLeft()) {
                    ftueOverlay.HideSeparator();
                }
            }
            else if (direction == Character.Direction.DownLeft || direction == Character.Direction.DownRight)
            {
                ftueOverlay.HideSwipe();
            }
        }
    }

    public void BeginPlay() {
        HidePlayButtons();
        pauseButton.gameObject.SetActive(true);
    }

    public void PlayerDied() {
        // The first death ends the first-run state. From then on, zero score, best and coins are
        // shown as numbers instead of blanks.
        SetFtueComplete();
        TryToShowLegalBanner();

        callToActionBanners.PlayerDied();

        pauseButton.gameObject.SetActive(false);
        UpdateLeaderboardButtons();
        UpdateItemsNotification();
    }

    public void SetScore(int score) {
        // A zero score is blank during the first run. Otherwise a score of 12 reads "Alt 12m".
        if (score == 0 && IsFtue()) {
            scoreLabel.text = string.Empty;
        }
        else {
            scoreLabel.text = "Alt " + score + "m";
        }
    }

    public void SetHighScore(int score) {
        if (IsFtue()) {
            highScoreLabel.text = string.Empty;
        }
        else {
            highScoreLabel.text = "Best " + score + "m";
        }
    }

    public void UpdateCoins() {
        if (Score.singleton != null) {
            SetCoins(Score.singleton.coins);
        }
    }

    /// <summary>
    /// Writes the count to the meter label and passes it to hudCoins with animate false, so
    /// HudCoins jumps straight to it. When the count is zero during the first run, only the label
    /// is blanked and hudCoins keeps its old count.
    /// </summary>
    public void SetCoins(int coins) {
        if (coins == 0 && IsFtue()) {
            _coinMeter.label.text = string.Empty;
        }
        else {
            _coinMeter.label.text = coins.ToString();
            _coinMeter.hudCoins.SetCoins(coins, false);
        }
    }

    /// <summary>
    /// PlayerPrefs.GetInt returns 0 for a missing key, so a fresh install counts as first run until
    /// SetFtueComplete stores 1.
    /// </summary>
    bool IsFtue() {
        return PlayerPrefs.GetInt("ftue_hud_complete") == 0;
    }

    /// <summary>
    /// Hides the overlay and drops it, so Reset does not show it again, and saves the flag.
    /// </summary>
    public void SetFtueComplete() {
        if (ftueOverlay != null) {
            ftueOverlay.HideAll();
            ftueOverlay = null;
        }
        PlayerPrefs.SetInt("ftue_hud_complete", 1);
    }

    void Update() {
        // The Android back button toggles pause. Both Pause and Unpause do nothing unless
        // GameController is in the Playing state.
        if (AndroidUtil.BackPressed()) {
            if (IsPaused()) {
                Unpause();
            }
            else {
                Pause();
            }
        }
    }

    public void Pause() {
        if (GameController.singleton.currentState == GameController.State.Playing) {
            // A timeScale of 0 stops time-scaled motion. The pause button is hidden while the
            // pause screen covers it, and music is paused with it.
            Time.timeScale = 0.0f;

            InitPause();
            _pauseScreen.Show();
            pauseButton.gameObject.SetActive(false);

            AppStates.singleton.music.Pause();
        }
    }

    /// <summary>
    /// InitPause subscribes this method to _pauseScreen.OnUnpaused, so it can also be reached from
    /// the pause screen. If the screen still reports paused, the screen's own Unpause is used.
    /// Otherwise timeScale is restored here.
    /// </summary>
    public void Unpause() {
        if (GameController.singleton.currentState == GameController.State.Playing) {
            InitPause();

            if (_pauseScreen.IsPaused())
            {
                _pauseScreen.Unpause();
            }
            else {
                Time.timeScale = 1.0f;
            }

            pauseButton.gameObject.SetActive(true);
            AppStates.singleton.music.Resume();
        }
    }

    public bool IsPaused() {
        // Before the first pause there is no screen, so this returns false.
        return _pauseScreen != null && _pauseScreen.IsPaused();
    }

    /// <summary>
    /// On the post-death screen with idle dead buttons, only the leaderboard buttons are refreshed,
    /// so they match Social.localUser.authenticated on return. In every other case, resuming
    /// (paused false) calls Pause, which acts only during play.
    /// </summary>
    void OnApplicationPause(bool paused) {
        if (GameController.singleton.currentState == GameController.State.DeadPostGameUI && deadButtons.currentState == HUDBottomButtons.State.Idle) {
            UpdateLeaderboardButtons();
        }
        else if (!paused) {
            Pause();
        }
    }

    /// <summary>
    /// There are three layouts. With leaderboards off, everything is hidden. With Google Play
    /// buttons, signed-in users see leaderboard and achievements, and others see the sign-in
    /// button. Otherwise only the generic button shows. The sign-in button is re-enabled because
    /// HandleGooglePlayButtonPressed disables it while authenticating.
    /// </summary>
    void UpdateLeaderboardButtons() {
        if (!FeatureFlags.LEADERBOARDS_ENABLED) {
            genericLeaderboardButtonRoot.SetActive(false);
            androidLeaderboardButtonRoot.SetActive(false);
            androidAchievementsButtonRoot.SetActive(false);
            androidGooglePlayButtonRoot.SetActive(false);
        }
        else if (FeatureFlags.SHOW_GOOGLE_PLAY_BUTTONS) {
            genericLeaderboardButtonRoot.SetActive(false);

            bool hasGoogleCredentials = Social.localUser.authenticated;

            androidLeaderboardButtonRoot.SetActive(hasGoogleCredentials);
            androidAchievementsButtonRoot.SetActive(hasGoogleCredentials);
            androidGooglePlayButtonRoot.SetActive(!hasGoogleCredentials);
            androidGooglePlayButton.interactable = true;
        }
        else {
            genericLeaderboardButtonRoot.SetActive(true);

            androidLeaderboardButtonRoot.SetActive(false);
            androidAchievementsButtonRoot.SetActive(false);
            androidGooglePlayButtonRoot.SetActive(false);
        }
    }

    void UpdateItemsNotification() {
        int itemsOwned = ItemCatalog.singleton.GetItemsOwnedCount();
        int itemsButtonPressed = PlayerPrefs.GetInt("items_button_pressed", 0);

        // The badge shows only with two or more items owned and the items button never pressed.
        // For example, 3 owned with the key absent shows it. After HandleOnItemsButtonPressed
        // stores 1, it never shows again.
        if (itemsOwned >= 2 && itemsButtonPressed == 0) {
            itemsNotification.SetActive(true);
        }
        else {
            itemsNotification.SetActive(false);
        }
    }

    void HandleOnScoreChanged(Score score) {
        SetScore(score.score);
        SetHighScore(score.highScore);
    }

    /// <summary>
    /// The pressed flag is stored before the event is raised, so the next UpdateItemsNotification
    /// hides the badge.
    /// </summary>
    public void HandleOnItemsButtonPressed() {
        PlayerPrefs.SetInt("items_button_pressed", 1);
        HideLegalBanner();
        callToActionBanners.Hide();
        playButtons.Hide();
        deadButtons.Hide();

        if (OnItemsButtonPressed != null) {
            OnItemsButtonPressed();
        }
    }

    public void HandlePlayButtonPressed() {
        // The banners are told about the press before they are hidden. Exactly one event is
        // raised: if the free trial is in LastChance or the progressive offer is in Debriefing,
        // both offers are stopped and the selected item goes out through OnFreeTrialItemPressed
        // instead of OnPlayPressed.
        callToActionBanners.PlayPressed();

        HideLegalBanner();
        callToActionBanners.Hide();
        playButtons.Hide();
        deadButtons.Hide();

        if (callToActionBanners.freeTrialItem.currentState == FreeTrialItemUI.State.LastChance
            || callToActionBanners.progressiveOffer.currentState == ProgressiveOfferUI.State.Debriefing) {
            
            callToActionBanners.freeTrialItem.StopFreeTrial();
            callToActionBanners.progressiveOffer.StopOffer();
            
            if (OnFreeTrialItemPressed != null) {
                OnFreeTrialItemPressed(ItemCatalog.singleton.GetSelectedItem());
            }
        }
        else if (OnPlayPressed != null) {
            OnPlayPressed();
        }
    }

    void HandleFreeTrialItemPressed(ItemData item) {
        callToActionBanners.Hide();
        playButtons.Hide();
        deadButtons.Hide();

        if (OnFreeTrialItemPressed != null) {
            OnFreeTrialItemPressed(item);
        }
    }

    /// <summary>
    /// Reuses OnFreeTrialItemPressed, always passing the item returned by
    /// ProgressiveOfferUI.GetFloGoat.
    /// </summary>
    void HandleProgressiveOfferPressed() {
        callToActionBanners.Hide();
        playButtons.Hide();
        deadButtons.Hide();

        ItemData goat = ProgressiveOfferUI.GetFloGoat();

        if (OnFreeTrialItemPressed != null) {
            OnFreeTrialItemPressed(goat);
        }
    }

    public void HandleSettingsButtonPressed() {
        HideLegalBanner();

        callToActionBanners.Hide();
        playButtons.Hide();
        deadButtons.Hide();

        if (OnSettingsPressed != null) {
            OnSettingsPressed();
        }
    }

    /// <summary>
    /// Unlike the items, settings and gacha handlers, this handler and the achievements and
    /// free-gift handlers leave the banners and bottom buttons in place.
    /// </summary>
    public void HandleLeaderboardsButtonPressed() {
        HideLegalBanner();

        if (OnLeaderboardsButtonPressed != null) {
            OnLeaderboardsButtonPressed();
        }
    }

    public void HandleGooglePlayButtonPressed() {
        HideLegalBanner();
        // The button stays non-interactable until the Authenticate callback runs, so repeated taps
        // don't start overlapping sign-ins. On failure it is only re-enabled. On success the user
        // name goes to tracking and the sign-in button is swapped for leaderboard and
        // achievements.
        androidGooglePlayButton.interactable = false;

        Social.localUser.Authenticate((bool success) => {
            Debug.Log("Social Authenticate returned (1): " + success);
            androidGooglePlayButton.interactable = true;

            if (success) {
                OurTracking.SetUser(Social.localUser.userName);
                androidLeaderboardButtonRoot.SetActive(true);
                androidAchievementsButtonRoot.SetActive(true);
                androidGooglePlayButtonRoot.SetActive(false);
            }
        });
    }

    public void HandleAndroidAchievementsButtonPressed() {
        HideLegalBanner();

        if (OnAchievementsButtonPressed != null) {
            OnAchievementsButtonPressed();
        }
    }

    void HandleFreeGiftButtonPressed() {
        HideLegalBanner();

        if (OnFreeGiftPressed != null) {
            OnFreeGiftPressed();
        }
    }

    void HandleGachaButtonPressed() {
        HideLegalBanner();
        callToActionBanners.Hide();
        playButtons.Hide();
        deadButtons.Hide();

        if (OnGachaPressed != null) {
            OnGachaPressed();
        }
    }

    /// <summary>
    /// Copies the current score and best into the labels once, then subscribes for changes. This
    /// needs Score.singleton to exist by Start.
    /// </summary>
    void Start() {
        HandleOnScoreChanged(Score.singleton);

        callToActionBanners.freeGift.OnButtonPressed += HandleFreeGiftButtonPressed;
        callToActionBanners.winPrize.OnButtonPressed += HandleGachaButtonPressed;

		callToActionBanners.freeTrialItem.OnOfferItemPressed += HandleFreeTrialItemPressed;
        callToActionBanners.progressiveOffer.OnOfferPressed += HandleProgressiveOfferPressed;

        Score.singleton.OnScoreChanged += HandleOnScoreChanged;
    }

    /// <summary>
    /// Each unsubscription is guarded, since the banners, Score or pause screen may already be gone
    /// when the HUD is destroyed.
    /// </summary>
    void OnDestroy() {
        if (callToActionBanners != null) {
            callToActionBanners.freeGift.OnButtonPressed -= HandleFreeGiftButtonPressed;
            callToActionBanners.winPrize.OnButtonPressed -= HandleGachaButtonPressed;

			callToActionBanners.freeTrialItem.OnOfferItemPressed -= HandleFreeTrialItemPressed;
            callToActionBanners.progressiveOffer.OnOfferPressed -= HandleProgressiveOfferPressed;
        }

        if (Score.singleton != null) {
            Score.singleton.OnScoreChanged -= HandleOnScoreChanged;
        }

        if (_pauseScreen != null) {
            _pauseScreen.OnUnpaused -= Unpause;
        }
    }

    /// <summary>
    /// InitCoinMeter must run before SetCoins(0), which writes to _coinMeter.label. With the swap
    /// flag set, playButton2 is removed and the two button sets trade roles; otherwise playButton1
    /// is removed.
    /// </summary>
    void Awake() {
        InitCoinMeter();
        InitGrassMeter();
        InitHighScorePopup();
        InitExitAppPopup();
        InitBottomButtons();
        InitFtueOverlay();

        SetHighScore(0);
        SetCoins(0);

        if (FeatureFlags.SWAP_ITEM_AND_LEADERBOARD_BUTTONS) {
            Destroy(playButton2.gameObject);

            HUDBottomButtons temp = playButtons;
            playButtons = deadButtons;
            deadButtons = temp;
        } else {
            Destroy(playButton1.gameObject);
        }
    }

    void InitCoinMeter() {
        _coinMeter = Instantiate(coinMeterPrefab) as UICoinMeter;
        // Only the meter's label is moved under the HUD. Passing false keeps its local layout
        // instead of its world position, and its scale is reset to one.
        _coinMeter.label.transform.SetParent(this.transform, false);
        _coinMeter.label.transform.localScale = Vector3.one;
    }

    void InitGrassMeter() {
        _grassMeter = Instantiate(grassMeterPrefab) as GrassMeter;
        _grassMeter.transform.SetParent(this.transform);

        // copy rect transform parameters from the grassMeterAnchor
        RectTransform rectTransform = _grassMeter.GetComponent<RectTransform>();
        rectTransform.anchoredPosition = grassMeterAnchor.anchoredPosition;
        // Scales the meter to the anchor's width while keeping the prefab's aspect ratio. For
        // example, a 200×50 prefab with a 100-wide anchor gives height 50×100/200 = 25 and size
        // 100×25. The prefab width must be non-zero.
        Vector2 size = rectTransform.sizeDelta;
        size.y = size.y * grassMeterAnchor.sizeDelta.x / size.x;
        size.x = grassMeterAnchor.sizeDelta.x;
        rectTransform.sizeDelta = size;
        rectTransform.localScale = Vector3.one;
    }

    void InitHighScorePopup() {
        _highScorePopup = Instantiate(highScorePopupPrefab) as HighScorePopup;
        // Each popup is put straight into APopup.State.Done after it is instantiated.
        _highScorePopup.SetState(APopup.State.Done);
    }

    void InitAchievementPopup() {
        _achievementPopup = Instantiate(achievementPopupPrefab) as UIAchievementPopup;
        _achievementPopup.SetState(APopup.State.Done);
    }

    void InitExitAppPopup() {
        if (FeatureFlags.SHOW_EXIT_APP_DIALOG) {
            _exitAppPopup = Instantiate(exitAppPopupPrefab) as YesNoPopup;
            _exitAppPopup.SetState(APopup.State.Done);
        }
    }

    void InitBottomButtons() {
        playButtons.SetButtonsEnabled(false);
        deadButtons.SetButtonsEnabled(false);
    }

    void InitFtueOverlay() {
        if (IsFtue()) {
            // Created only during the first run, and parented under GameController's transform
            // rather than the HUD.
            ftueOverlay = Instantiate(ftueOverlayPrefab) as FtueOverlay;
            ftueOverlay.transform.SetParent(GameController.singleton.transform);
        }
    }

    void TryToShowLegalBanner() {
        // At most one banner exists at a time. None is made once "legal_banner_dismissed" is 1,
        // which both closing and hiding set.
        if (legalBanner == null && PlayerPrefs.GetInt("legal_banner_dismissed") != 1) {
            legalBanner = Instantiate(legalBannerPrefab) as APopup;
            legalBanner.transform.SetParent(GameController.singleton.transform);
            legalBanner.Show();
            legalBanner.OnClosed += HandleLegalBannerClosed;
        }
    }

    void HandleLegalBannerClosed(APopup popup) {
        // The handler removes itself, so a closed banner's later OnClosed calls don't reach the
        // HUD.
        popup.OnClosed -= HandleLegalBannerClosed;
        PlayerPrefs.SetInt("legal_banner_dismissed", 1);
    }

    void HideLegalBanner() {
        // Hiding counts as dismissal: after any handler hides the banner, it is never shown again.
        if (legalBanner != null) {
            legalBanner.Close();
            legalBanner = null;
            PlayerPrefs.SetInt("legal_banner_dismissed", 1);
        }
    }

    void InitPause() {
        // Creating the screen only when the field is null means Unpause is subscribed once;
        // OnDestroy removes it.
        if (_pauseScreen == null) {
            _pauseScreen = Instantiate(pauseScreenPrefab) as PauseScreen;
            _pauseScreen.OnUnpaused += Unpause;
        }
    }
}
