using UnityEngine;

/// <summary>
/// Adds grass to the meter each time the tile's collected score meets scoreConditionToAddGrass.
/// </summary>
public class GroundTileLogic : TileLogic {
    public Compare scoreConditionToAddGrass;
    public float grassAmountToAdd = 5;

    protected override void FireScoreChanged() {
        base.FireScoreChanged();
        if(scoreConditionToAddGrass.Evaluate(this.scoreCollected)) {
            // On a bonus level the amount shrinks as coins earned rise: 30 or more gives 2, 10 to
            // 29 gives 4.5, and fewer gives 7, in place of grassAmountToAdd.
            if(ProgressiveOfferUI.IsBonusLevel()) {
                int coins = ProgressiveOfferUI.CoinsEarned();

                if(coins >= 30) {
                    GrassMeter.singleton.AddGrass(2);
                }
                else if(coins >= 10) {
                    GrassMeter.singleton.AddGrass(4.5f);
                } else {
                    GrassMeter.singleton.AddGrass(7);
                }
            }
            else{
                GrassMeter.singleton.AddGrass(grassAmountToAdd);
            }
        }
    }
}
