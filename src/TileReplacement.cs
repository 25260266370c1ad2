using UnityEngine;

/// <summary>
/// Placeholder in a chunk prefab for the active tileset's tile of id. Chunk calls Replace before it
/// gathers its tiles, so only the replacement is found.
/// </summary>
public class TileReplacement : MonoBehaviour {
    public string id;

    public void Replace() {
        Transform atx = transform;
        Transform btx = TilesetCatalog.singleton.Instantiate(id).transform;

        btx.SetParent(atx.parent);
        btx.localPosition = atx.localPosition;
        btx.localRotation = atx.localRotation;
        btx.localScale = atx.localScale;

        // Detached first, so it leaves the chunk's hierarchy before the deferred Destroy runs.
        atx.SetParent(null);
        Destroy(gameObject);
    }
}
