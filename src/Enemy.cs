/*
 * Drives a hopping enemy with its own EnemyState machine layered on the inherited Character state.
 * Each FixedUpdate advances a shared tick counter, maps Character dying or dead to
 * EnemyState.Dead, and otherwise tests for contact with the goat before running the idle and
 * moving cycle. Move takes a diagonal from AI, where the enabled diagonals are listed, starts the
 * hop and switches to Moving. When movement stops, the enemy goes back to Idle. Awake must run
 * AI.Init before the first Move, because GetRandomDirection reads the list that Init builds.
 */
using UnityEngine;
using System;
using System.Collections.Generic;



public class Enemy : Character
{
    /// <summary>
    /// Kept apart from Character.State, and every accepted change through SetEnemyState resets the
    /// tick counter.
    /// </summary>
    public enum EnemyState
    {
        Idle,
        Moving,
        KillingPlayer,
        Falling,
        Dying,
        Dead
    }

	/// <summary>
	/// RandomMovement picks a new diagonal on every hop, while LinearMovement keeps reusing the
	/// first one picked.
	/// </summary>
	public enum MovementType
	{
		RandomMovement,
		LinearMovement
    }

    /// <summary>
    /// Durations are counted in FixedUpdate ticks, and an idle or killingPlayer value of zero or
    /// less makes SetEnemyState skip that state.
    /// </summary>
    [Serializable]
    public class EnemyStateDurations
    {
        public int killingPlayer;
        public int idle = 60;
        public int dying;
    }

    [Serializable]
    public class AI
    {
        List<Direction> possibleDirections;

        // flags
        public bool moveUpLeft = true;
        public bool moveUpRight = true;
        public bool moveDownLeft = true;
        public bool moveDownRight = true;

        /// <summary>
        /// Picks uniformly among the enabled diagonals, and returns Direction.None when every flag
        /// is false.
        /// </summary>
        public Direction GetRandomDirection()
        {
            int value = UnityEngine.Random.Range(0, possibleDirections.Count);
            return possibleDirections[value];
        }

        public void Init()
        {
            possibleDirections = new List<Direction>(4);

            if (moveUpLeft)
                possibleDirections.Add(Direction.UpLeft);
            if (moveUpRight)
                possibleDirections.Add(Direction.UpRight);
            if (moveDownLeft)
                possibleDirections.Add(Direction.DownLeft);
            if (moveDownRight)
                possibleDirections.Add(Direction.DownRight);

            // With every flag off, the list stays non-empty so that index 0 from Range(0, 1) is
            // still valid.
            if (possibleDirections.Count == 0)
                possibleDirections.Add(Direction.None);
        }
    }

    public MovementType moveType;
    public EnemyStateDurations enemyStateDurations;
    public AI aiParams;
	
	public Goat.GoatState killPlayerState = Goat.GoatState.Dead;
	public Goat.GoatState killHighPlayerState = Goat.GoatState.Flailing;
    public DeathInfo.DeathBy deathBy = DeathInfo.DeathBy.Boulder;
    public bool dieWhenKillPlayer = true;

    private EnemyState _currentEnemyState;
    /// <summary>
    /// Set back to 0 by SetEnemyState and Reset, and raised by one each FixedUpdate.
    /// </summary>
    private int _elapsedEnemyStateFixedUpdates = 0;
    /// <summary>
    /// Direction.None means no direction has been chosen yet, so Move will pick one.
    /// </summary>
    private Direction lastDirection;


    public GameObject hitVFX;
    public Vector3 positionOffset;


    public AudioSource[] bounceSFX;
    public AudioSource splashSFX;

    public EnemyState currentEnemyState { get { return _currentEnemyState; } }
    public int elapsedEnemyStateFixedUpdates { get { return _elapsedEnemyStateFixedUpdates; } }

    public override void Reset()
    {
        base.Reset();

        _currentEnemyState = EnemyState.Idle;
        _elapsedEnemyStateFixedUpdates = 0;
        lastDirection = Direction.None;
    }

	/// <summary>
	/// Zero-length states redirect instead of being stored. With idle = 0, a request for Idle calls
	/// Move, and Move sets Moving. A request for KillingPlayer with killingPlayer = 0 becomes Idle,
	/// which can chain on into Move.
	/// </summary>
	public void SetEnemyState(EnemyState newState)
	{
		if(newState == EnemyState.Idle && enemyStateDurations.idle <= 0)
		{
			Move();
		}
        else if ((newState == EnemyState.KillingPlayer && enemyStateDurations.killingPlayer <= 0))
        {
            SetEnemyState(EnemyState.Idle);
        }
		else
		{
			_currentEnemyState = newState;
			_elapsedEnemyStateFixedUpdates = 0;
		}
	}

