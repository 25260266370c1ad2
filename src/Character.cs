/*
 * Runs a grid-walking character as a state machine that advances once per physics step. Callers
 * start a move with MoveInDirection, for a single step, or JumpToNextValidTileInDirection, which
 * searches up to ten tiles ahead. Both pick a target tile and altitude, then call SetState, which
 * may swap the requested state for another and sets up the jump arc. FixedUpdate counts steps in
 * the current state, moves through the preparation states, and moves the transform along jump arcs
 * and through falling and sinking. It commits whole-unit movement into worldX, worldY and worldZ.
 * Changes of state, direction and tile are forwarded to an attached CharacterView, which is
 * rebound whenever the ViewReplacement swaps its view.
 */
using System;
using UnityEngine;

public class Character : MonoBehaviour, IResettable
{
	/// <summary>
	/// Limits the tile search in JumpToNextValidTileInDirection. When that search finds nothing, it
	/// is also used as the jump's tile distance and its altitude change.
	/// </summary>
	private const int MAX_JUMP_SEARCH_DISTANCE = 10;

	public float jumpUpForce = 0.1f;

	public float jumpDownForce = 0.1f;

	public float jumpBigForce = 0.3f;

	public float jumpFlatForce = 0.1f;

	/// <summary>
	/// Subtracted from movVertical on every fixed step while Falling or Sinking.
	/// </summary>
	public float fallingGravity = 0.01f;

	/// <summary>
	/// While Sinking, movVertical is multiplied by this before gravity is applied, so the sinking
	/// speed settles instead of growing.
	/// </summary>
	public float sinkingFriction = 0.65f;

	/// <summary>
	/// When true, a step onto any lower tile targets only worldY - 1, and the rest of the drop is
	/// handled by the Falling state after landing.
	/// </summary>
	public bool simplifyBigJumpDown = true;

	public float collisionRadius = 0.5f;

	/// <summary>
	/// Both thresholds are fractions of PercentToTargetTile, used by EffectiveTileForCharacter.
	/// </summary>
	public float previousTileCollisionThreshold = 0.3f;

	public float targetTileCollisionThreshold = 0.3f;

	/// <summary>
	/// When true, landing zeroes movVertical, so any leftover arc velocity is not carried into the
	/// next state.
	/// </summary>
	public bool comicalJumpFreeze;

	private CharacterView _characterView;

	public CharacterView characterView
	{
		get
		{
			return this._characterView;
		}
	}

	/// <summary>
	/// Integer grid coordinates. During a jump they change only when accumulated movement crosses a
	/// whole unit, so they can lag the transform by less than one tile.
	/// </summary>
	public int worldX { get; set; }

	public int worldY { get; set; }

	public int worldZ { get; set; }

	/// <summary>
	/// Every duration is counted in FixedUpdate steps, compared against _elapsedStateFixedUpdates.
	/// </summary>
	public Character.StateDurations stateFixedUpdateDurations;

	private Character.Direction _currentDirection;

	public Character.Direction currentDirection
	{
		get
		{
			return this._currentDirection;
		}
		set
		{
			// The view is notified even when the new direction equals the old one.
			Character.Direction oldDirection = this._currentDirection;
			this._currentDirection = value;
			this.HandleCharacterChangedDirection(this._currentDirection, oldDirection);
		}
	}

	/// <summary>
	/// Returns the diagonal opposite of the current direction, or None when the direction is None.
	/// </summary>
	public Character.Direction inverseDirection
	{
		get
		{
			if (this._currentDirection == Character.Direction.UpLeft)
			{
				return Character.Direction.DownRight;
			}
			if (this._currentDirection == Character.Direction.UpRight)
			{
				return Character.Direction.DownLeft;
			}
			if (this._currentDirection == Character.Direction.DownLeft)
			{
				return Character.Direction.UpRight;
			}
			if (this._currentDirection == Character.Direction.DownRight)
			{
				return Character.Direction.UpLeft;
			}
			return Character.Direction.None;
		}
	}

	private Character.State _currentState;

	private Character.State _previousState;

	/// <summary>
	/// SetState resets this to 0 and FixedUpdate increments it first thing, so the first step in a
	/// new state sees 1.
	/// </summary>
	private int _elapsedStateFixedUpdates;

	public Character.State currentState
	{
		get
		{
			return this._currentState;
		}
	}

	public Character.State previousState
	{
		get
		{
			return this._previousState;
		}
	}

	public int elapsedStateFixedUpdates
	{
		get
		{
			return this._elapsedStateFixedUpdates;
		}
	}

	private TileLogic _currentTile;

	private TileLogic _targetTile;

