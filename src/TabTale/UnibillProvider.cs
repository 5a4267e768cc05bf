/*
 * Adapts the Unibill purchasing library to the app's IBillingService. When the service framework
 * runs InitService, the class hooks its private handlers onto Unibiller's static events and then
 * starts Unibill; after that, Unibill callbacks are converted into BillerInitState values or
 * InAppPurchasableItem copies and re-raised through the public events. Purchase and restore calls
 * return immediately, and their outcomes arrive only through those events. Item queries look the
 * item up by id on each call, and the only state held is whether the last ready callback reported
 * a usable biller.
 */
namespace TabTale
{
    using System;
    using Unibill;
    using System.Collections;
    using System.Collections.Generic;

    using UnityEngine;
    using LitJson;

    public class UnibillProvider : MonoService, IBillingService, IService
    {

        /// <summary>
        /// Set only by OnBillerReady: it stays false until Unibill reports ready and goes back to
        /// false after a critical error.
        /// </summary>
        bool _isInitialised = false;

        #region IBillingProvider

        // Set Handlers
        public event Action<BillerInitState> OnBillerReadyEvent = (BillerInitState state) => { };
        /// <summary>
        /// Each event starts with an empty handler, so the Invoke calls in the handlers below work
        /// even when nobody has subscribed.
        /// </summary>
        public event Action<InAppPurchasableItem> OnPurchasedEvent = (InAppPurchasableItem i) => { };
        public event Action<InAppPurchasableItem> OnPurchaseFailedEvent = (InAppPurchasableItem i) => { };
        public event Action<InAppPurchasableItem> OnPurchaseCancelledEvent = (InAppPurchasableItem i) => { };
        public event Action<InAppPurchasableItem> OnPurchaseRefundedEvent = (InAppPurchasableItem i) => { };
        public event Action<bool> OnTransactionsRestoredEvent = (bool b) => { };
        public event Action<InAppPurchasableItem> OnSignatureInvalidEvent = (InAppPurchasableItem i) => { };

        public bool IsInitialised
        {
            get
            {
                return _isInitialised;
            }
        }

        #endregion IBillingProvider

        #region IService

        /// <summary>
        /// Handlers are attached before Unibill is initialised so that the ready callback following
        /// Initialise is not missed. The coroutine ends in one step without waiting for that
        /// callback, so IsInitialised may still be false when it finishes.
        /// </summary>
        protected override IEnumerator InitService(IServiceResolver resolver)
        {
            Debug.Log("Unibill Provider: Init");

            SubscribeToPurchaseEvents();
            InitBilling();
            yield break;
        }

        #endregion IService

        private void SubscribeToPurchaseEvents()
        {
            Debug.Log("SubscribeToPurchaseEvents");
            Unibiller.onBillerReady += OnBillerReady;
            Unibiller.onTransactionsRestored += OnTransactionsRestored;
            Unibiller.onPurchaseCompleteEvent += OnItemPurchased;
            Unibiller.onPurchaseFailed += OnItemPurchaseFailed;
            Unibiller.onPurchaseRefunded += OnItemPurchaseRefunded;
        }

        private void UnsubscribeFromPurchaseEvents()
        {
            Unibiller.onBillerReady -= OnBillerReady;
            Unibiller.onTransactionsRestored -= OnTransactionsRestored;
            Unibiller.onPurchaseCompleteEvent -= OnItemPurchased;
            Unibiller.onPurchaseFailed -= OnItemPurchaseFailed;
            Unibiller.onPurchaseRefunded -= OnItemPurchaseRefunded;
        }


        public void InitBilling()
        {
            Unibiller.Initialise(null);
        }

        public void RestorePurchases()
        {
            Unibiller.restoreTransactions();
        }

        /// <summary>
        /// Returns at once; the result comes back through the purchased, failed, cancelled or
        /// signature-invalid events.
        /// </summary>
        public void PurchaseItem(string itemId)
        {
            Unibiller.initiatePurchase(itemId, string.Empty);
        }

        /// <summary>
        /// True once Unibill counts at least one purchase of the item; a count of 0 gives false.
        /// </summary>
        public bool IsPurchased(string itemId)
        {
            var purchaseCount = Unibiller.GetPurchaseCount(Unibiller.GetPurchasableItemById(itemId));

            return purchaseCount > 0;
        }

        public bool IsConsumable(string itemId)
        {
            var purchaseType = Unibiller.GetPurchasableItemById(itemId).PurchaseType;
            
            return purchaseType == PurchaseType.Consumable;
        }

        /// <summary>
        /// An unknown id is logged and yields an empty string rather than an exception;
        /// GetISOCurrencySymbol does the same, and GetPriceInLocalCurrency returns 0.
        /// </summary>
        public string GetLocalizedPriceString(string itemId)
        {
            var item = Unibiller.GetPurchasableItemById(itemId);

            if (item == null)
            {
                Debug.Log("UnibillProvider.GetLocalizedPriceString - Error, cannot find item by id: " + itemId);
                return string.Empty;
            }

            return item.localizedPriceString;
        }

