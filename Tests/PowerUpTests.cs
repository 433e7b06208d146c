/*
 * Exercises power-ups through whole turns. StartOwning rewrites a turn so the Classic machine's
 * two slots hold chosen types, starts it with no bonuses, and sends an inventory update with the
 * owned count. Tests then tap a slot or flick and place balls, and answer purchases by sending a
 * fresh inventory update themselves. Messages coded 8 carry the sku asked for, and the single
 * message coded 7 carries the charge. Effects are checked on the score, the rolling balls, the
 * time scale and the turn state.
 */
using System.Collections.Generic;
using System.Linq;
using Cymetec.GDK;
using Newtonsoft.Json.Linq;
using NUnit.Framework;
using UnityEngine;

/// <summary>
/// Power-ups: offered when none is owned, bought through the core, used for one ball with the
/// charge sent to the core, and each type's effect on the throw, the board or the balls. The core
/// here answers a purchase only when the test makes it.
/// </summary>
public class PowerUpTests
{
	/// <summary>
	/// The core's inventory update (1002): the store's offer of the power-up's key, and how many of
	/// it the player owns.
	/// </summary>
	private static string Inventory(PowerUpType type, int owned)
	{
		// The store key can differ from the enum name: ThreeMoreBalls gives ExtraBall and
		// LaneChargers gives LaneCharger, as the skus asserted below show.
		string key = PowerUps.GetPowerUpCommodityKey(type);
		SBTurnConfig config = new SBTurnConfig();
		// Each offer is 3 for 0.99 US dollars, with the sku being test. plus the key, for example
		// test.StraightShot.
		config.Commodity.Add(new Commodity { CommodityKey = key, Name = key, Quantity = 3, Price = 0.99m, DenominationCommodityKey = "USD", DenominationCommodityName = "US Dollar", IAPSku = "test." + key });
		config.Inventory.LineItems.Add(new InventoryLineItem { CommodityKey = key, CommodityName = key, Quantity = owned });
		return Serialization.Serialize(BridgeMessage.CommandUnityUpdateInventory, config, null, null);
	}

	/// <summary>
	/// A plain turn where the Classic machine's slots hold the power-up and the second one, and the
	/// player owns this many of the first.
	/// </summary>
	private static void StartOwning(PowerUpType type, int owned, PowerUpType second = PowerUpType.LaneChargers)
	{
		JObject turn = JObject.Parse(CoreApp.NewTurn());
		JToken persisted = turn["Config"]["PersistedGameState"];
		// GameSettings is a JSON string inside the persisted state, so it is parsed, edited and
		// written back as a string.
		JObject settings = JObject.Parse((string)persisted["GameSettings"]);
		// Compact output such as {"Classic":["StraightShot","LaneChargers"]} maps the machine to
		// its first and second slot.
		settings["MachinePowerupMappingString"] = new JObject(new JProperty("Classic", new JArray(type.ToString(), second.ToString()))).ToString(Newtonsoft.Json.Formatting.None);
		persisted["GameSettings"] = settings.ToString(Newtonsoft.Json.Formatting.None);
		Play.StartPlainTurn(turn.ToString(Newtonsoft.Json.Formatting.None));
		// The inventory is sent once the turn is running. Draining the sent list leaves each test
		// to read only what its own steps cause.
		Core.Send(Inventory(type, owned));
		Core.Sent();
	}

	/// <summary>
	/// The player taps the in-game power-up slot.
	/// </summary>
	private static void Use(PowerUpIndex slot)
	{
		Device.Tap("InGamePanel/PowerUp" + (int)slot);
	}

	private static void Flick(Vector2 from, Vector2 to)
	{
		for (int step = 0; step <= 4; step++)
		{
			// Five frames sit at 0, 1/4, 1/2, 3/4 and the whole way from start to end, in screen
			// pixels; the button lifts on the last frame.
			Host.mousePosition = Vector3.Lerp(from, to, step / 4f);
			Host.mouseButton = step < 4;
			Play.Frame();
		}
	}

	private static List<Ball> RollingBalls()
	{
		// Only balls still rolling count, so ones at rest or already in a hole drop out.
		return Object.FindObjectsOfType(typeof(Ball)).Cast<Ball>().Where(b => b.IsRolling()).ToList();
	}

	private static JObject Debit(List<JObject> sent)
	{
		// Single throws unless exactly one message coded 7 was sent, so this also checks that one
		// charge was made. The first collected item holds the charge's key and quantity.
		return (JObject)sent.Single(m => (int)m["Message"] == 7)["Results"]["InventoryCollected"][0];
	}

