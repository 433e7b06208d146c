/*
 * Calls the game's purchase, store, ad and currency-prompt entry points directly on Core.Gdk. The
 * tests use the codes of the messages sent to the core to see which calls reach it and which are
 * refused, and check that replies sent back change no balance. Offers are written straight into
 * Core.Gdk.Config rather than sent as core messages.
 */
using System.Collections.Generic;
using Cymetec.GDK;
using Newtonsoft.Json.Linq;
using NUnit.Framework;

/// <summary>
/// Purchases, the store, ads and the buy-or-earn prompt: what reaches the core and what is refused.
/// The core here never answers a purchase, so nothing bought is ever credited.
/// </summary>
public class PurchaseTests
{
	private const string CoreReady = "{\"Message\":1005}";

	/// <summary>
	/// Sending the ready message and draining before each test means each test's first read of the
	/// sent list holds only its own messages.
	/// </summary>
	[SetUp]
	public void MarkTheCoreReady()
	{
		Core.Send(CoreReady);
		Core.Sent();
	}

	private static Commodity Offer(string key, string denominationKey, string denominationName, decimal price, string sku)
	{
		// Removing any offer with the same key and denomination first means a second call replaces
		// the first, as the star test does for SlowTime.
		Core.Gdk.Config.Commodity.RemoveAll(c => c.CommodityKey == key && c.DenominationCommodityKey == denominationKey);
		Commodity offer = new Commodity { CommodityKey = key, Name = key, Quantity = 3, Price = price, DenominationCommodityKey = denominationKey, DenominationCommodityName = denominationName, IAPSku = sku };
		Core.Gdk.Config.Commodity.Add(offer);
		return offer;
	}

	[Test]
	public void PowerUpPurchaseAsksTheCoreForItsSkuAndCreditsNothing()
	{
		Offer("ExtraBall", "USD", "US Dollar", 0.99m, "test.extraball");
		int balls = Core.Gdk.GetInventoryQuantity("ExtraBall");

		Assert.IsTrue(Core.Gdk.AttemptPowerUpPurchase(PowerUpType.ThreeMoreBalls));
		// Three frames pass before reading. Exactly one message, coded 8, has gone out, and the
		// local ExtraBall count is untouched.
		Core.Frames(3);

		List<JObject> sent = Core.Sent();
		Assert.AreEqual(1, sent.Count);
		Assert.AreEqual(8, (int)sent[0]["Message"]);
		Assert.AreEqual("test.extraball", (string)sent[0]["Results"]["PurchaseCommodity"]);
		Assert.AreEqual(balls, Core.Gdk.GetInventoryQuantity("ExtraBall"));
	}

	[Test]
	public void StarPurchaseGoesToTheCoreOnlyWithinTheBalanceElseTheStoreMayOpen()
	{
		int stars = Core.Gdk.GetStars() + 5;
		// The credit of 5 stars is counted in stars, so the dear offer costs one more than the
		// balance: with a balance of 12 it costs 13.
		Assert.IsTrue(Core.Gdk.AdjustInventoryQuantity("Stars", 5, "test credit", true));
		Commodity tooDear = Offer("SlowTime", "Stars", "Star", stars + 1, "test.slowtime.dear");

		Assert.IsFalse(Core.Gdk.PurchaseCommodity(tooDear));
		Assert.IsEmpty(Core.Sent());
		// Asking with the store allowed still refuses the purchase but sends one message coded 2.
		Assert.IsFalse(Core.Gdk.PurchaseCommodity(tooDear, true));
		CollectionAssert.AreEqual(new[] { 2 }, Core.SentCodes());

		Commodity affordable = Offer("SlowTime", "Stars", "Star", stars, "test.slowtime");
		// A price equal to the balance goes through: 12 stars against a balance of 12 sends the
		// purchase. The balance stays 12, since only the core would debit it.
		Assert.IsTrue(Core.Gdk.PurchaseCommodity(affordable, true));
		List<JObject> sent = Core.Sent();
		Assert.AreEqual(8, (int)sent[0]["Message"]);
		Assert.AreEqual("test.slowtime", (string)sent[0]["Results"]["PurchaseCommodity"]);
		Assert.AreEqual(stars, Core.Gdk.GetStars());
	}

