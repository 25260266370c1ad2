// Stand-in for the maker's economy and billing service (Economy.EconomyManager): starts and syncs, prices from its store catalog, and its store answers unpaid.
using System.Collections.Generic;
using UnityEngine;

namespace Economy {
    /// <summary>
    /// Requests are answered on the next frame by the StoreFront on GetGameObject(): the sync
    /// succeeds, a purchase ends in OnPurchaseError (no store here can take a payment) and a
    /// restore finds nothing. Only a test's call to CompletePendingPurchaseForTest pays.
    /// </summary>
    public class EconomyManager {
        private static EconomyManager _instance = new EconomyManager();

        private GameObject _gameObject;
        private EconomyListener _listener;
        private Catalog _catalog = new Catalog();
        private bool _syncPending;
        private bool _restorePending;
        private string _pendingSku;
        private float _purchaseStartTime;

        public static EconomyManager GetInstance() {
            return _instance;
        }

        public bool IsInPlayTest() {
            return EconomyConfiguration.GetInstance().GameConfig.IsInPlayTest();
        }

        /// <summary>The object the service runs on, made on first use.</summary>
        public GameObject GetGameObject() {
            if (!_gameObject) {
                _gameObject = new GameObject("EconomyManager");
                _gameObject.AddComponent<StoreFront>();
            }
            return _gameObject;
        }

        public Catalog GetCatalog() {
            return _catalog;
        }

        /// <summary>The store's price text already carries its currency and locale.</summary>
        public string GetPriceInStoreLocale(string localizedPrice) {
            return localizedPrice;
        }

        public void StartEconomy(StartupListener startupListener, EconomyListener listener) {
            _listener = listener;
            GetGameObject();
            startupListener.OnSuccess();
            _syncPending = true;
        }

        public void PurchaseItem(string sku) {
            Debug.Log("EconomyManager: purchase requested for " + sku);
            _pendingSku = sku;
            _purchaseStartTime = Time.realtimeSinceStartup;
        }

        public void RestoreNonConsumablePurchases() {
            Debug.Log("EconomyManager: restoring purchases");
            _restorePending = true;
        }

        /// <summary>
        /// Test hook: the pending purchase is paid and granted, as the store does after a real
        /// payment. Nothing in the game calls it.
        /// </summary>
        public void CompletePendingPurchaseForTest() {
            RealMoneyPurchase purchase = new RealMoneyPurchase(_pendingSku);
            _pendingSku = null;
            if (_listener.HandlePurchase(purchase, "test", new Dictionary<string, string>())) {
                _listener.OnPurchaseFinished(purchase);
            }
        }

        internal void AnswerPending() {
            if (_syncPending) {
                _syncPending = false;
                _listener.OnSync(true);
            }
            if (_pendingSku != null) {
                string sku = _pendingSku;
                _pendingSku = null;
                Dictionary<string, string> details = new Dictionary<string, string> {
                    { StoreFrontConstants.TIME_ELAPSED, (Time.realtimeSinceStartup - _purchaseStartTime).ToString("0.000") },
                    { StoreFrontConstants.PURCHASE_PHASE, "billing" }
                };
                _listener.OnPurchaseError(sku, EconomyErrorCode.BillingUnavailable, "Billing is not available.", details);
            }
            if (_restorePending) {
                _restorePending = false;
                _listener.OnRestoreNonConsumablePurchasesInitiated();
            }
        }
    }

    /// <summary>The service's component: answers the manager's pending requests each frame.</summary>
    public class StoreFront : MonoBehaviour {
        private void Update() {
            EconomyManager.GetInstance().AnswerPending();
        }
    }
}
