using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Pages through the catalog's items showing each one's name and whether it is owned; plays with an
/// owned item or a random one (a null item), or goes back. Each visit starts at the selected item.
/// </summary>
public class ItemSelectionScreen2 : MonoBehaviour {

    public Text itemNameLabel;
    public Text ownedLabel;
    public Button playButton;

    public event Action<ItemSelectionScreen2> OnBack;
    public event Action<ItemSelectionScreen2, ItemData> OnPlay;

    private int currentIndex;

    void OnEnable() {
        // A stored "random" selection reads back as the default item.
        currentIndex = Mathf.Max(0, ItemCatalog.singleton.items.IndexOf(ItemCatalog.singleton.GetSelectedItem()));
        UpdateItem();
    }

    void Update() {
        if (AndroidUtil.BackPressed()) {
            BackPressed();
        }
    }

    ItemData currentItem {
        get { return ItemCatalog.singleton.items[currentIndex]; }
    }

    bool IsCurrentItemOwned() {
        return ItemCatalog.singleton.DoesPlayerOwnItem(currentItem.id);
    }

    void UpdateItem() {
        bool owned = IsCurrentItemOwned();
        itemNameLabel.text = currentItem.name;
        ownedLabel.text = owned ? "Owned" : "Locked";
        playButton.interactable = owned;
    }

    /// <summary>
    /// Next and previous wrap around the catalog.
    /// </summary>
    public void NextPressed() {
        currentIndex = (currentIndex + 1) % ItemCatalog.singleton.items.Count;
        UpdateItem();
    }

    public void PreviousPressed() {
        int count = ItemCatalog.singleton.items.Count;
        currentIndex = (currentIndex + count - 1) % count;
        UpdateItem();
    }

    /// <summary>
    /// Only an owned item can be played.
    /// </summary>
    public void PlayPressed() {
        if (IsCurrentItemOwned() && OnPlay != null) {
            OnPlay(this, currentItem);
        }
    }

    public void RandomPressed() {
        if (OnPlay != null) {
            OnPlay(this, null);
        }
    }

    public void BackPressed() {
        if (OnBack != null) {
            OnBack(this);
        }
    }
}
