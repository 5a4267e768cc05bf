// Stand-in for Unibill (in-app purchases): a billing stand-in with no store behind it. Initialise
// reports ready with the products of the game's data file; every purchase answers unpaid
// (onPurchaseFailed) unless a test's own call has set PayPurchasesForTestsOnly.
using System;
using System.Collections.Generic;
using System.IO;
using LitJson;
using UnityEngine;

namespace Unibill
{
    public enum UnibillState
    {
        SUCCESS,
        SUCCESS_WITH_ERRORS,
        CRITICAL_ERROR
    }

    public enum PurchaseType
    {
        Consumable,
        NonConsumable
    }

    public enum PurchaseFailureReason
    {
        UserCancelled,
        SignatureInvalid,
        PaymentDeclined
    }

    public class PurchasableItem
    {
        public PurchasableItem(string id, string name, string description, string localizedPriceString,
            string isoCurrencySymbol, decimal priceInLocalCurrency, PurchaseType purchaseType)
        {
            Id = id;
            this.name = name;
            this.description = description;
            this.localizedPriceString = localizedPriceString;
            this.isoCurrencySymbol = isoCurrencySymbol;
            this.priceInLocalCurrency = priceInLocalCurrency;
            PurchaseType = purchaseType;
        }

        public string Id { get; private set; }

        public string name { get; private set; }

        public string description { get; private set; }

        public string localizedPriceString { get; private set; }

        public string isoCurrencySymbol { get; private set; }

        public decimal priceInLocalCurrency { get; private set; }

        public PurchaseType PurchaseType { get; private set; }
    }

    public class PurchaseEvent
    {
        public PurchaseEvent(PurchasableItem purchasedItem)
        {
            PurchasedItem = purchasedItem;
        }

        public PurchasableItem PurchasedItem { get; private set; }
    }

    public class PurchaseFailedEvent
    {
        public PurchaseFailedEvent(PurchasableItem purchasedItem, PurchaseFailureReason reason)
        {
            PurchasedItem = purchasedItem;
            Reason = reason;
        }

        public PurchasableItem PurchasedItem { get; private set; }

        public PurchaseFailureReason Reason { get; private set; }
    }

    public static class Unibiller
    {
        private const string DataFileName = "GameData.json";

        private static readonly List<PurchasableItem> products = new List<PurchasableItem>();
        private static readonly Dictionary<string, int> purchaseCounts = new Dictionary<string, int>();

        /// <summary>
        /// For tests only: when set, a purchase is paid and completes. Nothing in a start, a
        /// setting or a command sets it; only a test's own call may.
        /// </summary>
        public static bool PayPurchasesForTestsOnly;

        public static event Action<UnibillState> onBillerReady;

        public static event Action<bool> onTransactionsRestored;

        public static event Action<PurchaseEvent> onPurchaseCompleteEvent;

        public static event Action<PurchaseFailedEvent> onPurchaseFailed;

        public static event Action<PurchasableItem> onPurchaseRefunded;

        /// <summary>
        /// Takes the products to sell (null: those of the "IAPConfigModel" list in the game's
        /// data file, GameData.json beside the program) and reports ready.
        /// </summary>
        public static void Initialise(List<PurchasableItem> runtimeProducts)
        {
            products.Clear();
            UnibillState state = UnibillState.SUCCESS;
            if (runtimeProducts != null)
            {
                products.AddRange(runtimeProducts);
            }
            else
            {
                string path = Path.Combine(AppContext.BaseDirectory, DataFileName);
                if (File.Exists(path))
                {
                    JsonData iaps = JsonMapper.ToObject(File.ReadAllText(path))["IAPConfigModel"];
                    for (int i = 0; i < iaps.Count; i++)
                    {
                        products.Add(Product(iaps[i]));
                    }
                }
                else
                {
                    state = UnibillState.CRITICAL_ERROR;
                }
            }

            Debug.Log("[billing] ready (" + state + ") with " + products.Count + " products");
            Raise(onBillerReady, state);
        }

        /// <summary>
        /// Unibill asks the platform store to restore earlier purchases, but this stub has nothing
        /// to restore and always reports success.
        /// </summary>
        public static void restoreTransactions()
        {
            Debug.Log("[billing] restore transactions: nothing to restore");
            Raise(onTransactionsRestored, true);
        }

        /// <summary>
        /// No store is contacted. Unibill hands the purchase to the platform's billing service,
        /// while this stub decides at once. It pays and completes only when
        /// PayPurchasesForTestsOnly is set, and otherwise raises onPurchaseFailed with
        /// PaymentDeclined. An id not among the products is only logged, and no event is raised for
        /// it.
        /// </summary>
        public static void initiatePurchase(string purchasableId, string developerPayload)
        {
            PurchasableItem item = GetPurchasableItemById(purchasableId);
            if (item == null)
            {
                Debug.Log("[billing] purchase of unknown product " + purchasableId + " ignored");
                return;
            }

            if (PayPurchasesForTestsOnly)
            {
                int count;
                purchaseCounts.TryGetValue(item.Id, out count);
                purchaseCounts[item.Id] = count + 1;
                Debug.Log("[billing] purchase " + item.Id + " " + item.localizedPriceString + ": paid (test)");
                Raise(onPurchaseCompleteEvent, new PurchaseEvent(item));
            }
            else
            {
                Debug.Log("[billing] purchase " + item.Id + " " + item.localizedPriceString + ": not paid");
                Raise(onPurchaseFailed, new PurchaseFailedEvent(item, PurchaseFailureReason.PaymentDeclined));
            }
        }

        public static int GetPurchaseCount(PurchasableItem item)
        {
            int count;
            return item != null && purchaseCounts.TryGetValue(item.Id, out count) ? count : 0;
        }

        /// <summary>
        /// The product with this store id, or null.
        /// </summary>
        public static PurchasableItem GetPurchasableItemById(string id)
        {
            return products.Find(product => product.Id == id);
        }

        private static PurchasableItem Product(JsonData iap)
        {
            string id = (string)iap["iapId"];
            double price = iap["price"].IsInt ? (int)iap["price"] : (double)iap["price"];
            PurchaseType type = (bool)iap["consumable"] ? PurchaseType.Consumable : PurchaseType.NonConsumable;
            return new PurchasableItem(id, (string)iap["name"], (string)iap["description"], (string)iap["localizedPrice"],
                (string)iap["isoCurrencySymbol"], (decimal)price, type);
        }

        /// <summary>
        /// Calls each handler, except those of an object that has been destroyed (a provider left
        /// from before the host restarted the game).
        /// </summary>
        private static void Raise<T>(Action<T> handlers, T value)
        {
            if (handlers == null)
            {
                return;
            }

            foreach (Delegate handler in handlers.GetInvocationList())
            {
                UnityEngine.Object owner = handler.Target as UnityEngine.Object;
                if (handler.Target is UnityEngine.Object && owner == null)
                {
                    continue;
                }

                ((Action<T>)handler)(value);
            }
        }
    }
}
