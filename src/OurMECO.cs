using UnityEngine;
using System;
using Economy;

/// <summary>
/// The game's side of the economy service: starts it with OurEconomyListener and
/// OurStartupListener, passes purchases to the store and their outcome back to the caller, and
/// shows the purchase alerts. Lives in an AppServices prefab.
/// </summary>
public class OurMECO : MonoBehaviour {
    /// <summary>Set once the economy has synced; prices and purchases need it.</summary>
    public static bool isSynchronized;
    /// <summary>Cleared while a restore runs (SettingsScreen), set again when it is done.</summary>
    public static bool allowPurchaseRestoration = true;

    private OurEconomyListener _economyListener;
    private OurStartupListener _startupListener;
    private Action<bool, string> _onPurchaseComplete;
    private Action<string> _onPurchaseWarning;

    private static OurMECO _singleton;

    public static OurMECO singleton {
        get { return _singleton; }
    }

    void Awake() {
        _singleton = this;
    }

    void Start() {
        _economyListener = new OurEconomyListener();
        _economyListener.setSyncComplete(HandleSyncComplete);
        _economyListener.setOnRestoreComplete(HandleRestoreComplete);
        _startupListener = new OurStartupListener();
        EconomyManager.GetInstance().StartEconomy(_startupListener, _economyListener);
    }

    void HandleSyncComplete(bool success, string message) {
        Debug.Log("OurMECO sync: " + success + " " + message);
        isSynchronized = success;
    }

    void HandleRestoreComplete(bool success, string message) {
        Debug.Log("OurMECO restore done: " + success + " " + message);
        allowPurchaseRestoration = true;
    }

    /// <summary>
    /// onComplete gets (true, null) when the item was bought, or false and the reason; onWarning
    /// a store warning.
    /// </summary>
    public void requestItemPurchase(ItemData item, Action<bool, string> onComplete, Action<string> onWarning) {
        _onPurchaseComplete = onComplete;
        _onPurchaseWarning = onWarning;
        if (!isSynchronized) {
            HandleItemPurchaseEvent(false, "The store is not synchronized.");
            return;
        }
        EconomyManager.GetInstance().PurchaseItem(item.sku);
    }

    public void HandleItemPurchaseEvent(bool success, string error) {
        Debug.Log("OurMECO purchase: " + success + " " + error);
        Action<bool, string> onComplete = _onPurchaseComplete;
        _onPurchaseComplete = null;
        _onPurchaseWarning = null;
        if (onComplete != null) {
            onComplete(success, error);
        }
    }

    public void HandlePurchaseWarning(string message) {
        Debug.LogWarning("OurMECO purchase warning: " + message);
        if (_onPurchaseWarning != null) {
            _onPurchaseWarning(message);
        }
    }

    public void ShowUnableToPurchaseDialog() {
        EtceteraAndroid.showAlert("Unable to Purchase", "Sorry, we were unable to complete your purchase. Please try again later.", "OK");
    }

    public void ShowPurchaseWarningDialog() {
        EtceteraAndroid.showAlert("Purchase Pending", "Your purchase is being processed and will be delivered once the store confirms it.", "OK");
    }
}
