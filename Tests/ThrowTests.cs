using NUnit.Framework;
using UnityEngine;

/// <summary>
/// The flick: the device's touches through InputHandler to GameManager's throw, its aim assist and
/// speed, and the flicks that throw nothing.
/// </summary>
public class ThrowTests
{
	/// <summary>
	/// The finger pressed at from, dragged to to over the frames, and lifted there; the ball it
	/// threw, or null.
	/// </summary>
	private static Ball Flick(float x0, float y0, float x1, float y1, int frames = 4)
	{
		for (int step = 0; step <= frames; step++)
		{
			Host.mousePosition = Vector3.Lerp(new Vector3(x0, y0, 0f), new Vector3(x1, y1, 0f), step / (float)frames);
			Host.mouseButton = step < frames;
			Play.Frame();
		}
		Play.Until(() => Device.RollingBall() != null, 10);
		return Device.RollingBall();
	}

	/// <summary>
	/// The ball's angle from straight up the lane, negative to the left; the ball then drops into
	/// a hole.
	/// </summary>
	private static float Aim(Ball ball)
	{
		Vector3 velocity = ball.rigidbody.velocity;
		float angle = Vector3.Angle(velocity, Play.Game.GetDefaultThrowVector()) * Mathf.Sign(velocity.x);
		Device.Reach(ball, Play.Hole("hole_10"));
		Play.Frame();
		return angle;
	}

	[Test]
	public void FlickThrowsTheNextBallUpTheLane()
	{
		Play.StartPlainTurn();
		int balls = Play.Game.GetBallsRemaining();

		Ball ball = Play.Throw();

		Assert.IsNotNull(ball);
		Assert.AreEqual(balls - 1, Play.Game.GetBallsRemaining());
		Assert.AreEqual(0f, Aim(ball), 14f);
	}

	[TestCase(320f, 450f, 320f, 150f, TestName = "DownwardDragThrowsNothing")]
	[TestCase(320f, 150f, 325f, 170f, TestName = "TapThrowsNothing")]
	[TestCase(320f, 850f, 320f, 950f, TestName = "FlickFromTheTopOfTheScreenThrowsNothing")]
	[TestCase(40f, 150f, 330f, 200f, TestName = "FlickTooWideOfTheLaneThrowsNothing")]
	public void FlickThatThrowsNothingKeepsTheBall(float x0, float y0, float x1, float y1)
	{
		Play.StartPlainTurn();
		int balls = Play.Game.GetBallsRemaining();

		Assert.IsNull(Flick(x0, y0, x1, y1));
		Assert.AreEqual(balls, Play.Game.GetBallsRemaining());
	}

	[Test]
	public void NearCentreFlickGoesStraightAWideOneTurnsToAboutTenDegreesAStraightOneIsKept()
	{
		Play.StartPlainTurn();

		float centre = Aim(Flick(320f, 150f, 380f, 430f));
		float offCentre = Aim(Flick(430f, 150f, 410f, 430f));
		float wideRight = Aim(Flick(320f, 150f, 450f, 430f));
		float wideLeft = Aim(Flick(320f, 150f, 190f, 430f));

		Assert.AreEqual(0f, centre, 3f);
		Assert.That(offCentre, Is.InRange(1f, 6f));
		Assert.AreEqual(10f, wideRight, 4f);
		Assert.AreEqual(-10f, wideLeft, 4f);
	}

	[Test]
	public void BallSpeedFollowsTheFlicksSpeedWithinTheGamesLimits()
	{
		Play.StartPlainTurn();

		Ball slow = Flick(320f, 150f, 320f, 450f, 100);
		Assert.AreEqual(4.5f, slow.rigidbody.velocity.magnitude, 1e-3f);
		Aim(slow);
		Ball fast = Flick(320f, 150f, 320f, 900f, 1);
		Assert.AreEqual(13f, fast.rigidbody.velocity.magnitude, 1e-3f);
		Aim(fast);
		Ball middle = Flick(320f, 150f, 320f, 450f, 2);
		Assert.That(middle.rigidbody.velocity.magnitude, Is.InRange(5f, 12f));
	}
}
