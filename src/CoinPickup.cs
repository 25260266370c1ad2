/*
 * Adds coinsToAdd coins to the score after the base pickup handling runs.
 */
using UnityEngine;

public class CoinPickup : Pickup 
{
	public int coinsToAdd = 1;

	public override void HandlePickedUpByPlayer(Goat goat, TileLogic tile)
	{
		base.HandlePickedUpByPlayer(goat, tile);

		Score.singleton.AddCoins(coinsToAdd);
	}
}
