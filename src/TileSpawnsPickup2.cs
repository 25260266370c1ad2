using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Spawns at most one pickup on its tile each time the tile is reused, and gives it back to a
/// shared pool, one per prefab id, when the tile is recycled or the pickup is collected.
/// </summary>
[Serializable]
public class TileSpawnsPickup2 {

    [Serializable]
    public class PickupIncidence {
        // Tileset catalog id of the pickup prefab; also the name of its instances and its pool key.
        public string prefabId;
        // Probability of spawning, 1 = always.
        public float incidence = 1;
    }

    public bool overrideRotation = false;
    // Euler angles applied as the pickup's local rotation when overrideRotation is set.
    public Vector3 rotation;
    public PickupIncidence[] pickups = new PickupIncidence[0];

    private static Dictionary<string, Stack<Pickup>> pools = new Dictionary<string, Stack<Pickup>>();

    [NonSerialized]
    private Pickup _pickup;
    public Pickup pickup {
        get { return _pickup; }
    }

    /// <summary>
    /// One roll picks among the incidences by their summed probabilities, so incidences of 0.3 and
    /// 0.2 spawn the first 30% and the second 20% of the time, and nothing otherwise.
    /// </summary>
    public void OnReuse(TileLogic tile) {
        float roll = UnityEngine.Random.Range(0f, 1f);
        float accumulated = 0;
        for (int i = 0; i < pickups.Length; i++) {
            accumulated += pickups[i].incidence;
            if (roll < accumulated) {
                Spawn(pickups[i].prefabId, tile);
                return;
            }
        }
    }

    public void OnRecycle() {
        if (_pickup != null) {
            RecyclePickup(_pickup);
            _pickup = null;
        }
    }

    private void Spawn(string prefabId, TileLogic tile) {
        Stack<Pickup> pool = GetPool(prefabId);
        Pickup spawned;
        if (pool.Count > 0) {
            spawned = pool.Pop();
            spawned.gameObject.SetActive(true);
        } else {
            GameObject obj = TilesetCatalog.singleton.Instantiate(prefabId);
            // Named after its id, so RecyclePickup puts it back in this pool.
            obj.name = prefabId;
            spawned = obj.GetComponent<Pickup>();
        }

        // Parents it to the tile at local zero.
        spawned.tile = tile.gameObject;
        spawned.transform.localRotation = overrideRotation ? Quaternion.Euler(rotation) : Quaternion.identity;
        spawned.DoReuse();

        _pickup = spawned;
    }

    /// <summary>
    /// Destroys every pooled pickup, e.g. when the tileset changes.
    /// </summary>
    public static void ClearPools() {
        foreach (KeyValuePair<string, Stack<Pickup>> keyPair in pools) {
            Stack<Pickup> pool = keyPair.Value;
            while (pool.Count > 0) {
                Pickup pooled = pool.Pop();
                GameObject.Destroy(pooled.gameObject);
            }
        }
        pools.Clear();
    }

    /// <summary>
    /// Detaches the pickup, parks it inactive and pushes it to the pool of its name, which is its
    /// prefab id (Chunk reads a chunk's own pickups back with prefabId = pickup.name).
    /// </summary>
    public static void RecyclePickup(Pickup pickup) {
        pickup.Cleanup();
        // Cleanup only detaches a pickup that has woken; a chunk's own pickups may not have yet.
        pickup.transform.SetParent(null);
        pickup.gameObject.SetActive(false);

        GetPool(pickup.name).Push(pickup);
    }

    private static Stack<Pickup> GetPool(string prefabId) {
        Stack<Pickup> pool;
        if (!pools.TryGetValue(prefabId, out pool)) {
            pool = new Stack<Pickup>();
            pools.Add(prefabId, pool);
        }
        return pool;
    }
}