	[Test]
	public void PowerUpNotOwnedIsOfferedBoughtAndOnceTheCoreCreditsItUsedForTheNextBall()
	{
		StartOwning(PowerUpType.StraightShot, 0);

		Use(PowerUpIndex.One);
		Assert.AreEqual(UI.PowerUpIAP, Play.Game.GetLastUI());
		Device.Tap("PowerUpRechargePanel/AddButton");
		Play.Frame();

		List<JObject> sent = Core.Sent();
		// With none owned, the slot opens the purchase prompt, and Add asks the core for the sku.
		// Nothing is credited or activated until the core answers.
		Assert.AreEqual("test.StraightShot", (string)sent.Single(m => (int)m["Message"] == 8)["Results"]["PurchaseCommodity"]);
		Assert.AreEqual(0, Core.Gdk.GetPowerUpCount(PowerUpType.StraightShot));
		Assert.IsFalse(Play.Game.IsPowerUpActive(PowerUpType.StraightShot));

		// The test plays the core and credits 3. The pending power-up is then used at once, so one
		// is charged and 2 remain.
		Core.Send(Inventory(PowerUpType.StraightShot, 3));

		JObject debit = Debit(Core.Sent());
		Assert.AreEqual("StraightShot", (string)debit["CommodityKey"]);
		Assert.AreEqual(-1, (int)debit["Quantity"]);
		Assert.AreEqual(2, Core.Gdk.GetPowerUpCount(PowerUpType.StraightShot));
		Assert.IsTrue(Play.Game.IsPowerUpActive(PowerUpType.StraightShot));

		Play.Throw();
		// Activation lasts for one throw only.
		Assert.IsFalse(Play.Game.IsPowerUpActive(PowerUpType.StraightShot));
	}

	[Test]
	public void PowerUpSlotShownOncePlayStartsUsesTheOneOwnedThenOffersMore()
	{
		StartOwning(PowerUpType.StraightShot, 1);
		// The slot's panel must fade in fully within 60 frames of play starting.
		Assert.IsTrue(Play.Until(() => GameObject.Find("InGamePanel").GetComponent<UIPanelAlpha>().alpha == 1f, 60));
		UISprite background = GameObject.Find("InGamePanel/PowerUp0/Background").GetComponent<UISprite>();
		UILabel count = GameObject.Find("InGamePanel/PowerUp0/Count").GetComponent<UILabel>();
		Assert.AreEqual("1", count.text);

		Use(PowerUpIndex.One);

		Assert.AreEqual(-1, (int)Debit(Core.Sent())["Quantity"]);
		Assert.IsTrue(Play.Game.IsPowerUpActive(PowerUpType.StraightShot));
		// While the power-up is active the slot background is hidden. It returns after the throw,
		// and with the core now reporting 0, another tap opens the prompt.
		Assert.IsFalse(background.enabled);
		Core.Send(Inventory(PowerUpType.StraightShot, 0));
		Assert.AreEqual("0", count.text);
		Play.Throw();
		Assert.IsTrue(background.enabled);
		Use(PowerUpIndex.One);
		Assert.AreEqual(UI.PowerUpIAP, Play.Game.GetLastUI());
	}

	[Test]
	public void PowerUpPromptClosedBuysNothingReportsTheCancelAndPlayGoesOn()
	{
		StartOwning(PowerUpType.StraightShot, 0);
		Use(PowerUpIndex.One);

		Assert.IsTrue(Device.Tap("PowerUpRechargePanel/CloseButton"));

		List<JObject> sent = Core.Sent();
		JToken purchase = sent.Single(m => m.SelectToken("Results.Analytics.MixPanel.PowerupPurchase") != null).SelectToken("Results.Analytics.MixPanel.PowerupPurchase");
		// Closing the prompt reports the cancel to analytics and sends no purchase message coded
		// 8.
		Assert.AreEqual(PurchaseAction.Cancel.ToString(), purchase["PurchaseAction"].ToString());
		Assert.IsFalse(sent.Exists(m => (int)m["Message"] == 8));
		Assert.IsNotNull(Play.Throw());
	}

	[Test]
	public void StraightShotThrowsStraightUpTheLaneWhateverTheFlicksAngle()
	{
		StartOwning(PowerUpType.StraightShot, 1);
		Use(PowerUpIndex.One);

		// This flick runs 130 pixels right for every 280 up, yet the ball's sideways speed stays
		// within 1e-4 of zero.
		Flick(new Vector2(320f, 150f), new Vector2(450f, 430f));

		Assert.AreEqual(0f, RollingBalls().Single().rigidbody.velocity.x, 1e-4f);
	}

