using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// The player's side of a turn in the play tests, on the game scene stubs/Player builds, with the
/// device and physics of stubs/Player's Device.
/// </summary>
public static class Play
{
	public static GameManager Game { get { return GameManager.Instance; } }

	public static void Frame()
	{
		Host.Frame(1f / 30f);
	}

	/// <summary>
	/// Runs frames until the condition holds; false if it didn't within maxFrames.
	/// </summary>
	public static bool Until(Func<bool> condition, int maxFrames = 900)
	{
		for (int i = 0; i < maxFrames && !condition(); i++)
		{
			Frame();
		}
		return condition();
	}

	/// <summary>
	/// The core sends the turn and the player taps Play on the scoreboard shown before it; returns
	/// once the player can flick.
	/// </summary>
	public static void StartTurn(string newTurn)
	{
		TapPlay(newTurn);
		Until(() => Game.IsGameActive() && Device.RollingBall() == null);
		Core.Sent();
	}

	/// <summary>
	/// The core sends the turn and the player taps Play on the scoreboard shown before it.
	/// </summary>
	public static void TapPlay(string newTurn)
	{
		Core.Send(CoreApp.CoreReady());
		Core.Send(newTurn);
		Until(() => Game != null && Game.GetLastUI() == UI.GameSummary);
		Device.TapPlay(Frame);
	}

	/// <summary>
	/// StartTurn (of CoreApp's second turn unless another is given), then the board's bonus cups
	/// and lanes are cleared and none is placed at random, so a throw scores only what the test
	/// puts on the board.
	/// </summary>
	public static void StartPlainTurn(string newTurn = null)
	{
		StartTurn(newTurn ?? CoreApp.NewTurn());
		Game.SetBonusItems(BonusItems.None);
		Game.ClearTheBonuses();
	}

	/// <summary>
	/// A flick; the ball it threw, or null.
	/// </summary>
	public static Ball Throw()
	{
		Device.Flick(Frame);
		Until(() => Device.RollingBall() != null, 10);
		return Device.RollingBall();
	}

	/// <summary>
	/// A flick whose ball drops into the hole.
	/// </summary>
	public static void ThrowInto(Hole hole)
	{
		Device.Reach(Throw(), hole);
		Frame();
	}

	/// <summary>
	/// Flicks each ball left, and the ones the throws earn, into the named hole until none is left.
	/// </summary>
	public static void ThrowAllInto(string hole)
	{
		while (Game.GetBallsRemaining() > 0)
		{
			ThrowInto(Hole(hole));
		}
	}

	/// <summary>
	/// Flicks every ball and drops it into the first scoring hole, turning down the offer of three
	/// more, until the round is over (over reads the messages sent to the core meanwhile); those
	/// messages.
	/// </summary>
	public static List<JObject> PlayOutRound(Func<List<JObject>, bool> over)
	{
		List<JObject> sent = new List<JObject>();
		for (int frame = 0; frame < 3000 && !over(sent); frame++)
		{
			Ball rolling = Device.RollingBall();
			if (rolling != null)
			{
				Device.Reach(rolling, Device.ScoringHoles()[0]);
			}
			else if (!Device.DismissThreeMore() && Game.IsGameActive() && Game.GetBallsRemaining() > 0)
			{
				Device.Flick(Frame);
			}
			Frame();
			sent.AddRange(Core.Sent());
		}
		return sent;
	}

	/// <summary>
	/// The second turn of a game where the opponent has scored only 10: the device is ahead once it
	/// scores, so the offer of three more balls is always made when its balls are spent.
	/// </summary>
	public static string AheadTurn()
	{
		return CoreApp.NewTurn(2, new[] { 10 }, new int[0]);
	}

	/// <summary>
	/// A copy of one of the scene's objects, woken on a screen of this size as the scene's own would
	/// be on such a device.
	/// </summary>
	public static GameObject WokenOn(int width, int height, string sceneObject)
	{
		int regularWidth = Host.screenWidth, regularHeight = Host.screenHeight;
		Host.screenWidth = width;
		Host.screenHeight = height;
		GameObject copy = (GameObject)UnityEngine.Object.Instantiate(GameObject.Find(sceneObject));
		Host.screenWidth = regularWidth;
		Host.screenHeight = regularHeight;
		return copy;
	}

	public static Hole Hole(string name)
	{
		return Array.Find(Device.ScoringHoles(), hole => hole.name == name);
	}
}
