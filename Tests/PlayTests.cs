using NUnit.Framework;

/// <summary>
/// Play: the game scene loaded for the first turn, throwing and scoring.
/// </summary>
public class PlayTests
{
	[Test]
	public void FirstTurnMessageLoadsTheGameSceneAndIsHandledThere()
	{
		// The app's first turn message loads the scene; a later one finds it loaded.
		Play.StartTurn(CoreApp.NewTurn());
		Core.Sent();

		Assert.AreEqual(1, Core.AllSent.FindAll(message => (int)message["Message"] == 34).Count);
		Assert.AreSame(Core.Gdk, GameManager.GetGDK());
		Assert.IsTrue(Core.Gdk.CanProcessMessagesInQueue());
		Assert.AreEqual(2, Core.Gdk.Config.CurrentTurnIndex);
	}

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
