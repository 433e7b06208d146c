/*
 * Builds the core's achievement JSON by hand, starts a turn and feeds it the summary reply (1017)
 * and a single achievement update (1016). Progress is read from the code 20 messages the game
 * sends as the player scores. Completion is read from the goals panel's title and reward labels
 * and its check sprites.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using NUnit.Framework;
using UnityEngine;

/// <summary>
/// Goals: the achievements the core lists for the player, tracked as the player scores, and shown
/// on the goals panel with the reward of each one completed.
/// </summary>
public class GoalTests
{
	/// <summary>
	/// When status is 2, MetricProgress is set to the full quantity, so Achievement(1, ..., 5, 2)
	/// reports 5 of 5; any other status reports 0. Every achievement built here rewards two of
	/// commodity 1, and its InternalMetric is "stats." followed by the metric.
	/// </summary>
	private static string Achievement(int id, string title, string metric, int quantity, int status)
	{
		return "{\"Id\":" + id + ",\"Title\":\"" + title + "\",\"Metric\":\"" + metric + "\",\"MetricQuantity\":" + quantity +
			",\"MetricProgress\":" + (status == 2 ? quantity : 0) + ",\"Status\":" + status + ",\"RewardType\":1,\"RewardCommodityId\":1," +
			"\"InternalMetric\":\"stats." + metric + "\",\"Scope\":1,\"RewardQuantity\":2}";
	}

	/// <summary>
	/// The core's answer to the summary request (21) of a new turn: two goals, neither done.
	/// </summary>
	private static void StartTurnWithGoals()
	{
		Play.StartTurn(CoreApp.NewTurn());
		Core.Send("{\"Message\":1017,\"Config\":{\"Achievements\":[" +
			Achievement(1, "Sink 5 100 point buckets", "ScoreHundredBuckets", 5, 0) + "," +
			Achievement(2, "Enter a bonus board", "EnterBonusBoard", 1, 0) + "]}}");
	}

	[Test]
	public void GoalsFromTheCoresSummaryAreTrackedAsThePlayerScores()
	{
		StartTurnWithGoals();

		Play.ThrowInto(Play.Hole("hole_10"));
		Play.ThrowInto(Play.Hole("hole_100"));
		List<JObject> progress = new List<JObject>();
		// The lambda always returns false, so Until runs its full 30 and collects every code 20
		// message that arrives in the meantime.
		Play.Until(() => { progress.AddRange(Core.Sent().FindAll(m => (int)m["Message"] == 20)); return false; }, 30);

		Assert.AreEqual(2, Core.Gdk.GetDisplayAchievements().Count);
		List<string> metrics = progress.ConvertAll(m => (string)m["Results"]["Metric"]);
		CollectionAssert.Contains(metrics, "ScoreHundredBuckets");
		// Only the 100-point hole's metric should advance; the 10-point hole matches no listed
		// goal.
		CollectionAssert.DoesNotContain(metrics, "Score10Buckets");
	}

	[Test]
	public void CompletedGoalIsShownAfterTheRoundWithItsReward()
	{
		StartTurnWithGoals();
		Core.Send("{\"Message\":1016,\"Config\":{\"Achievement\":" + Achievement(1, "Sink 5 100 point buckets", "ScoreHundredBuckets", 5, 2) + "}}");

		// ShowGoals is expected to return true here, with one goal completed.
		Assert.IsTrue(Play.Game.ShowGoals(false));
		Play.Until(() => GameObject.Find("Goal0/Check").GetComponent<UISprite>().enabled, 60);

		// Titles are shown upper-cased, and the reward reads +2 from RewardQuantity.
		Assert.AreEqual("SINK 5 100 POINT BUCKETS", GameObject.Find("Goal0/Title").GetComponent<UILabel>().text);
		Assert.AreEqual("+2", GameObject.Find("Goal0/Reward").GetComponent<UILabel>().text);
		Assert.IsTrue(GameObject.Find("Goal0/Check").GetComponent<UISprite>().enabled);
		Assert.AreEqual("ENTER A BONUS BOARD", GameObject.Find("Goal1/Title").GetComponent<UILabel>().text);
		Assert.IsFalse(GameObject.Find("Goal1/Check").GetComponent<UISprite>().enabled);
		// The panel is expected to close by itself within the wait, with no input.
		Assert.IsTrue(Play.Until(() => !UIGoalsPanel.isShowing, 150));
	}
}
