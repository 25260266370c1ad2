/*
 * Turns on super goat mode and reports the pickup to OurGameCenter.
 */
using UnityEngine;

public class SuperGoatPickup : Pickup 
{
	public override void HandlePickedUpByPlayer(Goat goat, TileLogic tile)
	{
		base.HandlePickedUpByPlayer(goat, tile);
		goat.EnableSuperGoat();

        OurGameCenter.PickedUpSuperGoat();
	}
}
