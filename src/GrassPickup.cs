/*
 * Adds grassAmountToAdd to the grass meter, then reports the tall-grass pickup to both the meter
 * and OurGameCenter.
 */
using UnityEngine;

public class GrassPickup : Pickup 
{
	public float grassAmountToAdd = 4.0f;

	public override void HandlePickedUpByPlayer(Goat goat, TileLogic tile)
	{
		base.HandlePickedUpByPlayer(goat, tile);

		GrassMeter.singleton.AddGrass(grassAmountToAdd);
		GrassMeter.singleton.PickedUpTallGrass();
        OurGameCenter.PickedUpTallGrass();
	}

}