        public string GetISOCurrencySymbol(string itemId)
        {
            var item = Unibiller.GetPurchasableItemById(itemId);

            if (item == null)
            {
                Debug.Log("UnibillProvider.GetLocalizedPriceString - Error, cannot find item by id: " + itemId);
                return string.Empty;
            }

            return item.isoCurrencySymbol;
        }

        public decimal GetPriceInLocalCurrency(string itemId)
        {
            var item = Unibiller.GetPurchasableItemById(itemId);

            if (item == null)
            {
                Debug.Log("UnibillProvider.GetLocalizedPriceString - Error, cannot find item by id: " + itemId);
                return 0;
            }

            return item.priceInLocalCurrency;
        }

        /// <summary>
        /// Maps Unibill's ready state onto BillerInitState, treating any state outside the three
        /// listed as a critical error. Both success states mark the service initialised, so a
        /// biller that started with errors still counts as ready. Subscribers are told the state
        /// only after the flag is updated.
        /// </summary>
        private void OnBillerReady(UnibillState state)
        {
            BillerInitState initState;

            switch (state)
            {
                case UnibillState.SUCCESS:
                    initState = BillerInitState.Success;
                    break;
                case UnibillState.SUCCESS_WITH_ERRORS:
                    initState = BillerInitState.Success_With_Errors;
                    break;
                case UnibillState.CRITICAL_ERROR:
                    initState = BillerInitState.Critical_Error;
                    break;
                default:
                    initState = BillerInitState.Critical_Error;
                    break;
            }

            if (initState != BillerInitState.Critical_Error)
            {
                _isInitialised = true;
            }
            else
            {
                _isInitialised = false;
            }

            Debug.LogWarning("BillingService.Ready with state: " + initState);
            OnBillerReadyEvent.Invoke(initState);
        }

        private void OnTransactionsRestored(bool success)
        {
            Debug.LogWarning("BillingService.TransactionsRestored : " + success);

            OnTransactionsRestoredEvent.Invoke(success);
        }

        private void OnItemPurchased(PurchaseEvent purchaseEvent)
        {
            Debug.LogWarning("BillingService - Item purchased with name: " + purchaseEvent.PurchasedItem.name);

            var purchasedItem = CreatePurchasableInAppItem(purchaseEvent);

            OnPurchasedEvent.Invoke(purchasedItem);
        }

        /// <summary>
        /// A user cancellation is reported only through OnPurchaseCancelledEvent and never as a
        /// failure. Every other reason raises OnPurchaseFailedEvent. An invalid signature then also
        /// raises OnSignatureInvalidEvent, so its subscribers see two events for one purchase.
        /// </summary>
        private void OnItemPurchaseFailed(PurchaseFailedEvent e)
        {
            if (e.Reason == PurchaseFailureReason.UserCancelled)
            {
                OnItemPurchaseCancelled(e.PurchasedItem);
                return;
            }

            Debug.LogWarning("BillingService - Item purchase failed with name : " + e.PurchasedItem.name + " reason: " + e.Reason);

            var purchasedItem = CreatePurchasableInAppItem(e.PurchasedItem);
            
            OnPurchaseFailedEvent.Invoke(purchasedItem);

            if (e.Reason == PurchaseFailureReason.SignatureInvalid)
                OnSignatureInvalidEvent.Invoke(purchasedItem);
        }

        private void OnItemPurchaseCancelled(PurchasableItem purchasedItem)
        {
            Debug.LogWarning("BillingService - Item purchase cancelled : " + purchasedItem.name);

            var item = CreatePurchasableInAppItem(purchasedItem);

            OnPurchaseCancelledEvent.Invoke(item);
        }

        private void OnItemPurchaseRefunded(PurchasableItem purchasedItem)
        {
            Debug.LogWarning("BillingService - Item purchase refunded : " + purchasedItem.name);

            var item = CreatePurchasableInAppItem(purchasedItem);

            OnPurchaseRefundedEvent.Invoke(item);
        }

        /// <summary>
        /// Purchase-complete events wrap the item, and this overload unwraps it so every handler
        /// builds its copy the same way.
        /// </summary>
        private InAppPurchasableItem CreatePurchasableInAppItem(PurchaseEvent purchaseEvent)
        {
            return CreatePurchasableInAppItem(purchaseEvent.PurchasedItem);
        }
        /// <summary>
        /// Copies id, name, description and the localized price text into a new
        /// InAppPurchasableItem. Because item is declared without new, each of the four fields must
        /// be assigned before it is returned.
        /// </summary>
        private InAppPurchasableItem CreatePurchasableInAppItem(PurchasableItem purchasableItem)
        {
            InAppPurchasableItem item;

            item.id = purchasableItem.Id;
            item.name = purchasableItem.name;
            item.description = purchasableItem.description;
            item.localizedPrice = purchasableItem.localizedPriceString;

            return item;
        }
    }
}
