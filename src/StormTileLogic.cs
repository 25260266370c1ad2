/*
 * Tracks the goat standing on a storm tile and kills it with lightning while the tile's periodic
 * cycle is in its perform phase. Entry and exit callbacks set and clear the goat reference, and
 * FixedUpdate checks it on each physics step. The periodic component's cast, perform and cooldown
 * events are subscribed in Awake, removed in OnDestroy, and forwarded to the tile's view.
 */
using UnityEngine;

[RequireComponent(typeof(PeriodicComponent))]
public class StormTileLogic : TileLogic {
	private PeriodicComponent periodicComponent = null;
	private Goat goatRef = null;

	//
	// Methods
	//
	public override void OnRecycle()
	{
		base.OnRecycle ();

		// Clearing the reference on recycle stops a pooled tile from striking a goat left over
		// from its previous use.
		goatRef = null;
	}

	public override void FireOnPlayerEntered( Goat goat )
	{
		base.FireOnPlayerEntered( goat );
		
		goatRef = goat;
	}

	public override void FireOnPlayerExited( Goat goat )
	{
		base.FireOnPlayerExited( goat );

		goatRef = null;
	}

	//
	// Events
	//
	private void FixedUpdate()
	{
		// A super goat is skipped but stays referenced, so it is still struck if it stops being
		// super while on the tile during a perform phase.
		if ( goatRef != null && goatRef.superGoat == false && periodicComponent.IsPerforming() ) {
			GameController.singleton.deathInfo.deathBy = DeathInfo.DeathBy.Lightning;
			
			StormTileView stormTileView = tileView as StormTileView;
			stormTileView.KillPlayer( goatRef );
			// Clearing the reference makes the strike happen once, not on every physics step of
			// the perform phase.
			goatRef = null;
		}
	}

	private void HandleOnCast( PeriodicComponent periodic )
	{
		StormTileView stormTileView = tileView as StormTileView;
		if ( stormTileView != null ) {
			stormTileView.HandleCast( periodic );
		}
	}

	private void HandleOnPerform( PeriodicComponent periodic )
	{
		StormTileView stormTileView = tileView as StormTileView;
		if ( stormTileView != null ) {
			stormTileView.HandlePerform( periodic );
		}
	}

	private void HandleOnCooldown( PeriodicComponent periodic )
	{
		StormTileView stormTileView = tileView as StormTileView;
		if ( stormTileView != null ) {
			stormTileView.HandleCooldown( periodic );
		}
	}
	
	protected override void Awake()
	{
		base.Awake();

		periodicComponent = GetComponent<PeriodicComponent>();

		periodicComponent.OnCast += HandleOnCast;
		periodicComponent.OnPerform += HandleOnPerform;
		periodicComponent.OnCooldown += HandleOnCooldown;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		// Returns early when Awake never cached the component.
		if ( periodicComponent == null ) {
			return;
		}

		periodicComponent.OnCast -= HandleOnCast;
		periodicComponent.OnPerform -= HandleOnPerform;
		periodicComponent.OnCooldown -= HandleOnCooldown;
		periodicComponent = null;
	}
}