	private TileLogic _previousTile;

	/// <summary>
	/// Fractional horizontal and altitude movement from jump steps that has not yet been committed
	/// to the integer world coordinates.
	/// </summary>
	private Vector3 accumulatedRootMovement;

	/// <summary>
	/// Vertical distance moved since Falling or Sinking began. While falling it keeps only the
	/// fraction left after whole tiles are committed.
	/// </summary>
	private float accumulatedFallY;

	private int accumulatedFallTiles;

	/// <summary>
	/// Running sum of the arc's vertical offset during a jump. It is cleared on landing.
	/// </summary>
	private float _jumpOffsetY;

	/// <summary>
	/// Vertical velocity added to the transform each step. During jumps movGravity is taken from it
	/// after each step.
	/// </summary>
	private float movVertical;

	private float movGravity;

	/// <summary>
	/// Horizontal tiles covered by the current jump. It divides the distance into per-step
	/// increments.
	/// </summary>
	private int tileJumpDistance;

	private int targetAltitude;

	private int prevAltitude;

	/// <summary>
	/// Length of the current jump in fixed steps. It starts at 1 because FixedUpdate divides by it.
	/// </summary>
	private int jumpFrameCount;

	public TileLogic currentTile
	{
		get
		{
			return this._currentTile;
		}
		set
		{
			// Acts only on an actual change. The old tile becomes previousTile and gets an exit
			// notification before the new tile gets an enter notification. Null is accepted on
			// either side.
			if (this._currentTile != value)
			{
				this.previousTile = this._currentTile;
				if (this._currentTile != null)
				{
					this.HandleCharacterExitedTile(this._currentTile);
				}
				this._currentTile = value;
				if (this._currentTile != null)
				{
					this.HandleCharacterEnteredTile(this._currentTile);
				}
			}
		}
	}

	public TileLogic targetTile
	{
		get
		{
			return this._targetTile;
		}
		set
		{
			this._targetTile = value;
			// Clearing the target with null sends no notification.
			if (this._targetTile != null)
			{
				this.HandleCharacterWillEnterTile(this._targetTile);
			}
		}
	}

	public TileLogic previousTile
	{
		get
		{
			return this._previousTile;
		}
		set
		{
			this._previousTile = value;
		}
	}

	public float jumpOffsetY
	{
		get
		{
			return this._jumpOffsetY;
		}
	}

	public int JumpFrameCount
	{
		get
		{
			return this.jumpFrameCount;
		}
	}

	private ViewReplacement viewReplacement;

	/// <summary>
	/// Tiles are cleared through their fields, so the view receives no exit notification. The
	/// direction goes through its setter, so it does receive a direction change. _previousState is
	/// left as it was.
	/// </summary>
	public virtual void Reset()
	{
		base.transform.localPosition = Vector3.zero;
		if (this._characterView != null)
		{
			this._characterView.OnReuse();
		}
		this.worldX = 0;
		this.worldY = 0;
		this.worldZ = 0;
		this.currentDirection = Character.Direction.None;
		this._currentState = Character.State.Idle;
		this._elapsedStateFixedUpdates = 0;
		this._currentTile = null;
		this._targetTile = null;
		this._previousTile = null;
		this.accumulatedRootMovement = Vector3.zero;
		this.accumulatedFallY = 0f;
		this.accumulatedFallTiles = 0;
		this._jumpOffsetY = 0f;
		this.movVertical = 0f;
		this.movGravity = 0f;
		this.tileJumpDistance = 1;
		this.targetAltitude = 0;
		this.prevAltitude = 0;
		this.jumpFrameCount = 1;
		this.firstUpdate = true;
	}

