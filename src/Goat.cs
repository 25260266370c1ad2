/*
 * Runs the player goat's own state machine on top of the Character movement states. Character
 * state changes arrive in HandleCharacterChangedState and are mapped to goat states. SetGoatState
 * plays the matching clip and sound, then zeroes the state timer. Update advances that timer and
 * counts down super-goat time. Once a death state has lasted its duration, Update places a
 * tombstone and moves to Dead. Tile events set willEatGrass and willDrown for the jump clip, and
 * potentialDeathBy holds the death a jump or fall would mean. ApplyItem can swap the animator, so
 * every clip plays on whichever view is current.
 */
using UnityEngine;

public class Goat : Character
{
	public enum GoatState
	{
		Idle,
		JumpingUp,
		JumpingDown,
		JumpingFlat,
		JumpingBig,
		Falling,
		Crouching,
		Stunned,
		Drowning,
		Starving,
		Burnt,
		Splat,
		FallingTile,
		Flailing,
		Impaled,
		Dead,
		Disappeared
	}

	/// <summary>
	/// This is the fraction per second passed to Quaternion.Lerp in UpdateDirection. At 60 fps, 12
	/// × 0.0167 ≈ 0.2 of the remaining turn is covered each frame.
	/// </summary>
	public float turnLerpSpeed = 12f;

	/// <summary>
	/// These are the seconds each death state plays before Update places a tombstone and switches
	/// to Dead.
	/// </summary>
	public float drowningDuration = 1f;
	public float starvingDuration = 1f;
	public float burntDuration = 1f;
	public float impaledDuration = 1f;
	public float splatDuration = 1f;
	public float fallingTileDuration = 1f;
	public float flailingDuration = 1f;
	/// <summary>
	/// Default grant in seconds used by EnableSuperGoat.
	/// </summary>
	public float superGoatDuration = 5f;

	private bool debug_black_goat_during_jump = false;

	public AudioSource[] jumpSfx;
	public AudioSource splashSfx;
	public AudioSource squishSfx;
	public AudioSource fallSfx;
	public AudioSource idleSfx;
	public AudioSource stunSfx;
	public AudioSource hungrySfx;
	public AudioSource starveSfx;
	public AudioSource burnedSfx;
	public AudioSource superGoatSfx;

	/// <summary>
	/// Local position of the default animator's transform, captured in Awake. Reset puts whichever
	/// animator is current back at this position.
	/// </summary>
	private Vector3 initialPosition;
	public GoatState currentGoatState { get { return _currentGoatState; } }
	public float goatStateElapsedTime { get{ return _goatStateElapsedTime; } }
	private GoatState _currentGoatState = GoatState.Idle;
	private float _goatStateElapsedTime = 0f;
	private int highestAltitude { get { return _highestAltitude; } }
	private int _highestAltitude = 0;
	/// <summary>
	/// At most one tombstone is referenced at a time. MakeTombstone replaces it and Reset destroys
	/// it.
	/// </summary>
	private GameObject tombstone;
	/// <summary>
	/// Real time at which the current tombstone was placed. MakeTombstone uses it to keep a
	/// tombstone that is older than one second.
	/// </summary>
	private float tombstoneTime = 0f;

	public bool superGoat { get; set; }
	/// <summary>
	/// Counted down in Update. A new grant keeps the larger of this value and the new duration.
	/// </summary>
	private float superGoatTimeRemaining = 0f;

	/// <summary>
	/// The death cause predicted by the current jump or fall. On Dead it is copied to the game's
	/// death info, but only if no cause was set there first. Landing in Idle clears it to Unknown.
	/// </summary>
	private DeathInfo.DeathBy potentialDeathBy = DeathInfo.DeathBy.Unknown;
	/// <summary>
	/// Set when a tile is about to be entered and cleared once it is entered, so a jump clip chosen
	/// in between can show chomping or sinking.
	/// </summary>
	private bool willEatGrass = false;
	private bool willDrown = false;

