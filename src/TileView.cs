using UnityEngine;

/// <summary>
/// View side of a tile; TileLogic finds it in its children and forwards its events. The empty
/// members are override hooks.
/// </summary>
public class TileView : MonoBehaviour {
    public virtual void OnReuse() {
    }

    public virtual void PlayerEntered(Goat goat, TileLogic tile) {
    }

    public virtual void PlayerExited(Goat goat, TileLogic tile) {
    }

    public virtual void TileScoreChanged(TileLogic tile) {
    }
}
