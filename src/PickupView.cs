using UnityEngine;

/// <summary>
/// View side of a pickup, found on the pickup's ViewReplacement view. The empty members are
/// override hooks.
/// </summary>
public class PickupView : MonoBehaviour {
    public virtual void OnReuse() {
    }

    public virtual void HandlePickedUpByPlayer(Goat goat, TileLogic tile) {
    }
}
