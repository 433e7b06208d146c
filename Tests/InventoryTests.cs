/*
 * Tries a purchase from the three-more offer and another from the power-up panel. It then credits
 * ExtraBall, TripleBall and CarnivalMachine in one inventory update and checks how the game reacts
 * to each. The ExtraBall commodity is replaced first so that the purchase uses a known price and
 * SKU.
 */
using System.Collections.Generic;
using Cymetec.GDK;
using NUnit.Framework;
using UnityEngine;

/// <summary>
/// The core's inventory update (1002) and the game's reaction to what was bought.
/// </summary>
public class InventoryTests
{
	[Test]
	public void WhatTheCoreCreditsDecidesHowTheGameReacts()
	{
		Play.StartPlainTurn(Play.AheadTurn());
		// Removes any existing ExtraBall entry, so exactly one is listed.
		Core.Gdk.Config.Commodity.RemoveAll(c => c.CommodityKey == "ExtraBall");
		Core.Gdk.Config.Commodity.Add(new Commodity { CommodityKey = "ExtraBall", Name = "ExtraBall", Quantity = 3, Price = 0.99m, DenominationCommodityKey = "USD", DenominationCommodityName = "US Dollar", IAPSku = "test.extraball" });
		Play.ThrowAllInto("hole_10");
		Play.Until(Device.ThreeMoreShown);
		Device.Tap("BuyThreeMorePanel/BuyButton");
		Device.Tap("PowerUpRechargePanel/AddButton");
		List<int> onBuy = Core.SentCodes();
		List<string> unlocked = new List<string>();
		OnMachineUnlockedEventHandler onUnlocked = key => unlocked.Add(key);
		GameManager.OnMachineUnlocked += onUnlocked;
		SBTurnConfig credit = new SBTurnConfig();
		foreach (string key in new[] { "ExtraBall", "TripleBall", "CarnivalMachine" })
		{
			// Each key is credited with three more than is currently held.
			credit.Inventory.LineItems.Add(new InventoryLineItem { CommodityKey = key, Quantity = Core.Gdk.GetInventoryQuantity(key) + 3 });
		}
		try
		{
			Core.Send(Serialization.Serialize(BridgeMessage.CommandUnityUpdateInventory, credit, null, null));
		}
		finally
		{
			// The handler is removed even if the send throws, because the event is static.
			GameManager.OnMachineUnlocked -= onUnlocked;
		}

		// Buying sends code 8. After the credit, ExtraBall gives back three balls, TripleBall is
		// not activated, only the machine unlock fires and no power-up purchase is left pending.
		CollectionAssert.Contains(onBuy, 8);
		Assert.AreEqual(3, Play.Game.GetBallsRemaining());
		Assert.IsFalse(Play.Game.IsPowerUpActive(PowerUpType.TripleBall));
		CollectionAssert.AreEqual(new[] { "CarnivalMachine" }, unlocked);
		Assert.AreEqual(PowerUpType.None, Core.Gdk.PowerUpPurchaseAttemptFlag);
	}
}
