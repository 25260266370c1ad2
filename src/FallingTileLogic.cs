/*
 * Tile logic that collapses once its collected score meets scoreCondition. FireScoreChanged marks
 * the tile unsafe, locks the grass meter briefly, tells a FallingTileView to crumble, and reports
 * to OurGameCenter when fireAchievementEvent is set. After delayDisableStandOn seconds,
 * FixedUpdate moves the tile's y far off the board and kills the goat if it is still standing
 * there. OnReuse records y on its first call and restores that value on later calls.
 */
using UnityEngine;

public class FallingTileLogic : TileLogic {
    public Compare scoreCondition;
    public float lockGrassMeterDuration = .1f;
    public float delayDisableStandOn = .5f;

    public bool fireAchievementEvent = true;

    private bool firstReset = true;
    private bool falling = false;
    private float fallElapsedTime;
    private int initialTileY;

    void FixedUpdate() {
        if(falling) {
            this.fallElapsedTime += Time.fixedDeltaTime;
            // The y >= 0 test makes this block run once per fall, because y is set to -9999 just
            // below.
            if(this.y >= 0 && this.fallElapsedTime >= delayDisableStandOn) {
                this.y = -9999; // move out of the way so player can't stand on it
                safe = true;//? or false, either don't care or player will die

                Goat goat = GameController.singleton.goat;
                // A goat that is moving or already dead is left alone.
                if(goat.currentTile == this && !goat.IsMoving() && goat.IsAlive()) {
                    // goat died while standing on this tile
                    goat.SetGoatState(Goat.GoatState.FallingTile);
                    GameController.singleton.deathInfo.deathBy = DeathInfo.DeathBy.FallingTile;
                }
            }
        }
    }

    public override void OnReuse() {
        base.OnReuse();
        if(firstReset) {
            this.firstReset = false;
            initialTileY = this.y;
        } else {
            this.y = this.initialTileY;
        }
        this.falling = false;
        this.enabled = false;

        this.fallElapsedTime = 0;
    }

    protected override void FireScoreChanged() {
        base.FireScoreChanged();
        if(scoreCondition.Evaluate(this.scoreCollected)) {
            falling = true;
            this.enabled = true;
            safe = false;
            GrassMeter.singleton.LockMeterForSeconds(this.lockGrassMeterDuration);
            this.TellViewToFall();
            
            if(fireAchievementEvent) {
                // crumbled!
                OurGameCenter.TriggeredFallingTile();
            }
        }
    }

    private void TellViewToFall() {
        // A view of any other type is ignored, so the tile still falls without a crumble
        // animation.
        FallingTileView fallingTileView = this.tileView as FallingTileView;
        if(fallingTileView != null) {
            fallingTileView.DoFall();
        }
    }
}
