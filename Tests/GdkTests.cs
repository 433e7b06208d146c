/*
 * Talks to the GDK as the core would, sending JSON packets through Core.Send or raw fragments
 * through the AndroidChannel component. It reads what the game sends back through Core.Sent, a
 * drain of outgoing messages with their numeric codes. The tests cover boot, message framing and
 * recovery from bad JSON, the single-player signal, throttled achievement progress and coin
 * debits.
 */
using System.Collections.Generic;
using Cymetec.GDK;
using Newtonsoft.Json.Linq;
using NUnit.Framework;

/// <summary>
/// The GDK's jobs through the app as it runs: boot, the link to the core, achievements, inventory.
/// </summary>
public class GdkTests
{
	private const string CoreReady = "{\"Message\":1005,\"Config\":{\"UseSplitView\":true}}";

	[Test]
	public void BootOpensTheAndroidChannelAndTellsTheCoreItIsReady()
	{
		Core.Sent();
		// AllSent keeps every message since boot, unlike the drain above, so the first one ever
		// sent must carry code 1.
		Assert.AreEqual(1, (int)Core.AllSent[0]["Message"]);
		Assert.IsNotNull(Core.Gdk.GetComponent<AndroidChannel>());
		Assert.IsNotNull(Core.Gdk.GetComponent<Cache>());
	}

	/// <summary>
	/// UpdateSettings (1024) whose app settings hold only "Piece" with this value.
	/// </summary>
	private static string Settings(string piece)
	{
		return "{\"Message\":1024,\"Config\":{\"AppSettings\":{\"Piece\":\"" + piece + "\"}}}";
	}

	[Test]
	public void CoreMessageArrivesInPiecesAndIsRoutedOnDone()
	{
		string settings = Settings("in pieces");
		AndroidChannel channel = Core.Gdk.GetComponent<AndroidChannel>();
		// The cut at ten characters falls inside the JSON, so the channel must buffer fragments
		// and parse only when DONE arrives.
		channel.PassString(settings.Substring(0, 10));
		channel.PassString(settings.Substring(10));
		channel.PassString("DONE");

		Assert.AreEqual("in pieces", Core.Gdk.Config.AppSettings["Piece"]);
	}

	[Test]
	public void MalformedMessageIsReportedAndTheNextMessageIsStillTakenIn()
	{
		Core.Sent();
		Assert.Catch(() => Core.Send("{\"Message\":1024,\"Config\":{\"SoundOn\":tru"));
		// The bad packet throws out of Send and makes the game report code 24 and nothing else.
		CollectionAssert.AreEqual(new[] { 24 }, Core.SentCodes());

		Core.Send(Settings("after the bad one"));

		Assert.AreEqual("after the bad one", Core.Gdk.Config.AppSettings["Piece"]);
	}

	[Test]
	public void ShowSinglePlayerWithoutAConfigMarksAnEmptyConfigAsSinglePlayer()
	{
		SBTurnConfig turnConfig = Core.Gdk.Config;
		Core.Send("{\"Message\":1027}");

		Assert.IsTrue(Core.Gdk.Config.IsShowingSinglePlayer);
		// Restores the config the packet replaced, as later tests read its game id and
		// commodities.
		Core.Gdk.Config = turnConfig;
	}

	[Test]
	public void AchievementProgressIsDeferredThenSentOnePerQuarterSecond()
	{
		Core.Send(CoreReady);
		Core.Sent();

		Assert.IsTrue(Core.Gdk.TrackProgress(Core.Gdk.Config.GameId, "BallsThrown", 2));
		Assert.IsTrue(Core.Gdk.TrackProgress(Core.Gdk.Config.GameId, "CupsHit", 1));
		// Both calls are accepted, but nothing goes out yet.
		Assert.IsEmpty(Core.Sent());

		List<JObject> first = NextProgress();
		// Two frames of 0.1 s after the first send stay under the quarter-second spacing, so no
		// progress may go out yet.
		Core.Frames(2, 0.1f);
		Assert.IsEmpty(Core.Sent().FindAll(IsProgress));
		List<JObject> second = NextProgress();

		// The later-tracked metric goes out first, then BallsThrown with its quantity of 2.
		Assert.AreEqual(1, first.Count);
		Assert.AreEqual("CupsHit", (string)first[0]["Results"]["Metric"]);
		Assert.AreEqual(1, second.Count);
		Assert.AreEqual(2, (int)second[0]["Results"]["Quantity"]);
	}

	private static bool IsProgress(JObject message)
	{
		return (int)message["Message"] == 20;
	}

	/// <summary>
	/// The next achievement progress the game sends, within ten frames.
	/// </summary>
	private static List<JObject> NextProgress()
	{
		List<JObject> sent = new List<JObject>();
		// Steps frames of 0.1 s, stopping at the first frame whose outgoing messages include
		// progress.
		for (int frame = 0; frame < 10 && sent.Count == 0; frame++)
		{
			Core.Frames(1, 0.1f);
			sent = Core.Sent().FindAll(IsProgress);
		}
		return sent;
	}

	[Test]
	public void AchievementProgressForAnotherGameOrWithoutQuantityIsRefused()
	{
		Assert.IsFalse(Core.Gdk.TrackProgress("another game", "BallsThrown", 1));
		Assert.IsFalse(Core.Gdk.TrackProgress(Core.Gdk.Config.GameId, "", 1));
		Assert.IsFalse(Core.Gdk.TrackProgress(Core.Gdk.Config.GameId, "BallsThrown", 0));
	}

	[Test]
	public void DebitSendsTheAdjustmentToTheCoreAndOverdraftIsRefused()
	{
		Core.Sent();
		Assert.IsTrue(Core.Gdk.CreditCoins(10, "test credit"));
		int coins = Core.Gdk.GetCoins();

		Assert.IsFalse(Core.Gdk.DebitCoins(coins + 1, "overdraft"));
		// This drain also covers the credit above, so neither the credit nor the refused overdraft
		// may message the core.
		Assert.IsEmpty(Core.Sent());
		Assert.IsTrue(Core.Gdk.DebitCoins(3, "power-up"));

		Assert.AreEqual(coins - 3, Core.Gdk.GetCoins());
		List<JObject> sent = Core.Sent();
		Assert.AreEqual(1, sent.Count);
		Assert.AreEqual(7, (int)sent[0]["Message"]);
		JToken debit = sent[0]["Results"]["InventoryCollected"][0];
		Assert.AreEqual(-3, (int)debit["Quantity"]);
		Assert.AreEqual("power-up", (string)debit["Memo"]);
	}
}