	/// <summary>
	/// The requested state may be replaced, and the replacement goes through SetState again.
	/// Preparing states are skipped when their duration is zero or less, and Idle on a sinking tile
	/// becomes Sinking.
	/// </summary>
	public virtual void SetState(Character.State newState)
	{
		// With a prepareForJump of zero or less, both up and down preparations jump straight away.
		if (this.stateFixedUpdateDurations.prepareForJump <= 0)
		{
			if (newState == Character.State.PreparingForJumpUp)
			{
				this.SetState(Character.State.JumpingUp);
				return;
			}
			if (newState == Character.State.PreparingForJumpDown)
			{
				this.SetState(Character.State.JumpingDown);
				return;
			}
		}
		if (newState == Character.State.PreparingForJumpFlat && this.stateFixedUpdateDurations.prepareForJumpFlat <= 0)
		{
			this.SetState(Character.State.JumpingFlat);
			return;
		}
		if (newState == Character.State.Idle)
		{
			TileLogic tileAt = GameController.singleton.level.GetTileAt(this.worldX, this.worldZ);
			if (tileAt != null && tileAt.sinks)
			{
				this.SetState(Character.State.Sinking);
				return;
			}
			// Only a real Idle zeroes movVertical, so Sinking starts with whatever vertical
			// velocity remains.
			this.movVertical = 0f;
		}
		if (newState == Character.State.JumpingUp || newState == Character.State.JumpingDown || newState == Character.State.JumpingFlat)
		{
			// Starting a jump leaves the current tile, which sends the exit notification and
			// records it as previousTile.
			this.currentTile = null;
		}
		// Runs before the view is notified, so the view's handler already sees the jumpFrameCount
		// for the new jump.
		this.ComputeJumpPhysicsForState(newState);
		if (newState == Character.State.Falling || newState == Character.State.Sinking)
		{
			this.accumulatedFallY = 0f;
			this.accumulatedFallTiles = 0;
		}
		// The view is notified while _currentState still holds the old state.
		this.HandleCharacterChangedState(newState, this._currentState);
		this._previousState = this._currentState;
		this._currentState = newState;
		this._elapsedStateFixedUpdates = 0;
	}

	protected virtual void HandleCharacterChangedState(Character.State newState, Character.State prevState)
	{
		if (this._characterView != null)
		{
			this._characterView.HandleCharacterChangedState(this, newState, prevState);
		}
	}

	protected virtual void HandleCharacterChangedDirection(Character.Direction currentDirection, Character.Direction oldDirection)
	{
		if (this._characterView != null)
		{
			this._characterView.HandleCharacterChangedDirection(this, currentDirection, oldDirection);
		}
	}

	protected virtual void HandleCharacterWillEnterTile(TileLogic tile)
	{
		if (this._characterView != null)
		{
			this._characterView.HandleCharacterWillEnterTile(this, tile);
		}
	}

	protected virtual void HandleCharacterEnteredTile(TileLogic tile)
	{
		if (this._characterView != null)
		{
			this._characterView.HandleCharacterEnteredTile(this, tile);
		}
	}

	protected virtual void HandleCharacterExitedTile(TileLogic tile)
	{
		if (this._characterView != null)
		{
			this._characterView.HandleCharacterExitedTile(this, tile);
		}
	}

	/// <summary>
	/// The arc starts at velocity force and loses movGravity = 2·force/(N−1) per step. Over N steps
	/// the offsets sum to N·force − g·N(N−1)/2 = 0, so the arc ends at its starting height. For
	/// example, one tile at the same level gives jumpLength 1 and N = jump (60). Three tiles flat
	/// give jumpLength 3: force is scaled by 3^0.28 ≈ 1.36, and N = round(60 × 3^0.6 ≈ 115.98) =
	/// 116.
	/// </summary>
	private void ComputeJumpPhysicsForState(Character.State state)
	{
		if (state == Character.State.JumpingUp || state == Character.State.JumpingDown || state == Character.State.JumpingFlat)
		{
			int jumpLength = Mathf.Max(1, this.tileJumpDistance + Mathf.Abs(this.prevAltitude - this.targetAltitude) - 1);
			float forceScale = Mathf.Pow(jumpLength, 0.28f);
			float frameScale = Mathf.Pow(jumpLength, 0.6f);
			float force;
			if (state == Character.State.JumpingFlat)
			{
				force = this.jumpFlatForce;
				this.jumpFrameCount = this.stateFixedUpdateDurations.jumpFlat;
			}
			else if (jumpLength > 1.1f)
			{
				force = this.jumpBigForce;
				this.jumpFrameCount = this.stateFixedUpdateDurations.jump;
			}
			else
			{
				force = ((state == Character.State.JumpingUp) ? this.jumpUpForce : this.jumpDownForce);
				this.jumpFrameCount = this.stateFixedUpdateDurations.jump;
			}
			force *= forceScale;
			this.jumpFrameCount = Mathf.RoundToInt(this.jumpFrameCount * frameScale);
			this.movVertical = force;
			this.movGravity = 2f * force / (this.jumpFrameCount - 1);
		}
	}

	/// <summary>
	/// True when the jump covered more than one tile horizontally or more than one level
	/// vertically.
	/// </summary>
	public bool WasLastJumpBig()
	{
		return this.tileJumpDistance > 1 || Mathf.Abs(this.prevAltitude - this.targetAltitude) > 1;
	}

