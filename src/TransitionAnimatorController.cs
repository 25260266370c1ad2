using System;
using UnityEngine;

/// <summary>
/// A full-screen cover that hides screen switches: TransitionIn covers the screen and then calls
/// back, TransitionOut uncovers it. Its animator plays "in", "idle" (covered) and "out".
/// </summary>
public class TransitionAnimatorController : MonoBehaviour {

    public enum State {
        Done,
        In,
        Idle,
        Out
    }

    public Animator animator;
    public float duration = 0.2f;

    private State _currentState = State.Done;
    private float stateElapsedTime;
    private Action<TransitionAnimatorController> callback;

    public void TransitionDirectlyToIdle() {
        callback = null;
        SetState(State.Idle);
    }

    /// <summary>
    /// Calls back once the screen is covered; at once if it already is. A later TransitionIn or
    /// TransitionOut replaces a callback still waiting.
    /// </summary>
    public void TransitionIn(Action<TransitionAnimatorController> onCovered) {
        callback = onCovered;
        if (_currentState == State.Idle) {
            Finish();
        }
        else if (_currentState != State.In) {
            SetState(State.In);
        }
    }

    /// <summary>
    /// Calls back (when not null) once the screen is uncovered; at once if it already is, so an
    /// uncovered screen never replays "out".
    /// </summary>
    public void TransitionOut(Action<TransitionAnimatorController> onUncovered) {
        callback = onUncovered;
        if (_currentState == State.Done) {
            Finish();
        }
        else if (_currentState != State.Out) {
            SetState(State.Out);
        }
    }

    void SetState(State newState) {
        if (newState == State.In) {
            animator.Play("in");
        }
        else if (newState == State.Idle) {
            animator.Play("idle");
        }
        else if (newState == State.Out) {
            animator.Play("out");
        }

        _currentState = newState;
        stateElapsedTime = 0f;
    }

    void Update() {
        // Fixed 1/30 step per frame, as PauseScreen's fades: transitions also run while
        // Time.timeScale is 0 (paused, slow motion), and take the same frames in tests.
        stateElapsedTime += 1/30.0f;

        if (_currentState == State.In && stateElapsedTime >= duration) {
            SetState(State.Idle);
            Finish();
        }
        else if (_currentState == State.Out && stateElapsedTime >= duration) {
            SetState(State.Done);
            Finish();
        }
    }

    /// <summary>
    /// The callback is cleared before it runs, so it may start the next transition itself.
    /// </summary>
    void Finish() {
        Action<TransitionAnimatorController> c = callback;
        callback = null;
        if (c != null) {
            c(this);
        }
    }
}