	/// <summary>
	/// The start point of the flail arc, captured when Flailing begins.
	/// </summary>
	private Vector3 initialFlailingPos;
	private Direction flailingDirection;

	private ViewReplacement myViewReplacement;
	private GameObject defaultView;
	private Animator defaultAnimator;
	private Animator animator; // The animator to use; swap in an alternate one if we customize the player

	/// <summary>
	/// Restores the goat for a new run. The view faces -135 degrees and restarts idle at normal
	/// speed. Goat state, best altitude, super-goat time, predictions and the tombstone are all
	/// cleared.
	/// </summary>
	public override void Reset()
	{
		base.Reset();

		animator.gameObject.SetActive(true);
		animator.transform.localRotation = Quaternion.AngleAxis(-135f, Vector3.up);
		animator.transform.localPosition = initialPosition;
		animator.Play("idle");
		animator.speed = 1f;

		// Only the first GoatView found, including inactive ones, is reset.
		GoatView[] goatViews = GetComponentsInChildren<GoatView>(true);
		if(goatViews.Length > 0)
		{
			GoatView gv = goatViews[0];
			gv.Reset();
		}

		_currentGoatState = GoatState.Idle;
		_goatStateElapsedTime = 0f;

		_highestAltitude = 0;

		if(tombstone != null)
		{
			// Unity's Destroy waits until the end of the frame, so the tombstone is unparented
			// first to leave the hierarchy at once.
			tombstone.transform.SetParent(null);
			Destroy(tombstone);
			tombstone = null;
		}

		superGoat = false;
		superGoatTimeRemaining = 0f;

		potentialDeathBy = DeathInfo.DeathBy.Unknown;
		willEatGrass = false;
		willDrown = false;

		transform.localRotation = Quaternion.identity;
	}

	/// <summary>
	/// Starts the clip and sound for the new state, then records the state and zeroes its timer.
	/// The Idle branch compares against the previous goat state, so the assignment must stay at the
	/// end.
	/// </summary>
	public void SetGoatState(GoatState newState)
	{
		if(newState == GoatState.JumpingUp || newState == GoatState.JumpingDown || newState == GoatState.JumpingBig)
		{
			// Fallback only: each case of the switch below overwrites it.
			string baseName = "jump_flat";
			switch(newState)
			{
				case GoatState.JumpingUp:
				baseName = willEatGrass ? "jump_up_chomp" : "jump_up";
				break;

				case GoatState.JumpingDown:
				baseName = willEatGrass ? "jump_down_chomp" : "jump_down";
				break;

				case GoatState.JumpingBig:
				baseName = "jump_big";
				break;
			}

			// CrossFade's second argument is a fraction of the current clip's length. Layer -1
			// lets the animator find the state by name, and 0 starts the new clip from its
			// beginning.
			animator.CrossFade(baseName, 0.0666667f, -1, 0);
			PlaySound(jumpSfx);
		}
		else if(newState == GoatState.JumpingFlat)
		{
			// When a tile has both grass and sinking, the chomp clip wins over the drown clip.
			if(willEatGrass)
			{
				animator.CrossFade("jump_flat_chomp", 0.066667f, -1, 0);
			}
			else if(willDrown)
			{
				animator.CrossFade("jump_flat_drown", 0.066667f, -1, 0);
			}
			else
			{
				animator.CrossFade("jump_flat", 0.066667f, -1, 0);
			}
			PlaySound(jumpSfx);
		}
		else if(newState == GoatState.Idle)
		{
			// if we're sinking in lava, or jumping while dying... the rules here get complex.
			// leaving as is since it's right for now tho.
			if(_currentGoatState != GoatState.JumpingUp &&
				_currentGoatState != GoatState.JumpingDown &&
				_currentGoatState != GoatState.JumpingFlat)
			{
				// When landing from an up, down or flat jump, no idle cross-fade is started here.
				animator.CrossFade("idle", 0.2f);
			}
			// Reaching Idle counts as landing. The best altitude may rise, and the predicted death
			// is dropped.
			UpdateBestAltitude();
			potentialDeathBy = DeathInfo.DeathBy.Unknown;
		}
		else if(newState == GoatState.Falling)
		{
			// Play switches at once, with no blend.
			animator.Play("fall");
			PlaySound(fallSfx);
		}
		else if(newState == GoatState.Crouching)
		{
			animator.CrossFade("crouch", 0.066667f);
		}
		else if(newState == GoatState.Disappeared)
		{
			// Hides the model. Reset turns it back on.
			animator.gameObject.SetActive(false);
		}
		else if(newState == GoatState.Drowning)
		{
			// when jumping flat we are jumping to become a raft
			if(currentState != State.JumpingFlat)
			{
				animator.Play("drown");
			}
			PlaySound(splashSfx);
		}
		else if(newState == GoatState.Starving)
		{
			animator.Play("starve");
			PlaySound(starveSfx);
		}
		else if(newState == GoatState.Burnt)
		{
			GoatView[] goatViews = GetComponentsInChildren<GoatView>(true);
			if(goatViews.Length > 0)
			{
				GoatView gv = goatViews[0];
				gv.Burn();
			}

			// Burnt and Impaled share the electrocution clip. Only Burnt also swaps the material.
			animator.Play("electrocution");
			PlaySound(burnedSfx);
		}
		else if(newState == GoatState.Impaled)
		{
			animator.Play("electrocution");
			PlaySound(squishSfx);
		}
		else if(newState == GoatState.Splat)
		{
			// These three death states also force the character state to Dying. Drowning,
			// Starving, Burnt and Impaled leave the character state as it is.
			SetState(State.Dying);

			animator.Play("squish");
			PlaySound(squishSfx);
		}
		else if(newState == GoatState.FallingTile)
		{
			SetState(State.Dying);

			animator.Play("fall_tile_death");
			PlaySound(fallSfx);
		}
		else if(newState == GoatState.Flailing)
		{
			// Recorded before the state change, so UpdateFlailing measures its arc from the spot
			// where flailing began.
			initialFlailingPos = transform.position;
			SetState(State.Dying);

			animator.Play("flail");
		}
		_currentGoatState = newState;
		_goatStateElapsedTime = 0f;
	}

