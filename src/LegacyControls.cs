/*
 * Turns touch input into one-frame jump commands in four diagonal directions, plus a held crouch
 * direction. UpdateControls must be called once per frame before the InputCommand queries. A touch
 * that begins outside the dead zones starts a gesture, which ends as a tap on release or as a
 * swipe once it moves far enough. The chosen control scheme decides how a tap picks its direction
 * and how crouching is aimed. The last completed direction is remembered for the tap-forward
 * scheme.
 */
using UnityEngine;

public class LegacyControls : AGoatControls 
{
    /// <summary>
    /// The swipe threshold is a fraction of the shorter screen side, so it scales with the device.
    /// </summary>
    private const float SWIPE_RADIUS = 0.059375f;

    // Swipe
    private Touch touchStart;

    // Gestures
    private bool commandInProgress;

    // Inputs
    private bool command = false;
    private bool left = false;
    private bool down = false;

    // Extra Inputs for Swipe + Tap Forward
    private bool lastLeft = false;
    private bool lastDown = false;

    // Crouch
    private Character.Direction crouchDirection;
    /// <summary>
    /// A touch below this fraction of the screen height counts as "down". On a 1920-pixel-high
    /// screen, that means y &lt; about 505.
    /// </summary>
    public float goatPosYScreenPercent = 0.263f;

    // Stupid Input.touchCount is wrong on the first frame
    private bool ignoreFirstFrame = true;

    /// <summary>
    /// Clears the gesture state and sets the first-frame skip again.
    /// </summary>
    public override void Reset() {
        touchStart = new Touch();
        commandInProgress = false;

        command = false;
        left = false;
        down = false;

        lastLeft = false;
        lastDown = false;

        ignoreFirstFrame = true;
        crouchDirection = Character.Direction.None;
    }

	public override void UpdateControls() {
        // The first frame after Reset is ignored entirely, including any touch that begins on it.
        if (ignoreFirstFrame) {
            ignoreFirstFrame = false;
            return;
        }

        // Clear input signals
        command = false;
        left = false;
        down = false;

        // Start detecting gestures
        if (Input.touchCount > 0) {
            if (Input.GetTouch(0).phase == TouchPhase.Began) {
                // Only a touch that begins outside the dead zones starts a gesture, and its
                // starting state is kept for later comparisons.
                if (TestDeadZones(Input.GetTouch(0).position)) {
                    touchStart = Input.GetTouch(0);
                    commandInProgress = true;
                }
            }
        }

        // We've been polling for some gesture
        if (commandInProgress) {
            ControlSchemes scheme = controlScheme;

            // End when the finger is released
            // We want to give swipes a chance first, listed as a fail condition
            if (scheme != ControlSchemes.Swipe_only) {
                // In FourWayTap_only, once play has started, the tap fires on the same frame the
                // touch begins, without waiting for release.
                if (Input.touchCount == 0 || 
                    Input.GetTouch(0).phase == TouchPhase.Ended || 
                    Input.GetTouch(0).phase == TouchPhase.Canceled ||
                    (scheme == ControlSchemes.FourWayTap_only && GameController.singleton.playerHasMoved)) {

                    commandInProgress = false;

                    // Validate the tap
                    command = true;

                    if (scheme == ControlSchemes.TapForward_plus_Swipe) {
                        // Do not determine left and down from touch.
                        // Instead, assume that they're still executing the 
                        // last jump until the swipe.
                        left = lastLeft;
                        down = lastDown;

                    } else {
                        Touch touch = Input.touchCount > 0 ? Input.GetTouch(0) : touchStart;
                        // Shifting right by one halves the width, so on a 1080-pixel-wide screen a
                        // touch with x < 540 counts as left.
                        left = touch.position.x < Screen.width >> 1;
                        if (scheme != ControlSchemes.TapForward_plus_Swipe) {
                            down = touch.position.y < Screen.height * goatPosYScreenPercent; 
                        }
                    }   
                }
            }

            // The swipe test runs only when no tap fired this frame, and because commandInProgress
            // is cleared, a gesture yields at most one command.
            if (!command && Input.touchCount > 0) {
                if (Input.GetTouch(0).phase == TouchPhase.Moved) {
                    int minScreenDim = Mathf.Min(Screen.width, Screen.height);
                    float swipeDecisionRadius = SWIPE_RADIUS * minScreenDim;
                    // The distance is compared squared to avoid a square root. With a shorter side
                    // of 1080, the radius is about 64 pixels, so the threshold is about 4112.
                    swipeDecisionRadius *= swipeDecisionRadius;
                    
                    bool movedEnough = Vector2.SqrMagnitude(touchStart.position - Input.GetTouch(0).position) > swipeDecisionRadius;
                    if (movedEnough) {
                        commandInProgress = false;
                        command = true;
                        
                        // Direction comes from finger travel: moving left or down, or not moving
                        // on that axis, sets left or down.
                        left = touchStart.position.x >= Input.GetTouch(0).position.x;
                        down = touchStart.position.y >= Input.GetTouch(0).position.y;
                    }
                }
            }

            // While a gesture is held without a command, the crouch direction is aimed according
            // to the control scheme.
            if (!command) {
                if (scheme == ControlSchemes.FourWayTap_plus_Swipe) {
                    bool touchLeft = touchStart.position.x < Screen.width >> 1;
                    bool touchDown = touchStart.position.y < Screen.height * goatPosYScreenPercent;
                    if (touchLeft && touchDown) {
                        crouchDirection = Character.Direction.DownLeft;
                    } else if (!touchLeft && touchDown) {
                        crouchDirection = Character.Direction.DownRight;
                    } else if (touchLeft && !touchDown) {
                        crouchDirection = Character.Direction.UpLeft;
                    } else {
                        crouchDirection = Character.Direction.UpRight;
                    }
                } else if (scheme == ControlSchemes.TapForward_plus_Swipe) {
                    Character.Direction goatDirection = GameController.singleton.goat.currentDirection;
                    // When the goat already faces downward, it keeps that facing. Otherwise the
                    // side of the screen picks between the two upward directions.
                    if (goatDirection == Character.Direction.DownLeft || goatDirection == Character.Direction.DownRight) {
                        crouchDirection = goatDirection;
                    } else {
                        bool touchLeft = touchStart.position.x < Screen.width >> 1;
                        crouchDirection = touchLeft ? Character.Direction.UpLeft : Character.Direction.UpRight;
                    }
                } else {
                    crouchDirection = GameController.singleton.goat.currentDirection;
                }
            }
        } else {
            // When no gesture is in progress, the crouch direction is cleared.
            crouchDirection = Character.Direction.None;
        }

        // Only completed commands are remembered, for use by TapForward_plus_Swipe taps.
        if (command) {
            lastLeft = left;
            lastDown = down;
        }
    }

