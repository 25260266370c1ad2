using UnityEngine;

/**
 * Tile view that can have various child game objects that enable, disable and animate in the scene.
 * This is more modern than the original ground tile view.
 */
public class GroundTileView : TileView {
    public TileVfxSpawner2 vfxSpawner;
    public TileScoreDisableElement2 disableElement;
    public TileScoreEnableElement2 enableElement;

    /// <summary>
    /// Resets the score elements so a pooled tile starts from its unscored look.
    /// </summary>
    public override void OnReuse() {
        this.disableElement.DoReuse();
        this.enableElement.DoReuse();
    }

    public override void PlayerEntered (Goat goat, TileLogic tile) {
        vfxSpawner.HandlePlayerEntered(goat, tile);
    }

    public override void PlayerExited (Goat goat, TileLogic tile) {
        vfxSpawner.HandlePlayerExited(goat, tile);
    }

    /// <summary>
    /// Both elements react to the same score change; the disable element runs first.
    /// </summary>
    public override void TileScoreChanged (TileLogic tile) {
        this.disableElement.HandleScoreChanged(tile);
        this.enableElement.HandleScoreChanged(tile);
    }
}