	/// <summary>
	/// Looks five tiles and five levels ahead along the direction. It lands on a safe tile whose
	/// altitude is within ten of the probed level. It also lands when the character has left the
	/// grid on the negative side, keeping the probed level even when there is no tile there.
	/// </summary>
	private void TryToLandFromTargetlessJump()
	{
		int probeDistance = 5;
		int x = this.worldX;
		int y = this.worldY;
		int z = this.worldZ;
		if (this.currentDirection == Character.Direction.UpLeft)
		{
			z += probeDistance;
			y += probeDistance;
		}
		else if (this.currentDirection == Character.Direction.UpRight)
		{
			x += probeDistance;
			y += probeDistance;
		}
		else if (this.currentDirection == Character.Direction.DownLeft)
		{
			x -= probeDistance;
			y -= probeDistance;
		}
		else if (this.currentDirection == Character.Direction.DownRight)
		{
			z -= probeDistance;
			y -= probeDistance;
		}
		// Once worldX or worldZ is negative, landing is forced regardless of any tile.
		bool forceLanding = this.worldX < 0 || this.worldZ < 0;
		TileLogic tileAt = GameController.singleton.level.GetTileAt(x, z);
		if (tileAt != null && tileAt.safe || forceLanding)
		{
			int altitude = y;
			if (tileAt != null)
			{
				altitude = GameController.singleton.level.GetAltitudeAt(x, z);
			}
			if ((altitude > y - 10 && altitude < y + 10) || forceLanding)
			{
				this.targetTile = tileAt;
				this.targetAltitude = altitude;
				this.prevAltitude = altitude;
				this.worldY = altitude;
				// The state is written directly, without SetState, so no view notification is sent
				// and the arc is not recomputed.
				this._previousState = this._currentState;
				if (this.currentDirection == Character.Direction.UpLeft || this.currentDirection == Character.Direction.UpRight)
				{
					this._currentState = Character.State.JumpingUp;
				}
				else
				{
					this._currentState = Character.State.JumpingDown;
				}
				// Resumes at the jump's midpoint, leaving about that many steps to land.
				this._elapsedStateFixedUpdates = this.jumpFrameCount >> 1;
				Vector3 localPosition = base.transform.localPosition;
				// Starting from zero velocity, the drop over n steps is about g·n²/2. So g = 2h/n²
				// brings the transform down by h, its height above the landing altitude, over the
				// remaining half of the jump.
				this.movGravity = 2f * (localPosition.y - altitude) / (this._elapsedStateFixedUpdates * this._elapsedStateFixedUpdates);
				this.movVertical = 0f;
			}
		}
	}

	/// <summary>
	/// Returns horizontal tiles, vertical levels and their sum. It returns zeros when the direction
	/// is None or the character is busy.
	/// </summary>
	public JumpDistance JumpToNextValidTileInDirection(Character.Direction direction)
	{
		if (direction == Character.Direction.None)
		{
			return new JumpDistance(0, 0, 0);
		}
		// Only Idle or Sleeping characters may start a jump. Any other state is logged as an error
		// and leaves everything unchanged.
		if (this._currentState != Character.State.Idle && this._currentState != Character.State.Sleeping)
		{
			Debug.LogError(this + " cannot move in direction " + direction + " because it is currently " + this._currentState, base.gameObject);
		}
		else
		{
			this.currentDirection = direction;
			int x = this.worldX;
			int y = this.worldY;
			int z = this.worldZ;
			TileLogic tileLogic = null;
			int altitude = y;
			this.tileJumpDistance = 0;
			// Each probe moves one tile diagonally and one level up or down. The loop stops at the
			// first accepted tile or after MAX_JUMP_SEARCH_DISTANCE probes.
			while ((tileLogic == null || !tileLogic.safe) && this.tileJumpDistance < MAX_JUMP_SEARCH_DISTANCE)
			{
				if (direction == Character.Direction.UpLeft)
				{
					z++;
					y++;
				}
				else if (direction == Character.Direction.UpRight)
				{
					x++;
					y++;
				}
				else if (direction == Character.Direction.DownLeft)
				{
					x--;
					y--;
				}
				else if (direction == Character.Direction.DownRight)
				{
					z--;
					y--;
				}
				this.tileJumpDistance++;
				tileLogic = GameController.singleton.level.GetTileAt(x, z);
				if (tileLogic != null && tileLogic.safe)
				{
					altitude = GameController.singleton.level.GetAltitudeAt(x, z);
					// A safe tile is rejected when its altitude is ten or more levels from the
					// probed level. Setting it to null keeps the search going.
					if (altitude <= y - 10 || altitude >= y + 10)
					{
						tileLogic = null;
					}
				}
			}
			if (tileLogic != null && tileLogic.safe)
			{
				this.targetTile = tileLogic;
				this.targetAltitude = altitude;
				this.prevAltitude = this.worldY;
				// Only an adjacent tile at the same altitude gives a flat jump. A same-altitude
				// tile farther away falls through to a down jump.
				if (altitude == this.worldY && this.tileJumpDistance == 1)
				{
					this.SetState(Character.State.PreparingForJumpFlat);
				}
				else if (altitude > this.worldY)
				{
					this.SetState(Character.State.PreparingForJumpUp);
				}
				else
				{
					this.SetState(Character.State.PreparingForJumpDown);
				}
			}
			else
			{
				// Nothing was found, so the character jumps the full search distance ten levels up
				// or down with no target. FixedUpdate switches to JumpWithoutTarget halfway
				// through.
				this.targetTile = null;
				this.prevAltitude = this.worldY;
				this.tileJumpDistance = MAX_JUMP_SEARCH_DISTANCE;
				if (direction == Character.Direction.UpLeft || direction == Character.Direction.UpRight)
				{
					this.targetAltitude = this.worldY + MAX_JUMP_SEARCH_DISTANCE;
					this.SetState(Character.State.PreparingForJumpUp);
				}
				else
				{
					this.targetAltitude = this.worldY - MAX_JUMP_SEARCH_DISTANCE;
					this.SetState(Character.State.PreparingForJumpDown);
				}
			}
			int verticalDistance = Mathf.Abs(this.prevAltitude - this.targetAltitude);
			return new JumpDistance(this.tileJumpDistance, verticalDistance, this.tileJumpDistance + verticalDistance);
		}
		return new JumpDistance(0, 0, 0);
	}

