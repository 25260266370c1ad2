using UnityEngine;

/// <summary>
/// Shows element once the tile's score meets scoreCondition (e.g. the tile marked as visited);
/// DoReuse hides it again.
/// </summary>
[System.Serializable]
public class TileScoreEnableElement2 {

    public GameObject element;
    public Compare scoreCondition = new Compare();

    public void DoReuse() {
        if (element != null) {
            element.SetActive(false);
        }
    }

    public void HandleScoreChanged(TileLogic tile) {
        if (element != null && scoreCondition.Evaluate(tile.scoreCollected)) {
            element.SetActive(true);
        }
    }
}
