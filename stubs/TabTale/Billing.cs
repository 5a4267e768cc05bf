// Stand-in for the TabTale framework: the billing service contract that the game's
// UnibillProvider (src/TabTale) implements, and its data types.
using System;

namespace TabTale
{
    public enum BillerInitState
    {
        Success,
        Success_With_Errors,
        Critical_Error
    }

    /// <summary>
    /// A store product as the billing events report it.
    /// </summary>
    public struct InAppPurchasableItem
    {
        public string id;
        public string name;
        public string description;
        public string localizedPrice;
    }

    public interface IBillingService
    {
        event Action<InAppPurchasableItem> OnPurchasedEvent;

        event Action<InAppPurchasableItem> OnPurchaseFailedEvent;

        event Action<InAppPurchasableItem> OnPurchaseCancelledEvent;

        event Action<bool> OnTransactionsRestoredEvent;

        void PurchaseItem(string itemId);

        string GetLocalizedPriceString(string itemId);
    }
}