	/// <summary>
	/// Moves one tile in the given direction. When busy, it only logs a warning.
	/// </summary>
	public void MoveInDirection(Character.Direction direction)
	{
		if (direction == Character.Direction.None)
		{
			return;
		}
		if (this._currentState != Character.State.Idle && this._currentState != Character.State.Sleeping)
		{
			Debug.LogWarning(this + " cannot move in direction " + direction + " because it is currently " + this._currentState, base.gameObject);
		}
		else
		{
			this.currentDirection = direction;
			int x = this.worldX;
			int z = this.worldZ;
			this.prevAltitude = this.worldY;
			if (direction == Character.Direction.UpLeft)
			{
				z++;
			}
			else if (direction == Character.Direction.UpRight)
			{
				x++;
			}
			else if (direction == Character.Direction.DownLeft)
			{
				x--;
			}
			else if (direction == Character.Direction.DownRight)
			{
				z--;
			}
			this.tileJumpDistance = 1;
			TileLogic tileAt = GameController.singleton.level.GetTileAt(x, z);
			// With no tile there, DownLeft and DownRight jump one level down and the other
			// directions jump one level up. The target tile is left as it was.
			if (tileAt == null)
			{
				if (x < this.worldX || z < this.worldZ)
				{
					this.targetAltitude = this.worldY - 1;
					this.SetState(Character.State.PreparingForJumpDown);
				}
				else
				{
					this.targetAltitude = this.worldY + 1;
					this.SetState(Character.State.PreparingForJumpUp);
				}
			}
			else
			{
				int altitude = GameController.singleton.level.GetAltitudeAt(x, z);
				// A tile two or more levels above blocks the move. No state change happens,
				// although the direction has already been updated.
				if (altitude <= this.worldY + 1)
				{
					this.targetTile = tileAt;
					if (altitude > this.worldY)
					{
						// The only altitude above worldY that passes the previous check is worldY
						// + 1, so the target is always worldY + 1.
						this.targetAltitude = ((altitude != this.worldY + 1) ? (this.worldY + 1) : altitude);
						this.SetState(Character.State.PreparingForJumpUp);
					}
					else if (altitude < this.worldY)
					{
						// From worldY 5 onto a tile at 2, simplifyBigJumpDown targets 4. Landing
						// then finds ground below worldY and switches to Falling. With the flag
						// off, the target is 2 for any drop of fewer than ten levels.
						this.targetAltitude = ((altitude >= this.worldY - 10 && !this.simplifyBigJumpDown) ? altitude : (this.worldY - 1));
						this.SetState(Character.State.PreparingForJumpDown);
					}
					else
					{
						this.targetAltitude = this.worldY;
						this.SetState(Character.State.PreparingForJumpFlat);
					}
				}
			}
		}
	}

	public void AcquireCurrentTile()
	{
		this.currentTile = GameController.singleton.level.GetTileAt(this.worldX, this.worldZ);
	}

