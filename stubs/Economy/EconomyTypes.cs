// Stand-in for the maker's economy and billing service (Economy namespace): the listener contracts, purchase records, store constants and store catalog it hands the game.
using System.Collections.Generic;

namespace Economy {
    public interface StartupListener {
        void OnSuccess();
    }

    public interface EconomyListener {
        void OnSync(bool fullSync);
        void OnPurchaseError(string itemSku, EconomyErrorCode errorCode, string message, Dictionary<string, string> additionalDetails);
        bool HandlePurchase(RealMoneyPurchase purchase, string economyDigest, Dictionary<string, string> additionalDetails);
        void OnPurchaseFinished(RealMoneyPurchase purchase);
        void OnRestoreNonConsumablePurchasesInitiated();
    }

    public enum EconomyErrorCode {
        BillingUnavailable
    }

    public class TransactionRecord {
    }

    public class RealMoneyPurchase {
        public RealMoneyPurchase(string itemCode) {
            ItemCode = itemCode;
        }

        public string ItemCode { get; private set; }
    }

    /// <summary>Keys of a purchase error's additional details.</summary>
    public static class StoreFrontConstants {
        public const string TIME_ELAPSED = "time_elapsed";
        public const string PURCHASE_PHASE = "purchase_phase";
    }

    public class Item {
        public string LocalizedPrice;
    }

    /// <summary>The store's products by sku; empty until the store lists some.</summary>
    public class Catalog {
        public readonly Dictionary<string, Item> items = new Dictionary<string, Item>();

        /// <summary>Null for a sku the store does not list.</summary>
        public Item ItemByCode(string code) {
            Item item;
            return items.TryGetValue(code, out item) ? item : null;
        }
    }
}
