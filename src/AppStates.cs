/*
 * Runs the app's whole lifecycle as one state machine on a single object: start-up loading steps,
 * a version check, tileset and item loading, gameplay, and the menu screens. SetState first tears
 * down the outgoing state by hiding its screen and removing its event handlers, then instantiates
 * or activates what the incoming state needs. Update moves through the loading states on its own,
 * one per frame, and polls for the conditions that end waiting states. Screen and HUD handlers
 * start a transition animation and change state from its completion callback. Screens are
 * instantiated once from Resources and cached by path, so entering a state again reuses the same
 * object.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class AppStates : MonoBehaviour {
    
    private static AppStates _singleton;

    /// <summary>
    /// The order of the members from LoadTransitions to LoadGameplay matters, because Update
    /// advances through them with _currentState + 1. Inserting or reordering a member changes the
    /// start-up sequence; as listed, LoadDRAVALINComponent runs before LoadDRAVALIN.
    /// </summary>
    public enum State {
        None,
        LoadTransitions,
        ShowLoadingScreen,
        LoadCrittercism,
        LoadDRAVALINComponent,
        LoadDRAVALIN,
        LoadTracking,
        LoadAdditionalServices,
        LoadItemsAndTiles,
        LoadRangeFlagCamera,
        LoadGoat,
        LoadGameplay,
        CheckingForUpdate,
        RequiresUpdate,
        LoadingTileset,
        SwitchingItem,
        Gameplay,
        ItemSelection,
        Settings,
        AdvancedSettings,
        Legal,
        Gacha,
        FreeGift,
    }

    private State _currentState;
    private State _previousState;
    /// <summary>
    /// _stateElapsedTime and stateFrameCount are reset to zero by every SetState call and grow in
    /// Update, so they measure the time and the frames since the current state was entered.
    /// </summary>
    private float _stateElapsedTime;
    private int stateFrameCount = 0;

    private MusicController _music;
    private TransitionAnimatorController _fadeTransition;
    private TransitionAnimatorController _gameTransition;

    /// <summary>
    /// SetState needs this to still point at the outgoing state's screen while it removes that
    /// screen's handlers, so the field is reassigned only after the teardown.
    /// </summary>
    private GameObject currentScreen;
    private Goat _goat;
    /// <summary>
    /// Instantiated objects keyed by Resources path, created on first use by
    /// GetCachedObjectFromPath; the gameplay object is cached here alongside the screens.
    /// </summary>
    private Dictionary<string, GameObject> screensDict;

    private string fadeTransitionPrefab = "UI/GameTransition_Simple";
    private string gameTransitionPrefab = "UI/GameTransition";
    private string crittercismServicePrefab = "AppServices/Crittercism";
    private string dravalinServicePrefab = "AppServices/DRAVALIN";
    private string dravalinComponentServicePrefab = "AppServices/DRAVALINComponent";
    private string trackingServicePrefab = "AppServices/Tracking";
    private string additionalServicesPrefab = "AppServices/AdditionalServices";
    private string itemsAndTilesPrefab = "Other/ItemsAndTiles";
    private string rangeFlagPrefab = "Other/RangeFlagCamera";
    private string goatPrefab = "Goat/Goat";
    private string loadingTilesetScreenPrefab = "UI/LoadingTilesetScreen";	
    private string gameControllerPrefab = "Gameplay";
    private string itemSelectionScreenPrefab = "UI/ItemSelectionScreen2";
    private string settingsScreenPrefab = "UI/SettingsScreen";
    private string advancedSettingsScreenPrefab = "UI/AdvancedSettingsScreen";
    private string legalScreenPrefab = "UI/LegalScreen";
    private string loginScreenPrefab = "UI/LoginScreen";
    private string gachaScreenPrefab = "UI/GachaScreen";
    private string freeGiftScreenPrefab = "UI/FreeGiftScreen";
    private string requiresUpdateScreenPrefab = "UI/RequiresUpdateScreen";

    private Dictionary<MonoBehaviour, GameObject> screens = new Dictionary<MonoBehaviour, GameObject>();

    /// <summary>
    /// Forces the first ActivateItem call to apply the tileset and reset terrain, even when the
    /// item's tileset id already matches the active one.
    /// </summary>
    private bool firstTimeActivatingItem = true;
    
    public AppStates() {
        
    }

    public State currentState
    {
        get { return _currentState; }
    }
    
    public float stateElapsedTime
    {
        get { return _stateElapsedTime; }
    }

    public MusicController music
    {
        get { return _music; }
    }

    public TransitionAnimatorController fadeTransition
    {
        get { return _fadeTransition; }
    }

    public TransitionAnimatorController gameTransition
    {
        get { return _gameTransition; }
    }

    private void Start()
    {
        // Entering LoadTransitions starts the start-up chain, which Update then walks through
        // without any other calls.
        SetState (State.LoadTransitions);
    }

    /// <summary>
    /// The switch happens synchronously: old-state teardown, new-state setup, then the timers are
    /// reset. SetState is also called from Update and from transition callbacks, so work that has
    /// to wait, such as item activation or a fade-out, is done later in Update rather than here.
    /// </summary>
    public void SetState(State newState) {
        Debug.Log ("SetState: " + newState);

        // the offscreen flag indicator is only shown during gameplay
        if (flagpoleOffscreenText != null) {
            flagpoleOffscreenText.gameObject.SetActive (newState == State.Gameplay);
        }

        // Hiding first means only the new state's screen is visible; states that assign no screen
        // leave the previous one hidden (LoadingTileset and SwitchingItem drop the reference).
        if (currentScreen != null) {
            currentScreen.SetActive (false);
        }

        // Handlers are removed each time a screen's state is left and added each time it is
        // entered. Because cached screens are reused, skipping the removal would make a button
        // fire its handler once for every earlier visit.
        if (currentState == State.Gameplay) {
            UnregisterHudCallbacks();
        } else if (currentState == State.ItemSelection) {
            ItemSelectionScreen2 s = currentScreen.GetComponent<ItemSelectionScreen2> ();
            s.OnBack -= HandleOnItemScreenBacked;
            s.OnPlay -= HandleOnItemScreenPlayExit;
        } else if (currentState == State.Settings) {
            SettingsScreen s = currentScreen.GetComponent<SettingsScreen> ();
            s.OnBack -= HandleOnSettingsScreenBacked;
        } else if (currentState == State.AdvancedSettings) {
            AdvancedSettingsScreen s = currentScreen.GetComponent<AdvancedSettingsScreen> ();
            s.OnBack -= HandleOnAdvancedSettingsScreenBacked;
        } else if (currentState == State.Legal) {
            LegalScreen s = currentScreen.GetComponent<LegalScreen> ();
            s.OnBack -= HandleOnLegalScreenBacked;
        } else if (currentState == State.Gacha) {
            GachaScreen s = currentScreen.GetComponent<GachaScreen> ();
            s.OnBackPressed -= HandleOnGachaScreenBacked;
            s.OnPlayPressed -= HandleOnGachaScreenPlayExit;
            s.OnSharePressed -= HandleOnGachaScreenShare;
        } else if (currentState == State.FreeGift) {
            FreeGiftScreen s = currentScreen.GetComponent<FreeGiftScreen> ();
            s.OnBackPressed -= HandleOnFreeGiftScreenBacked;
            s.OnPlayPressed -= HandleOnFreeGiftScreenPlayExit;
        }

        if (newState == State.LoadTransitions) {
            SettingsScreen.InitSoundEffectSettings ();

            // if we are doing the overall loading (LoadTransitions) then use the game transition
            GameObject go = Instantiate(Resources.Load(gameTransitionPrefab, typeof(GameObject))) as GameObject;
            // The full-screen game transition is kept in _gameTransition. Handlers call
            // TransitionIn on it before going to gameplay or changing items, and Update fades it
            // out on the first frame of Gameplay.
            _gameTransition = go.GetComponent<TransitionAnimatorController>();
            _gameTransition.TransitionDirectlyToIdle();
        } else if (newState == State.ShowLoadingScreen) {
            // likewise, if we are loading after they select an item, we want the little fade (switchItem)
            GameObject go = Instantiate(Resources.Load(fadeTransitionPrefab, typeof(GameObject))) as GameObject;
            // The fade transition serves the HUD-opened menus; Update fades it out on the first
            // frame of ItemSelection, Gacha, FreeGift or Settings.
            _fadeTransition = go.GetComponent<TransitionAnimatorController>();
        } else if (newState == State.LoadCrittercism) {
            Instantiate(Resources.Load(crittercismServicePrefab, typeof(GameObject)));

            InitQualitySettings ();

            // The network version check starts here, well ahead of CheckingForUpdate. Its result
            // arrives through VersionCheckComplete and is read only once the state reaches
            // CheckingForUpdate.
            OurVersionChecker.singleton.CheckVersionAgainstNetwork();
        } else if (newState == State.LoadDRAVALIN) {
            Instantiate(Resources.Load(dravalinServicePrefab, typeof(GameObject)));
        } else if (newState == State.LoadDRAVALINComponent) {
            Instantiate(Resources.Load(dravalinComponentServicePrefab, typeof(GameObject)));
        } else if (newState == State.LoadTracking) {
            Instantiate(Resources.Load(trackingServicePrefab, typeof(GameObject)));
        } else if (newState == State.LoadAdditionalServices) {
            Instantiate(Resources.Load(additionalServicesPrefab, typeof(GameObject)));
        } else if (newState == State.LoadItemsAndTiles) {
            Instantiate(Resources.Load(itemsAndTilesPrefab, typeof(GameObject)));
        } else if (newState == State.LoadRangeFlagCamera) {
            GameObject flagpoleOffscreen = Instantiate(Resources.Load(rangeFlagPrefab, typeof(GameObject))) as GameObject;
            // Kept so that every later SetState can show the offscreen text only during Gameplay.
            // It is null in the states before this one, which is why the top of SetState checks
            // it.
            flagpoleOffscreenText = flagpoleOffscreen.GetComponent<FlagpoleOffscreenText>();
        } else if (newState == State.LoadGoat) {
            GameObject go = Instantiate(Resources.Load(goatPrefab, typeof(GameObject))) as GameObject;
            // Update leaves LoadGoat only once _goat is non-null, that is, once the prefab has
            // yielded a Goat component.
            _goat = go.GetComponent<Goat>();
        } else if (newState == State.LoadGameplay) {
            // The gameplay object is instantiated and cached here but made inactive. It becomes
            // visible when Gameplay picks the same cached object as currentScreen.
            GameObject go = GetCachedObjectFromPath(gameControllerPrefab);
            GameController gc = go.GetComponent<GameController>();
            gc.SetGoat(_goat);
            gc.gameObject.SetActive(false);
        } else if (newState == State.CheckingForUpdate) {
            OurGameCenter.CheckAuthentication(false);
        } else if (newState == State.RequiresUpdate) {
            // Update's first-frame fade-out does not cover RequiresUpdate, so the game transition
            // is faded out here to reveal the update screen.
            _gameTransition.TransitionOut(null);

            currentScreen = GetCachedObjectFromPath(requiresUpdateScreenPrefab);

            OurTracking.SendEvent("requiresupdate");
        } else if (newState == State.LoadingTileset || newState == State.SwitchingItem) {
            // These waiting states show no screen; Update finishes their work and then moves to
            // Gameplay.
            currentScreen = null;
        } else if (newState == State.Gameplay) {
            // This needs _music to exist. ReloadMusic creates it in the LoadingTileset branch of
            // Update before the first switch to Gameplay.
            music.UpdateMusicState();

            currentScreen = GetCachedObjectFromPath(gameControllerPrefab);

            // HUD buttons are wired only while in Gameplay; the matching UnregisterHudCallbacks
            // runs when Gameplay is left.
            RegisterHudCallbacks();

            OurTracking.SetLoadingDoneTimeToNow();
            OurTracking.LoadingFinished();
        } else if (newState == State.ItemSelection) {
            music.StopMusic();

            currentScreen = GetCachedObjectFromPath(itemSelectionScreenPrefab);

            ItemSelectionScreen2 s = currentScreen.GetComponent<ItemSelectionScreen2> ();
            s.OnBack += HandleOnItemScreenBacked;
            s.OnPlay += HandleOnItemScreenPlayExit;

            OurTracking.SendEvent("itemselection");
        } else if (newState == State.Settings) {
            currentScreen = GetCachedObjectFromPath(settingsScreenPrefab);
            SettingsScreen s = currentScreen.GetComponent<SettingsScreen> ();
            s.OnBack += HandleOnSettingsScreenBacked;

            OurTracking.SendEvent("settings");
        } else if (newState == State.AdvancedSettings) {
            currentScreen = GetCachedObjectFromPath(advancedSettingsScreenPrefab);
            AdvancedSettingsScreen s = currentScreen.GetComponent<AdvancedSettingsScreen> ();
            s.OnBack += HandleOnAdvancedSettingsScreenBacked;
        } else if (newState == State.Legal) {
            currentScreen = GetCachedObjectFromPath(legalScreenPrefab);
            LegalScreen s = currentScreen.GetComponent<LegalScreen> ();
            s.OnBack += HandleOnLegalScreenBacked;

            OurTracking.SendEvent("legal");
        } else if (newState == State.Gacha) {
            currentScreen = GetCachedObjectFromPath(gachaScreenPrefab);
            GachaScreen s = currentScreen.GetComponent<GachaScreen> ();
            s.OnBackPressed += HandleOnGachaScreenBacked;
            s.OnPlayPressed += HandleOnGachaScreenPlayExit;
            s.OnSharePressed += HandleOnGachaScreenShare;
        } else if (newState == State.FreeGift) {
            currentScreen = GetCachedObjectFromPath(freeGiftScreenPrefab);
            FreeGiftScreen s = currentScreen.GetComponent<FreeGiftScreen> ();
            s.OnBackPressed += HandleOnFreeGiftScreenBacked;
            s.OnPlayPressed += HandleOnFreeGiftScreenPlayExit;
            // Reset is called on every entry because the same cached screen instance is reused
            // across visits.
            s.Reset ();

            OurTracking.SendEvent("freegift");
        }

        if (currentScreen != null) {
            currentScreen.SetActive (true);
        }

        // The state and counters are updated last, so the teardown code above still sees the
        // outgoing state in currentState.
        _currentState = newState;
        _stateElapsedTime = 0f;

        stateFrameCount = 0;
    }
    
    /// <summary>
    /// Parses a state name ignoring case, so "gameplay" gives State.Gameplay. A name that resolves
    /// to None is logged as an error instead of being applied.
    /// </summary>
    public void SetState(string newStateStr) {
        State newState = (State)Enum.Parse(typeof(State), newStateStr, true);
        if (newState != State.None) {
            SetState(newState);
        } else {
            Debug.LogError("Tried to change from state " + currentState + " to state " + newStateStr + ", however " + newStateStr + " does not resolve to a valid state.");
        }
    }

    private FlagpoleOffscreenText flagpoleOffscreenText;

    /// <summary>
    /// Per-frame driver: it counts time and frames in the current state, fades out the transition
    /// on a state's first frame, and leaves loading and waiting states once their condition holds.
    /// </summary>
    private void Update() {

        _stateElapsedTime += Time.deltaTime;

        stateFrameCount++;

        // do stuff on first frame of new state...
        if (stateFrameCount == 1) {
            // stateFrameCount is 1 on the first Update after SetState, so each fade-out runs once
            // per state entry. AdvancedSettings and Legal are not listed, so they get no fade-out.
            if (_currentState == State.ItemSelection || _currentState == State.Gacha || _currentState == State.FreeGift || _currentState == State.Settings) {
                _fadeTransition.TransitionOut(null);
            } else if (_currentState == State.Gameplay) {
                _gameTransition.TransitionOut(null);
            }
        }
        
        // these states have sort-of transition states between them... we use the state transition to start off the next
        if (_currentState == State.LoadTransitions ||
            (_currentState == State.ShowLoadingScreen && stateFrameCount >= 5) ||
            _currentState == State.LoadCrittercism ||
            _currentState == State.LoadTracking ||
            _currentState == State.LoadDRAVALIN ||
            _currentState == State.LoadDRAVALINComponent ||
            _currentState == State.LoadAdditionalServices ||
            _currentState == State.LoadItemsAndTiles ||
            _currentState == State.LoadRangeFlagCamera ||
            (_currentState == State.LoadGoat && _goat != null)) {

            // Advances one enum step per frame. Trace: Start enters LoadTransitions, and the next
            // Update moves to ShowLoadingScreen with the frame count reset to 0. That state
            // advances on its fifth Update, when the count reaches 5, and moves on to
            // LoadCrittercism.
            SetState(_currentState + 1);

        } else if (_currentState == State.LoadGameplay) {
            // LoadGameplay always goes on to CheckingForUpdate; it is the only loading state that
            // does not use the +1 step.
            SetState(State.CheckingForUpdate);
        } else if (_currentState == State.CheckingForUpdate && versionCheckComplete) {
            // Nothing in this class clears versionCheckComplete, so a result that arrived earlier
            // in start-up is picked up on the first frame of CheckingForUpdate.
            if(versionRequiresUpdate) {
                SetState(State.RequiresUpdate);
            } else {
                SetState(State.LoadingTileset);
            }
        } else if (_currentState == State.LoadingTileset && TilesetCatalog.singleton.complete) {
            // With a selected item, ActivateItem applies the item, tileset, reset and music.
            // Without one, the active tileset is applied, the game is reset without terrain, and
            // the music is loaded directly.
            ItemData itemData = ItemCatalog.singleton.GetSelectedItem();
            Debug.Log ("itemData: " + itemData);
            if (itemData != null) {
                ActivateItem(itemData);
            } else {
                TilesetCatalog.singleton.ApplyTileset();
                GameController.singleton.Reset(false);
                ReloadMusic();
            }
            SetState(State.Gameplay);
        } else if (_currentState == State.SwitchingItem) {
            // if we just switched items, we must wait a couple frames for the goat to settle down, so Reset has accurate data
            if (_stateElapsedTime > (Time.deltaTime * 2f)) {
                // Elapsed time must exceed two frames' worth of the current deltaTime. With steady
                // 1/30 s frames it reaches 0.1 s on the third Update, which is above 0.067 s, so
                // activation happens by then. selectedItem was set by the handler that entered
                // SwitchingItem.
                ActivateItem(selectedItem);
                SetState(State.Gameplay);
            }
        }

    }
    
    private GameObject GetGameObjectForScreenPrefab(MonoBehaviour mb) {
        if (screens.ContainsKey(mb)) {
            return screens[mb];
        }
        
        GameObject newScreen = (Instantiate(mb) as MonoBehaviour).gameObject;
        screens.Add(mb, newScreen);
        
        newScreen.transform.SetParent(this.transform);
        return newScreen;
    }

    /// <summary>
    /// Returns the single instance for a Resources path. The first request creates the dictionary
    /// if needed and instantiates the prefab; later calls return that same object, so anything left
    /// on a screen remains for its next visit.
    /// </summary>
    private GameObject GetCachedObjectFromPath(string resourcePath) {
        if (screensDict == null) {
            screensDict = new Dictionary<string, GameObject>();
        }

        if (screensDict.ContainsKey(resourcePath)) {
            return screensDict[resourcePath];
        }

        GameObject go = Instantiate(Resources.Load(resourcePath, typeof(GameObject))) as GameObject;
        screensDict.Add(resourcePath, go);

        return go;
    }

    private bool versionCheckComplete = false;
    private bool versionRequiresUpdate = false;

    /// <summary>
    /// Only records the result. The state change happens in Update while in CheckingForUpdate,
    /// which chooses RequiresUpdate or LoadingTileset from requiresUpdate.
    /// </summary>
    public void VersionCheckComplete(bool requiresUpdate) {
        versionCheckComplete = true;
        versionRequiresUpdate = requiresUpdate;

    }

    // ========================================================================
    // Screen callbacks
    // ========================================================================

    private void HandleOnItemScreenBacked(ItemSelectionScreen2 itemScreen) {
        // All decisions run in the transition's completion callback, so the state changes only
        // after the game transition has covered the screen.
        _gameTransition.TransitionIn((TransitionAnimatorController controller) => {
            // if the player has a free trial item active, or a progressive offer active and was at the end... we need to reinflate the item they're actively switching to
            if (GameController.singleton.hud.callToActionBanners.freeTrialItem.currentState == FreeTrialItemUI.State.LastChance ||
                GameController.singleton.hud.callToActionBanners.progressiveOffer.currentState == ProgressiveOfferUI.State.Debriefing) {

                GameController.singleton.hud.callToActionBanners.freeTrialItem.StopFreeTrial();
                GameController.singleton.hud.callToActionBanners.progressiveOffer.StopOffer();

                SetState(State.SwitchingItem);
                // Assigning selectedItem after SetState is fine because SwitchingItem reads it
                // only in a later Update.
                selectedItem = ItemCatalog.singleton.GetSelectedItem();
            } else {
                SetState(State.Gameplay);
                GameController.singleton.Reset(false);
            }
        });
    }

    private void HandleOnItemScreenPlayExit(ItemSelectionScreen2 itemScreen, ItemData itemData) {
        
        // The free trial is stopped at once, before the transition starts, rather than inside the
        // callback as the back handlers do.
        GameController.singleton.hud.callToActionBanners.freeTrialItem.StopFreeTrial();
        _gameTransition.TransitionIn((TransitionAnimatorController controller) => {
            // A null item means no specific item was picked. A random owned item is used and
            // marked as used, while the catalog selection is cleared instead of being set to that
            // item.
            if (itemData == null) {
                itemData = ItemCatalog.singleton.GetRandomItemWeOwn();
                ItemCatalog.singleton.SetHasUsedItem(itemData.id, true);
                ItemCatalog.singleton.SetSelectedItem(null, true);
            } else {
                ItemCatalog.singleton.SetSelectedItem(itemData, true);
            }
            
            SetState(State.SwitchingItem);
            selectedItem = itemData;

        });
    }

    private void HandleOnSettingsScreenBacked(SettingsScreen settingsScreen) {
        // Makes the same choice as HandleOnItemScreenBacked. When the free trial is at LastChance
        // or the offer is at Debriefing, it goes through SwitchingItem with the catalog's selected
        // item; otherwise it resumes Gameplay with Reset(false).
        _gameTransition.TransitionIn((TransitionAnimatorController controller) => {
            // if the player has a free trial item active, or a progressive offer active and was at the end... we need to reinflate the item they're actively switching to
            if (GameController.singleton.hud.callToActionBanners.freeTrialItem.currentState == FreeTrialItemUI.State.LastChance ||
                GameController.singleton.hud.callToActionBanners.progressiveOffer.currentState == ProgressiveOfferUI.State.Debriefing) {
                 
                GameController.singleton.hud.callToActionBanners.freeTrialItem.StopFreeTrial();
                GameController.singleton.hud.callToActionBanners.progressiveOffer.StopOffer();
                 
                SetState(State.SwitchingItem);
                selectedItem = ItemCatalog.singleton.GetSelectedItem();
            } else {
                SetState(State.Gameplay);
                GameController.singleton.Reset(false);
            }
        });
    }

    private void HandleOnAdvancedSettingsScreenBacked() {
        // Advanced and legal screens return to Settings directly, with no transition, which
        // matches Update giving them no fade-out.
        SetState(State.Settings);
    }

    private void HandleOnLegalScreenBacked() {
        SetState(State.Settings);
    }

    // ========================================================================
    // Hud Button callbacks
    // ========================================================================
    
    private void HandleHudItemsButtonPressed() {
        // HUD menu buttons cover the screen with the fade transition and switch state in its
        // callback; the new screen's first Update fades it back out.
        _fadeTransition.TransitionIn((TransitionAnimatorController controller) => {
            SetState(State.ItemSelection);
        });
    }

    private void HandleHudSettingsButtonPressed() {
        _fadeTransition.TransitionIn((TransitionAnimatorController controller) => {
            SetState(State.Settings);
        });
    }
    
    /// <summary>
    /// Leaderboards and achievements open external views and leave the state machine untouched.
    /// </summary>
    private void HandleHudLeaderboardsButtonPressed() {
        Debug.Log("HandleOnLeaderboardsButtonPressed called.");
        OurGameCenter.ShowLeaderboards();
    }

    private void HandleHudAchievementsButtonPressed() {
        Debug.Log("HandleHudAchievementsButtonPressed called.");
        OurGameCenter.ShowAchievements();
    }
    
    private void HandleHudGachaPressed() {
        _fadeTransition.TransitionIn((TransitionAnimatorController controller) => {
            SetState(State.Gacha);
        });
    }

    private void HandleHudFreeGiftPressed() {
        _fadeTransition.TransitionIn((TransitionAnimatorController controller) => {
            SetState(State.FreeGift);
        });
    }

    private void HandleHudFreeTrialItemPressed(ItemData item) {
        // A free trial item goes through SwitchingItem with the pressed item, without changing the
        // catalog's selection.
        _gameTransition.TransitionIn((TransitionAnimatorController controller) => {
            SetState(State.SwitchingItem);
            selectedItem = item;
        });
    }

    // ========================================================================
    // Gacha
    // ========================================================================
    private void HandleOnGachaScreenBacked() {
        // Back from Gacha resumes gameplay with Reset(false) and skips the banner check that the
        // item and settings back handlers make.
        _gameTransition.TransitionIn((TransitionAnimatorController controller) => {
            SetState(State.Gameplay);
            GameController.singleton.Reset(false);
        });
    }
    
    private void HandleOnGachaScreenPlayExit(ItemData itemSelected) {
        _gameTransition.TransitionIn((TransitionAnimatorController controller) => {
            SetState(State.SwitchingItem);
            selectedItem = itemSelected;

            // let's mark this item as discovered
            ItemCatalog.singleton.SetHasUsedItem(itemSelected.id, true);
            ItemCatalog.singleton.SetSelectedItem(itemSelected, true);
        });
    }

    /// <summary>
    /// Sharing only forwards the item and its ownership flag; the state does not change.
    /// </summary>
    private void HandleOnGachaScreenShare(ItemData itemData, bool alreadyOwned) {
        Debug.Log ("AppState.HandleOnGachaScreenShare");
        OurSocialSharing.singleton.GachaSharePressed(itemData, alreadyOwned);
    }


    // ========================================================================
    // FreeGift
    // ========================================================================
    private void HandleOnFreeGiftScreenBacked() {
        // Both free gift exits return to Gameplay and show the HUD banners again, without calling
        // GameController.Reset.
        _gameTransition.TransitionIn((TransitionAnimatorController controller) => {
            SetState(State.Gameplay);
            GameController.singleton.hud.callToActionBanners.Show(); // reenable
        });
    }
    
    private void HandleOnFreeGiftScreenPlayExit() {
        _gameTransition.TransitionIn((TransitionAnimatorController controller) => {
            SetState(State.Gameplay);
			GameController.singleton.hud.callToActionBanners.Show(); // reenable
		});
    }


    // ========================================================================
    // Video Quality
    // ========================================================================

    void InitQualitySettings() {
        // The default quality is applied only while the qualityLevelInit key is 0 or missing.
        // After that the key is 1, so later launches leave the quality level as it is.
        if (PlayerPrefs.GetInt ("qualityLevelInit", 0) == 0) {
            QualitySettings.SetQualityLevel (FeatureFlags.DEFAULT_QUALITY);
            PlayerPrefs.SetInt ("qualityLevelInit", 1);
        }
    }
    
    /// <summary>
    /// The getter reads the stored value, falling back to FeatureFlags.DEFAULT_FRAMERATE; the
    /// setter stores the value and applies it to Application.targetFrameRate.
    /// </summary>
    public int frameRate {
        get {
            return PlayerPrefs.GetInt ("fps", FeatureFlags.DEFAULT_FRAMERATE);
        }
        set {
            PlayerPrefs.SetInt ("fps", value);
            Application.targetFrameRate = value;
        }
    }
    
    /// <summary>
    /// Awake runs before Start, so singleton is set before the state machine begins. The frameRate
    /// self-assignment passes the stored or default value through the setter, so
    /// Application.targetFrameRate is applied on every launch.
    /// </summary>
    void Awake() {
        _singleton = this;

        SimpleJSON.JSONClass.preventSerializingNullValues = true;

        // explicitly set framerate... I thought it persisted
        frameRate = frameRate;

        OurTracking.SetStartTimeToNow ();
    }
    
    public static AppStates singleton {
        get {
            return _singleton;
        }
    }

    /// <summary>
    /// The item is applied to the goat first. Example: with active tileset A, an item on tileset A
    /// that is not the first activation only gets Reset(false). An item on tileset B makes B
    /// active, applies it and calls Reset(true).
    /// </summary>
    private void ActivateItem(ItemData itemData) {
        _goat.ApplyItem(itemData);
        if (TilesetCatalog.singleton.activeTilesetId != itemData.tileset || firstTimeActivatingItem) {
            TilesetCatalog.singleton.activeTilesetId = itemData.tileset;
            TilesetCatalog.singleton.ApplyTileset();
            GameController.singleton.Reset(true);  // include terrain reset if tileset change
        } else {
            GameController.singleton.Reset(false);
        }

        // music may change
        ReloadMusic();
        
        firstTimeActivatingItem = false;
    }
    
    private string currentMusicPrefabPath = null;
    /// <summary>
    /// Music is rebuilt only when none exists or the tileset's music prefab path has changed; the
    /// old music object is destroyed first. When the path is unchanged, the current MusicController
    /// is kept.
    /// </summary>
    private void ReloadMusic() {
        string newMusicPath = TilesetCatalog.singleton.GetPrefabPathForId("music");
        if (_music == null || newMusicPath != currentMusicPrefabPath) {
            if (_music != null) Destroy (_music.gameObject);
            _music = TilesetCatalog.singleton.Instantiate("music").GetComponent<MusicController>();
            currentMusicPrefabPath = newMusicPath;
        }
    }
    
    /// <summary>
    /// Mirrored exactly by UnregisterHudCallbacks; SetState pairs the two calls on entering and
    /// leaving Gameplay.
    /// </summary>
    private void RegisterHudCallbacks() {
        GameController.singleton.hud.OnItemsButtonPressed += HandleHudItemsButtonPressed;
        GameController.singleton.hud.OnSettingsPressed += HandleHudSettingsButtonPressed;
        GameController.singleton.hud.OnLeaderboardsButtonPressed += HandleHudLeaderboardsButtonPressed;
        GameController.singleton.hud.OnAchievementsButtonPressed += HandleHudAchievementsButtonPressed;
        GameController.singleton.hud.OnGachaPressed += HandleHudGachaPressed;
        GameController.singleton.hud.OnFreeGiftPressed += HandleHudFreeGiftPressed;
        GameController.singleton.hud.OnFreeTrialItemPressed += HandleHudFreeTrialItemPressed;
    }
    
    private void UnregisterHudCallbacks() {
        GameController.singleton.hud.OnItemsButtonPressed -= HandleHudItemsButtonPressed;
        GameController.singleton.hud.OnSettingsPressed -= HandleHudSettingsButtonPressed;
        GameController.singleton.hud.OnLeaderboardsButtonPressed -= HandleHudLeaderboardsButtonPressed;
        GameController.singleton.hud.OnAchievementsButtonPressed -= HandleHudAchievementsButtonPressed;
        GameController.singleton.hud.OnGachaPressed -= HandleHudGachaPressed;
        GameController.singleton.hud.OnFreeGiftPressed -= HandleHudFreeGiftPressed;
        GameController.singleton.hud.OnFreeTrialItemPressed -= HandleHudFreeTrialItemPressed;
    }
    
    /// <summary>
    /// Item passed from the handlers to the SwitchingItem branch of Update, which activates it.
    /// </summary>
    private ItemData selectedItem;
}