	/// <summary>
	/// Sets both the transform and the grid coordinates. Unless GAMEPLAY_GLOBAL_SPACE is set, the
	/// transform is made relative to the level's current chunk; for example, x = 40 with
	/// worldChunkX = 2 becomes 40 − 2·Chunk.sizeRight.
	/// </summary>
	public void MoveTo(int x, int y, int z)
	{
		Transform transform = base.transform;
		Vector3 localPosition = transform.localPosition;
		localPosition.x = x;
		localPosition.y = y;
		localPosition.z = z;
		if (!FeatureFlags.GAMEPLAY_GLOBAL_SPACE)
		{
			int worldChunkX = GameController.singleton.level.worldChunkX;
			int worldChunkY = GameController.singleton.level.worldChunkY;
			int worldChunkZ = GameController.singleton.level.worldChunkZ;
			localPosition.x -= worldChunkX * Chunk.sizeRight;
			localPosition.y -= worldChunkY * Chunk.height;
			localPosition.z -= worldChunkZ * Chunk.sizeLeft;
		}
		transform.localPosition = localPosition;
		this.worldX = x;
		this.worldY = y;
		this.worldZ = z;
	}

	protected virtual void Update()
	{
		// Logs the grid coordinates when T is pressed.
		if (Input.GetKeyDown(KeyCode.T))
		{
			Debug.Log(string.Format("({0},{1},{2})", this.worldX.ToString(), this.worldY.ToString(), this.worldZ.ToString()));
		}
	}

	/// <summary>
	/// Lets a character that starts out Sleeping send the view one Sleeping notification on its
	/// first physics step. Reset sets it back to true.
	/// </summary>
	private bool firstUpdate = true;

