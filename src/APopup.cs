using System;
using UnityEngine;

/// <summary>
/// Base of the popups. Show activates the popup's object (so a subclass's OnEnable refreshes it)
/// and plays "in"; Hide plays "out" and deactivates the object after duration; Close hides it and
/// raises OnClosed.
/// </summary>
public class APopup : MonoBehaviour {

    public enum State {
        In,
        Idle,
        Out,
        Done
    }

    public Animator animator;
    public float duration = 0.25f;

    public event Action<APopup> OnClosed;

    private State _currentState = State.Done;
    private float stateElapsedTime;

    /// <summary>
    /// Done deactivates the popup at once (the HUD hides new popups this way).
    /// </summary>
    public void SetState(State newState) {
        if (newState == State.In) {
            gameObject.SetActive(true);
            animator.Play("in");
        }
        else if (newState == State.Out) {
            animator.Play("out");
        }
        else if (newState == State.Done) {
            gameObject.SetActive(false);
        }

        _currentState = newState;
        stateElapsedTime = 0f;
    }

    void Update() {
        stateElapsedTime += Time.deltaTime;

        if (_currentState == State.In && stateElapsedTime >= duration) {
            SetState(State.Idle);
        }
        else if (_currentState == State.Out && stateElapsedTime >= duration) {
            SetState(State.Done);
        }
    }

    public void Show() {
        SetState(State.In);
    }

    /// <summary>
    /// Hiding a popup that is already hiding or hidden is ignored.
    /// </summary>
    public void Hide() {
        if (IsShowing()) {
            SetState(State.Out);
        }
    }

    /// <summary>
    /// The close button's handler. Only a showing popup closes, so OnClosed is raised once per
    /// Show even if close is pressed again during the out animation.
    /// </summary>
    public void Close() {
        if (IsShowing()) {
            Hide();
            if (OnClosed != null) {
                OnClosed(this);
            }
        }
    }

    bool IsShowing() {
        return _currentState == State.In || _currentState == State.Idle;
    }
}