	[TestCase(PowerUpType.SweetShot)]
	[TestCase(PowerUpType.LaneChargers)]
	public void ChargersMultiplyEveryCupOrLaneByFour(PowerUpType type)
	{
		StartOwning(type, 1);
		Use(PowerUpIndex.One);

		Ball ball = Play.Throw();
		// The lane trigger is fired directly, then the ball drops into the 10-point hole. The
		// expected 10 × 4 = 40 holds for either type, so each charges only one of cup or lane;
		// charging both at 4x would multiply to 160.
		GameObject.Find("lane_bonus").SendMessage("OnTriggerEnter", ball.collider);
		Device.Reach(ball, Play.Hole("hole_10"));
		Play.Frame();

		Assert.AreEqual(40, Play.Game.GetScore());
	}

	[Test]
	public void SlowTimeSlowsTheGameForTheThrow()
	{
		StartOwning(PowerUpType.SlowMoBall, 1);
		Use(PowerUpIndex.One);

		Play.Throw();

		// The slow-down shows as a global time scale of 0.5 right after the flick.
		Assert.AreEqual(0.5f, Time.timeScale);
	}

	[Test]
	public void TripleBallThrowsTwoMoreBallsAfterTheFirst()
	{
		StartOwning(PowerUpType.TripleBall, 1);
		int balls = Play.Game.GetBallsRemaining();
		Use(PowerUpIndex.One);

		Play.Throw();
		// The two extra balls follow the first over later frames, so up to 30 frames are waited.
		// Only the flicked ball counts against the balls remaining.
		Play.Until(() => RollingBalls().Count == 3, 30);

		Assert.AreEqual(3, RollingBalls().Count);
		Assert.AreEqual(balls - 1, Play.Game.GetBallsRemaining());
	}

	[TestCase(PowerUpType.ClusterBalls, 4)]
	[TestCase(PowerUpType.MultiBall, 2)]
	public void BallSplitsWhenItHitsTheRamp(PowerUpType type, int rolling)
	{
		StartOwning(type, 1);
		Use(PowerUpIndex.One);

		Ball ball = Play.Throw();
		// The ramp hit is simulated by sending OnCollisionStay with one contact at the ball's own
		// position and a fixed normal. Cluster balls leave four rolling, multi-ball two.
		ball.SendMessage("OnCollisionStay", new Collision(null, ball.rigidbody.velocity, new ContactPoint(ball.transform.position, new Vector3(0f, 0.573f, -0.819f))));

		Assert.AreEqual(rolling, RollingBalls().Count);
	}

	[Test]
	public void ThreeMoreBallsOwnedAndBoughtAtTheOfferChargeThreeAndPlayGoesOn()
	{
		Play.StartPlainTurn(Play.AheadTurn());
		// Five owned covers the offer's three, so buying charges 3 from stock at once.
		Core.Send(Inventory(PowerUpType.ThreeMoreBalls, 5));
		Play.ThrowAllInto("hole_10");
		// AheadTurn's opponent score of 10 brings up the offer once all balls are spent. The round
		// stays inactive until the offer is answered.
		Assert.IsTrue(Play.Until(Device.ThreeMoreShown));
		Assert.IsFalse(Play.Game.IsGameActive());

		Device.Tap("BuyThreeMorePanel/BuyButton");

		JObject debit = Debit(Core.Sent());
		Assert.AreEqual("ExtraBall", (string)debit["CommodityKey"]);
		Assert.AreEqual(-3, (int)debit["Quantity"]);
		Assert.AreEqual(3, Play.Game.GetBallsRemaining());
		Assert.IsTrue(Play.Game.IsGameActive());
		// The three bought throws are recorded in the turn state as well as added to the balls.
		Assert.AreEqual(3, Core.Gdk.State.boardThrowData.NumThrowsPurchased);
	}

	[Test]
	public void ThreeMoreBoughtAtTheOfferPlaysOnWithThreeMoreBallsOnceTheCoreCreditsThem()
	{
		Play.StartPlainTurn(Play.AheadTurn());
		Core.Send(Inventory(PowerUpType.ThreeMoreBalls, 0));
		Play.ThrowAllInto("hole_10");
		Assert.IsTrue(Play.Until(Device.ThreeMoreShown));
		Core.Sent();

		Device.Tap("BuyThreeMorePanel/BuyButton");
		// With none owned, Buy leads to the recharge prompt, whose Add asks the core for
		// test.ExtraBall. The test's inventory update of 3 is then charged in full, and play
		// resumes once the offer's dismiss button is gone.
		Device.Tap("PowerUpRechargePanel/AddButton");
		Assert.AreEqual("test.ExtraBall", (string)Core.Sent().Single(m => (int)m["Message"] == 8)["Results"]["PurchaseCommodity"]);
		Core.Send(Inventory(PowerUpType.ThreeMoreBalls, 3));

		Assert.AreEqual(-3, (int)Debit(Core.Sent())["Quantity"]);
		Assert.IsTrue(Play.Until(() => Play.Game.IsGameActive() && GameObject.Find("BuyThreeMorePanel/DismissButton") == null));
		Assert.AreEqual(3, Play.Game.GetBallsRemaining());
		Assert.IsNotNull(Play.Throw());
	}