    void SpawnHitVFX()
    {
        if (hitVFX != null)
        {
            Vector3 pos = this.transform.position + positionOffset;
            Instantiate(hitVFX, pos, Quaternion.identity);
        }
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();

        // Counted before the checks, so the first tick after a state change reads 1.
        _elapsedEnemyStateFixedUpdates++;

        // While Character is dying or dead, the enemy is kept at Dead every tick and skips
        // collision and AI; EnemySpawner removes enemies in this state.
        if(currentState == State.Dying || currentState == State.Dead)
        {
            SetEnemyState(EnemyState.Dead);
            return;
        }
        else if(currentState == State.Sinking)
        {
            return;
        }

        if (GameController.singleton.goat.IsAlive())
        {
			Goat goat = GameController.singleton.goat;

            // A cheap check comes first: the distance test runs only if any of the enemy's
            // current, target or previous tiles matches any of the goat's.
            if(currentTile != null && (currentTile == goat.currentTile || currentTile == goat.targetTile || currentTile == goat.previousTile) ||
                targetTile != null && (targetTile == goat.currentTile || targetTile == goat.targetTile || targetTile == goat.previousTile) ||
                previousTile != null && (previousTile == goat.currentTile || previousTile == goat.targetTile || previousTile == goat.previousTile))
            {
                var posDiff = this.transform.position - goat.transform.position;
                var distSqr = posDiff.sqrMagnitude;

                // Squared distances are compared so no square root is needed; with radii 0.4 and
                // 0.6, a hit means less than 1.0 apart.
                float minDist = collisionRadius + goat.collisionRadius;
                minDist *= minDist;

                if(distSqr < minDist)
                {
                    // A super goat reverses the outcome and the enemy dies instead.
                    if(goat.superGoat)
                    {
                        SetState(State.Dead);
                    }
                    else
                    {
                        KillPlayer();
                    }
                }
            }
        }

        if(_currentEnemyState == EnemyState.Idle)
		{
			// With the default idle = 60, the enemy waits 60 ticks between hops.
			if(_elapsedEnemyStateFixedUpdates >= enemyStateDurations.idle)
			{
				Move();
			}
		}
		else if(_currentEnemyState == EnemyState.Moving)
		{
			// A falling enemy stays Moving until it lands.
			if(!IsMoving() && currentState != State.Falling)
			{
				SetEnemyState(EnemyState.Idle);
			}
		}
	}

	void Move()
	{
		// For linear movement, the random pick happens only on the first hop after Reset.
		if(moveType == MovementType.RandomMovement || lastDirection == Direction.None)
		{
			lastDirection = aiParams.GetRandomDirection();
		}

		MoveInDirection(lastDirection);

        PlaySound(bounceSFX);

		SetEnemyState(EnemyState.Moving);
	}

    protected override void HandleCharacterChangedState(State newState, State prevState)
    {
        base.HandleCharacterChangedState(newState, prevState);

        // Entering Sinking plays the splash and sets Dying; after that, FixedUpdate returns early
        // while the character sinks.
        if(newState == State.Sinking)
        {
            PlaySound(splashSFX);
            SetEnemyState(EnemyState.Dying);
        }
    }

    protected override void HandleCharacterExitedTile(TileLogic tile)
    {
        base.HandleCharacterExitedTile(tile);

        // Leaving a tile puts the enemy back in Moving, so the Moving-to-Idle check applies again.
        SetEnemyState(EnemyState.Moving);
    }

    void KillPlayer()
    {
        Goat goat = GameController.singleton.goat;

        if (goat.IsAlive())
        {
			// A high kill happens when the goat is in a big jump or is at or above the enemy's
			// height: the goat flails in the enemy's direction and slow motion starts.
			if(goat.currentGoatState == Goat.GoatState.JumpingBig || (goat.transform.position.y >= transform.position.y) )
			{
				goat.SetFlailDirection(currentDirection);
				goat.SetGoatState(killHighPlayerState);
                SpawnHitVFX();

                GameController.singleton.SlowMo();
			}
			else
			{
                SpawnHitVFX();
				goat.SetGoatState(killPlayerState);
			}

            GameController.singleton.deathInfo.deathBy = deathBy;
            GameController.singleton.gameCamera.Shake();
            // With killingPlayer at zero or less, this becomes Idle at once.
            SetEnemyState(EnemyState.KillingPlayer);

            if(dieWhenKillPlayer)
            {
                // Setting Dead here makes the next FixedUpdate move EnemyState to Dead.
                SetState(State.Dead);
            }
        }
    }

	protected override void Awake()
	{
		base.Awake();
		// Builds the direction list before any Move can read it.
		aiParams.Init();
	}
}
