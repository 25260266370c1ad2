using UnityEngine;
using System;

/**
 * A common component for periodic game functionality.
 * It has three main parts: periodic, cooldown, and a callback.
 * It can be used to manage any kind of periodic, callback-style logic in the tiles.
 * For instance, the periodic tile turns spikes up for a certain duration,
 * and spikes down for a certain duration. duration can be 0, meaning that the component
 * plays for 0 seconds.
 * duration and cooldown are optional; you can have duration with no cooldown, and vice-versa.
 * The callback is fired at the start of the active period.
 */
public class PeriodicComponent : MonoBehaviour {
    /**
     * Models an amount of time in the periodic game logic.
     * Each phase has a duration associated with it.
     * Specify a base duration: e.g. 1 second.
     * Also specify an optional, additional amount which gets added
     * to the base value: a random amount up to 1 second, for instance.
     * This gets determined at the start of a period, and is fixed for the duration of that period.
     */
    [System.Serializable]
    public class Duration {
        public enum Mode {
            ComputeRandomAtStart,
            RandomizeEachPeriod
        }

        public float baseValue;
        public float rndIncrease;
        public Mode randomMode;

        public float duration { get; set; }

        private float _elapsedTime;
        public float elapsedTime { get { return this._elapsedTime; } }

        public void Init() {
            // e.g. baseValue 1 and rndIncrease 0.5 give 1 to 1.5 s. A negative result is clamped
            // to 0.
            duration = baseValue + UnityEngine.Random.Range(0f, rndIncrease);

            if(duration < 0f) {
                Debug.LogWarning("Duration cannot be negative ("+duration+"). Setting to zero.");
                duration = 0f;
            }

            _elapsedTime = 0;
        }

        /**
         * Updates the duration by the specified delta and returns the remaining delta if any.
         * if this phase should be over and the machine should go on to the next phase.
         * returns a positive value representing the time left waiting when the duration elapses.
         * If the duration doesn't elapse yet, it returns -1.
         */
        public float FixedUpdate(float delta) {
            // Returns -1 while running. Otherwise it returns the overshoot, which is passed to the
            // next phase, e.g. duration 0.5, elapsed 0.49, delta 0.02 returns 0.01. A return of 0
            // still means finished.
            this._elapsedTime += delta;
            if(this._elapsedTime >= this.duration) {
                delta = this._elapsedTime - this.duration;
                // Only elapsed time resets; duration is kept, so every period repeats the same
                // length until Init runs again.
                this._elapsedTime = 0;
                return delta;
            }
            return -1;
        }
    }

    /**
     * Initial phase before the periodic component beings.
     */
    public Duration initialDelay;

    /**
     * Represents the cast phase, when the component "powers up" for activation as a character would by casting a spell.
     * One can hook callbacks using OnCast to implement any behavior for the cast phase.
     * Think of it as a defensive period from an attack. For spikes, the spikes are going up, and one can be standing on the tile and still survive.
     * Can be zero.
     */
    public Duration cast;
    
    /**
     * Represents the perform or attacking phase, when the component goes into its active state.
     * Can be as a character stepping into an attack, or the activation of the component's ability.
     * One can hook callbacks using OnPerform to implement any behavior for the perform phase.
     * Can be zero length, in which case the component will just go into the next phase, cooldown.
     */
    public Duration perform;
    
    /**
     * Rest period after which the component will go into cast again.
     * Can be zero to not include a rest period.
     * One can hook callbacks using OnCooldown to implement any behavior for the cooldown phase.
     */
    public Duration cooldown;

    /** Invoked when the periodic component goes into the Casting state at the very beginning of the Cast phase */
    public event Action<PeriodicComponent> OnCast;

    /** Invoked when the periodic component goes into the Performing state at the very beginning of the Perform phase */
    public event Action<PeriodicComponent> OnPerform;

    /** Invoked when the periodic component goes into the Cooldown state at the very beginning of the Cooldown phase */
    public event Action<PeriodicComponent> OnCooldown;

    public enum State {
        InitialDelay,
        Casting,
        Performing,
        Cooldown
    }

    private State _currentState;
    public State currentState { get { return this._currentState; } }

    private int _count;
    public int count { get { return this._count; } }

	public void OnReuse() {
        // A reuse re-randomizes every duration.
        this.initialDelay.Init();
        this.cast.Init();
        this.perform.Init();
        this.cooldown.Init();

        this._currentState = State.InitialDelay;
        this._count = 0;
	}

    public bool IsCasting() {
        return this.currentState == State.Casting;
    }

    public bool IsPerforming() {
        return this.currentState == State.Performing;
    }

    public bool IsOnCooldown() {
        return this.currentState == State.Cooldown;
    }

    /// <summary>
    /// The phases are checked in sequence so leftover delta flows on. A finished phase can start
    /// the next in the same step, and zero-length phases are passed straight through. InitialDelay
    /// runs once per reuse; after that, Cooldown loops back to Casting.
    /// </summary>
    protected void FixedUpdate() {

        float delta = Time.fixedDeltaTime;

        if(this.currentState == State.InitialDelay) {
            delta = this.initialDelay.FixedUpdate(delta);
            if(delta >= 0)
                this.SetState(State.Casting);
        }

           if(this.currentState == State.Cooldown) {
            delta = this.cooldown.FixedUpdate(delta);
            if(delta >= 0)
                this.SetState(State.Casting);
        }

        if(this.currentState == State.Casting) {
            delta = this.cast.FixedUpdate(delta);
            if(delta >= 0)
                this.SetState(State.Performing);
        }

        if(this.currentState == State.Performing) {
            delta = this.perform.FixedUpdate(delta);
            if(delta >= 0)
                this.SetState(State.Cooldown);
        }
    }

    /** Sets the state and invokes the callbacks as applicable  */
    private void SetState(State newState) {
        // Callbacks fire before _currentState changes, so handlers still see the previous state in
        // currentState.
        if(newState == State.Casting) {
            DrawDebug(Color.yellow, this.cast.duration);
            // notify about beginning of casting
            if(OnCast != null) {
                OnCast(this);
            }
        } else if(newState == State.Performing) {
            DrawDebug(Color.red, this.perform.duration);
            // notify about beginning of performing
            if(OnPerform != null) {
                OnPerform(this);
            }
        } else if(newState == State.Cooldown) {
            DrawDebug(Color.gray, this.cooldown.duration);
            // notify about beginning of cooldown
            if(OnCooldown != null) {
                OnCooldown(this);
            }
        }

        this._currentState = newState;
    }

    /** Used for debugging  */
    private void DrawDebug(Color color, float duration) {
    }

	void Start () {
        // If all three are zero, every callback would fire on every step. The forced 1 s cooldown
        // lasts only until the next OnReuse, which recomputes the durations.
        if(cast.duration <= 0.01f && perform.duration <= 0.01f && cooldown.duration <= 0.01f) {
            Debug.LogError("Cast, Perform and Cooldown cannot all have durations zero for " + this + ". Setting the cooldown to 1 second.", this.gameObject);
            cooldown.duration = 1f;
        }
	}

	/// <summary>
	/// Durations are computed here so Start can check them.
	/// </summary>
	void Awake () {
        OnReuse();
	}
}