	[Test]
	public void MagnetBallIsPulledIntoTheMagnetHoleUntilItDropsInAHole()
	{
		Play.StartPlainTurn();
		// The reply coded 5 to this message carries the turn's State. Resent under code 1001 with
		// activePowerUps holding the magnet, it arms the magnet without going through a slot, as
		// the effect's FX after the throw shows.
		Core.Send("{\"Message\":1003}");
		JObject restore = Core.Sent().Find(m => (int)m["Message"] == 5);
		restore["Message"] = 1001;
		restore["State"]["activePowerUps"] = new JArray((int)PowerUpType.MagnetHoles);
		Core.Send(restore.ToString(Newtonsoft.Json.Formatting.None));
		Play.Until(() => Play.Game.IsGameActive(), 30);
		Hole magnet = Play.Hole("hole_100");
		Ball ball = Play.Throw();
		Assert.IsNotNull(GameObject.Find("MagnetHoleFX"));
		ball.transform.position = magnet.transform.position;
		// Placed on hole_100, the ball stops within 30 frames. Once it drops in, the FX ends, and
		// the next ball placed there keeps rolling for all 30 frames, so Until returns false.
		Assert.IsTrue(Play.Until(() => !ball.IsRolling(), 30));
		Device.Reach(ball, magnet);
		Play.Frame();

		Assert.IsNull(GameObject.Find("MagnetHoleFX"));
		Ball next = Play.Throw();
		next.transform.position = magnet.transform.position;
		Assert.IsFalse(Play.Until(() => !next.IsRolling(), 30));
	}

	[Test]
	public void PowerUpIsRefusedWithoutChargeWhenItHasNoStoreKeyOrNoBallIsLeft()
	{
		StartOwning(PowerUpType.TripleBall, 1, PowerUpType.MagnetHoles);

		// The second slot holds MagnetHoles, which has no store key. Slot one is then tapped only
		// after every ball has been thrown.
		Use(PowerUpIndex.Two);
		Play.ThrowAllInto("hole_10");
		Use(PowerUpIndex.One);

		// Neither refusal sends a charge or a purchase; the owned TripleBall stays at 1 and
		// nothing is active.
		Assert.IsEmpty(Core.Sent().Where(m => (int)m["Message"] == 7 || (int)m["Message"] == 8));
		Assert.AreEqual(1, Core.Gdk.GetPowerUpCount(PowerUpType.TripleBall));
		Assert.IsEmpty(Play.Game.GetActivePowerUps());
	}

	[Test]
	public void RefillPanelBuysTheMachinesPowerUpAndGrantsNothingUnpaid()
	{
		Play.TapPlay(CoreApp.NewTurn(6, new[] { 100, 100, 100 }, new[] { 1000, 1000 }));
		// For this turn 6 the refill panel is expected within 30 frames after Play is tapped.
		Assert.IsTrue(Play.Until(() => Play.Game.GetLastUI() == UI.PowerUpRefill, 30));
		Core.Send(Inventory(PowerUpType.LaneChargers, 0));
		Core.Sent();

		Device.Tap("PowerUpRefillPanel/MachinePowerUps/PowerUp1/AddButton");

		List<JObject> sent = Core.Sent();
		// Add on the refill entry asks for test.LaneCharger and tags the purchase as pre-turn.
		// With no answer from the core, the count stays 0.
		Assert.AreEqual("test.LaneCharger", (string)sent.Single(m => (int)m["Message"] == 8)["Results"]["PurchaseCommodity"]);
		JToken purchase = sent.Select(m => m.SelectToken("Results.Analytics.MixPanel.PowerupPurchase")).Single(p => p != null);
		Assert.AreEqual(PurchaseFlow.PreTurn.ToString(), purchase["PurchaseFlow"].ToString());
		Assert.AreEqual(0, PowerUps.GetPowerUpCount(PowerUpType.LaneChargers));
		Device.Tap("PowerUpRefillPanel/ContinueButton");
	}
}
