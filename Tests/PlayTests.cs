using NUnit.Framework;

/// <summary>
/// Play: throwing, scoring, the end of the round.
/// </summary>
public class PlayTests
{
	[Test]
	public void FlickThrowsABallAndItsHoleScores()
	{
		Play.StartPlainTurn();
		int balls = Play.Game.GetBallsRemaining();

		Play.ThrowInto(Play.Hole("hole_50"));

		Assert.AreEqual(balls - 1, Play.Game.GetBallsRemaining());
		Assert.AreEqual(50, Play.Game.GetScore());
	}
}
