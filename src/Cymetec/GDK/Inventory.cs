using System;
using System.Collections.Generic;
using JsonFx.Json;

namespace Cymetec.GDK
{
	/// <summary>
	/// This class represents the relationship between an owning User and the available Commodities in the world.
	/// </summary>
	public class Inventory
	{
		/// <summary>
		/// The collection of line items that describe how many of each Commodity this Inventory holds.
		/// </summary>
		public List<InventoryLineItem> LineItems;
		
		public Inventory()
		{
			LineItems = new List<InventoryLineItem>();
		}
		
		#region Utility methods
		/// <summary>
		/// Looks for a line item matching CommodityKey and returns its Quantity.
		/// </summary>
		/// <param name="commodityKey">The Key of the commodity quantity to find.</param>
		/// <returns>The Quantity of the matching line item, or 0 if none was found.</returns>
		public int? GetQuantityForCommodityKey(string commodityKey)
		{
			// Quantity is a plain int on the line item, so a missing key yields 0 from the
			// placeholder, never null, despite the nullable return type.
			return (LineItems.Find(i => i.CommodityKey == commodityKey) ?? new InventoryLineItem()).Quantity;
		}
		
		/// <summary>
		/// Looks for a line item matching CommodityKey and returns it. Otherwise returns an empty (invalid) line item.
		/// </summary>
		/// <param name="commodityKey">The Key of the line item quantity to find.</param>
		/// <returns>The matching line item, or an empty line item if none was found.</returns>
		public InventoryLineItem GetLineItemForCommodityKey(string commodityKey)
		{
			// Returns the live list entry when found, so changes to it alter this Inventory; the
			// fallback is detached and is never added to LineItems.
			InventoryLineItem ret = LineItems.Find(i => i.CommodityKey == commodityKey);
			if(null == ret)
			{
				// The placeholder keeps the requested key so callers can still read which
				// commodity they asked for; its Quantity and Cap are 0.
				ret = new InventoryLineItem { CommodityKey = commodityKey };
			}
			return ret;
		}

		/// <summary>
		/// Gets all line items matching the given commodity key.
		/// </summary>
		/// <param name="commodityKey">Commodity key to search for</param>
		/// <returns>A list of line items. Returns an empty list if no items is matching</returns>
		public List<InventoryLineItem> GetAllLineItemsForCommodityKey(string commodityKey)
		{
			List<InventoryLineItem> ret = new List<InventoryLineItem>();
			
			// Unlike Find, this collects every duplicate entry for the key; an empty list means no
			// match.
			for (int i = 0; i < LineItems.Count; i++)
			{
				if (LineItems[i].CommodityKey == commodityKey)
				{
					ret.Add(LineItems[i]);
				}
			}
			
			return ret;
		}

		/// <summary>
		/// Manages adjusting an inventory item's quantity to avoid having one fall below zero.
		/// </summary>
		/// <param name="item">The inventory line item to change.</param>
		/// <param name="change">The amount to change the quantity by; may be a positive or negative number.</param>
		public void AdjustItemQuantity(InventoryLineItem item, int change)
		{
			// Going below zero is only logged, never blocked: with Quantity 2 and change -5 the
			// error is logged and Quantity still becomes -3.
			if(item.Quantity + change < 0)
			{
				Logger.LogError("Inventory: An inventory quantity adjustment was requested that lowers " +
						"the quantity below zero.\nLine item: " + JsonWriter.Serialize(item) + "\nChange: " + change,
						Logger.Channel.INVENTORY_COMMODITIES_IAP);				
			}
			
			// Cap is not checked here, so positive changes can push Quantity past Cap.
			item.Quantity += change;
		}
		#endregion // utility methods
		
		#region Object overrides
		public override string ToString ()
		{
			// Serializes every public field, including all line items, so the output grows with
			// the inventory.
			return JsonFx.Json.JsonWriter.Serialize(this);
		}
		#endregion // object overrides
	}
	
	/// <summary>
	/// Inventory line items represent a commodity entry in the overall Inventory.
	/// </summary>
	public class InventoryLineItem
	{
		/// <summary>
		/// The Quantity of the Commodity this line item represents which is held in the Owner's Inventory.
		/// </summary>
		public int Quantity;
		
		/// <summary>
		/// The maximum Quantity that the Owner has permission to accumulate of the given Commodity.
		/// E.g. a player may only be able to own 10 premium currency at any given time.
		/// </summary>
		public int Cap;
		
		/// <summary>
		/// Name / description of the commmodity this line item represents.
		/// </summary>
		public string CommodityName = string.Empty;
	   
		/// <summary>
		/// The string identifier used to identify the type of the Commodity this line item represents. (E.g. "Stars".)
		/// </summary>
		public string CommodityKey;
		
		/// <summary>
		/// Memo describing what this line item represents; helpful to developers.
		/// </summary>
		public string Memo = "Default inventory line item memo.";

		public InventoryLineItem Clone()
		{
			return (InventoryLineItem)MemberwiseClone();
		}
	}
}
