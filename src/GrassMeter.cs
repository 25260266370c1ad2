/*
 * Tracks a grass amount that drains by a fixed step on every physics tick while playing and is
 * refilled through AddGrass, with the result clamped between 0 and maxGrassCount. FixedUpdate
 * performs the drain and resizes the fill mask. Update runs a visibility state machine: the meter
 * stays hidden above half, shows at or below half, flashes a highlight over refills, blinks when
 * low, and fades out when refilled past half or after starving. Reset restores the starting
 * amount, and the meter does nothing until Play is called. The last instance to run Awake is
 * exposed as a static singleton.
 */
using UnityEngine;
using UnityEngine.UI;

public class GrassMeter : MonoBehaviour {

  enum State {
    FullHidden,
    Showing,
    Highlighted,
    FullFadingOut,
    Blinking,
    StarvationFadingOut,
  }

  public float maxGrassCount = 100;
  public float grassDecreasePerTick = 0.1f;
  public float startingGrassFactor = 1.0f;
  public float emptyTankSeconds = 2;
  public float fullTankLockSeconds = 0.5f;
  /// <summary>
  /// Compared directly with the grass amount, in grass units rather than frames.
  /// </summary>
  public float blinkFrameThreshold = 10;
  public float blinkPeriod = 0.5f;
  public RectTransform viewRoot;
  public Mask fillMask;
  public Image fillImage;
  public Image frameImage;
  public Mask highlightMask;
  public Image highlight;
  public Text hungryLabel;
  public float highlightDuration = 0.2f;
  public float fadeOutDuration = 1.0f;

  RectTransform maskTransform;
  Vector2 initialMaskSize;
  RectTransform highlightTransform;

  float _amount;
  bool _isEmpty;
  bool playing;
  float grassAddedLastFrame;
  float lockedMeterDuration;
  /// <summary>
  /// Grace time the tank may sit at zero before isEmpty latches. Every positive AddGrass restores
  /// it.
  /// </summary>
  float emptyTankDuration;

  State currentState;
  float stateElapsedTime;
  /// <summary>
  /// Real time at which the meter last went from hidden to shown. PickedUpTallGrass uses it to
  /// require that the hungry label was visible for at least 1 second.
  /// </summary>
  float showHungryTimestamp;
  
  public float amount {
    get {
      return _amount;
    }
  }

  public bool isEmpty {
    get {
      return _isEmpty;
    }
  }

  /// <summary>
  /// Always restores full alpha, so any fade in progress restarts when the state changes.
  /// </summary>
  void SetState(State newState) {
    viewRoot.gameObject.SetActive(newState != State.FullHidden);
    highlight.gameObject.SetActive(newState == State.Highlighted);
    SetFadeAlpha(1);
    if (newState == State.Showing && currentState == State.FullHidden) {
      showHungryTimestamp = Time.realtimeSinceStartup;
    }
    currentState = newState;
    stateElapsedTime = 0;
  }

  public void Reset() {
    viewRoot.gameObject.SetActive(false);
    highlight.gameObject.SetActive(false);
    // The hungry label appears only until the ftue_hungry_done flag has been saved as 1.
    hungryLabel.gameObject.SetActive(PlayerPrefs.GetInt("ftue_hungry_done", 0) == 0);
    _amount = maxGrassCount * startingGrassFactor;
    _isEmpty = false;
    playing = false;
    lockedMeterDuration = 0;
    emptyTankDuration = emptyTankSeconds;
    // Deactivates the whole object, so Update and FixedUpdate stop until something activates it
    // again.
    gameObject.SetActive(false);
    SetState(State.FullHidden);
  }

  public void Play() {
    playing = true;
  }

  public bool IsFull() {
    // The 0.01 tolerance counts a tank within that margin of maxGrassCount as full.
    return _amount >= maxGrassCount - 0.01f;
  }

  public void AddGrass(float value) {
    if (value == 0)
      return;
    if (value > 0) {
      // Larger bonus streaks shorten the starvation grace. For example, with 70 coins earned and
      // emptyTankSeconds 2, the grace becomes 2/3 ≈ 0.67 s.
      if (ProgressiveOfferUI.IsBonusLevel()) {
        int coinStreak = ProgressiveOfferUI.CoinsEarned();
        if (coinStreak >= 120) {
          emptyTankDuration = emptyTankSeconds / 4;
        } else if (coinStreak >= 65) {
          emptyTankDuration = emptyTankSeconds / 3;
        } else if (coinStreak >= 20) {
          emptyTankDuration = emptyTankSeconds / 2;
        } else {
          emptyTankDuration = emptyTankSeconds;
        }
      } else {
        emptyTankDuration = emptyTankSeconds;
      }
    }
    float oldAmount = _amount;
    _amount += value;
    // Checked before clamping so an overshoot still triggers the lock. LockMeterForSeconds keeps
    // the longer of the current and requested locks.
    if (_amount >= maxGrassCount) {
      LockMeterForSeconds(fullTankLockSeconds);
    }
    _amount = Mathf.Max(0, Mathf.Min(_amount, maxGrassCount));
    // Records the change actually applied after clamping. For example, amount 95 plus 10 clamps to
    // 100 and records 5. Update clears this value every frame.
    grassAddedLastFrame = grassAddedLastFrame + (_amount - oldAmount);
  }