	protected override void Update()
	{
		base.Update();

		// The timer grows in every state, Dead included, and resets only in SetGoatState.
		_goatStateElapsedTime += Time.deltaTime;

		if(superGoat)
		{
			superGoatTimeRemaining -= Time.deltaTime;
			// When this reaches zero the power ends, but only the sound is stopped here. The
			// GoatView keeps its own countdown for the look.
			if(superGoatTimeRemaining <= 0f)
			{
				superGoat = false;

				// stop superGoat audio
				if(superGoatSfx != null && superGoatSfx.isPlaying)
				{
					superGoatSfx.Stop();
				}
			}
		}

		// Runs before the death check, so the final flailing frame still moves the goat before
		// Dead is set.
		UpdateFlailing();

		if(currentGoatState == GoatState.Falling)
		{
			// Nothing special to do here
		}
		else if(currentGoatState == GoatState.Drowning && goatStateElapsedTime >= drowningDuration ||
				currentGoatState == GoatState.Starving && goatStateElapsedTime >= starvingDuration ||
				currentGoatState == GoatState.Burnt && goatStateElapsedTime >= burntDuration ||
				currentGoatState == GoatState.Impaled && goatStateElapsedTime >= impaledDuration ||
				currentGoatState == GoatState.Splat && goatStateElapsedTime >= splatDuration ||
				currentGoatState == GoatState.FallingTile && goatStateElapsedTime >= fallingTileDuration ||
				currentGoatState == GoatState.Flailing && goatStateElapsedTime >= flailingDuration)
		{
			MakeTombstone();
			SetGoatState(GoatState.Dead);
		}

		// Facing eases toward the move direction only while the goat is in a state before Drowning
		// in the enum.
		if(IsAlive() && currentDirection != Direction.None)
		{
			// if we're dead DON'T rotate the goat anymore. replace this with a less hacky way
			// to look passable when dying.
			UpdateDirection();
		}
	}

