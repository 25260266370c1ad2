using UnityEngine;

/// <summary>
/// Placeholder in a chunk prefab for the active tileset's tile of id. Chunk calls Replace before it
/// gathers its tiles, so only the replacement is found.
/// </summary>
public class TileReplacement : MonoBehaviour {
    public string id;

    public void Replace() {
        Transform placeholderTransform = transform;
        Transform tileTransform = TilesetCatalog.singleton.Instantiate(id).transform;

        tileTransform.SetParent(placeholderTransform.parent);
        tileTransform.localPosition = placeholderTransform.localPosition;
        tileTransform.localRotation = placeholderTransform.localRotation;
        tileTransform.localScale = placeholderTransform.localScale;

        // Detached first, so it leaves the chunk's hierarchy before the deferred Destroy runs.
        placeholderTransform.SetParent(null);
        Destroy(gameObject);
    }
}