	protected virtual void FixedUpdate()
	{
		this._elapsedStateFixedUpdates++;
		if (this.firstUpdate && this._currentState == Character.State.Sleeping)
		{
			this.firstUpdate = false;
			this.HandleCharacterChangedState(Character.State.Sleeping, Character.State.Sleeping);
			return;
		}
		// An Idle character with no tile, or on a tile with y below zero, starts falling.
		if (this._currentState == Character.State.Idle && (this.currentTile == null || this.currentTile.y < 0))
		{
			this.SetState(Character.State.Falling);
		}
		else if (this._currentState == Character.State.Awakening && this._elapsedStateFixedUpdates >= this.stateFixedUpdateDurations.wakeUp)
		{
			this.SetState(Character.State.Idle);
		}
		else if (this._currentState == Character.State.PreparingForJumpFlat && this._elapsedStateFixedUpdates >= this.stateFixedUpdateDurations.prepareForJumpFlat)
		{
			this.SetState(Character.State.JumpingFlat);
		}
		else if (this._currentState == Character.State.PreparingForJumpUp && this._elapsedStateFixedUpdates >= this.stateFixedUpdateDurations.prepareForJump)
		{
			this.SetState(Character.State.JumpingUp);
		}
		else if (this._currentState == Character.State.PreparingForJumpDown && this._elapsedStateFixedUpdates >= this.stateFixedUpdateDurations.prepareForJump)
		{
			this.SetState(Character.State.JumpingDown);
		}
		else if (this.IsMoving())
		{
			// Covers tileJumpDistance tiles in jumpFrameCount steps, for example 1/60 of a tile
			// per step for a one-tile jump.
			float stepDistance = (float)this.tileJumpDistance / this.jumpFrameCount;
			Vector3 step = Vector3.zero;
			if (this.currentDirection == Character.Direction.UpLeft)
			{
				step.z += stepDistance;
			}
			else if (this.currentDirection == Character.Direction.UpRight)
			{
				step.x += stepDistance;
			}
			else if (this.currentDirection == Character.Direction.DownLeft)
			{
				step.x -= stepDistance;
			}
			else if (this.currentDirection == Character.Direction.DownRight)
			{
				step.z -= stepDistance;
			}
			// The altitude change is applied linearly, and the arc from movVertical is added on
			// top of it.
			step.y = (float)(this.targetAltitude - this.prevAltitude) / this.jumpFrameCount;
			this.accumulatedRootMovement += step;
			if (this._currentState == Character.State.JumpWithoutTarget)
			{
				// Targetless jumps follow only the straight line and drop the arc.
				this.movVertical = 0f;
			}
			Vector3 position = base.transform.localPosition;
			position += step;
			position.y += this.movVertical;
			this._jumpOffsetY += this.movVertical;
			this.movVertical -= this.movGravity;
			base.transform.localPosition = position;
			// Any axis whose accumulated movement reaches ±1 commits the rounded whole into the
			// world coordinate and keeps the remainder.
			bool crossedUnit = false;
			if (this.accumulatedRootMovement.x <= -1f || this.accumulatedRootMovement.x >= 1f)
			{
				crossedUnit = true;
				int whole = Mathf.RoundToInt(this.accumulatedRootMovement.x);
				this.accumulatedRootMovement.x = this.accumulatedRootMovement.x - whole;
				this.worldX += whole;
			}
			if (this.accumulatedRootMovement.y <= -1f || this.accumulatedRootMovement.y >= 1f)
			{
				crossedUnit = true;
				int whole = Mathf.RoundToInt(this.accumulatedRootMovement.y);
				this.accumulatedRootMovement.y = this.accumulatedRootMovement.y - whole;
				this.worldY += whole;
			}
			if (this.accumulatedRootMovement.z <= -1f || this.accumulatedRootMovement.z >= 1f)
			{
				crossedUnit = true;
				int whole = Mathf.RoundToInt(this.accumulatedRootMovement.z);
				this.accumulatedRootMovement.z = this.accumulatedRootMovement.z - whole;
				this.worldZ += whole;
			}
			if (this._currentState == Character.State.JumpWithoutTarget)
			{
				if (crossedUnit)
				{
					// Each commit of a whole unit triggers another look for somewhere to land.
					this.TryToLandFromTargetlessJump();
				}
			}
			else if (this.targetTile == null && this.tileJumpDistance > 1 && this._elapsedStateFixedUpdates == this.jumpFrameCount >> 1 && this.worldX >= 0 && this.worldZ >= 0)
			{
				this.SetState(Character.State.JumpWithoutTarget);
			}
			else if (this._elapsedStateFixedUpdates >= this.jumpFrameCount)
			{
				this.worldX += Mathf.RoundToInt(this.accumulatedRootMovement.x);
				this.worldY += Mathf.RoundToInt(this.accumulatedRootMovement.y);
				this.worldZ += Mathf.RoundToInt(this.accumulatedRootMovement.z);
				this.accumulatedRootMovement = Vector3.zero;
				position.x = Mathf.Round(position.x);
				position.y = Mathf.Round(position.y);
				position.z = Mathf.Round(position.z);
				base.transform.localPosition = position;
				this._jumpOffsetY = 0f;
				if (this.comicalJumpFreeze)
				{
					this.movVertical = 0f;
				}
				int altitudeAt = GameController.singleton.level.GetAltitudeAt(this.worldX, this.worldZ);
				if (altitudeAt < this.worldY)
				{
					this.SetState(Character.State.Falling);
				}
				else
				{
					this.SetState(Character.State.Idle);
					if (this.targetTile != null)
					{
						TileLogic tile = this.targetTile;
						// The target is cleared first. Because the value is null, no notification
						// is sent.
						this.targetTile = null;
						this.currentTile = tile;
					}
				}
			}
		}
		else if (this._currentState == Character.State.Falling)
		{
			Vector3 localPosition = base.transform.localPosition;
			localPosition.y += this.movVertical;
			this.movVertical -= this.fallingGravity;
			this.accumulatedFallY += this.movVertical;
			// Each whole unit fallen is committed. For example, −1.3 commits −1 (CeilToInt),
			// leaves −0.3 and adds one to accumulatedFallTiles.
			if (this.accumulatedFallY <= -1f)
			{
				int altitudeChange = Mathf.CeilToInt(this.accumulatedFallY);
				this.accumulatedFallY -= altitudeChange;
				this.accumulatedFallTiles -= altitudeChange;
				this.worldY += altitudeChange;
				// A fall of ten or more tiles kills the character before the ground is checked.
				if (this.accumulatedFallTiles >= 10)
				{
					this.SetState(Character.State.Dead);
				}
				else if (GameController.singleton.level.GetAltitudeAt(this.worldX, this.worldZ) >= this.worldY)
				{
					localPosition.y = Mathf.Round(localPosition.y);
					this.SetState(Character.State.Idle);
					if (this.targetTile != null)
					{
						TileLogic tile = this.targetTile;
						this.targetTile = null;
						this.currentTile = tile;
					}
				}
			}
			base.transform.localPosition = localPosition;
		}
		else if (this._currentState == Character.State.Sinking)
		{
			Vector3 localPosition = base.transform.localPosition;
			// Friction is applied before gravity, and death comes once the total vertical travel
			// reaches five units.
			this.movVertical *= this.sinkingFriction;
			localPosition.y += this.movVertical;
			this.movVertical -= this.fallingGravity;
			base.transform.localPosition = localPosition;
			this.accumulatedFallY += this.movVertical;
			if (Mathf.Abs(this.accumulatedFallY) >= 5f)
			{
				this.SetState(Character.State.Dead);
			}
		}
	}

