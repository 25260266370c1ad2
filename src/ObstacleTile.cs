/*
 * Tile logic whose y is set to 999 on each reuse.
 */
using UnityEngine;

public class ObstacleTile : TileLogic {
    public override void OnReuse() {
        base.OnReuse ();
        this.y = 999;
    }
}
