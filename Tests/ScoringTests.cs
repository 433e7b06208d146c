/*
 * Starts plain turns with no bonuses and charges cups or lanes through the game manager. Each test
 * then drops a flicked ball into a named hole and checks the score, the ticket balance and the
 * single ball recorded in the turn state.
 */
using System.Linq;
using NUnit.Framework;
using UnityEngine;

/// <summary>
/// A ball into a hole: the cup's points with the cup's and the lane's multipliers, the free ball,
/// the tickets, and the throw's record in the turn state.
/// </summary>
public class ScoringTests
{
	[Test]
	public void BallInAHoleScoresCreditsTicketsAndIsRecordedInTheTurnState()
	{
		Play.StartPlainTurn();
		int tickets = Core.Gdk.GetTicketBalance();

		Play.ThrowInto(Play.Hole("hole_100"));

		Assert.AreEqual(100, Play.Game.GetScore());
		// A 100-point hole credits 10 tickets.
		Assert.AreEqual(tickets + 10, Core.Gdk.GetTicketBalance());
		ScoredBall scored = Core.Gdk.State.boardThrowData.BoardBalls.Single();
		Assert.AreEqual(100, scored.BasePoints);
		Assert.AreEqual(100, scored.TotalPoints);
		Assert.AreEqual((int)BallType.Ball, scored.Type);
	}

	[TestCase("hole_10", BonusFlags.None, BonusFlags.None, 10)]
	[TestCase("hole_50", BonusFlags.Bonus2x, BonusFlags.None, 100)]
	[TestCase("hole_100", BonusFlags.Bonus3x, BonusFlags.None, 300)]
	[TestCase("hole_50", BonusFlags.Bonus4x, BonusFlags.None, 200)]
	[TestCase("hole_10", BonusFlags.None, BonusFlags.BonusLane3x, 30)]
	[TestCase("hole_100", BonusFlags.Bonus2x, BonusFlags.BonusLane4x, 800)]
	public void CupAndLaneMultipliersMultiplyTheCupsPoints(string hole, BonusFlags cup, BonusFlags lane, int points)
	{
		Play.StartPlainTurn();
		// Both calls are made for every case; a None flag leaves that kind uncharged.
		Play.Game.ActivateAllChargers(cup);
		Play.Game.ActivateAllChargers(lane);

		Ball ball = Play.Throw();
		// The lane trigger fires for every case, so it only adds points when a lane charger is
		// set. Multipliers multiply: hole_100 with a 2x cup and a 4x lane gives 100 × 2 × 4 = 800.
		GameObject.Find("lane_bonus").SendMessage("OnTriggerEnter", ball.collider);
		Device.Reach(ball, Play.Hole(hole));
		Play.Frame();

		SBTurnState state = Core.Gdk.State;
		Assert.AreEqual(points, Play.Game.GetScore());
		Assert.AreEqual(points, state.boardThrowData.BoardBalls.Single().TotalPoints);
		// The validator must accept the recorded throws for exactly the score shown.
		Assert.IsTrue(SBTurnValidator.Validate(state.boardThrowData, state.bonusThrowData, points));
	}

	[Test]
	public void FreeBallCupGivesTheBallBack()
	{
		Play.StartPlainTurn();
		int balls = Play.Game.GetBallsRemaining();
		Play.Game.ActivateAllChargers(BonusFlags.BonusBall);

		Play.ThrowInto(Play.Hole("hole_50"));

		// A free-ball cup leaves the ball count where it was before the throw.
		Assert.AreEqual(balls, Play.Game.GetBallsRemaining());
		Assert.AreEqual(50, Play.Game.GetScore());
		Assert.AreEqual(1, Core.Gdk.State.boardThrowData.NumFreeThrowsEarned);
	}
}