	/// <summary>
	/// Returns the current tile. Mid-jump it returns the target when close to it, the previous tile
	/// when still close to that, and null in between. For example, with both thresholds at 0.3,
	/// progress of 0.7 or more gives the target and 0.3 or less gives the previous tile.
	/// </summary>
	public TileLogic EffectiveTileForCharacter()
	{
		if (this.currentTile != null)
		{
			return this.currentTile;
		}
		if (this.targetTile != null)
		{
			float percent = this.PercentToTargetTile();
			if (percent >= 1f - this.targetTileCollisionThreshold)
			{
				return this.targetTile;
			}
			if (percent <= this.previousTileCollisionThreshold)
			{
				return this.previousTile;
			}
		}
		return null;
	}

	/// <summary>
	/// The ratio of the distance from the previous tile to the sum of both distances, using world
	/// transform positions. It is 0 with no target and 1 with no previous tile.
	/// </summary>
	public float PercentToTargetTile()
	{
		if (this._targetTile == null)
		{
			return 0f;
		}
		if (this._previousTile == null)
		{
			return 1f;
		}
		Vector3 position = base.transform.position;
		float fromPrevious = (position - this._previousTile.transform.position).magnitude;
		float toTarget = (position - this._targetTile.transform.position).magnitude;
		return fromPrevious / (fromPrevious + toTarget);
	}

	public bool IsMoving()
	{
		return this._currentState == Character.State.JumpingUp || this._currentState == Character.State.JumpingDown || this._currentState == Character.State.JumpingFlat || this._currentState == Character.State.JumpWithoutTarget;
	}

	protected void PlaySound(AudioSource soundSource)
	{
		if (SettingsScreen.SfxEnabled && soundSource != null)
		{
			soundSource.Play();
		}
	}

	/// <summary>
	/// Plays one entry chosen at random. The upper bound of the integer Random.Range is exclusive,
	/// so every index can be chosen.
	/// </summary>
	protected void PlaySound(AudioSource[] soundSourceArray)
	{
		if (SettingsScreen.SfxEnabled && soundSourceArray != null && soundSourceArray.Length > 0)
		{
			AudioSource audioSource = soundSourceArray[UnityEngine.Random.Range(0, soundSourceArray.Length)];
			if (audioSource != null)
			{
				audioSource.Play();
			}
		}
	}

	/// <summary>
	/// Unbinds the old view before binding the component found on the new view object.
	/// </summary>
	private void HandleOnViewChanged(GameObject previousView, GameObject newView)
	{
		if (this._characterView != null)
		{
			this._characterView.characterLogic = null;
		}
		this._characterView = newView.GetComponent<CharacterView>();
		if (this._characterView != null)
		{
			this._characterView.characterLogic = this;
		}
	}

	/// <summary>
	/// Binds the initial view and subscribes to view swaps. OnDestroy undoes both.
	/// </summary>
	protected virtual void Awake()
	{
		base.transform.localPosition = Vector3.zero;
		this.viewReplacement = base.GetComponent<ViewReplacement>();
		if (this.viewReplacement != null)
		{
			this.viewReplacement.OnViewChanged += this.HandleOnViewChanged;
			this._characterView = this.viewReplacement.viewReference.GetComponent<CharacterView>();
			if (this._characterView != null)
			{
				this._characterView.characterLogic = this;
			}
		}
	}

	protected virtual void OnDestroy()
	{
		if (this.viewReplacement != null)
		{
			this.viewReplacement.OnViewChanged -= this.HandleOnViewChanged;
		}
		if (this._characterView != null)
		{
			this._characterView.characterLogic = null;
			this._characterView = null;
		}
	}

	public enum State
	{
		Sleeping,
		Awakening,
		Idle,
		PreparingForJumpUp,
		PreparingForJumpDown,
		PreparingForJumpFlat,
		JumpingUp,
		JumpingDown,
		JumpingFlat,
		JumpWithoutTarget,
		Falling,
		Sinking,
		Dying,
		Dead
	}

	public enum Direction
	{
		None,
		UpLeft,
		UpRight,
		DownLeft,
		DownRight
	}

	/// <summary>
	/// Every field counts fixed steps. wakeUp and death default to zero.
	/// </summary>
	[Serializable]
	public class StateDurations
	{
		public int wakeUp;

		public int jump = 60;

		public int death;

		public int jumpFlat = 45;

		public int prepareForJump = 10;

		public int prepareForJumpFlat = 7;
	}
}
