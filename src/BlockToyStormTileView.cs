/*
 * While the block is waiting, the goat flails back in its inverse direction under slow motion;
 * otherwise it enters killPlayerState.
 */
using UnityEngine;

public class BlockToyStormTileView : StormTileView {

    public BlockDrop blockDrop;

    public override void KillPlayer (Goat goatRef) {
		if(blockDrop.IsWaiting()) {
			goatRef.SetFlailDirection(goatRef.inverseDirection);
			goatRef.SetGoatState(Goat.GoatState.Flailing);
			GameController.singleton.SlowMo();
		} else {
            goatRef.SetGoatState(killPlayerState);
		}
	}
}
