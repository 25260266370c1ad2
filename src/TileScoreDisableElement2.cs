using UnityEngine;

/// <summary>
/// Hides element once the tile's score meets scoreCondition (e.g. grass eaten on the first landing);
/// DoReuse shows it again.
/// </summary>
[System.Serializable]
public class TileScoreDisableElement2 {

    public GameObject element;
    public Compare scoreCondition = new Compare();

    public void DoReuse() {
        if (element != null) {
            element.SetActive(true);
        }
    }

    public void HandleScoreChanged(TileLogic tile) {
        if (element != null && scoreCondition.Evaluate(tile.scoreCollected)) {
            element.SetActive(false);
        }
    }
}
