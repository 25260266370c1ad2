/*
 * Relays the storm cycle's cast, perform and cooldown phases to every configured toggle element,
 * as well as Init on Start and OnReuse on reuse. It also applies a goat state when the logic kills
 * a player.
 */
using UnityEngine;

public class StormTileView : TileView {
	public PeriodicToggleElement[] periodicToggleElements;
	public Goat.GoatState killPlayerState = Goat.GoatState.Burnt;

	//
	// Methods
	//
	public virtual void KillPlayer( Goat goatRef )
	{
		// The kill is only a state change on the goat; killPlayerState defaults to Burnt and can
		// be changed in the inspector.
		goatRef.SetGoatState( killPlayerState );
	}

	public override void OnReuse()
	{
		base.OnReuse ();
		
		for ( int i = 0; i < periodicToggleElements.Length; i++ ) {
			periodicToggleElements[i].OnReuse();
		}
	}

	public void HandleCast( PeriodicComponent periodic )
	{
		for ( int i = 0; i < periodicToggleElements.Length; i++ ) {
			periodicToggleElements[i].HandleCast( periodic );
		}
	}

	public void HandlePerform( PeriodicComponent periodic )
	{
		for ( int i = 0; i < periodicToggleElements.Length; i++ ) {
			periodicToggleElements[i].HandlePerform( periodic );
		}
	}

	public void HandleCooldown( PeriodicComponent periodic )
	{
		for ( int i = 0; i < periodicToggleElements.Length; i++ ) {
			periodicToggleElements[i].HandleCooldown( periodic );
		}
	}

	//
	// Events
	//
	private void Start()
	{
		for ( int i = 0; i < periodicToggleElements.Length; i++ ) {
			periodicToggleElements[i].Init();
		}
	}
}