  public void PickedUpTallGrass() {
    if (hungryLabel.gameObject.activeSelf && Time.realtimeSinceStartup - showHungryTimestamp >= 1) {
      PlayerPrefs.SetInt("ftue_hungry_done", 1);
    }
  }

  public void LockMeterForSeconds(float secondsLocked) {
    lockedMeterDuration = Mathf.Max(lockedMeterDuration, secondsLocked);
  }

  void OnEnable() {
  }

  void Update() {
    stateElapsedTime += Time.deltaTime;

    if (currentState == State.FullHidden && _amount <= maxGrassCount / 2) {
      SetState(State.Showing);
    } else {
      // Highlights a refill that began below half. For example, with max 100, a refill from 30 to
      // 40 sets the width to initial × (1 − 30/100 × 2) = 0.4 × initial.
      if (grassAddedLastFrame > 0 && _amount - grassAddedLastFrame < maxGrassCount / 2) {
        Vector2 sizeDelta = initialMaskSize;
        sizeDelta.x *= 1f - (_amount - grassAddedLastFrame) / maxGrassCount * 2;
        highlightTransform.sizeDelta = sizeDelta;
        SetState(State.Highlighted);
      }
      grassAddedLastFrame = 0;

      if (currentState == State.Highlighted) {
        Color color = highlight.color;
        // Alpha falls linearly from 1 to 0 over highlightDuration.
        color.a = 1 - stateElapsedTime / highlightDuration;
        highlight.color = color;
        if (stateElapsedTime >= highlightDuration) {
          if (_amount > maxGrassCount / 2) {
            SetState(State.FullFadingOut);
          } else {
            SetState(State.Showing);
          }
        }
      }

      if (currentState == State.Showing && _amount <= blinkFrameThreshold) {
        SetState(State.Blinking);
      }

      if (currentState == State.Blinking) {
        // Hidden for the first half of each period and visible for the second. With period 0.5, it
        // is hidden from 0 to 0.25 s.
        viewRoot.gameObject.SetActive(Mathf.Repeat(stateElapsedTime, blinkPeriod) >= blinkPeriod * 0.5f);
      }

      if (currentState == State.FullFadingOut) {
        if (_amount < maxGrassCount / 2) { // Refilled while fading out
          SetState(State.Showing);
        } else {
          SetFadeAlpha(1 - stateElapsedTime / fadeOutDuration);
          if (stateElapsedTime >= fadeOutDuration) {
            SetState(State.FullHidden);
          }
        }
      }

      // The fill and frame fade over fadeOutDuration. Nothing in Update leaves this state; Reset
      // does.
      if (currentState == State.StarvationFadingOut) {
        SetFadeAlpha(1 - stateElapsedTime / fadeOutDuration);
      }
    }
  }

  void SetFadeAlpha(float alpha) {
    var color = Color.white;
    color.a = alpha;
    fillImage.color = color;
    frameImage.color = color;
  }

  void FixedUpdate() {
    if (playing) {
      // While the lock is active the drain pauses, and the lock counts down in fixed-step time
      // instead.
      if (lockedMeterDuration > 0) {
        lockedMeterDuration -= Time.fixedDeltaTime;
      } else {
        _amount -= grassDecreasePerTick;
        // The grace period counts down only while the amount is clamped at zero, and isEmpty
        // latches on once.
        if (_amount < 0) {
          _amount = 0;
          emptyTankDuration -= Time.fixedDeltaTime;
          if (!_isEmpty && emptyTankDuration <= 0) {
            _isEmpty = true;
            SetState(State.StarvationFadingOut);
          }
        }
      }
    }
    
    // Width is initial × amount/max × 2, so half a tank gives the initial width. For example, 25
    // out of 100 gives half the initial width.
    Vector2 maskSize = initialMaskSize;
    maskSize.x *= (_amount / maxGrassCount) * 2;
    maskTransform.sizeDelta = maskSize;
  }

  /// <summary>
  /// Caches the mask transforms and the mask's starting size before Reset, because SetState, Update
  /// and FixedUpdate all read them.
  /// </summary>
  void Awake() {
    _singleton = this;
    maskTransform = fillMask.transform as RectTransform;
    initialMaskSize = maskTransform.sizeDelta;
    highlightTransform = highlightMask.transform as RectTransform;
    Reset();
  }

  static GrassMeter _singleton;
  public static GrassMeter singleton {
    get {
      return _singleton;
    }
  }
}
