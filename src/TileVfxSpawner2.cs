/*
 * Spawns visual effects on a tile when the player enters or leaves it, each from an optional
 * prefab set in the inspector. Both handlers skip spawning when a Pickup under the tile has
 * blocksTileVfx set. Otherwise they parent the new effect to the tile, half a unit above its
 * origin.
 */
using UnityEngine;

[System.Serializable]
public class TileVfxSpawner2 {

	public GameObject playerEnterTileVfxPrefab;
	public GameObject playerExitTileVfxPrefab;
	
	public void HandlePlayerEntered(Goat goat, TileLogic tile){
		if(playerEnterTileVfxPrefab != null){
			Pickup tilePickup = tile.GetComponentInChildren<Pickup>();
			if(tilePickup == null || !tilePickup.blocksTileVfx){
				GameObject obj = GameObject.Instantiate(playerEnterTileVfxPrefab) as GameObject;
				// Passing false keeps the prefab's local values, so the next line sets the
				// position relative to the tile.
				obj.transform.SetParent(tile.transform, false);
				obj.transform.localPosition = Vector3.up * 0.5f;
			}
		}
	}
	
	public void HandlePlayerExited(Goat goat, TileLogic tile){
		if(playerExitTileVfxPrefab != null){
			Pickup tilePickup = tile.GetComponentInChildren<Pickup>();
			if(tilePickup == null || !tilePickup.blocksTileVfx){
				GameObject obj = GameObject.Instantiate(playerExitTileVfxPrefab) as GameObject;
				Transform vfxTransform = obj.transform;
				vfxTransform.SetParent(tile.transform, false);
				vfxTransform.localPosition = Vector3.up * 0.5f;
			}
		}
	}
}
