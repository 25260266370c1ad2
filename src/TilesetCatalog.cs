using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Resolves prefab ids (music, camera, ambient, flagpole, tombstones, enemies, pickups, tiles) to
/// Resources paths for the active tileset. The data file maps tileset id -> prefab id -> path; an
/// id a tileset lacks comes from the "default" tileset.
/// </summary>
public class TilesetCatalog : MonoBehaviour {
    public const string DEFAULT_TILESET_ID = "default";
    static TilesetCatalog _singleton;

    public string localFile = "Tilesets/tilesets";

    private Dictionary<string, Dictionary<string, string>> tilesets = new Dictionary<string, Dictionary<string, string>>();
    // The active tileset's paths merged over the default ones; set by ApplyTileset.
    private Dictionary<string, string> prefabPaths = new Dictionary<string, string>();

    private bool _complete = false;
    public bool complete {
        get { return _complete; }
    }

    private string _activeTilesetId = DEFAULT_TILESET_ID;
    /// <summary>
    /// Takes effect on the next ApplyTileset.
    /// </summary>
    public string activeTilesetId {
        get { return _activeTilesetId; }
        set { _activeTilesetId = value; }
    }

    /// <summary>
    /// An id missing from the data gets the default tileset whole.
    /// </summary>
    public void ApplyTileset() {
        prefabPaths = new Dictionary<string, string>(tilesets[DEFAULT_TILESET_ID]);

        Dictionary<string, string> overrides;
        if (tilesets.TryGetValue(_activeTilesetId, out overrides)) {
            foreach (KeyValuePair<string, string> pair in overrides) {
                prefabPaths[pair.Key] = pair.Value;
            }
        } else {
            Debug.LogError("Could not find tileset with id " + _activeTilesetId + ", using " + DEFAULT_TILESET_ID);
        }
    }

    public string GetPrefabPathForId(string id) {
        string path;
        if (prefabPaths.TryGetValue(id, out path)) {
            return path;
        }
        Debug.LogError("Could not find prefab id " + id + " in tileset " + _activeTilesetId);
        return null;
    }

    public GameObject Instantiate(string id) {
        Object prefab = Resources.Load(GetPrefabPathForId(id), typeof(GameObject));
        return GameObject.Instantiate(prefab) as GameObject;
    }

    public void Load() {
        TextAsset source = Resources.Load(localFile, typeof(TextAsset)) as TextAsset;
        ParseResult(source.text);
    }

    private void ParseResult(string jsonString) {
        tilesets.Clear();

        SimpleJSON.JSONClass rootNode = SimpleJSON.JSON.Parse(jsonString) as SimpleJSON.JSONClass;
        foreach (KeyValuePair<string, SimpleJSON.JSONNode> tilesetPair in rootNode) {
            Dictionary<string, string> paths = new Dictionary<string, string>();
            foreach (KeyValuePair<string, SimpleJSON.JSONNode> pathPair in (SimpleJSON.JSONClass)tilesetPair.Value) {
                paths.Add(pathPair.Key, pathPair.Value.Value);
            }
            tilesets.Add(tilesetPair.Key, paths);
        }

        // Usable as soon as it is complete, with whichever tileset is active.
        ApplyTileset();
        _complete = true;
    }

    // *** MONOBEHAVIOUR ***
    void Start() {
        // Loads in Start like ItemCatalog, beside which it lives.
        Load();
    }

    public static TilesetCatalog singleton {
        get { return _singleton; }
    }

    void Awake() {
        _singleton = this;
    }
}
