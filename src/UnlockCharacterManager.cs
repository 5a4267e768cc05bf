/*
 * Keeps the list of selectable characters in step with the item config and the inventory, and
 * decides which characters the player's totals unlock. On registration it reads each character's
 * name, price, unlock currency and ownership. Later calls check the total score against score
 * prices or spend soft currency on honey prices, and write ownership back to the inventory. One
 * instance survives scene loads through the static Core field, and purchases reported by the
 * purchase signal also mark characters as owned.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System.Collections.Generic;
using System.Linq;
using System;
using strange.extensions.command.api;
using strange.extensions.context.api;
using TabTale;
using TabTale.Analytics;

using TabTale.Plugins.GoogleMobileVer3;
using strange.extensions.signal.impl;
using DarkTonic.MasterAudio;

public class UnlockCharacterManager : GameView
{
    /// <summary>
    /// Set by the first instance to wake. Later instances destroy their own GameObject and leave
    /// Core unchanged.
    /// </summary>
    public static UnlockCharacterManager Core;

    [Inject]
    public ItemConfigModel configModel { get; set; }
    [Inject]
    public InventoryStateModel inventoryState { get; set; }

    // Unlock Characters
    public List<UnlockCharacterData> ListOfCharacters = new List<UnlockCharacterData>();
    public UnlockCharacterData CurrentCharacter;
    [Inject]
    public IBillingService billingService { get; set; }
    [Inject]
    public IAPConfigModel iapConfig { get; set; }
    [Inject]
    public CurrencyStateModel currencyStateModel { get; set; }
    [Inject]
    public ProgressStateModel progressStateModel { get; set; }
    [Inject]
    public PurchasedItemSignal purchasedItemSignal { get; set; }
   
    protected override void Awake()
    {
        if (Core == null)
        {
            base.Awake();

            Core = this;
            DontDestroyOnLoad(this);

            // This is taken before the sort, so until OnRegister reassigns it, it is the first
            // character in inspector order. An empty list throws here.
            CurrentCharacter = ListOfCharacters[0];

            // ordering list by price (ascending)
            ListOfCharacters.Sort(delegate (UnlockCharacterData r, UnlockCharacterData q)
            {
                return r.Price.CompareTo(q.Price);
            });
        }
        else
        {
            Destroy(gameObject);
        }
    }

    void OnLevelWasLoaded()
    {
        // Fires the store-entering analytics event only when the scene at build index 2 finishes
        // loading.
        if (Application.loadedLevel == 2)
        {
            GameManager.gaevents.StoreEnteringEvent();
        }
    }

    protected override void OnRegister()
    {
        base.OnRegister();
        
        // The config import runs before CurrentCharacter is picked, so index 0 is the cheapest
        // character after the sort in Awake.
        InitFromDatabase();

        CurrentCharacter = ListOfCharacters[0];
    }

    public void InitFromDatabase()
    {
        //pull the data for each character from the item config and set it to the corresponding list element

        UnlockCharacterData curr = null;
        ItemData userData = null;
        ItemConfigData itemData = null;
        
        for (var i = 0; i < ListOfCharacters.Count; i++)
        {
            curr = null;
            userData = null;
            itemData = null;

            curr = ListOfCharacters[i];

            // A character with no config entry keeps its inspector values, and only a warning is
            // logged.
            itemData = configModel.GetConfig(curr.GameID);
            
            if (itemData == null)
            {
                Debug.LogWarning(">>>>>>>>>>>>>>>>>>>  item config data at " + i + " is null");
            }
            else
            {
                // fix bad data in the config spreadsheet
                curr.CharacterType = ECharacterType.Normal;

                // CharacterType is reset to Normal above, so a character ends up as Mystery only
                // when it is unowned and its config has a Mystery property. The lookups below
                // expect a description asset and a Currency cost. Find returns null when either is
                // missing, and reading value then throws.
                curr.GameName = itemData.name;
                curr.GameFlavor = itemData.assets.Find(r => r.id == "description").value;
                curr.Price = itemData.costs.Find(r => r.type == GameElementType.Currency).value;
                curr.UnlockType = GetUnlockTypeFromKey(itemData.costs.Find(r => r.type == GameElementType.Currency).key);

                userData = inventoryState.GetItem(itemData.id);

                // An inventory entry means the character is owned, and the entry's inUse flag
                // becomes seen. Nothing here clears owned, so a flag that was already set stays
                // set.
                if (userData != null)
                {
                    curr.owned = true;
                    curr.seen = userData.inUse;
                }
                else if(itemData.properties.Find(r=>r.id=="Mystery")!=null)
                {
                    curr.CharacterType = ECharacterType.Mystery;
                }
            }
        }
    }

    /// <summary>
    /// The index refers to ListOfCharacters after its price sort, not to inspector order. The
    /// inventory's inUse flag is kept in step with seen.
    /// </summary>
    public void SetSeenFalse(int id)
    {
        UnlockCharacterData curr = ListOfCharacters[id];
        ItemConfigData itemData = configModel.GetConfig(curr.GameID);

        curr.seen = false;
        inventoryState.SetItemUnUsed(itemData.id);
    }

    public void SetSeenTrue(int id)
    {
        UnlockCharacterData curr = ListOfCharacters[id];
        ItemConfigData itemData = configModel.GetConfig(curr.GameID);

        curr.seen = true;
        inventoryState.SetItemInUse(itemData.id);
    }

    public void SetSeenTrue(UnlockCharacterData ucd)
    {
        ItemConfigData itemData = configModel.GetConfig(ucd.GameID);

        ucd.seen = true;
        inventoryState.SetItemInUse(itemData.id);
    }

    /// <summary>
    /// Fills LocalizedPrice from the billing service for each character whose config names an IAP
    /// config id. Characters with an empty id keep their previous value.
    /// </summary>
    public void GetLocalizedPrices() 
    {

        UnlockCharacterData curr = null;
        ItemData userData = null;
        ItemConfigData itemData = null;

        for (var i = 0; i < ListOfCharacters.Count; i++)
        {
            curr = null;
            userData = null;
            itemData = null;

            curr = ListOfCharacters[i];
            itemData = configModel.GetConfig(curr.GameID);

            string miapConfigId = itemData.iapConfigId;

            if (miapConfigId == string.Empty)
                continue;

            var miapId = iapConfig.GetIAPId(miapConfigId);
            curr.LocalizedPrice = billingService.GetLocalizedPriceString(miapId);
        }
    }

    /// <summary>
    /// Only the exact key "points" means a score unlock. Any other key counts as honey.
    /// </summary>
    public EUnlockType GetUnlockTypeFromKey(string key)
    {
        if (key == "points")
        {
            return EUnlockType.WithScore;
        }

        return EUnlockType.WithHoney;
    }

    /// <summary>
    /// Unlocks every affordable, unowned Normal character and returns only those unlocked by this
    /// call. Each budget is the stored total plus the current run's amount. Score unlocks compare
    /// each price against the same total and spend nothing. Honey unlocks go cheapest first and
    /// deduct each price, so 250 honey against prices 100, 120 and 200 unlocks the first two and
    /// leaves 30. Each unlock sets the inventory quantity to 1.
    /// </summary>
    public List<UnlockCharacterData> GetUnlockedCharacters()
    {
        List<UnlockCharacterData> list = new List<UnlockCharacterData>();

        int allScores = 0;
        int allSoftCurrencies = 0;

        GameElementData geScore = progressStateModel.GetProgress(GameProgress.TOTAL_SCORE.ToString());
        if (geScore != null)
        {
            allScores = geScore.value;
        }

        allSoftCurrencies = currencyStateModel.GetCurrency(Currency.softCurrency).value;

        allScores += (int)GameManager.gameStats.currentScore;
        allSoftCurrencies += GameManager.gameStats.currentSoftCurrencyCount;

        List<UnlockCharacterData> scoreUnlockList = (from r in ListOfCharacters where r.UnlockType == EUnlockType.WithScore && r.CharacterType == ECharacterType.Normal select r).ToList<UnlockCharacterData>();
        List<UnlockCharacterData> honeyUnlockList = (from r in ListOfCharacters where r.UnlockType == EUnlockType.WithHoney && r.CharacterType == ECharacterType.Normal select r).ToList<UnlockCharacterData>();

        scoreUnlockList.Sort(delegate (UnlockCharacterData r, UnlockCharacterData q) { return r.Price.CompareTo(q.Price); });
        honeyUnlockList.Sort(delegate (UnlockCharacterData r, UnlockCharacterData q) { return r.Price.CompareTo(q.Price); });

        foreach (UnlockCharacterData ucd in scoreUnlockList)
        {
            if (ucd.owned)
                continue;

            if (allScores - ucd.Price >= 0)
            {
                list.Add(ucd);

                ListOfCharacters.Find(r =>r == ucd).owned = true;

                var itemConfig = configModel.GetConfig(ucd.GameID);
                inventoryState.SetQuantity(itemConfig.id, 1);
            }
        }

        foreach (UnlockCharacterData ucd in honeyUnlockList)
        {
            if (ucd.owned)
                continue;

            if (allSoftCurrencies - ucd.Price >= 0)
            {
                // The price comes off the currency model, the local budget and the game stats
                // total, so pricier characters later in this loop see the reduced balance.
                currencyStateModel.DecreaseCurrency(Currency.softCurrency, ucd.Price);
                allSoftCurrencies -= ucd.Price;
                GameManager.gameStats.SetTotalSoftCurrency(allSoftCurrencies);

                list.Add(ucd);

                ListOfCharacters.Find(r => r == ucd).owned = true;

                var itemConfig = configModel.GetConfig(ucd.GameID);
                inventoryState.SetQuantity(itemConfig.id, 1);
            }
        }
        return list;
    }

    /// <summary>
    /// Picks the unowned Normal character with the smallest shortfall across both currencies and
    /// reports that shortfall, with the current run included in both totals. For example, 900 score
    /// against a 1000 price gives a shortfall of 100, and 40 honey against a 100 price gives 60, so
    /// the honey character is returned with 60. When no character is out of reach in either
    /// currency, it returns null and 0.
    /// </summary>
    public UnlockCharacterData GetNextToUnlockCharacter(out int resourceNeeded)
    {
        int allScores = 0;
        int allSoftCurrencies = 0;

        GameElementData geScore = progressStateModel.GetProgress(GameProgress.TOTAL_SCORE.ToString());
        if (geScore != null)
        {
            allScores = geScore.value;
        }
        allSoftCurrencies = currencyStateModel.GetCurrency(Currency.softCurrency).value;

        allScores += (int)GameManager.gameStats.currentScore;
        allSoftCurrencies += GameManager.gameStats.currentSoftCurrencyCount;

        int neededPointsScore = 0, neededPointsHoney = 0;

        UnlockCharacterData nearestHoneyChar = GetNearestCharToUnlock(allSoftCurrencies, EUnlockType.WithHoney, out neededPointsHoney);
        UnlockCharacterData nearestScoreChar = GetNearestCharToUnlock(allScores, EUnlockType.WithScore, out neededPointsScore);

        if (nearestHoneyChar != null && nearestScoreChar != null)
        {
            if (neededPointsScore == neededPointsHoney)
            {
                // Equal shortfalls are broken at random. Range with integer bounds yields 0 to 99,
                // and the values 0 to 50 (51 of the 100) choose honey. The same draw decides both
                // the returned amount and the returned character.
                int random = UnityEngine.Random.Range(0, 100);

                if (random <= 50)
                    resourceNeeded = neededPointsHoney;
                else
                    resourceNeeded = neededPointsScore;

                return (random <= 50) ? nearestHoneyChar : nearestScoreChar;
            }
            else if (neededPointsScore < neededPointsHoney)
            {
                resourceNeeded = neededPointsScore;

                return nearestScoreChar;
            }
            else
            {
                resourceNeeded = neededPointsHoney;
                
                return nearestHoneyChar;
            }
        }
        else if (nearestHoneyChar == null && nearestScoreChar == null)
        {
            resourceNeeded = 0;
            return null;
        }
        else if (nearestHoneyChar == null && nearestScoreChar != null)
        {
            resourceNeeded = neededPointsScore;

            return nearestScoreChar;
        }
        else
        {
            resourceNeeded = neededPointsHoney;
           
            return nearestHoneyChar;
        }        
    }

    /// <summary>
    /// Keeps the unowned Normal character of the given type with the smallest positive shortfall,
    /// and returns that shortfall through pointsNeeded. Characters already affordable are skipped,
    /// so when nothing is out of reach it returns null and -1. With 500 points and prices 400, 700
    /// and 1200, the 400 character is skipped and the 700 character wins with 200 needed. A
    /// shortfall of 99999999 or more is never picked.
    /// </summary>
    public UnlockCharacterData GetNearestCharToUnlock(int currentPoints, EUnlockType type, out int pointsNeeded)
    {
        int pointsToUnlock = 99999999;
        UnlockCharacterData ucdToReturn = null;
        List<UnlockCharacterData> ucd_list = (from r in ListOfCharacters where r.UnlockType == type && r.CharacterType == ECharacterType.Normal && r.owned == false select r).ToList<UnlockCharacterData>();

        pointsNeeded = -1;

        foreach (UnlockCharacterData ucd in ucd_list)
        {
            int balance = currentPoints - ucd.Price;

            if (balance < 0)
            {
                balance *= -1;

                if (balance < pointsToUnlock)
                {
                    pointsNeeded = balance;
                    pointsToUnlock = balance;
                    ucdToReturn = ucd;
                }
            }
        }

        return ucdToReturn;
    }

    private void OnItemPurchased(ItemConfigData itemData)
    {
        // Matches the purchased item's id against GameID, and ignores items that are not
        // characters. Only the in-memory owned flag changes here.
        UnlockCharacterData lUnlockCharacterData = ListOfCharacters.FirstOrDefault(c => c.GameID == itemData.id);
        
        if (lUnlockCharacterData!=null)
        {
            Debug.Log("UnlockCharacterManager - Unlocking character with itemId: " + itemData.id);
            lUnlockCharacterData.owned = true;
        }
    }

    /// <summary>
    /// Subscribes to purchases for as long as the view is registered. RemoveListeners drops the
    /// same handler.
    /// </summary>
    protected override void AddListeners()
    {
        base.AddListeners();
        purchasedItemSignal.AddListener(OnItemPurchased);
    }

    protected override void RemoveListeners()
    {
        base.RemoveListeners();
        purchasedItemSignal.RemoveListener(OnItemPurchased);
    }
}