	/// <summary>
	/// Crouching can only start from Idle, and only with a real direction. While crouching, None
	/// stands the goat back up and any other direction just re-aims it. All other states ignore the
	/// call.
	/// </summary>
	public void CrouchInDirection(Direction crouchDirection)
	{
		if(_currentGoatState == GoatState.Crouching)
		{
			if(crouchDirection == Direction.None)
			{
				SetGoatState(GoatState.Idle);
			}
			else
			{
				currentDirection = crouchDirection;
			}
		}
		else if(_currentGoatState == GoatState.Idle)
		{
			if(crouchDirection != Direction.None)
			{
				SetGoatState(GoatState.Crouching);
				currentDirection = crouchDirection;
			}
		}
	}

	/// <summary>
	/// Grants the default duration and plays the sound. The duration overload alone plays no sound.
	/// </summary>
	public void EnableSuperGoat()
	{
		EnableSuperGoatWithDuration(superGoatDuration);
		PlaySound(superGoatSfx);
	}

	/// <summary>
	/// Fills the grass meter and locks it for the whole remaining time, not just the new grant. It
	/// then starts the first GoatView's countdown with the new duration; the view also keeps the
	/// longer of its old and new time.
	/// </summary>
	public void EnableSuperGoatWithDuration(float duration)
	{
		superGoat = true;

		// Choose the longer of the existing time remaining or the newly issued duration
		superGoatTimeRemaining = Mathf.Max(superGoatTimeRemaining, duration);

		// Top off the Grass Meter
		GrassMeter.singleton.AddGrass(100f);
		GrassMeter.singleton.LockMeterForSeconds(superGoatTimeRemaining);

		GoatView[] gvs = GetComponentsInChildren<GoatView>(true);
		if(gvs.Length > 0)
		{
			GoatView gv = gvs[0];
			gv.EnableSuperGoatWithDuration(duration);
		}
	}

	/// <summary>
	/// Snaps to the flail direction without easing, so the arc starts already turned.
	/// </summary>
	public void SetFlailDirection(Direction dir)
	{
		flailingDirection = dir;
		currentDirection = flailingDirection;
		UpdateDirection(false);
	}

	/// <summary>
	/// Maps the move direction to a turn about the up axis: UpLeft and None give 0, UpRight 90,
	/// DownLeft -90 and DownRight 180. With lerp it moves part way there each frame; without lerp
	/// it snaps.
	/// </summary>
	void UpdateDirection(bool lerp = true)
	{
		float turnAngle = 0f;
		if(currentDirection == Direction.UpRight)
		{
			turnAngle += 90f;
		}
		else if(currentDirection == Direction.DownLeft)
		{
			turnAngle -= 90f;
		}
		else if(currentDirection == Direction.DownRight)
		{
			turnAngle += 180f;
		}

		Transform t = animator.transform;
		Quaternion rot = Quaternion.AngleAxis(turnAngle, Vector3.up);
		if(lerp)
		{
			t.localRotation = Quaternion.Lerp(t.localRotation, rot, turnLerpSpeed * Time.deltaTime);
		}
		else
		{
			t.localRotation = rot;
		}
	}

