/*
 * Animates a row of buttons in and out with a small timed state machine. Show enters DelayIn, and
 * Update moves DelayIn to In after delayInDuration, then In to Idle and Out to Done after
 * duration. Each transition turns the buttons' active or interactable flags on or off. The object
 * needs an Animator with "in" and "out" states.
 */
using UnityEngine.UI;
using UnityEngine;

public class HUDBottomButtons : MonoBehaviour {

    public enum State {
        DelayIn,
        In,
        Idle,
        Out,
        Done
    }

    /// <summary>
    /// Null entries are skipped by both bulk setters.
    /// </summary>
    public Button[] buttons;
    public float delayInDuration = 0.2f;

    float stateElapsedTime = 0.0f;
    float duration = 0.5f;

    /// <summary>
    /// Starts in Done, so a set is hidden and inactive until Show.
    /// </summary>
    State _currentState = State.Done;
    public State currentState {
        get {
            return _currentState;
        }
    }

    /// <summary>
    /// Entering In activates the buttons and plays "in". They become interactable at Idle and
    /// non-interactable at Out. Every transition resets stateElapsedTime, so each state times
    /// itself from zero.
    /// </summary>
    void SetState(State newState) {
        if (newState == State.DelayIn) {
            SetButtonsEnabled(false);
        }
        else if (newState == State.In) {
            Animator animator = GetComponent<Animator>();
            animator.Play("in");
            SetButtonsEnabled(true);
        }
        else if (newState == State.Idle) {
            SetButtonsInteractable(true);
        }
        else if (newState == State.Out) {
            Debug.Log(this + " going into OUT state");
            Animator animator = GetComponent<Animator>();
            if (_currentState == State.In) { // optimization for mid-blend transitions
                animator.CrossFade("out", 0.067f);
            }
            else {
                animator.Play("out");
            }
            SetButtonsInteractable(false);
        }
        else if (newState == State.Done) {
            SetButtonsEnabled(false);
        }

        _currentState = newState;
        stateElapsedTime = 0.0f;
    }

    void Update() {
        // Idle and Done have no timeout. With the defaults, Show reaches In after 0.2 s and Idle
        // 0.5 s later.
        stateElapsedTime += Time.deltaTime;

        if (_currentState == State.DelayIn && stateElapsedTime >= delayInDuration) {
            SetState(State.In);
        }
        else if (_currentState == State.In && stateElapsedTime >= duration) {
            SetState(State.Idle);
        }
        else if (_currentState == State.Out && stateElapsedTime >= duration) {
            SetState(State.Done);
        }
    }

    public void Show() {
        // Restarts from DelayIn even if already showing, which deactivates the buttons for the
        // delay.
        SetState(State.DelayIn);
    }

    public void Hide() {
        // Ignored while Out or Done, so the out animation is not restarted.
        if (_currentState != State.Out && _currentState != State.Done) {
            SetState(State.Out);
        }
    }

    public bool IsShowing() {
        return _currentState == State.DelayIn || _currentState == State.In || _currentState == State.Idle;
    }

    public void SetButtonsEnabled(bool enabled) {
        for (int i = 0; i < buttons.Length; ++i) {
            if (buttons[i] != null) {
                buttons[i].gameObject.SetActive(enabled);
            }
        }
    }

    public void SetButtonsInteractable(bool enabled) {
        for (int i = 0; i < buttons.Length; ++i) {
            if (buttons[i] != null) {
                buttons[i].interactable = enabled;
            }
        }
    }
}
