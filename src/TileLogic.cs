using UnityEngine;

/// <summary>
/// Logical side of one tile of a chunk: its grid coordinates, whether the goat may land on it, the
/// pickups it spawns and how many times the goat has entered it. The view follows through tileView.
/// </summary>
public class TileLogic : MonoBehaviour {
    public bool safe = true;
    public bool sinks = false;
    public string id;
    public TileSpawnsPickup2[] pickupSpawners = new TileSpawnsPickup2[0];

    // Chunk-local coordinates, set by Init from the rounded local position.
    public int x { get; set; }
    public int y { get; set; }
    public int z { get; set; }

    public int worldX { get; set; }
    public int worldY { get; set; }
    public int worldZ { get; set; }

    private TileView _tileView;
    public TileView tileView {
        get { return _tileView; }
    }

    private int _scoreCollected = 0;
    /// <summary>
    /// Times the goat entered this tile since its last reuse.
    /// </summary>
    public int scoreCollected {
        get { return _scoreCollected; }
    }

    public void Init() {
        Vector3 pos = transform.localPosition;
        x = Mathf.RoundToInt(pos.x);
        y = Mathf.RoundToInt(pos.y);
        z = Mathf.RoundToInt(pos.z);
    }

    public virtual void OnReuse() {
        _scoreCollected = 0;

        if (_tileView != null) {
            _tileView.OnReuse();
        }

        for (int i = 0; i < pickupSpawners.Length; i++) {
            pickupSpawners[i].OnReuse(this);
        }
    }

    public virtual void OnRecycle() {
        for (int i = 0; i < pickupSpawners.Length; i++) {
            pickupSpawners[i].OnRecycle();
        }
    }

    /// <summary>
    /// The goat announces its landing here when the jump starts; nothing on the tile reacts yet.
    /// </summary>
    public void FireOnPlayerWillEnter(Goat goat) {
    }

    /// <summary>
    /// The score rises first, so the view and the pickups see the new count.
    /// </summary>
    public virtual void FireOnPlayerEntered(Goat goat) {
        _scoreCollected++;
        FireScoreChanged();

        for (int i = 0; i < pickupSpawners.Length; i++) {
            TileSpawnsPickup2 spawner = pickupSpawners[i];
            Pickup pickup = spawner.pickup;
            if (pickup != null) {
                pickup.HandlePickedUpByPlayer(goat, this);
                // The pickup goes back to its pool before the view reacts, so the view's effects no
                // longer see it on the tile.
                if (pickup.disappearWhenCollected) {
                    spawner.OnRecycle();
                }
            }
        }

        if (_tileView != null) {
            _tileView.PlayerEntered(goat, this);
        }
    }

    public virtual void FireOnPlayerExited(Goat goat) {
        if (_tileView != null) {
            _tileView.PlayerExited(goat, this);
        }
    }

    /// <summary>
    /// Returns the first pickup currently spawned on this tile, or null.
    /// </summary>
    public Pickup GetPickup() {
        for (int i = 0; i < pickupSpawners.Length; i++) {
            Pickup pickup = pickupSpawners[i].pickup;
            if (pickup != null) {
                return pickup;
            }
        }
        return null;
    }

    protected virtual void FireScoreChanged() {
        if (_tileView != null) {
            _tileView.TileScoreChanged(this);
        }
    }

    protected virtual void Awake() {
        _tileView = GetComponentInChildren<TileView>();
    }

    protected virtual void OnDestroy() {
        _tileView = null;
    }
}
