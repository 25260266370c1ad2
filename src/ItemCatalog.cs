/*
 * Loads an item catalog from a JSON text resource into a list and into lookup tables by id and by
 * sku. It also tracks ownership, use and the current selection of items in PlayerPrefs. Awake
 * publishes the instance through the static singleton, and Start runs Load, which parses the data
 * and then raises OnComplete with the item list. The query methods read the list or the tables, so
 * they return empty or null results until parsing has run. Ownership and selection persist through
 * prefs keys built from item ids.
 */
using UnityEngine;
using System.Collections.Generic;

public class ItemCatalog : MonoBehaviour {
	const bool VERBOSE = false;
	static ItemCatalog _singleton;

    // JSON stuff
    public string localFile = "Items/items";

	// System
	public event System.Action<List<ItemData>> OnComplete;

    // Results
	private List<ItemData> _items			= new List<ItemData>();
	/// <summary>
	/// Every enabled item from the data is keyed here by id, including items left out of the list
	/// because they are not selectable.
	/// </summary>
	private Dictionary<string, ItemData> itemDict = new Dictionary<string, ItemData>();
    /// <summary>
    /// Keyed by sku; when two items share a sku, only the first one parsed is kept.
    /// </summary>
    private Dictionary<string, ItemData> skuDict = new Dictionary<string, ItemData>();

    public List<ItemData> items {
		get { return _items; }
	}
	
	// *** Item Inventory ***
	public void SetItemAsOwned(string itemId, bool savePrefs = true) {
		// Ownership is stored as an int flag under a key prefixed with owns_. Passing savePrefs as
		// false lets a caller batch several writes before a single Save.
		PlayerPrefs.SetInt ("owns_" + itemId, 1);
	    if (savePrefs) {
	        PlayerPrefs.Save();   
	    }
	}
	
    public bool DoesPlayerOwnItem(string itemId) {
		// GetInt yields 0 for a key that was never set, so unknown items count as not owned. The
		// default item and the unlock-all flag always report owned.
		return PlayerPrefs.GetInt("owns_" + itemId) == 1 || itemId == "default" || FeatureFlags.UNLOCK_ALL_GOATS;
	}

    public void SetHasUsedItem(string itemId, bool savePrefs = true) {
        PlayerPrefs.SetInt("used_" + itemId, 1);
        if (savePrefs) {
            PlayerPrefs.Save();
        }
    }

    public bool HasUsedItem(string itemId) {
        return PlayerPrefs.GetInt("used_" + itemId) == 1 || itemId == "default" || FeatureFlags.UNLOCK_ALL_GOATS;
    }
    
	public ItemData GetItemAtRandom(bool includeDefaultItem = false) {
        // Index 0 is treated as the default item, so it is skipped unless includeDefaultItem is
        // set.
        int startIndex = includeDefaultItem ? 0 : 1;

        // Count available items to pick from
        int eligibleIndexCount = 0;
        for (int i = startIndex; i < _items.Count; i++)
        {
            ItemData eligibleItem = _items[i];
            if (!eligibleItem.notGacha) {
                eligibleIndexCount++;
            }
        }

        // Assume now that we have a non-zero (there's at least the default item).
		int rndIndex = UnityEngine.Random.Range (0, eligibleIndexCount);

        // Find it
        for (int i = startIndex; i < _items.Count; i++) {
            // The second pass counts down through eligible items only. With items default, a, b
            // (notGacha), c and the default excluded, the count is 2, and rndIndex 1 skips a,
            // passes over b and returns c.
            ItemData eligibleItem = _items[i];
            if (!eligibleItem.notGacha) {
                if (rndIndex == 0) {
                    return _items[i];
                }
                rndIndex--;
            }
        }

		// Reached only when no eligible item was found; it returns the item at startIndex even if
		// that item is notGacha.
		return _items[startIndex];
	}

    // returns a random item the player owns, or null if there is none
    public ItemData GetRandomItemWeOwn()
    {
        // Collect things we own
        List<ItemData> ownedThings = new List<ItemData>();
		for (int i = 0; i < _items.Count; i++)
		{
			ItemData item = _items[i];
			// The default item always counts as owned, so a list that holds it never yields null
			// here.
			if (DoesPlayerOwnItem(item.id))
			{
			    ownedThings.Add(item);
		    }
	    }

        // Not enough to choose from? Return null.
        if (ownedThings.Count <= 0)
            return null;

        // Time to pick a random one
        int rndIndex = UnityEngine.Random.Range(0, ownedThings.Count);
        return ownedThings[rndIndex];
    }