	/// <summary>
	/// Carries the goat 8 units diagonally along its flail direction over flailingDuration. A
	/// parabola adds up to 7 units of height at the midpoint and none at either end. The two down
	/// directions also tumble at 90 degrees per second.
	/// </summary>
	void UpdateFlailing()
	{
		if(_currentGoatState == GoatState.Flailing)
		{
			UpdateDirection();
			Vector3 targetPos = initialFlailingPos;

			float degreesPerSecond = 90f;
			float peakAddHeight = 7f;
			float targetDelta = 8f;
			if(flailingDirection == Direction.UpLeft)
			{
				targetPos.z += targetDelta; targetPos.y += targetDelta;
			}
			else if(flailingDirection == Direction.UpRight)
			{
				targetPos.x += targetDelta; targetPos.y += targetDelta;
			}
			else if(flailingDirection == Direction.DownLeft)
			{
				targetPos.x -= targetDelta; targetPos.y -= targetDelta;
			}
			else if(flailingDirection == Direction.DownRight)
			{
				targetPos.z -= targetDelta; targetPos.y -= targetDelta;
			}

			if(flailingDirection == Direction.DownLeft)
			{
				transform.RotateAround(transform.position, Vector3.back, Time.deltaTime * degreesPerSecond);
			}
			else if(flailingDirection == Direction.DownRight)
			{
				transform.RotateAround(transform.position, Vector3.right, Time.deltaTime * degreesPerSecond);
			}

			// add some arc that peaks at t=0.5f
			float t = goatStateElapsedTime / flailingDuration;
			// Vector3.Lerp clamps t to 0..1, so the sideways travel stops at the target even if
			// the timer runs past the duration.
			targetPos = Vector3.Lerp(initialFlailingPos, targetPos, t);
			// For example, t = 0.25 gives 2t−1 = −0.5, squared 0.25, so the height is 7 × 0.75 =
			// 5.25. At t = 0.5 it reaches the full 7.
			float peakHeight = peakAddHeight * (1f - Mathf.Pow(2f * t - 1f, 2));
			targetPos.y += peakHeight;

			transform.position = targetPos;
		}
	}

	/// <summary>
	/// Pushes a new score only when the goat's world Y beats the best so far. With a best of 12 and
	/// worldY 12, nothing changes.
	/// </summary>
	private void UpdateBestAltitude()
	{
		if(_highestAltitude < worldY)
		{
			_highestAltitude = worldY;

			Score.singleton.SetScore(_highestAltitude);
		}
	}

	/// <summary>
	/// Picks a tombstone prefab and position from the tile at the goat's world X/Z and hides the
	/// goat. Update and the Dead handler can both call this for one death; a second call within one
	/// second places the tombstone again rather than keeping the first.
	/// </summary>
	private void MakeTombstone()
	{
		if(tombstone != null && 
			Time.realtimeSinceStartup - tombstoneTime > 1f)
		{
			// A tombstone that has already stood for a while is kept as it is.
			return;
		}

		// Uses real time, so the one-second window ignores Time.timeScale.
		tombstoneTime = Time.realtimeSinceStartup;

		// Don't show the goat after dying.
		animator.gameObject.SetActive(false);

		Vector3 tombPosition = transform.position;
		tombPosition.x = worldX;
		tombPosition.z = worldZ;

		// Always replaced below by either tombstone or tombstone_cloud.
		string tileId = "";
		TileLogic tl = GameController.singleton.level.GetTileAt(worldX, worldZ);
		// Counts as fallen away when there is no tile, or the tile is more than 3 units below
		// zero. The cloud stone then takes the previous tile's height.
		if(tl == null || tl.transform.position.y < -3f)
		{
			tileId = "tombstone_cloud";
			tl = previousTile;
			if(tl != null)
			{
				tombPosition.y = tl.transform.position.y;
			}
			else
			{
				// With no previous tile either, the height is x + z of the goat's cell; cell (3,
				// 4) gives 7.
				tombPosition.y = tombPosition.x + tombPosition.z;
			}
		}
		else
		{
			int altitude = GameController.singleton.level.GetAltitudeAt(worldX, worldZ);

			// Instant loss of game - ice tile. Needs cloud tombstone
			if(altitude < 0)
			{
				tombPosition = tl.transform.position;
				tileId = "tombstone_cloud";
			}
			// Goat should sink a little bit - lava tile.
			else if(tl.sinks)
			{
				// Keeps the stone at least 0.65 above the sinking tile, even when the goat has
				// sunk further.
				tombPosition.y = Mathf.Max(tombPosition.y, tl.transform.position.y + 0.65f);
				tileId = "tombstone_cloud";
			}
			// Discover as floating above terrain. Looks odd when placed on a 3rd party vertical tile
			else if(altitude > worldY + 100)
			{
				tombPosition.y += 1;
				tileId = "tombstone_cloud";
			}
			// Do not place on grass flake spot as it could have eaten all grass
			else if(tl.id == "grassless")
			{
				tombPosition = tl.transform.position;
				tombPosition.y += 1;
				tileId = "tombstone_cloud";
			}
			// Just a normal death where we place it on the tile we just fell/hopped to
			else
			{
				tombPosition = tl.transform.position;
				tileId = "tombstone";
			}
		}

		if(tombstone != null)
		{
			tombstone.transform.SetParent(null);
			GameObject.Destroy(tombstone);
		}

		// Parented under the game controller rather than the goat, so it stays put when the goat
		// moves or is hidden.
		tombstone = TilesetCatalog.singleton.Instantiate(tileId);
		tombstone.transform.SetParent(GameController.singleton.transform);
		tombstone.transform.position = tombPosition;
	}