	[Test]
	public void UnknownOrIncompleteCommodityIsRefusedWithoutAsking()
	{
		Core.Gdk.Config.Commodity.RemoveAll(c => c.CommodityKey == "MultiBall");
		Commodity noQuantity = Offer("TripleBall", "USD", "US Dollar", 0.99m, "test.tripleball");
		noQuantity.Quantity = 0;
		Commodity noSku = Offer("ClusterBall", "USD", "US Dollar", 0.99m, null);

		// MultiBall's offers were removed first. MagnetHoles, a zero quantity and a null sku are
		// all refused too, and none of them sends a message.
		Assert.IsFalse(Core.Gdk.AttemptPowerUpPurchase(PowerUpType.MultiBall));
		Assert.IsFalse(Core.Gdk.AttemptPowerUpPurchase(PowerUpType.MagnetHoles));
		Assert.IsFalse(Core.Gdk.PurchaseCommodity(noQuantity));
		Assert.IsFalse(Core.Gdk.PurchaseCommodity(noSku));

		Assert.IsEmpty(Core.Sent());
	}

	[Test]
	public void PurchaseByKeyOfAnUnknownCommodityIsRefusedWithoutAsking()
	{
		Assert.IsFalse(Core.Gdk.PurchaseCommodityWithCoins("NoSuchThing"));
		Assert.IsFalse(Core.Gdk.PurchaseCommodityWithStars("NoSuchThing"));
		Assert.IsFalse(Core.Gdk.PurchaseCommodityWithDollars("NoSuchThing"));

		Assert.IsEmpty(Core.Sent());
	}

	[Test]
	public void StoreOpensAndItsDismissReplyCallsTheHandlerOnce()
	{
		int dismissed = 0;
		// The dismiss handler runs only on the reply coded 1019, not on 1018, and only once; a
		// repeated 1019 does not call it again.
		Core.Gdk.ShowIAP(() => dismissed++);
		CollectionAssert.AreEqual(new[] { 2 }, Core.SentCodes());

		Core.Send("{\"Message\":1018}");
		Assert.AreEqual(0, dismissed);
		Core.Send("{\"Message\":1019}");
		Core.Send("{\"Message\":1019}");

		Assert.AreEqual(1, dismissed);
	}

	[Test]
	public void AdsArePreloadedOutsideTheTutorialAndShownUntilTheirDismissReply()
	{
		bool tutorial = Core.Gdk.Config.IsTutorial;
		Core.Gdk.Config.IsTutorial = true;
		// A preload during the tutorial sends nothing, so the two codes seen are one preload and
		// the show. IsTutorial is restored afterwards.
		Core.Gdk.PreloadAd();
		Core.Gdk.Config.IsTutorial = false;
		Core.Gdk.PreloadAd();
		Core.Gdk.Config.IsTutorial = tutorial;
		int dismissed = 0;
		Core.Gdk.ShowAd(() => dismissed++);
		CollectionAssert.AreEqual(new[] { 4, 17 }, Core.SentCodes());

		// As with the store, only the second reply code calls the handler, and only once.
		Core.Send("{\"Message\":1012}");
		Assert.AreEqual(0, dismissed);
		Core.Send("{\"Message\":1013}");
		Core.Send("{\"Message\":1013}");

		Assert.AreEqual(1, dismissed);
	}

	[Test]
	public void EarnCurrencyRepliesCreditNothingThemselves()
	{
		int coins = Core.Gdk.GetCoins();
		int stars = Core.Gdk.GetStars();
		Core.Gdk.ShowBuyOrEarnCurrency();
		CollectionAssert.AreEqual(new[] { 23 }, Core.SentCodes());

		// Neither reply changes coins or stars or sends anything back.
		Core.Send("{\"Message\":1022}");
		Core.Send("{\"Message\":1023}");

		Assert.AreEqual(coins, Core.Gdk.GetCoins());
		Assert.AreEqual(stars, Core.Gdk.GetStars());
		Assert.IsEmpty(Core.Sent());
	}
}