	public ItemData GetSelectedItem () {
		ItemData result = null;
		if (PlayerPrefs.HasKey("selected_item_id")) {
			string id = PlayerPrefs.GetString ("selected_item_id");
			// random is the marker SetSelectedItem stores for a null selection. Both it and any id
			// that is not found fall through to the default item.
			if (id != "random") {
				result = GetItemById(id);
			}
		}
		// default
		if (result == null) {
			// This can still be null, with an error logged, if the data has no item with id
			// default.
			result = GetItemById("default");
		}
		return result;
	}
	
	public void SetSelectedItem (ItemData itemData, bool savePrefs = true) {
		if (itemData == null) {
			// A null item is saved as the random marker instead of removing the key.
			PlayerPrefs.SetString ("selected_item_id", "random");
		} else {
			PlayerPrefs.SetString ("selected_item_id", itemData.id);
		}
	    if (savePrefs) {
	        PlayerPrefs.Save();
	    }
	}
	
	public int GetItemsOwnedCount () {
		// Counts only items in the selectable list, so owned items that are not selectable are not
		// included.
		int count = items.Count;
		int collected = 0;
		for(int i=0; i<count; i++) {
			ItemData item = items[i];
			// count
			if (DoesPlayerOwnItem(item.id)) {
				collected++;
			}
		}
		return collected;
	}
	
	public List<ItemData> GetItemsNotOwned(){
		List<ItemData> result = new List<ItemData>();
		int count = items.Count;
		for(int i=0; i<count; i++) {
			ItemData item = items[i];
			// Items kept out of the gacha are left out even when they are not owned.
			if (!DoesPlayerOwnItem(item.id) && !item.notGacha) {
				result.Add(item);
			}
		}
		return result;
	}
	
	public ItemData GetItemById (string itemId) {
		// Unknown ids log an error and return null, so callers must handle null.
		if (itemDict.ContainsKey(itemId)) {
			return itemDict[itemId];
		} else {
			Debug.LogError ("Could not find item with id "+itemId);
			return null;
		}
	}

    // Returns the ItemData corresponding to the provided sku, or null if there is no match
    public ItemData GetItemBySku (string sku)
    {
        if (skuDict.ContainsKey(sku)) {
            return skuDict[sku];
        } else {
            Debug.LogError("GetItemBySku could not find item with sku: " + sku);
            return null;
        }
    }
	
	public bool HasGoldenGoat () {
		return DoesPlayerOwnItem("golden_goat");
	}
	
	public void Load() {
        // The path is relative to a Resources folder and has no extension; the asset must be a
        // TextAsset holding the catalog JSON.
        TextAsset source = Resources.Load(localFile) as TextAsset;
        ParseResult(source.text);
	}
	
	private void ParseResult(string jsonString) {
		_items.Clear();
	
		SimpleJSON.JSONNode rootNode = SimpleJSON.JSON.Parse( jsonString );

	    if (rootNode != null)
	    {
	        
	        // Get all items
	        SimpleJSON.JSONNode notificationsNode = rootNode[ "data" ];

	        if (notificationsNode != null)
	        {
	            for( int i = 0; i < notificationsNode.Count ; i++ )
	            {
	                ItemData item = ItemData.FromJSONNode(notificationsNode[ i ]);
	                // Disabled entries are dropped before indexing, so they cannot be found by id
	                // or by sku.
	                if (item.disabled) {
	                    continue;
	                }

	                // Dictionary.Add throws on an id that is already present, so every enabled
	                // item in the data needs a distinct id.
	                itemDict.Add (item.id, item);
	                
                    // Check for SKU uniqueness
                    if (!skuDict.ContainsKey(item.sku)) {
                        skuDict.Add(item.sku, item);
                    } else {
                        Debug.LogError("Duplicate item sku " + item.sku + " for goat id " + item.id + " (preexisting " + skuDict[item.sku].id + "). Skipping dictionary entry. This item will not be fetchable with GetItemBySku()");
                    }

	                // Items marked not selectable stay reachable by id and by sku, but they are
	                // kept out of the list that the random and count helpers walk.
	                if (!item.notSelectable) {
	                    _items.Add(item);

					    if (item.owned) {
    						// An item flagged owned in the data is written to prefs and saved each
    						// time, so later ownership checks see it.
    						SetItemAsOwned(item.id, true);
					    }
				    }
                }
	        }
	        else
	        {
	            Debug.LogError("Failed to parse item catalog, there is no 'data' array in the provided json string " + jsonString);
	        }
	    }
		
		
			// tell the world about the new items
		if (OnComplete != null) {
			OnComplete(_items);
		}
	}


    // *** Monobehaviour Functions ***

    void Start() {
		Load ();
	}
	
	// *** GETTERS / SETTERS ***
	public static ItemCatalog singleton {	
		get { return _singleton; }
	}
	
	// *** MONOBEHAVIOUR ***
	void Awake () {
		// Set in Awake so other objects can reach the catalog before Start triggers loading; a
		// later instance replaces the reference.
		_singleton = this;
	}
	
}
