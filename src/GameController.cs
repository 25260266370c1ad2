/*
 * Runs one round of play as a state machine over Resetting, Waiting, Playing, a chain of death
 * screens and an exit confirmation. Each frame Update advances timed or back-button transitions,
 * keeps the world centred on the goat, buffers diagonal jump input in a short queue, and releases
 * one queued jump whenever the goat is idle. The first jump starts play proper through BeginPlay,
 * and the goat's death leads through PlayerDied into the post-game popups. Reset rebuilds
 * per-round state and can recreate the camera and ambient objects. SetState owns showing and
 * hiding the HUD pieces tied to each state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameController : MonoBehaviour {
    public enum State {
        Resetting,
        Waiting,
        Playing,
        DeadDelay,
        DeadHighScore,
        DeadAchievement,
        DeadPostGameUI,
        ExitAppConfirmation
    }

    /// <summary>
    /// Maximum number of buffered jumps. At 2, one jump can be queued while another is still
    /// waiting to run.
    /// </summary>
    public int movementQueueLimit = 2;
    public CharacterManager characterManager;
    public float grassChangePerJump;
    public float postDeathDelay = 0.5f;
    public HUD hudPrefab;
    public AGoatControls controlsPrefab;

    private DeathInfo _deathInfo = new DeathInfo();
    private Goat _goat;
    private Level _level;
    private EnemySpawner _enemySpawner;
    private GrassMeter _grassMeter;
    private HUD _hud;
    private Queue<Character.Direction> movementQueue = new Queue<Character.Direction>();
    private bool _playerHasMoved;
    private AGoatControls controls;
    private GameCamera _gameCamera;
    private AmbientSettingsLogical ambientSettings;
    private bool shadowsNeedUpdate;
    private State _currentState;
    private float stateElapsedTime;

    /// <summary>
    /// Slow motion recovery rates applied every frame by UpdateSlowMo.
    /// </summary>
    private float slowMoIncrease = 0.001f;
    private float slowMoMultiplier = 1.3f;

    ////////// Accessors/Properties

    public Goat goat {
        get { return _goat; }
    }

    public Level level {
        get { return _level; }
    }

    public HUD hud {
        get { return _hud; }
    }

    public bool playerHasMoved {
        get { return _playerHasMoved; }
    }

    public DeathInfo deathInfo {
        get { return _deathInfo; }
    }

    public GameCamera gameCamera {
        get { return _gameCamera; }
    }

    public State currentState {
        get { return _currentState; }
    }

    ////////// State Machine

    private void SetState(State newState) {
        // The HUD of the outgoing state is hidden first, so entering a new state never leaves the
        // previous popup on screen.
        if (currentState == State.DeadPostGameUI) {
            _hud.deadButtons.Hide();
        }
        else if (currentState == State.ExitAppConfirmation) {
            _hud.exitAppPopup.Hide();
        }

        if (newState == State.Waiting) {
            _hud.ShowPlayButtons();            
        }
        else if (newState == State.Playing) {
            _hud.HidePlayButtons();
        } 
        else if (newState == State.DeadHighScore) {
            _hud.highScorePopup.SetDeathInfo(deathInfo);
            _hud.highScorePopup.Show();
        }
        else if (newState == State.DeadAchievement) {
            // The popup is filled from the next queued achievement before it is shown.
            VALRALINAchievement achievement = OurGameCenter.NextQueuedAchievement();
            _hud.achievementPopup.achievementData = achievement;
            _hud.achievementPopup.Show();
        }
        else if (newState == State.DeadPostGameUI) {
            _hud.deadButtons.Show();
            _hud.callToActionBanners.Show();
        }
        else if (newState == State.ExitAppConfirmation) {
            _hud.HidePlayButtons();
            _hud.exitAppPopup.Show();
        }

        _currentState = newState;
        // Restarting the timer here lets the DeadDelay check in Update measure time spent in the
        // current state.
        stateElapsedTime = 0;
    }

    ////////// Utility Methods

    public void Reset(bool clearPools = false) {
        // Subsystems are reset before the goat is placed, so AcquireCurrentTile sees the fresh
        // level.
        _goat.Reset();
        characterManager.Reset();
        _level.ResetLevel(clearPools);
        _enemySpawner.Reset();
        _grassMeter.Reset();

        // The camera and ambient objects are rebuilt on a hard reset or the first time through. A
        // plain reset keeps the existing ones.
        if (clearPools || _gameCamera == null) {
            _gameCamera = InstantiateSkinned(_gameCamera, "camera");
            _level.SetCamera(_gameCamera);

            ambientSettings = InstantiateSkinned(ambientSettings, "ambient");
        }

        // The ambient light may have been replaced, so its shadows are reapplied on the next
        // Update.
        shadowsNeedUpdate = true;

        _gameCamera.Reset();
        _hud.Reset();
        controls.Reset();
        _playerHasMoved = false;
        deathInfo.deathBy = DeathInfo.DeathBy.Unknown;
        movementQueue.Clear();
        Score.singleton.ResetForNewGame();

        _goat.AcquireCurrentTile();
        // The goat is snapped onto its tile, and the camera then jumps there rather than easing
        // toward it.
        _goat.MoveTo(_goat.currentTile.x, _goat.currentTile.y, _goat.currentTile.z);
        _gameCamera.JumpToPosition();

        // Resetting lasts one frame: the next Update finishes the transition and moves on to
        // Waiting.
        SetState(State.Resetting);
    }

    public void SetGoat(Goat goat) {
        if (_goat != null) {
            Debug.LogError("Goat should not be set twice", goat.gameObject);
        } else {
            this._goat = goat;
            characterManager.AddCharacter(_goat);
        }
    }

    public void ClearMovementQueue() {
        movementQueue.Clear();
    }

    public void SlowMo() {
        // Freezes time completely. UpdateSlowMo then brings it back over later frames.
        Time.timeScale = 0;
    }

    ////////// Internal Methods

    private void UpdateSlowMo() {
        if (_hud.IsPaused()) {
            return;
        }

        // Each frame adds 0.001 and then multiplies by 1.3, capping at 1. Starting from 0, this
        // gives 0.0013, then about 0.0030, then 0.0052, and reaches 1 after about 21 frames,
        // regardless of frame length.
        if (Time.timeScale < 1f) {
            Time.timeScale += slowMoIncrease;
            Time.timeScale *= slowMoMultiplier;

            Time.timeScale = Mathf.Min(1f, Time.timeScale);
        }
    }

    /// <summary>
    /// Reached only from the goat's first jump after a reset, so enemies and the grass meter start
    /// when the player starts.
    /// </summary>
    private void BeginPlay() {
        _hud.BeginPlay();
        _enemySpawner.Play();
        _grassMeter.Play();
        _grassMeter.gameObject.SetActive(true);
        OurGameCenter.BeginPlay();

        SetState(State.Playing);
    }

    private void PlayerDied() {
        OurGameCenter.PlayerDied(deathInfo);
        OurTracking.PlayerDied(deathInfo);

        _grassMeter.gameObject.SetActive(false);
        _hud.PlayerDied();
        SetState(State.DeadDelay);
        // The score is saved as soon as the goat dies, before any post-game popup appears.
        Score.singleton.Save();
    }

    private void FixedUpdate() {
        // A goat that runs out of grass only starves while standing still, so a jump in progress
        // is allowed to finish.
        if (goat.IsAlive() && !goat.IsMoving() && _grassMeter.isEmpty) {
            deathInfo.deathBy = DeathInfo.DeathBy.Starving;
            goat.SetGoatState(Goat.GoatState.Starving);
        }
    }

    private void Update() {
        stateElapsedTime += Time.deltaTime;

        UpdateSlowMo();
        UpdateShadows();

        // The state checks form one else-if chain, so at most one state transition is handled per
        // frame.
        if (_currentState == State.DeadDelay && stateElapsedTime >= postDeathDelay) {
            NextPostGameState();
        } 
        else if (_currentState == State.Resetting) {
            // After reaching Waiting, the frame ends early, so no input or movement is processed
            // on the reset frame.
            AppStates.singleton.gameTransition.TransitionOut(null);
            SetState(State.Waiting);
            return;
        } 
        else if (_currentState == State.Waiting && FeatureFlags.SHOW_EXIT_APP_DIALOG && AndroidUtil.BackPressed()) {
            SetState(State.ExitAppConfirmation);
        } 
        else if (_currentState == State.DeadPostGameUI && AndroidUtil.BackPressed()) {
            // On the post-game screen, the back button acts like pressing play.
            _hud.HandlePlayButtonPressed();
        }
        else if (_currentState == State.ExitAppConfirmation && AndroidUtil.BackPressed()) {
            SetState(State.Waiting);
        }

        Goat.GoatState goatState = goat.currentGoatState;

        // Let the goat fall back into place before moving the world
        if (goatState != Goat.GoatState.Falling && goatState != Goat.GoatState.Dead) {
            if (FeatureFlags.GAMEPLAY_GLOBAL_SPACE) {
                level.UpdateToGoatPos();
            } else {
	            // Everything is shifted by the goat's negative position, which brings the goat
	            // back to the origin every frame.
	            Vector3 cameraMovement = -goat.transform.position;
	            level.Move(cameraMovement);
	            characterManager.MoveAll(cameraMovement);
            }
        }

        if (_currentState == State.Waiting || _currentState == State.Playing) {
            controls.UpdateControls();
        }
        
        
        // At most one command is queued per frame, checked in the order UpLeft, UpRight, DownLeft,
        // DownRight. When no jump is requested, the current crouch direction is passed to the
        // goat, which may be None.
        if (goat.IsAlive() && movementQueue.Count < movementQueueLimit && !_hud.IsPaused()) {
            if (controls.InputCommandUpLeft()) {
                movementQueue.Enqueue(Character.Direction.UpLeft);
            } else if (controls.InputCommandUpRight()) {
                movementQueue.Enqueue(Character.Direction.UpRight);
            } else if (controls.InputCommandDownLeft()) {
                movementQueue.Enqueue(Character.Direction.DownLeft);
            } else if (controls.InputCommandDownRight()) {
                movementQueue.Enqueue(Character.Direction.DownRight);
            } else {
                goat.CrouchInDirection(controls.InputCommandCrouch());
            }
        }

        if (goat.currentGoatState == Goat.GoatState.Dead) {
            if (_currentState == State.Playing) {
                PlayerDied();
            }
        }

        else if ((goatState == Goat.GoatState.Idle || goatState == Goat.GoatState.Crouching) && goat.currentState == Character.State.Idle) {
            bool moveUpLeft = false;
            bool moveUpRight = false;
            bool moveDownLeft = false;
            bool moveDownRight = false;

            if (movementQueue.Count > 0) {
                Character.Direction nextDirection = movementQueue.Dequeue();
                if (nextDirection == Character.Direction.UpLeft) {
                    moveUpLeft = true;
                } else if (nextDirection == Character.Direction.UpRight) {
                    moveUpRight = true;
                } else if (nextDirection == Character.Direction.DownLeft) {
                    moveDownLeft = true;
                } else {
                    moveDownRight = true;
                }

                _hud.PlayerMoved(nextDirection);
            }

            // The super goat jumps to the next valid tile in the chosen direction, while the
            // normal goat moves one step.
            if (goat.superGoat) {
                if (moveUpLeft) {
                    goat.JumpToNextValidTileInDirection(Character.Direction.UpLeft);
                } else if (moveUpRight) {
                    goat.JumpToNextValidTileInDirection(Character.Direction.UpRight);
                } else if (moveDownLeft) {
                    goat.JumpToNextValidTileInDirection(Character.Direction.DownLeft);
                } else if (moveDownRight) {
                    goat.JumpToNextValidTileInDirection(Character.Direction.DownRight);
                }
            } else {
                if (moveUpLeft) {
                    goat.MoveInDirection(Character.Direction.UpLeft);
                } else if (moveUpRight) {
                    goat.MoveInDirection(Character.Direction.UpRight);
                } else if (moveDownLeft) {
                    goat.MoveInDirection(Character.Direction.DownLeft);
                } else if (moveDownRight) {
                    goat.MoveInDirection(Character.Direction.DownRight);
                }
            }
            
            if (moveUpLeft || moveUpRight || moveDownLeft || moveDownRight) {
                // Every jump changes the grass meter by the same configured amount.
                GrassMeter.singleton.AddGrass(grassChangePerJump);
            }

            // The first jump after a reset is what switches the round into Playing.
            if (!_playerHasMoved) {
                if (moveUpLeft || moveUpRight || moveDownLeft || moveDownRight) {
                    _playerHasMoved = true;
                    BeginPlay();
                }
            }
        }
    }

    private void UpdateShadows() {
        if (shadowsNeedUpdate) {
            shadowsNeedUpdate = false;
            // Uses the first Light found under the ambient object. If there is none, the pending
            // update is simply dropped.
            Light light = ambientSettings.GetComponentInChildren<Light>();
            if (light != null) {
                bool shouldApplyShadows = FeatureFlags.SHADOWS_ENABLED && !ambientSettings.settings.forceNoShadows;
                light.shadows = shouldApplyShadows ? LightShadows.Hard : LightShadows.None;
            }
        }
    }

    /// <summary>
    /// Destroys the previous instance, if any, creates the prefab with this id from the tileset
    /// catalog, and parents it under this controller. The caller must store the returned reference.
    /// </summary>
    private T InstantiateSkinned<T>(T currentReference, string prefabId) where T : Component {
        if (currentReference != null) {
            GameObject.Destroy(currentReference.gameObject);
        }

        GameObject gameObject = TilesetCatalog.singleton.Instantiate(prefabId);
        gameObject.transform.SetParent(transform);
        currentReference = gameObject.GetComponent<T>();
        return currentReference;
    }

    private GameObject InstantiateSkinned(GameObject currentReference, string prefabId) {
        if (currentReference != null) {
            GameObject.Destroy(currentReference);
        }

        currentReference = TilesetCatalog.singleton.Instantiate(prefabId);
        currentReference.transform.SetParent(transform);
        return currentReference;
    }

    ////////// Events

    private void HandleOnPlayPressed() {
        _hud.HidePlayButtons();

        // The round is restarted by a soft Reset inside the transition callback, once the
        // transition-in completes, so the pools are kept.
        AppStates.singleton.gameTransition.TransitionIn((TransitionAnimatorController controller) => {
        	Reset(); // Like hitting the reset button, not hard
        });
    }

    private void HandlePopupClosed(APopup popup) {
        NextPostGameState();
    }

    void NextPostGameState() {
        if (_currentState == State.DeadDelay) {
            // The high-score popup appears when the score reaches 70% of the best. For example,
            // with a best of 100, a score of 70 shows it and 69 skips it.
            if (Score.singleton.score >= Score.singleton.highScore * 0.7f) {
                SetState(State.DeadHighScore);
            } else {
                NextPostGameAchievement();
            }
        } else if (_currentState == State.DeadHighScore) {
            NextPostGameAchievement();
        } else if (_currentState == State.DeadAchievement) {
            NextPostGameAchievement();
        }
    }

    /// <summary>
    /// After the achievements are displayed, the controller goes straight to the post-game buttons.
    /// </summary>
    void NextPostGameAchievement() {
        OurGameCenter.singleton.DisplayAchievements();
        SetState(State.DeadPostGameUI);
    }

    private void HandleHighScoreSharePressed() {
        OurSocialSharing.singleton.HighScoreSharePressed(deathInfo);
    }

    void HandleAchievementSharePressed() {
        OurSocialSharing.singleton.AchievementSharePressed(_hud.achievementPopup.achievementData);
    }

    void HandleExitAppYesPressed(YesNoPopup popup) {
        Application.Quit();
    }

    void HandleExitAppNoPressed(YesNoPopup popup) {
        SetState(State.Waiting);
    }

    ////////// AMonoBehaviour Controls

    private void Awake() {
        // The singleton is set before anything else, so other components can reach it during their
        // own setup.
        _singleton = this;

        _level = GetComponent<Level>();
        _enemySpawner = GetComponent<EnemySpawner>();

        // The controls and HUD are instantiated from prefabs and parented under this object, and
        // the grass meter is taken from the HUD.
        controls = Instantiate(controlsPrefab) as AGoatControls;
        controls.transform.SetParent(transform);

        _hud = Instantiate(hudPrefab) as HUD;
        _hud.transform.SetParent(transform);
        _grassMeter = _hud.grassMeter;

        _hud.OnPlayPressed += HandleOnPlayPressed;
        _hud.highScorePopup.OnClosed += HandlePopupClosed;
        _hud.highScorePopup.OnSharePressed += HandleHighScoreSharePressed;

        // The exit popup is optional, so its handlers are only attached when the HUD provides one.
        if (_hud.exitAppPopup != null) {
            _hud.exitAppPopup.OnYes += HandleExitAppYesPressed;
            _hud.exitAppPopup.OnNo += HandleExitAppNoPressed;
        }
    }

    private void OnDestroy() {
        // If Awake never got as far as creating the HUD, there is nothing to unsubscribe.
        if (_hud == null) {
            return;
        }
        
        _hud.OnPlayPressed -= HandleOnPlayPressed;
        _hud.highScorePopup.OnClosed -= HandlePopupClosed;
        _hud.highScorePopup.OnSharePressed -= HandleHighScoreSharePressed;
        
        if (_hud.exitAppPopup != null) {
            _hud.exitAppPopup.OnYes -= HandleExitAppYesPressed;
            _hud.exitAppPopup.OnNo -= HandleExitAppNoPressed;
        }
    }

    private static GameController _singleton;
    public static GameController singleton {
        get { return _singleton; }
    }
}