	/// <summary>
	/// Re-skins and equips the goat. It clears all bone attachments, then swaps the view for the
	/// item's skin or back to the default. It points the animator at the new view's animator, then
	/// attaches the item prefab. A null item changes nothing.
	/// </summary>
	public void ApplyItem(ItemData itemData)
	{
		if(itemData != null)
		{
			AttachToBones[] attachables = GetComponentsInChildren<AttachToBones>(true);
			// Expects at least one AttachToBones. The first one found holds every attachment.
			attachables[0].ClearAll();
		
			if(!string.IsNullOrEmpty(itemData.skinPrefab))
			{
				GameObject replaceGO = Resources.Load(itemData.skinPrefab) as GameObject;
				GameObject newViewGO = Instantiate(replaceGO) as GameObject;
				myViewReplacement.ReplaceWith(newViewGO, false);

				GoatView[] goatViews = newViewGO.GetComponentsInChildren<GoatView>(true);
				GoatView gv = goatViews[0];
				if(gv != null)
				{
					// From here on, every animation call goes to the skin's animator.
					animator = gv.animator;
				}
			}
			else
			{
				myViewReplacement.ReplaceWith(defaultView, false);
				animator = defaultAnimator;
			}

			// Refresh list of player attachable points
			attachables = GetComponentsInChildren<AttachToBones>(true);

			if(!string.IsNullOrEmpty(itemData.prefab))
			{
				GameObject replaceGO = Resources.Load(itemData.prefab) as GameObject;
				if(replaceGO == null)
				{
					Debug.LogError("Item prefab "+itemData.prefab+" for item "+itemData.id+" could not be instantiated as a GameObject");
				}
				else
				{
					GameObject itemGO = Instantiate(replaceGO) as GameObject;

					// Pieces marked with GoatItemToBone go to their own bones. An item with no
					// markers goes whole onto the head.
					GoatItemToBone[] goatItems = itemGO.GetComponentsInChildren<GoatItemToBone>();
					if(goatItems.Length > 0)
					{
						for(int i=0; i<goatItems.Length; i++)
						{
							attachables[0].AddGameObjectToBone(goatItems[i].gameObject, goatItems[i].boneId);
						}
					}
					else
					{
						attachables[0].AddGameObjectToBone(itemGO, "head");
					}
				}
			}
		}
	}

