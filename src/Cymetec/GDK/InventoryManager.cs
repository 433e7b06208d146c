/*
 * Reads and changes a player's commodity balances for one game controller. It takes the inventory
 * and the commodity price list from the controller's Config, and records credits in the
 * controller's Results. A quantity change is first checked, then optionally applied locally, and
 * then reported. A credit becomes an entry in InventoryCollected; a debit is raised through the
 * DebitInventory event. Purchases only look up a Commodity and raise TryPurchaseCommodity, so the
 * balance changes elsewhere. gameController must be assigned before any member is used, and the
 * simulation helpers at the end change line items directly without reporting anything.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Cymetec.GDK.Extensions;

namespace Cymetec.GDK
{   
    public class InventoryManager<ConfigType, StateType, ResultsType, PlayerType> where ConfigType : TurnConfig<PlayerType>, new() where StateType : TurnState, new() where ResultsType : TurnResults, new() where PlayerType : Player, new()
    {
        public delegate void DebitInventoryHandler(InventoryLineItem item);
        public delegate void PurchaseCommodityHandler(Commodity commidity);
        /// <summary>
        /// Raised by the purchase methods with the chosen Commodity. DebitInventory is raised by
        /// RequestInventoryQuantityAdjustment with a negative-quantity copy of the debited item.
        /// </summary>
        public event PurchaseCommodityHandler    TryPurchaseCommodity;
        public event DebitInventoryHandler      DebitInventory;    
      
        /// <summary>
        /// Every property below reads through this reference on each access, so nothing is cached
        /// here and a replaced Config or Results is picked up at once.
        /// </summary>
        public GameController<ConfigType, StateType, ResultsType, PlayerType> gameController;
        public ConfigType config
        {
            get
            {
                return gameController.Config;
            }
        }
        public ResultsType results
        {
            get
            {
                return gameController.Results;
            }
        }      
        private Inventory inventory
        {
            get
            {
                return config.Inventory;
            }
        }
        
        private List<Commodity> commodity
        {
            get
            {
                return config.Commodity;
            }
        }
        private List<InventoryLineItem> inventoryCollected
        {
            get
            {
                return results.InventoryCollected;
            }
        }   
        /// <summary>
        /// Finds the line item keyed "Coins". If there is none, it creates one with the default
        /// quantity and appends it to the inventory, so even a balance read can add a line item.
        /// </summary>
        private InventoryLineItem Coins
        {
            get {
                InventoryLineItem coins = inventory.LineItems.Find (i => i.CommodityKey == "Coins");
                if (coins == null) {
                    coins = new InventoryLineItem() {
                        CommodityName = "Coin",
                        CommodityKey = "Coins"
                    };
                    inventory.LineItems.Add (coins);
                }
                return coins;
            }
        }

        /// <summary>
        /// Same lookup-or-create as Coins, for the "Stars" key.
        /// </summary>
        private InventoryLineItem Stars
        {
            get {
                InventoryLineItem stars = inventory.LineItems.Find (i => i.CommodityKey == "Stars");
                if (stars == null) {
                    stars = new InventoryLineItem() {
                        CommodityName = "Star",
                        CommodityKey = "Stars"
                    };
                    inventory.LineItems.Add (stars);
                }
                return stars;
            }
        }
      
        #region Public API
        /// <summary>
        /// With UnlimitedStars set, this returns the fixed 999 without touching the inventory, so
        /// the Stars line item is not created.
        /// </summary>
        public int GetStars()
        {
            if (Configuration.UnlimitedStars)
            {
                return 999;
            }
            return Stars.Quantity;
        }
        
        /// <summary>
        /// With UnlimitedCoins set, this returns the fixed 9999 without reading or creating the
        /// Coins line item.
        /// </summary>
        public int GetCoins()
        {
            if (Configuration.UnlimitedCoins)
            {
                return 9999;
            }
            return Coins.Quantity;
        }
        
        /// <summary>
        /// The count is negated, so DebitCoins(5, memo) requests an adjustment of -5. In unlimited
        /// mode the call returns true with no change and no event.
        /// </summary>
        public bool DebitCoins(int numCoins, string memo)
        {
            return Configuration.UnlimitedCoins || RequestInventoryQuantityAdjustment(Coins, -numCoins, memo, true);
        }
        
        /// <summary>
        /// Unlike debits, this is not skipped in unlimited mode. It always adjusts locally and
        /// records the credit in InventoryCollected.
        /// </summary>
        public bool CreditCoins(int numCoins, string memo)
        {
            return RequestInventoryQuantityAdjustment(Coins, numCoins, memo, true);
        }
        
        /// <summary>
        /// Same as DebitCoins: negated count, and unlimited mode returns true without change.
        /// </summary>
        public bool DebitStars(int numStars, string memo)
        {
            return Configuration.UnlimitedStars || RequestInventoryQuantityAdjustment(Stars, -numStars, memo, true);
        }
        
        public bool CreditStars(int numStars, string memo)
        {
            return RequestInventoryQuantityAdjustment(Stars, numStars, memo, true);
        }
                     
        public List<InventoryLineItem> GetInventoryForCommodityKey(string commodityKey)
        {
            return inventory.GetAllLineItemsForCommodityKey(commodityKey);
        }
        /// <summary>
        /// A key that is absent from the inventory reads as 0, the same as an empty balance.
        /// IsCommodityOwned is the call that tells the two apart.
        /// </summary>
        public int GetInventoryQuantity(string commodityKey)
        {
            int? quantity = inventory.GetQuantityForCommodityKey(commodityKey);
            return quantity == null ? 0 : quantity.Value;           
        }
        /// <summary>
        /// A missing line item is logged and returns 0, which looks the same as a real cap of 0.
        /// </summary>
        public int GetInventoryCap(string commodityKey)
        {
            InventoryLineItem lineItem = inventory.GetLineItemForCommodityKey(commodityKey);
            if (lineItem == null)
            {
                Logger.LogError("InventoryManager: GetInventoryCap: failed to find lineitem with commodityKey = " + commodityKey, Logger.Channel.INVENTORY_COMMODITIES_IAP);
                return 0;
            }
            return lineItem.Cap; 
        }

        /// <summary>
        /// Rejects an empty key or memo before any change. An unknown key yields a null line item,
        /// which is logged and rejected.
        /// </summary>
        public bool AdjustInventoryQuantity(string commodityKey, int adjustment, string memo, bool makeLocalAdjustment)
        {
            if (string.IsNullOrEmpty(commodityKey))
            {
                Logger.LogError("InventoryManager.AdjustInventoryQuantity: No Commodity Key specified.", Logger.Channel.INVENTORY_COMMODITIES_IAP);
                return false;
            }
            if (string.IsNullOrEmpty(memo))
            {
                Logger.LogError("InventoryManager.AdjustInventoryQuantity: No memo specified.", Logger.Channel.INVENTORY_COMMODITIES_IAP);
                return false;
            }
            
            InventoryLineItem lineItem = inventory.GetLineItemForCommodityKey(commodityKey);
            if (lineItem == null)
            {
                Logger.LogError("InventoryManager.AdjustInventoryQuantity: failed to find lineitem with commodityKey = " + commodityKey, Logger.Channel.INVENTORY_COMMODITIES_IAP);
                return false;
            }
            // Key and memo are checked above; the zero, negative-result and reporting rules live
            // in the shared method below.
            return RequestInventoryQuantityAdjustment(lineItem, adjustment, memo, makeLocalAdjustment);
        }

        /// <summary>
        /// This is the single path for all balance changes here. The steps are: reject a zero
        /// change, reject a result below zero, optionally apply the change locally, then report it.
        /// The memo is not checked here, so the coin and star helpers pass theirs through
        /// unchecked.
        /// </summary>
        public bool RequestInventoryQuantityAdjustment(InventoryLineItem item, int adjustment, string memo, bool makeLocalAdjustment)
        {
            if (adjustment == 0)
            {
                Logger.LogError("RequestInventoryQuantityAdjustment: trying to adjust inventory by 0", Logger.Channel.INVENTORY_COMMODITIES_IAP);
                return false;
            }
            // The check uses the quantity before any change and runs before the local adjustment,
            // so a rejected request leaves the inventory untouched. For example, Quantity 3 with
            // -5 is rejected, while Quantity 3 with -3 is allowed and ends at 0.
            if (item.Quantity + adjustment < 0)
            {
                Logger.LogError(string.Format(
                    "InventoryManager: An inventory quantity adjustment was requested that lowers the quantity below zero.\n" +
                    "Line item: {0}\n" +
                    "Change: {1}",
                    JsonFx.Json.JsonWriter.Serialize(item),
                    adjustment), Logger.Channel.INVENTORY_COMMODITIES_IAP);
                return false;
            }
            // When makeLocalAdjustment is false, the line item keeps its quantity and only the
            // report below happens.
            if (makeLocalAdjustment)
            {
                inventory.AdjustItemQuantity(item, adjustment);
            }
            if (adjustment > 0)
            {
                // The recorded copy holds the change, not the new balance. For example, crediting
                // 10 onto 5 adds an entry with Quantity 10 and this memo to
                // Results.InventoryCollected.
                InventoryLineItem collectedItem = item.Clone();
                collectedItem.Quantity = adjustment;
                collectedItem.Memo = memo;
                inventoryCollected.Add(collectedItem);
            }
            else
            {
                // A debit is not stored in Results. A copy carrying the negative change and the
                // memo goes to DebitInventory subscribers instead.
                InventoryLineItem debitItem = item.Clone();
                debitItem.Quantity = adjustment; // will be negative number
                debitItem.Memo = memo;
                DebitInventory(debitItem);
            }
            return true;
        }

        /// <summary>
        /// Returns true for a quantity above 0 and false for 0. A key that is absent is logged and
        /// also gives false.
        /// </summary>
        public bool IsCommodityOwned(string commodityKey)
        {
            int? quantity = inventory.GetQuantityForCommodityKey(commodityKey);
            if (!quantity.HasValue)
            {
                Logger.Log("InventoryManager: IsCommodityOwned: commodity not found in inventory", Logger.Channel.INVENTORY_COMMODITIES_IAP);
                return false;
            }
            return quantity.Value > 0 ? true : false;
        }

        /// <summary>
        /// Matches on the denomination key "Stars". A short balance is only logged as a warning;
        /// the purchase is still raised and true returned. If the inventory has no Stars entry, the
        /// balance check is skipped.
        /// </summary>
        public bool PurchaseCommodityWithStars(string commodityKey)
        {
            Commodity commodity = GetCommodityByCommodityKeyAndDenominationKey(commodityKey, "Stars");
            if (commodity == null)
            {
                Logger.LogError("InventoryManager: PurchaseCommodityWithStars: unable to find commodity with commodityKey = " + commodityKey, Logger.Channel.INVENTORY_COMMODITIES_IAP);
                return false;
            }
   
            int? availableStars = inventory.GetQuantityForCommodityKey("Stars");
            if (availableStars.HasValue && commodity.Price > availableStars.Value)
            {
                Logger.LogWarning("InventoryManager.PurchaseCommodityWithStars - not enough stars", Logger.Channel.INVENTORY_COMMODITIES_IAP);
            }
            TryPurchaseCommodity(commodity);
            return true;
        }
        /// <summary>
        /// Matches on the denomination name "US Dollar" and makes no balance check before raising
        /// the purchase.
        /// </summary>
        public bool PurchaseCommodityWithDollars(string commodityKey)
        {
            Commodity commodity = GetCommodityByCommodityKeyAndDenomination(commodityKey, "US Dollar");
            if (commodity == null)
            {
                Logger.LogError("InventoryManager: PurchaseCommodityWithDollars: unable to find commodity with commodityKey = " + commodityKey, Logger.Channel.INVENTORY_COMMODITIES_IAP);
                return false;
            }
            TryPurchaseCommodity(commodity);
            return true;
        }
        /// <summary>
        /// Raises a purchase carrying only the SKU; every other Commodity field keeps its default
        /// value.
        /// </summary>
        public bool PurchaseCommodityWithDollarsAndSKU(string sku)
        {
            Commodity commodity = new Commodity();
            commodity.IAPSku = sku;
            TryPurchaseCommodity(commodity);
            return true;
        }
        /// <summary>
        /// Matches on the denomination name "Coin" and, like the dollar path, does no balance
        /// check.
        /// </summary>
        public bool PurchaseCommodityWithCoins(string commodityKey)
        {
           Commodity commodity = GetCommodityByCommodityKeyAndDenomination(commodityKey, "Coin");
            if (commodity == null)
            {
                Logger.LogError("InventoryManager: PurchaseCommodityWithDollars: unable to find commodity with commodityKey = " + commodityKey, Logger.Channel.INVENTORY_COMMODITIES_IAP);
                return false;
            }
            TryPurchaseCommodity(commodity);
            return true;
        }

        /// <summary>
        /// Stricter than the key-based helpers above. It rejects a Quantity of 0, a missing
        /// denomination name or a missing IAPSku, so even a coin-priced entry needs a SKU. It then
        /// blocks the purchase when the balance is too low.
        /// </summary>
        public bool PurchaseCommodity(Commodity commodityPrice, bool showIAPIfInsufficientCurrency = false)
        {
            Logger.LogError(commodityPrice.Serialize());
            if (   commodityPrice == null 
                || commodityPrice.Quantity == 0
                || string.IsNullOrEmpty(commodityPrice.DenominationCommodityName)
                || string.IsNullOrEmpty(commodityPrice.IAPSku))
            {
                Logger.LogError(string.Format("InventoryManager: PurchaseCommodity: Invalid commodity data.\nCommodity: {0}", commodityPrice.Serialize()), Logger.Channel.INVENTORY_COMMODITIES_IAP);
                return false;
            }
            // A "USD" denomination key skips the inventory balance check. For any other key, a
            // short balance returns false and can open the IAP screen. If the inventory has no
            // entry for that currency key, the check is skipped.
            if (commodityPrice.DenominationCommodityKey != "USD")
            {
                int? availableCurrency = inventory.GetQuantityForCommodityKey(commodityPrice.DenominationCommodityKey);
                if (availableCurrency.HasValue && commodityPrice.Price > availableCurrency.Value)
                {
                    Logger.LogWarning(string.Format("InventoryManager.PurchaseCommodity - insufficient {0}({1}) balance for this purchase", commodityPrice.DenominationCommodityName, commodityPrice.DenominationCommodityKey), Logger.Channel.INVENTORY_COMMODITIES_IAP);
                    if (showIAPIfInsufficientCurrency)
                    {
                        Logger.LogWarning(string.Format("InventoryManager.PurchaseCommodity calling ShowIAP()"), Logger.Channel.INVENTORY_COMMODITIES_IAP);
                        gameController.ShowIAP();
                    }
                    return false;
                }
            }

            TryPurchaseCommodity(commodityPrice);
            return true;
        }

        #endregion
        
        #region Local Helper Methods               
        /// <summary>
        /// In the editor with no simulator connected, a synthetic commodity with Quantity 1 and no
        /// price is returned instead of a config lookup. An unknown key gives null.
        /// </summary>
        private Commodity GetCommodityByCommodityKeyAndDenomination(string commodityKey, string denominationName)
        {
            if (Introspection.Editor && !Introspection.SimulatorConnected)
            {
                return new Commodity { 
                    CommodityKey = commodityKey, 
                    DenominationCommodityName = denominationName,
                    Quantity = 1
                };
            }
            return commodity.Find(c => c.CommodityKey == commodityKey && c.DenominationCommodityName == denominationName);
        }
        
        /// <summary>
        /// Same as the name-based lookup, except it matches DenominationCommodityKey. In the editor
        /// without a simulator, it also returns a synthetic Quantity-1 commodity.
        /// </summary>
        private Commodity GetCommodityByCommodityKeyAndDenominationKey(string commodityKey, string denominationKey)
        {
            if (Introspection.Editor && !Introspection.SimulatorConnected)
            {
                return new Commodity { 
                    CommodityKey = commodityKey, 
                    DenominationCommodityKey = denominationKey,
                    Quantity = 1
                };
            }
            return commodity.Find(c => c.CommodityKey == commodityKey && c.DenominationCommodityKey == denominationKey);
        }
        
        #endregion

        //just for iap simulation purposes
        public bool SpoofPurchases = false;
        /// <summary>
        /// For each credit item configured for the commodity's key, adds its quantity to the first
        /// line item with that key. If there is no such item, it appends a new item whose name is
        /// prefixed "Spoof_". For example, a credit of 100 Coins onto a Coins balance of 20 leaves
        /// 120. The returned list holds the live inventory objects. Because this bypasses
        /// RequestInventoryQuantityAdjustment, nothing is recorded in Results and no event is
        /// raised.
        /// </summary>
        public List<InventoryLineItem> AddCommodityToInventory(Commodity commodity)
        {
	        List<InventoryLineItem> LineItems = new List<InventoryLineItem>();
	        CommodityCreditItem[] commodityCreditItems = config.GetCommodityCreditItems(commodity.CommodityKey);
	        for (int i = 0; i < commodityCreditItems.Length; ++i)
	        {
		        // Only the first matching line item receives the quantity, because of the break
		        // below; later duplicates with the same key are left alone.
		        bool found = false;
		        foreach (InventoryLineItem invLineItem in inventory.LineItems)
		        {
			        if (invLineItem.CommodityKey == commodityCreditItems[i].CommodityKey)
			        {
				        Logger.LogWarning(string.Format("!!! IAP SIMULATION !!! - InventoryManager.AddSpoofedInventory - Adding {0}X of {1}",commodityCreditItems[i].Quantity, commodityCreditItems[i].Name), Logger.Channel.INVENTORY_COMMODITIES_IAP);
				        invLineItem.Quantity += commodityCreditItems[i].Quantity;
				        LineItems.Add (invLineItem);
				        found = true;
				        break;
			        }
		        }
		        if (found)
		        {
			        continue;
		        }
		        
		        InventoryLineItem newInventoryItem = new InventoryLineItem();
		        newInventoryItem.CommodityName = "Spoof_"+commodityCreditItems[i].Name;
		        newInventoryItem.CommodityKey = commodityCreditItems[i].CommodityKey;
		        newInventoryItem.Quantity = commodityCreditItems[i].Quantity;
		        Logger.LogWarning(string.Format("!!! IAP SIMULATION !!! - InventoryManager.AddSpoofedInventory - Creating new inventory item with {0}X of {1}",commodityCreditItems[i].Quantity, commodityCreditItems[i].Name), Logger.Channel.INVENTORY_COMMODITIES_IAP);
		        inventory.LineItems.Add (newInventoryItem);
		        LineItems.Add (newInventoryItem);
	        }
	        return LineItems;
        }
        
        
        /// <summary>
        /// Changes only the first line item with this key whose quantity is at least the size of
        /// the adjustment. For example, Quantity 5 with -3 becomes 2, and Quantity 5 with +10 is
        /// passed over because 5 &lt; 10. When nothing matches, nothing happens and the caller is
        /// not told.
        /// </summary>
        public void SimulateAdjustInventoryQuantity(string commodityKey, int adjustment)
        {
            foreach (InventoryLineItem invLineItem in inventory.LineItems)
            {
                if(invLineItem.CommodityKey == commodityKey && (invLineItem.Quantity >= Math.Abs(adjustment)))
                {
                    Logger.LogWarning(string.Format("!!! IAP SIMULATION !!! - InventoryManager.SpoofAdjustInventoryQuantity - Adjustment:{0} of {1}, was {2}", adjustment, invLineItem.CommodityName, invLineItem.Quantity), Logger.Channel.INVENTORY_COMMODITIES_IAP);
                    invLineItem.Quantity = invLineItem.Quantity + adjustment;
                    break;
                }
            }
        }

    }


}
