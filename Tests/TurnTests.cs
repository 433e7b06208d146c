/*
 * Drives the core's side of a turn: sends turn packets through Core, reads the coded messages the
 * game sends back, and checks GDK config and state. Turn edits the Config object of a
 * CoreApp.NewTurn packet so that a test can set a field such as DeviceGameStatus or IsLocalGame.
 * The tests cover a new game's versus screen, which statuses can be played, resignations read from
 * the logger's console output, the interrupt and restore round trip, the end of an online round,
 * and local games that pass the turn on without sending code 6.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Cymetec.GDK;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NUnit.Framework;
using UnityEngine;

/// <summary>
/// A turn from the core's side: a new turn and whether it can be played, the interrupt and the
/// restore, the end of the round online and in a local game.
/// </summary>
public class TurnTests
{
	/// <summary>
	/// CoreApp's NewTurn with the config's fields changed as the test needs.
	/// </summary>
	private static string Turn(string newTurn, Action<JObject> change)
	{
		JObject packet = JObject.Parse(newTurn);
		// Only the Config object is passed on; the rest of the packet is sent unchanged.
		change((JObject)packet["Config"]);
		return packet.ToString(Formatting.None);
	}

	[Test]
	public void NewTurnOfANewGameShowsTheVersusAndAsksForTheSummaryAndAnAd()
	{
		Core.Send(CoreApp.CoreReady());
		Core.Sent();

		Core.Send(CoreApp.NewTurn(1, new int[0], new int[0]));
		Play.Until(() => Play.Game != null && Play.Game.GetLastUI() == UI.ShowVersus, 30);

		// Both codes must have been sent; their order is not checked.
		CollectionAssert.IsSubsetOf(new[] { 21, 4 }, Core.SentCodes());
		Assert.AreEqual("Device", Core.Gdk.ThisPlayer.PlayerName);
		Assert.AreEqual(UI.ShowVersus, Play.Game.GetLastUI());
		Assert.AreEqual("Opponent", GameObject.Find("VersusOneName").GetComponent<UILabel>().text);
		Assert.AreEqual("Device", GameObject.Find("VersusTwoName").GetComponent<UILabel>().text);
	}

	[Test]
	public void OnlyATurnOfThisDeviceInAGameStillPlayingIsPlayable()
	{
		Play.StartTurn(CoreApp.NewTurn());
		Dictionary<CymetecDeviceGameStatus, bool> playable = new Dictionary<CymetecDeviceGameStatus, bool>();
		// Each status is set in turn and judged on the same config; the results are checked after
		// the loop.
		foreach (CymetecDeviceGameStatus status in Enum.GetValues(typeof(CymetecDeviceGameStatus)))
		{
			Core.Gdk.Config.DeviceGameStatus = (int)status;
			playable[status] = Core.Gdk.DeterminePlayabilityAndHandleStatus();
		}
		// Back to Playing, with the turn given to player 0: a turn that is not this device's must
		// not be playable.
		Core.Gdk.Config.DeviceGameStatus = (int)CymetecDeviceGameStatus.DeviceGameStatusPlaying;
		Core.Gdk.Config.Players[0].IsPlayersTurn = true;
		Core.Gdk.Config.Players[1].IsPlayersTurn = false;
		bool opponentsTurnPlayable = Core.Gdk.DeterminePlayabilityAndHandleStatus();
		// The turn is handed back to player 1, as CoreApp.NewTurn had it.
		Core.Gdk.Config.Players[0].IsPlayersTurn = false;
		Core.Gdk.Config.Players[1].IsPlayersTurn = true;

		foreach (KeyValuePair<CymetecDeviceGameStatus, bool> status in playable)
		{
			// Only Playing, Empty and OpponentWon are playable; every other status must return
			// false.
			bool expected = status.Key == CymetecDeviceGameStatus.DeviceGameStatusPlaying
				|| status.Key == CymetecDeviceGameStatus.DeviceGameStatusEmpty
				|| status.Key == CymetecDeviceGameStatus.DeviceGameStatusOpponentWon;
			Assert.AreEqual(expected, status.Value, status.Key.ToString());
		}
		Assert.IsFalse(opponentsTurnPlayable);
	}

	[Test]
	public void EachResignationIsHandledAsTheOneWhoResigned()
	{
		Play.StartTurn(CoreApp.NewTurn());
		TextWriter stdout = Console.Out;
		StringWriter log = new StringWriter();
		// The logger writes to the console, so Console.Out is swapped for a StringWriter and
		// GAME_CALLBACKS is the only channel left on; both are restored in the finally block.
		Logger.Channel channels = Logger.EnabledChannels;
		Console.SetOut(log);
		try
		{
			Logger.EnabledChannels = Logger.Channel.GAME_CALLBACKS;
			Core.Gdk.Config.DeviceGameStatus = (int)CymetecDeviceGameStatus.DeviceGameStatusOpponentResigned;
			Core.Gdk.DeterminePlayabilityAndHandleStatus();
			Core.Gdk.Config.DeviceGameStatus = (int)CymetecDeviceGameStatus.DeviceGameStatusDeviceResigned;
			Core.Gdk.DeterminePlayabilityAndHandleStatus();
		}
		finally
		{
			Logger.EnabledChannels = channels;
			Console.SetOut(stdout);
		}

		// Empty lines are dropped, so handled[0] and handled[1] follow the order of the two calls.
		string[] handled = log.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries);
		StringAssert.EndsWith("HandleOpponentResignedGame()", handled[0]);
		StringAssert.EndsWith("HandleDeviceResignedGame()", handled[1]);
	}

	[Test]
	public void UnplayableTurnShowsTheScoreboardAndPlayingItInterruptsAndDismisses()
	{
		Core.Send(CoreApp.CoreReady());
		Core.Sent();

		// A Request status makes the turn unplayable: the summary is shown, 16 is sent and 21 is
		// not.
		Core.Send(Turn(CoreApp.NewTurn(), config => config["DeviceGameStatus"] = (int)CymetecDeviceGameStatus.DeviceGameStatusRequest));
		Play.Until(() => Play.Game != null && Play.Game.GetLastUI() == UI.GameSummary, 30);
		List<int> onTurn = Core.SentCodes();
		Device.Tap("PlayButton");
		Play.Frame();
		Play.Frame();
		// Each read holds only what was sent since the previous one, so this holds just what the
		// tap caused: 9 and nothing else.
		List<int> onPlay = Core.SentCodes();

		Assert.AreEqual(UI.Loading, Play.Game.GetLastUI());
		CollectionAssert.DoesNotContain(onTurn, 21);
		CollectionAssert.Contains(onTurn, 16);
		CollectionAssert.AreEqual(new[] { 9 }, onPlay);
	}

	[Test]
	public void InterruptSendsTheTurnStateAndRestoringItResumesPlay()
	{
		Play.StartTurn(CoreApp.NewTurn());
		Play.ThrowInto(Play.Hole("hole_50"));
		int balls = Play.Game.GetBallsRemaining();
		int score = Play.Game.GetScore();

		// Core message 1003 makes the game answer with a code 5 message carrying the turn's State.
		Core.Send("{\"Message\":1003}");
		JObject interrupt = Core.Sent().Find(m => (int)m["Message"] == 5);
		Play.StartTurn(CoreApp.NewTurn());
		// The saved message goes back to the game as 1001 after a fresh turn; its State must bring
		// back the balls and the score.
		interrupt["Message"] = 1001;
		Core.Send(interrupt.ToString(Formatting.None));
		Play.Until(() => Play.Game.IsGameActive(), 30);

		Assert.AreEqual(balls, (int)interrupt["State"]["ballsRemaining"]);
		Assert.AreEqual(score, (int)interrupt["State"]["currentScore"]);
		Assert.AreEqual(balls, Play.Game.GetBallsRemaining());
		Assert.AreEqual(score, Play.Game.GetScore());
		// The restored turn still accepts throws.
		Assert.IsNotNull(Play.Throw());
	}

	[Test]
	public void RestoredTurnWithItsBallsSpentAfterTriggeringTheBonusBoardGoesOnToTheBonusRound()
	{
		Play.StartTurn(CoreApp.NewTurn());
		Play.ThrowInto(Play.Hole("hole_50"));
		Core.Send("{\"Message\":1003}");
		JObject saved = Core.Sent().Find(m => (int)m["Message"] == 5);
		saved["Message"] = 1001;
		// The saved state is changed to a turn with no balls left that had triggered the bonus
		// board, earning 3 bonus balls and 1 free ball.
		saved["State"]["ballsRemaining"] = 0;
		saved["State"]["bonusBoardTriggered"] = true;
		saved["State"]["bonusBallsEarned"] = 3;
		saved["State"]["freeBallsEarned"] = 1;

		Core.Send(saved.ToString(Formatting.None));
		Play.Until(() => Play.Game.IsBonusRound() && Play.Game.GetBallsRemaining() == 3, 300);

		Assert.IsTrue(Play.Game.IsBonusRound());
		Assert.AreEqual(3, Play.Game.GetBallsRemaining());
		Assert.AreEqual(1, Core.Gdk.State.freeBallsEarned);
		// Restoring does not end the round: code 6 has not been sent yet.
		CollectionAssert.DoesNotContain(Core.SentCodes(), 6);
		Play.PlayOutRound(messages => messages.Exists(m => (int)m["Message"] == 6));
	}

	[Test]
	public void EndOfRoundPostsTheScoreAndSendsEndTurnWithConfigAndResults()
	{
		// Their scores 1200 and 900 add up to the 2100 expected as TheirScore; 700 is this
		// player's earlier score.
		Play.StartTurn(CoreApp.NewTurn(4, new[] { 1200, 900 }, new[] { 700 }));

		List<JObject> sent = Play.PlayOutRound(messages => messages.Exists(m => (int)m["Message"] == 6));
		JObject endTurn = sent.Find(m => (int)m["Message"] == 6);
		// Takes the first code 13 message carrying a TurnEnd block; if none is sent, Find returns
		// null and indexing it fails the test.
		JObject turnEnd = (JObject)sent.Find(m => (int)m["Message"] == 13 && m["Results"]["Analytics"]["MixPanel"]["TurnEnd"] != null)["Results"]["Analytics"]["MixPanel"]["TurnEnd"];
		int score = Play.Game.GetScore();

		Assert.Greater(score, 0);
		CollectionAssert.AreEqual(new[] { score }, endTurn["Results"]["Scores"].ToObject<int[]>());
		// The player's score list is kept as a string: the earlier 700 followed by this turn's
		// score.
		Assert.AreEqual("[700," + score + "]", (string)endTurn["Config"]["Players"][1]["PersistedPlayerState"]["PlayerScores"]);
		Assert.AreEqual("Scored " + score + " points on Classic", (string)endTurn["Results"]["LastTurnDescription"]);
		Assert.IsTrue(Core.Gdk.Config.TurnEnded);
		Assert.AreEqual(700 + score, (int)turnEnd["MyScore"]);
		// MyScore includes the earlier 700, while Results.Scores holds only this turn's score.
		Assert.AreEqual(2100, (int)turnEnd["TheirScore"]);
	}

	[Test]
	public void LocalGameEndOfRoundHandsTheNextTurnToTheOtherPlayerWithoutTheCore()
	{
		Play.StartTurn(CoreApp.NewTurn());
		// The online turn is replaced by a local one, which the Play button starts.
		Core.Send(Turn(CoreApp.NewTurn(), config => config["IsLocalGame"] = true));
		Device.Tap("PlayButton");

		int score = 0;
		// The predicate keeps the last positive currentScore it sees, so score still holds the
		// turn's score if currentScore drops back to zero once the turn passes on.
		List<JObject> sent = Play.PlayOutRound(messages => (score = Core.Gdk.State.currentScore > 0 ? Core.Gdk.State.currentScore : score) > 0
			&& Core.Gdk.Config.CurrentTurnIndex == 3);

		Assert.AreEqual(3, Core.Gdk.Config.CurrentTurnIndex);
		Assert.IsTrue(Core.Gdk.Config.Players[0].IsPlayersTurn);
		Assert.IsFalse(Core.Gdk.Config.Players[1].IsPlayersTurn);
		// The score is stored on player 1, and player 0 now holds the turn.
		CollectionAssert.AreEqual(new[] { score }, Core.Gdk.Config.Players[1].PlayerScores);
		Assert.IsFalse(sent.Exists(m => (int)m["Message"] == 6));
	}

	[Test]
	public void LocalGameWithNoPlayerHoldingTheTurnStillProgresses()
	{
		Play.StartTurn(CoreApp.NewTurn());
		Core.Send(Turn(CoreApp.NewTurn(), config =>
		{
			config["IsLocalGame"] = true;
			// Neither player holds the turn in this local game.
			config["Players"][1]["IsPlayersTurn"] = false;
		}));
		Device.Tap("PlayButton");

		Play.PlayOutRound(messages => Core.Gdk.Config.CurrentTurnIndex == 3);

		Assert.AreEqual(3, Core.Gdk.Config.CurrentTurnIndex);
		// Player 0 ends with two scores, the second positive, although no one held the turn.
		Assert.AreEqual(2, Core.Gdk.Config.Players[0].PlayerScores.Count);
		Assert.Greater(Core.Gdk.Config.Players[0].PlayerScores[1], 0);
	}
}