	protected override void HandleCharacterChangedState(State newState, State prevState)
	{
		base.HandleCharacterChangedState(newState, prevState);
		// by default, this goat's view is just calling CrossFade on its animator. implicitly returning to state Idle.

		if(newState == State.Idle)
		{
			SetGoatState(GoatState.Idle);
		}
		else if(newState == State.JumpingUp || newState == State.JumpingDown)
		{
			// A big jump predicts a trampoline death, with a different cause depending on whether
			// super goat is active. Any other jump predicts a precipice.
			if(WasLastJumpBig())
			{
				potentialDeathBy = superGoat ? DeathInfo.DeathBy.Trampoline : DeathInfo.DeathBy.TrampolineNotSuper;
				SetGoatState(GoatState.JumpingBig);
			}
			else
			{
				potentialDeathBy = DeathInfo.DeathBy.Precipice;

				if(newState == State.JumpingUp)
				{
					SetGoatState(GoatState.JumpingUp);
				}
				else if(newState == State.JumpingDown)
				{
					SetGoatState(GoatState.JumpingDown);
				}
			}
		}
		else if(newState == State.JumpingFlat)
		{
			potentialDeathBy = DeathInfo.DeathBy.Precipice;
			SetGoatState(GoatState.JumpingFlat);
		}
		else if(newState == State.Falling)
		{
			// A fall that follows no jump has no prediction, since Idle cleared it, so it is
			// blamed on FallingTile.
			if(potentialDeathBy == DeathInfo.DeathBy.Unknown)
			{
				potentialDeathBy = DeathInfo.DeathBy.FallingTile;
			}

			SetGoatState(GoatState.Falling);
		}
		else if(newState == State.Sinking)
		{
			// Written straight into the death info, so it wins over any predicted cause copied
			// later on Dead.
			GameController.singleton.deathInfo.deathBy = DeathInfo.DeathBy.Drowning;
			SetGoatState(GoatState.Drowning);
		}
		else if(newState == State.Dead)
		{
			// if we had some state that predicted our death, and no higher priority death was already causing us to die
			if(potentialDeathBy != DeathInfo.DeathBy.Unknown && GameController.singleton.deathInfo.deathBy == DeathInfo.DeathBy.Unknown)
			{
				// set death to our state
				GameController.singleton.deathInfo.deathBy = potentialDeathBy;
			}

			// Only deaths reached by falling or sinking get their tombstone here. Timed death
			// states get theirs in Update.
			if(prevState == State.Falling || prevState == State.Sinking)
			{
				MakeTombstone();
			}

			SetGoatState(GoatState.Dead);
		}
	}

	/// <summary>
	/// Fires the tile's will-enter handlers, then notes whether the landing tile holds grass or
	/// sinks, for the jump clip choice in SetGoatState.
	/// </summary>
	protected override void HandleCharacterWillEnterTile( TileLogic tile )
	{
		base.HandleCharacterWillEnterTile(tile);

		tile.FireOnPlayerWillEnter(this);

		Pickup pickup = tile.GetPickup();
		// Any other pickup type leaves this false.
		willEatGrass = pickup != null && pickup is GrassPickup;
		willDrown = tile.sinks;
	}

	protected override void HandleCharacterEnteredTile( TileLogic tile )
	{
		base.HandleCharacterEnteredTile(tile);

		tile.FireOnPlayerEntered(this);

		willEatGrass = false;
		willDrown = false;

		OurGameCenter.PlayerEnteredTile(tile);
	}

	protected override void HandleCharacterExitedTile( TileLogic tile )
	{
		base.HandleCharacterExitedTile(tile);

		tile.FireOnPlayerExited(this);
	}

	/// <summary>
	/// IsDying, IsDead and IsAlive all rely on enum order. States before Drowning are alive.
	/// Drowning up to, but not including, Dead is dying. Dead and Disappeared are dead. Inserting a
	/// state elsewhere changes all three.
	/// </summary>
	public bool IsDying()
	{
		return currentGoatState >= GoatState.Drowning && currentGoatState < GoatState.Dead;
	}

	public bool IsDead()
	{
		return currentGoatState >= GoatState.Dead;
	}

	public bool IsAlive()
	{
		return currentGoatState < GoatState.Drowning;
	}

	/// <summary>
	/// Takes the first GoatView's animator as the default and records its resting local position.
	/// It also records the original view so ApplyItem can swap back. Needs a ViewReplacement on
	/// this object.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		GoatView[] goatViews = GetComponentsInChildren<GoatView>(true);
		if(goatViews.Length > 0)
		{
			GoatView gv = goatViews[0];
			defaultAnimator = gv.animator;
			animator = defaultAnimator;
			initialPosition = animator.transform.localPosition;
		}

		myViewReplacement = GetComponent<ViewReplacement>();
		defaultView = myViewReplacement.viewReference;
	}
}
