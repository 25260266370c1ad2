/*
 * Turns a prefab's child tiles and pickups into a grid of tiles that can be placed in the world,
 * recycled and reused. Init runs once from Awake: it applies tile replacements, collects the
 * TileLogic children into a grid indexed by x and z, and turns each placed Pickup into a spawner
 * on the tile beneath it. The level sets worldX, worldY and worldZ and then calls
 * UpdateTileWorldPositions. DoRecycle and DoReuse bracket each trip through the pool, and DoReuse
 * may mirror the chunk. Setting worldY also decides whether the chunk shows a flagpole.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Chunk : MonoBehaviour, IRecyclable {
    /// <summary>
    /// Grid size shared by every chunk: tile x must fall in [0, sizeRight) and tile z in [0,
    /// sizeLeft). Mirror swaps x with z and transposes the grid in place, so both sizes have to
    /// stay equal, as they are here at 5.
    /// </summary>
    public static int sizeRight = 5;
    public static int sizeLeft = 5;
    public static int height = 5;

    public bool canBeMirrored = false;
    public bool canBeFirstChunk = true;
    public string difficultyId = "easy";

    public int worldX { get; set; }
    
    private int _worldY;
    /// <summary>
    /// Every assignment, including the reset to 0 in DoRecycle, runs UpdateFlagpole, so the
    /// flagpole always matches the current worldY.
    /// </summary>
    public int worldY {
        get { return _worldY; }
        set {
            _worldY = value;
            UpdateFlagpole();
        }
    }
    
    public int worldZ { get; set; }

    public Chunk prefabRef { get; set; }

    private TileLogic[] _tiles = null;

    /// <summary>
    /// Indexed as _tileGrid[x][z]. A cell is null where no tile sits, and holds the tile with the
    /// highest local y where several tiles share a column.
    /// </summary>
    private List<List<TileLogic>> _tileGrid = null;

    // Flagpole is a too-tall upright that shows distance traveled
    private GameObject flagpole;



    public TileLogic[] tiles {
        get { return _tiles; }
    }

    public List<List<TileLogic>> tileGrid {
        get { return _tileGrid; }
    }

    /// <summary>
    /// Setting worldY to 0 here hides any flagpole, because UpdateFlagpole only shows one when
    /// worldY &gt; 0.
    /// </summary>
    public void DoRecycle() {
        worldX = 0;
        worldY = 0;
        worldZ = 0;

        for (int i = 0; i < _tiles.Length; i++) {
            TileLogic tile = _tiles[i];
            tile.OnRecycle();
        }
    }

    public void DoReuse() {
        // Mirroring twice restores the original layout and spawner rotations, so each reuse that
        // rolls below 0.5 flips the chunk relative to its previous use.
        if (canBeMirrored && UnityEngine.Random.Range(0f, 1f) < 0.5f) {
            Mirror();
        }

        for (int i = 0; i < _tiles.Length; i++) {
            TileLogic tile = _tiles[i];
            tile.OnReuse();
        }
    }

    /// <summary>
    /// Call this after the chunk's world coordinates are set. For example, a chunk at worldX 10
    /// holding a tile at x 3 gives the tile worldX 13.
    /// </summary>
    public void UpdateTileWorldPositions() {
        for (int i = 0; i < _tiles.Length; i++) {
            TileLogic tile = _tiles[i];

            // Update logical stuff
            tile.worldX = worldX + tile.x;
            tile.worldY = worldY + tile.y;
            tile.worldZ = worldZ + tile.z;
        }
    }

    /// <summary>
    /// Reflects the chunk across its x = z diagonal. Tile transforms, tile grid coordinates, grid
    /// cells and spawner rotations all change together, so positions, lookups and facing stay
    /// consistent.
    /// </summary>
    public void Mirror() {
        for (int i = 0; i < _tiles.Length; i++) {
            TileLogic tile = _tiles[i];
            Transform tileTransform = tile.transform;
            Vector3 pos = tileTransform.localPosition;
            float temp = pos.x;
            pos.x = pos.z;
            pos.z = temp;
            tileTransform.localPosition = pos;

            int tileX = tile.x;
            tile.x = tile.z;
            tile.z = tileX;
        }

        // In-place transpose: each pair above the diagonal is swapped with its partner below it
        // exactly once, and diagonal cells stay where they are.
        for (int i = 0; i < _tileGrid.Count - 1; ++i) {
            for (int j = i + 1; j < _tileGrid[i].Count; ++j) {
                TileLogic temp = _tileGrid[j][i];
                _tileGrid[j][i] = _tileGrid[i][j];
                _tileGrid[i][j] = temp;
            }
        }

        for (int i = 0; i < _tiles.Length; i++) {
            TileLogic tile = _tiles[i];
            for (int j = 0; j < tile.pickupSpawners.Length; j++) {
                TileSpawnsPickup2 spawner = tile.pickupSpawners[j];
                if (spawner.overrideRotation) {
                    Vector3 localRotation = spawner.rotation;
                    // Reflecting a yaw across the diagonal maps y to 90 − y. For example, 0
                    // becomes 90 and 90 becomes 0, and applying it again restores the original.
                    localRotation.y = -localRotation.y + 90;
                    spawner.rotation = localRotation;
                }
            }
        }
    }

    private void Awake() {
        Init();
    }

    private void Init() {
        // A non-null tile array means setup has already run, so the hierarchy is not rebuilt a
        // second time.
        if (_tiles != null) {
            // We were pulled from the pool!
            return;
        }

        // Replacements run before the TileLogic components are gathered, so whatever they leave in
        // the hierarchy is what gets collected.
        TileReplacement[] replacements = GetComponentsInChildren<TileReplacement>();
        for (int i = 0; i < replacements.Length; i++) {
            replacements[i].Replace();
        }
        replacements = null;

        _tiles = GetComponentsInChildren<TileLogic>();

        // Pre-fill every cell with null so the tiles can be placed by index in any order.
        _tileGrid = new List<List<TileLogic>>(sizeRight);
        for (int x = 0; x < sizeRight; ++x) {
            List<TileLogic> xSubgrid = new List<TileLogic>(sizeLeft);
            for (int z = 0; z < sizeLeft; ++z) {
                xSubgrid.Add(null);
            }

            _tileGrid.Add(xSubgrid);
        }

        // Init TileLogic and populate data structure
        for (int i = 0; i < _tiles.Length; i++) {
            TileLogic tile = _tiles[i];
            tile.Init();

            int x = tile.x;
            int y = tile.y;
            int z = tile.z;
            // Only x and z are bounds-checked. y is not part of the grid key, so tiles stacked in
            // one column compete for the same cell.
            if (x < 0 || x >= sizeRight || z < 0 || z >= sizeLeft) {
                Debug.LogError("Tile " + tile + " is out of bounds of the Chunk. Will be ignored for gameplay purposes.", tile.gameObject);
            } else if (_tileGrid[x][z] != null) {
                Debug.LogWarning("Processing tile " + tile + " at (" + x + "," + y + "," + z +") but there is already a tile there. Highest one will win.", tile.gameObject);
                // Compares transform heights rather than the logical y, so the visually highest
                // tile keeps the cell.
                if (tile.transform.localPosition.y > _tileGrid[x][z].transform.localPosition.y) {
                    _tileGrid[x][z] = tile;
                }
            } else {
                _tileGrid[x][z] = tile;
            }
        }

        Pickup[] pickups = GetComponentsInChildren<Pickup>();
        for (int i = 0; i < pickups.Length; i++) {
            Pickup pickup = pickups[i];
            Transform pickupTransform = pickup.transform;

            // Pickups are placed in prefab local space on whole-number cells; rounding snaps small
            // offsets, so 2.4 maps to cell 2 and 2.6 to cell 3.
            int x = Mathf.RoundToInt(pickupTransform.localPosition.x);
            int y = Mathf.RoundToInt(pickupTransform.localPosition.y);
            int z = Mathf.RoundToInt(pickupTransform.localPosition.z);

            if (x < 0 || x >= sizeRight || z < 0 || z >= sizeLeft) {
                Debug.LogError("Pickup " + pickup + " in chunk " + this + " cannot be assigned a tile because it is out of bounds at (" + x + ", " + y + ", " + z + ")");
            }
            else {
                TileLogic targetTileLogic = _tileGrid[x][z];
                if (targetTileLogic != null) {
                    // Convert the pickup to a spawner so that the level can do recycling
                    
                    // Create incidence
                    TileSpawnsPickup2.PickupIncidence incidence = new TileSpawnsPickup2.PickupIncidence();
                    // The spawner gets a single choice with weight 1, so it always spawns the
                    // prefab whose id is the pickup's object name.
                    incidence.prefabId = pickup.name;
                    incidence.incidence = 1;

                    // Create spawner
                    TileSpawnsPickup2 spawner = new TileSpawnsPickup2();
                    spawner.overrideRotation = true;
                    spawner.rotation = pickup.transform.localRotation.eulerAngles;
                    spawner.pickups = new[] {incidence};
                    
                    // Cleanup old spawners, if any
                    // Note: This is assuming that pickup spawners are children with only one spawner per prefab
                    TileSpawnsPickup2[] oldPickupSpawners = targetTileLogic.pickupSpawners;
                    // Any spawners the tile already had are recycled and then replaced outright,
                    // so a tile ends up with exactly one spawner, and the last pickup processed on
                    // a cell wins.
                    for (int j = 0; j < oldPickupSpawners.Length; j++) {
                        oldPickupSpawners[j].OnRecycle();
                    }

                    // Assign
                    targetTileLogic.pickupSpawners = new[] {spawner};
                    // The placed pickup itself is handed back, leaving only the spawner to
                    // recreate it when the chunk is used.
                    TileSpawnsPickup2.RecyclePickup(pickup);
                } else {
                    Debug.LogWarning("Pickup " + pickup + " in chunk " + this + " cannot be assigned a tile because there is no tile at (" + x + ", " + y + ", " + z + ")");
                }
            }
        }
    }

    private void UpdateFlagpole() {
        // A pole appears every 10 rows up to 50, at 75, and at every multiple of 100. For example,
        // 30, 75 and 200 show one, while 60 and 0 do not.
        bool showFlagpole = worldY > 0 && ((worldY <= 50 && worldY % 10 == 0) || worldY == 75 || worldY % 100 == 0);
        if (showFlagpole) {
            // Created only the first time it is needed and then kept as a child at the chunk
            // origin, so later changes only toggle its visibility.
            if (flagpole == null) {
                flagpole = TilesetCatalog.singleton.Instantiate("flagpole");
                Transform flagpoleTransform = flagpole.transform;

                flagpoleTransform.SetParent(transform);
                flagpoleTransform.localPosition = Vector3.zero;
            }

            flagpole.gameObject.SetActive(true);
        }
        else if (flagpole != null) {
            flagpole.gameObject.SetActive(false);
        }
    }
}
