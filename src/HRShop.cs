/*
 * Connects the in-game shop to the injected billing service. Buy calls turn an item id into a
 * store id, going through ItemConfigModel and IAPConfigModel, and start a purchase. The result
 * comes back later through billing events subscribed in Start. A success is traced back to its
 * item config, sent through itemLookupTable to a per-item handler and then to purchaseSuccess.
 * Failures and cancels go straight to their delegates. One instance is held as a static singleton
 * that survives scene loads.
 */
using UnityEngine;
using System.Collections.Generic;
using TabTale;
using strange.extensions.context.impl;

public delegate void HRShopDelegate(string itemID);


public class HRShop : GameView
{
    static public HRShop instance;

	[Inject]
    public ItemConfigModel itemConfigModel { get; set; }
    [Inject]
    public IBillingService billingService { get; set; }
	[Inject]
	public IAPConfigModel iapConfigModel { get; set; }
    [Inject]
    public InventoryStateModel inventoryStateModel { get; set; }

    /// <summary>
    /// Maps item config ids to the handler OnPurchasedEvent runs after a successful purchase; every
    /// purchasable item needs an entry here.
    /// </summary>
    public Dictionary<string, HRShopDelegate> itemLookupTable = new Dictionary<string, HRShopDelegate>();

    public HRShopDelegate purchaseSuccess;
    public HRShopDelegate purchaseFail;
    public HRShopDelegate purchaseCancel;
	public string localizedPrice;
	

	protected override void Awake()
	{
		base.Awake();

		if(instance == null){
		    instance = this;
		}
		else if(instance != this){
		    Destroy(gameObject);
		}
		// Runs for a duplicate as well, but Unity's Destroy is deferred to the end of the frame,
		// so the duplicate still goes away.
		DontDestroyOnLoad(gameObject);
		//need to associate responses to certain items.
		itemLookupTable["PackOfHearts"] = PackOfHeartsPurchased;
		itemLookupTable["BearGirl"] = onCharacterPurchaseComplete;
        itemLookupTable["BearGummy"] = onCharacterPurchaseComplete;
        itemLookupTable["BearIndy"] = onCharacterPurchaseComplete;
        itemLookupTable["BearPanda"] = onCharacterPurchaseComplete;
        itemLookupTable["BearPolar"] = onCharacterPurchaseComplete;
        itemLookupTable["BearChoco"] = onCharacterPurchaseComplete;
        itemLookupTable["BearFlash"] = onCharacterPurchaseComplete;
        itemLookupTable["BearBumble"] = onCharacterPurchaseComplete;
	}

    // Use this for initialization
    protected override void Start()
    {
        base.Start();
		// Purchases finish asynchronously, so every result reaches this class only through these
		// subscriptions.
		billingService.OnPurchasedEvent += OnPurchasedEvent;
		billingService.OnPurchaseCancelledEvent += OnPurchaseCancelledEvent;
		billingService.OnPurchaseFailedEvent += OnPurchaseFailedEvent;
		billingService.OnTransactionsRestoredEvent += OnTransactionsRestoredEvent;
	}
	
	public void OnTransactionsRestoredEvent(bool finished)
	{
		UnityEngine.Debug.LogWarning(finished);
	}

	public void OnPurchaseFailedEvent(InAppPurchasableItem item)   
	{
		if(purchaseFail != null)
		{
			// Passes the store id from the billing item, whereas purchaseSuccess receives the item
			// config id.
			purchaseFail.Invoke(item.id);
		}
	}

	public void OnPurchaseCancelledEvent(InAppPurchasableItem item)   
	{
		if(purchaseCancel != null)
		{
			purchaseCancel.Invoke(item.id);
		}
	}

	public void OnPurchasedEvent(InAppPurchasableItem item)   
	{
		// Store id to IAP config to item config: the reverse of the lookup the Buy methods do. An
		// id with no itemLookupTable entry throws at the next line, and purchaseSuccess never
		// runs.
		IAPConfigData iap = iapConfigModel.GetIAPByInAppId(item.id);
		ItemConfigData config = itemConfigModel.GetItemByIapConfigId(iap.id);
		itemLookupTable[config.id](config.id);
		if(purchaseSuccess != null)
		{
			purchaseSuccess.Invoke(config.id);
		}
	}

	public void BuyHardCurrencyPack()
	{
		string key = "PackOfHearts";
        ItemConfigData itemToBuy = itemConfigModel.GetItem(key);
        string iapID = iapConfigModel.GetIAPId(itemToBuy.iapConfigId);
		billingService.PurchaseItem(iapID);
	}

	public string GetLocalizedPrice(string itemId)
	{
		ItemConfigData itemConfig = itemConfigModel.GetItem(itemId);
		string iapId = iapConfigModel.GetIAPId(itemConfig.iapConfigId);
		
		return billingService.GetLocalizedPriceString(iapId);
	}
	
	void PackOfHeartsPurchased(string itemID) {
		// Reads the "PackOfHearts" config whatever itemID is passed, and adds its quantity as hard
		// currency.
		ItemConfigData item = itemConfigModel.GetItem("PackOfHearts");
		GameManager.gameStats.AddHardCurrency(item.quantity);
	}

	public void BuyCharacter(string charID)   
	{
        ItemConfigData itemToBuy = itemConfigModel.GetItem(charID);
        string iapID = iapConfigModel.GetIAPId(itemToBuy.iapConfigId);
		billingService.PurchaseItem(iapID);
	}

    public void onCharacterPurchaseComplete(string itemID) {
		ItemConfigData itemConfig = itemConfigModel.GetItem(itemID);
		ItemData item = inventoryStateModel.GetItem(itemID);
	}

}
