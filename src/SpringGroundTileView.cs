/*
 * Ground tile view that plays a different entry effect on repeat visits. The first PlayerEntered
 * after OnReuse uses vfxSpawner, later ones use vfxSpawner2ndTime, and exits always use
 * vfxSpawner. Score changes drive the enable and disable elements, which OnReuse resets along with
 * the visit flag.
 */
using UnityEngine;

public class SpringGroundTileView : TileView {
    public override void OnReuse () {
        secondTime = false;
        this.disableElement.DoReuse();
        this.enableElement.DoReuse();
    }

    public override void PlayerEntered(Goat goat, TileLogic tile) {
        if(!secondTime) {
            vfxSpawner.HandlePlayerEntered(goat, tile);
        } else {
            vfxSpawner2ndTime.HandlePlayerEntered(goat, tile);
        }
        secondTime = true;
    }

    public override void PlayerExited (Goat goat, TileLogic tile) {
        vfxSpawner.HandlePlayerExited(goat, tile);
    }

    public override void TileScoreChanged (TileLogic tile) {
        this.disableElement.HandleScoreChanged(tile);
        this.enableElement.HandleScoreChanged(tile);
    }

    private bool secondTime = false;

    // first spawn effect
    public TileVfxSpawner2 vfxSpawner;

    // particle effect for the second time
    public TileVfxSpawner2 vfxSpawner2ndTime;

    // beta animations
    public TileScoreDisableElement2 disableElement;
    public TileScoreEnableElement2 enableElement;
}
