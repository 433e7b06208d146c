/*
 * Checks the end-of-game summary through the Play, Device and Core helpers: who won the last turn,
 * the message the round ends with, and the scoreboard and reward rows on screen. The first test
 * plays a turn through the refill prompt to its end and keeps every message sent on the way. The
 * second builds a finished-game packet itself and watches the rewards appear after the scoreboard.
 */
using System.Collections.Generic;
using Cymetec.GDK;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NUnit.Framework;
using UnityEngine;

/// <summary>
/// The game summary: the scoreboard between turns, the winner of the last turn and the rewards
/// shown once the game is over.
/// </summary>
public class SummaryTests
{
	[Test]
	public void LastTurnPlayedThroughTheRefillPromptAndWonByTheDeviceNamesItTheWinner()
	{
		// Counts OnGameWon raises; the handler sits on a static event, so it is removed in the
		// finally block, or a failed wait would leave it attached for later tests.
		int won = 0;
		OnGameWonEventHandler onWon = () => won++;
		GameManager.OnGameWon += onWon;
		List<JObject> sent;
		try
		{
			// The turn must first reach the refill prompt, whose Continue button has to be found
			// and tapped before the round can be played out.
			Play.TapPlay(CoreApp.NewTurn(8, new[] { 100, 100, 100, 100 }, new[] { 1000, 1000, 1000 }));
			Play.Until(() => Play.Game.GetLastUI() == UI.PowerUpRefill, 30);
			Assert.IsTrue(Device.Tap("PowerUpRefillPanel/ContinueButton"));

			// Plays until a message with code 6 has been sent and returns every message sent
			// meanwhile.
			sent = Play.PlayOutRound(messages => messages.Exists(m => (int)m["Message"] == 6));
			Play.Until(() => Play.Game.GetLastUI() == UI.GameSummary, 90);
		}
		finally
		{
			GameManager.OnGameWon -= onWon;
		}
		// sent is only read here, after the try block has completed, so it always holds the
		// played-out messages.
		JObject endTurn = sent.Find(m => (int)m["Message"] == 6);

		// Exactly one win is raised for the whole turn, not one per ball or per UI change.
		Assert.AreEqual(1, won);
		Assert.AreEqual(1001, (long)endTurn["Results"]["WinningPlayerId"]);
		// The JSON holds the enum as its integer, so both sides are compared as int.
		Assert.AreEqual((int)CymetecDeviceGameStatus.DeviceGameStatusDeviceWon, (int)endTurn["Results"]["DeviceGameStatus"]);
		Assert.AreEqual(UI.GameSummary, Play.Game.GetLastUI());
		Assert.IsTrue(GameObject.Find("ScoreBoardTwoName").activeInHierarchy);
		Assert.AreEqual("Device", GameObject.Find("ScoreBoardTwoName").GetComponent<UILabel>().text);
	}

	[Test]
	public void GameOverTurnShowsTheScoreboardThenThisPlayersRewards()
	{
		JObject packet = JObject.Parse(CoreApp.NewTurn(9, new[] { 100, 100, 100, 100 }, new[] { 1000, 1000, 1000, 1000 }));
		// The packet is edited before it is sent: the game is already won, and awards are added
		// for the second player.
		packet["Config"]["DeviceGameStatus"] = (int)CymetecDeviceGameStatus.DeviceGameStatusDeviceWon;
		packet["Config"]["Players"][1]["Awards"] = JArray.Parse("[{\"CommodityKey\":\"Stars\",\"Quantity\":50},{\"CommodityKey\":\"TripleBall\",\"Quantity\":2}]");
		Core.Send(CoreApp.CoreReady());
		Core.Sent();

		Core.Send(packet.ToString(Formatting.None));
		Play.Until(() => Play.Game != null && Play.Game.GetLastUI() == UI.GameSummary, 30);
		// Taken the moment the summary appears; the rewards must come later, so this is expected
		// to be false.
		bool shownAtOnce = GameObject.Find("Reward0") != null;
		Play.Until(() => GameObject.Find("Reward1") != null, 90);

		Assert.IsFalse(shownAtOnce);
		Assert.IsTrue(GameObject.Find("ScoreBoardOneName").activeInHierarchy);
		Assert.AreEqual("+50", GameObject.Find("Reward0/Count").GetComponent<UILabel>().text);
		// The Stars commodity is shown with the icon_tickets sprite, not one named after the key.
		Assert.AreEqual("icon_tickets", GameObject.Find("Reward0/Icon").GetComponent<UISprite>().spriteName);
		Assert.AreEqual("+2", GameObject.Find("Reward1/Count").GetComponent<UILabel>().text);
		Assert.AreEqual(PowerUps.GetPowerUpIcon(PowerUpType.TripleBall), GameObject.Find("Reward1/Icon").GetComponent<UISprite>().spriteName);
		// Showing a finished game's summary never sends code 16.
		CollectionAssert.DoesNotContain(Core.SentCodes(), 16);
	}
}
