/*
 * Plays turns through the Play and Device helpers and checks the bonus rules against game state
 * and GameManager's events. The first test subscribes handlers for one turn and removes them in
 * finally, because the events are static and would otherwise keep collecting in later tests. The
 * other tests power the cups with ActivateAllChargers instead of relying on the bonuses dealt, so
 * the ball counts and scores they check are the same on every run.
 */
using System.Collections.Generic;
using System.Linq;
using NUnit.Framework;
using UnityEngine;

/// <summary>
/// The bonus cups and lane dealt each turn, the bonus board round the bonus cups power up, the
/// wait after the last ball and the offer of three more balls.
/// </summary>
public class BonusTests
{
	[Test]
	public void TurnDealsAMultiplierCupAFreeBallCupAndABonusLane()
	{
		List<BonusFlags> cups = new List<BonusFlags>();
		List<BonusFlags> lanes = new List<BonusFlags>();
		// Calls with a negative id are left out, so only calls that name a real hole or lane are
		// counted.
		OnChangeBonusHoleEventHandler cup = (hole, flags) => { if (hole >= 0) cups.Add(flags); };
		OnChangeBonusLaneEventHandler lane = (id, flags) => { if (id >= 0) lanes.Add(flags); };
		GameManager.OnChangeBonusHole += cup;
		GameManager.OnChangeBonusLane += lane;
		try
		{
			Play.StartTurn(CoreApp.NewTurn());
			Play.Until(() => cups.Count == 2 && lanes.Count == 1, 60);
		}
		finally
		{
			GameManager.OnChangeBonusHole -= cup;
			GameManager.OnChangeBonusLane -= lane;
		}

		// Order matters: the multiplier cup, 2x or 3x, comes before the free-ball cup.
		Assert.That(cups, Is.EqualTo(new[] { BonusFlags.Bonus2x, BonusFlags.BonusBall }).Or.EqualTo(new[] { BonusFlags.Bonus3x, BonusFlags.BonusBall }));
		Assert.That(lanes, Is.EqualTo(new[] { BonusFlags.BonusLane2x }).Or.EqualTo(new[] { BonusFlags.BonusLane3x }));
	}

	[Test]
	public void BonusCupsPowerUpTheBonusRoundWithABallEachUpToThree()
	{
		Play.StartPlainTurn();
		// Four powered throws go in, but the bonus round is expected to give only three balls, the
		// cap.
		for (int i = 0; i < 4; i++)
		{
			Play.Game.ActivateAllChargers(BonusFlags.Bonus2x);
			Play.ThrowInto(Play.Hole("hole_10"));
		}
		Play.ThrowAllInto("hole_10");
		// The score is read after the main round, so the bonus ball's 500 can be checked on its
		// own.
		int score = Play.Game.GetScore();

		// DismissThreeMore runs on each poll in case the three-more offer shows before the bonus
		// round starts.
		Assert.IsTrue(Play.Until(() => { Device.DismissThreeMore(); return Play.Game.IsBonusRound() && Play.Game.IsGameActive(); }));
		Assert.AreEqual(3, Play.Game.GetBallsRemaining());
		// The test waits until the machine stops inhibiting throws before it throws the bonus
		// ball.
		Assert.IsTrue(Play.Until(() => !GameManager.GetActiveMachine().InhibitThrowing()));
		Play.ThrowInto(Play.Hole("hole_500"));

		Assert.AreEqual(score + 500, Play.Game.GetScore());
		// Exactly one bonus ball is recorded, and it scored 500.
		Assert.AreEqual(500, Core.Gdk.State.bonusThrowData.BonusBalls.Single().TotalPoints);
	}

	[Test]
	public void LastBallWaitHoldsInputUntilTheBallIsInThenTheRoundEnds()
	{
		Play.StartPlainTurn();
		// Throws until one ball is left, so the next throw is the last.
		while (Play.Game.GetBallsRemaining() > 1)
		{
			Play.ThrowInto(Play.Hole("hole_10"));
		}

		Ball last = Play.Throw();
		// Once the last ball is thrown the game is no longer active, yet the summary must not
		// appear while that ball is still in flight, so Until returning false is the pass here.
		Assert.IsFalse(Play.Game.IsGameActive());
		Assert.IsFalse(Play.Until(() => Play.Game.GetLastUI() == UI.GameSummary, 60));
		// Landing the ball in a hole ends the wait.
		Device.Reach(last, Play.Hole("hole_10"));

		Assert.IsTrue(Play.Until(() => { Device.DismissThreeMore(); return Play.Game.GetLastUI() == UI.GameSummary; }));
	}

	[TestCase(false)]
	[TestCase(true)]
	public void ThreeMoreOfferedOnceTheBallsAreSpentHoldsTheRoundAndDismissingGoesOn(bool bonusBoard)
	{
		Play.StartPlainTurn(Play.AheadTurn());
		// With bonusBoard true, three powered cups earn the bonus board; with false the round is
		// plain.
		for (int i = 0; bonusBoard && i < 3; i++)
		{
			Play.Game.ActivateAllChargers(BonusFlags.Bonus2x);
			Play.ThrowInto(Play.Hole("hole_10"));
		}
		Play.ThrowAllInto("hole_10");

		Assert.IsTrue(Play.Until(Device.ThreeMoreShown));
		// While the offer shows, neither the bonus round nor the summary may start.
		Assert.IsFalse(Play.Until(() => Play.Game.IsBonusRound() || Play.Game.GetLastUI() == UI.GameSummary, 60));
		Device.Tap("BuyThreeMorePanel/DismissButton");

		Assert.IsTrue(Play.Until(() => bonusBoard ? Play.Game.IsBonusRound() && Play.Game.IsGameActive() : Play.Game.GetLastUI() == UI.GameSummary));
		// The dismiss button is gone once the offer is closed.
		Assert.IsNull(GameObject.Find("BuyThreeMorePanel/DismissButton"));
	}

	[Test]
	public void FreeBallWonByTheLastBallEndsTheWaitAndPlayGoesOn()
	{
		Play.StartPlainTurn();
		while (Play.Game.GetBallsRemaining() > 1)
		{
			Play.ThrowInto(Play.Hole("hole_10"));
		}
		// Powers the cups with BonusBall so that the last throw wins a free ball.
		Play.Game.ActivateAllChargers(BonusFlags.BonusBall);

		Play.ThrowInto(Play.Hole("hole_10"));

		Assert.IsTrue(Play.Game.IsGameActive());
		Assert.AreEqual(1, Play.Game.GetBallsRemaining());
		ZoomCamera camera = Object.FindObjectOfType(typeof(ZoomCamera)) as ZoomCamera;
		// The test waits for the camera to stop zooming before it throws the free ball.
		Assert.IsTrue(Play.Until(() => !camera.IsZooming()));
		Assert.IsNotNull(Play.Throw());
	}
}