    /// <summary>
    /// Coordinates start at the bottom-left. The touch is rejected in the top-right corner (x ≥ 80%
    /// and y ≥ 87%). Outside Playing, it is also rejected in the bottom-left area up to 25% of the
    /// width and buttonWidth of the height, which is 0.27 or 0.16, or only the bottom edge when the
    /// flags leave the value at 0.
    /// </summary>
    private bool TestDeadZones(Vector2 pos) {
        float buttonWidth = 0;
        if (FeatureFlags.LEADERBOARDS_ENABLED || !FeatureFlags.SWAP_ITEM_AND_LEADERBOARD_BUTTONS) {
            buttonWidth = FeatureFlags.SWAP_ITEM_AND_LEADERBOARD_BUTTONS ? 0.27f : 0.16f;
        }
        return (pos.x < Screen.width * 0.8f || pos.y < Screen.height * 0.87f) && 
                (GameController.singleton.currentState == GameController.State.Playing || pos.x > Screen.width * 0.25f || pos.y > Screen.height * buttonWidth);
    }

    /// <summary>
    /// Each directional query combines the one-frame command with the left and down flags, so
    /// exactly one of the four is true on a frame that has a command.
    /// </summary>
    public override bool InputCommandUpLeft() {
        return command && !down && left;
    }

    public override bool InputCommandUpRight() {
        return command && !down && !left;
    }

    public override bool InputCommandDownLeft() {
        return command && down && left;
    }

    public override bool InputCommandDownRight() {
        return command && down && !left;
    }

    public override Character.Direction InputCommandCrouch() {
        return crouchDirection;
    }

    private bool KeyCombination(KeyCode code1, KeyCode code2) {
        return Input.GetKey(code1) && Input.GetKeyDown(code2) || Input.GetKeyDown(code1) && Input.GetKey(code2);
    }
}
