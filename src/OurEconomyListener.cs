/*
 * Receives callbacks from the Economy library's listener interface, logs each one, and passes
 * outcomes on. Purchase results go to OurMECO.singleton.HandleItemPurchaseEvent as a success flag
 * plus a message. A finished purchase is first looked up in ItemCatalog by SKU, reported to
 * OurTracking and marked owned. Sync and restore outcomes go to callbacks stored by
 * setSyncComplete and setOnRestoreComplete. setSyncComplete must be called before any sync event,
 * because OnSync and OnSyncFailed invoke the stored callback directly.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Economy;

public class OurEconomyListener : EconomyListener {
	/// <summary>
	/// Sync callback: receives (true, empty string) from OnSync, or (false, a prefixed message)
	/// from OnSyncFailed.
	/// </summary>
	Action<bool, string> onComplete;
	/// <summary>
	/// Restore callback; both restore handlers check it for null, so setting it is optional.
	/// </summary>
	Action<bool, string> onRestoreComplete;

	public OurEconomyListener() {
	}

	public void OnTransactionFailed(TransactionRecord transactionRecord, EconomyErrorCode errorCode, String message) {
		Debug.Log("OEL.OnTransactionFailed");
	}

	public void OnTransactionWarning(TransactionRecord transactionRecord) {
		Debug.Log("OEL.OnTransactionWarning");
	}

	public void OnTransactionFinished(TransactionRecord transactionRecord) {
		Debug.Log("OEL.OnTransactionFinished");
	}

	public void OnRestoreNonConsumablePurchasesInitiated() {
		Debug.Log("OEL.OnRestoreNonConsumablePurchasesInitiated");
		// Success is reported as soon as the restore is initiated; the only other call to this
		// callback is the error path.
		if (onRestoreComplete != null)
			onRestoreComplete(true, "OnRestoreNonConsumablePurchasesInitiated called.");
	}

	public void OnRestoreNonConsumablePurchasesError(EconomyErrorCode errorCode, string message) {
		Debug.Log("OEL.OnRestoreNonConsumablePurchasesError: " + message);
		if (onRestoreComplete != null)
			onRestoreComplete(false, message);
	}

	public void OnPurchaseCancel(string itemSku, Dictionary<string, string> additionalDetails) {
		Debug.Log("OEL.On Purchase Cancel " + itemSku);
		OurMECO.singleton.HandleItemPurchaseEvent(false, "Purchase was canceled.");
	}

	public void OnPurchaseWarning(string itemSku, Dictionary<string, string> additionalDetails) {
		string extra = string.Empty;
		// Flattens the details into "key:value; " pairs, so {a:1, b:2} becomes "a:1; b:2; ".
		foreach (string key in additionalDetails.Keys) {
			extra += key + ":" + additionalDetails [key] + "; ";
		}
		Debug.LogWarning("OEL.OnPurchaseWarning item: " + itemSku + " additionalDetails: " + extra);
		OurMECO.singleton.HandlePurchaseWarning("OEL.OnPurchaseWarning item: " + itemSku + " additionalDetails: " + extra);
	}

	public void OnPurchaseSuccessPendingGrant(string itemSku, Dictionary<string, string> additionalDetails) {
	}

	public void OnPurchaseError(string itemSku, EconomyErrorCode errorCode, String message, Dictionary<string, string> additionalDetails) {
		Debug.Log("OEL.On Purchase Error " + itemSku + " ERROR CODE: " + (errorCode) + " message: " + message);
		if (additionalDetails != null) {
			// When details are supplied, both keys must be present, since the dictionary indexer
			// throws for a missing key.
			Debug.Log("Additional Details, time elapsed: " + additionalDetails [StoreFrontConstants.TIME_ELAPSED] + " and purchase phase: " + additionalDetails [StoreFrontConstants.PURCHASE_PHASE]);
		}
		OurMECO.singleton.HandleItemPurchaseEvent(false, message);
	}

	public bool HandlePurchase(RealMoneyPurchase purchase, string economyDigest, Dictionary<string, string> additionalDetails) {
		Debug.Log("OEL.HandlePurchase called: " + purchase.ItemCode);
		// Accepts every purchase without examining the digest or the details.
		return true;
	}

	public void OnPurchaseFinished(RealMoneyPurchase purchase) {
		Debug.Log("*** ONPURCHASEFINISHED: code: " + purchase.ItemCode);
		Critter.LeaveBreadcrumb("OnPurchaseFinished itemcode: " + purchase.ItemCode);
		// The purchased SKU must map to a catalog item, because source is dereferenced right away.
		ItemData source = ItemCatalog.singleton.GetItemBySku(purchase.ItemCode);
		Debug.Log("Our ItemData: " + source.id + " name: " + source.name);

		Dictionary<string, object> parms = new Dictionary<string, object>() { 
                { "status", "OnPurchaseFinished" },
				{ "mode", "success" },
                { "itemid", source.id },
                { "sku", purchase.ItemCode },
                { "price", source.price} 
            };
		OurTracking.SendEvent("purchase", parms);
		
		// Ownership is set before success is signalled, so the item is already marked owned by the
		// time HandleItemPurchaseEvent runs.
		ItemCatalog.singleton.SetItemAsOwned(source.id, true);
		
		OurMECO.singleton.HandleItemPurchaseEvent(true, null);
	}

	public void OnSyncFailed(EconomyErrorCode errorCode, string message) {
		Debug.Log("OEL.On Sync Failed = " + message);
		// A failure message "timeout" reaches the callback as "Failed to Sync with MECO: timeout".
		onComplete(false, "Failed to Sync with MECO: " + message);
	}

	public void OnSync(bool fullSync) {
		Debug.Log("OurEconomyListener.OnSync = " + fullSync);
		onComplete(true, String.Empty);
	}

	public void setSyncComplete(Action<bool, string> onComplete) {
		this.onComplete = onComplete;
	}

	public void setOnRestoreComplete(Action<bool, string> onRestoreComplete) {
		this.onRestoreComplete = onRestoreComplete;
	}

	public void OnPurchasePendingApproval(string itemSku) {
		Debug.Log("OEL.OnPurchasePendingApproval sku: " + itemSku);
	}
}
