// Stand-in for the device and the physics engine: the player's touches through the input stand-in
// and on the UI's buttons, and a thrown ball reaching a hole, reported as the physics engine would
// with OnTriggerEnter.
using System;
using System.Linq;
using UnityEngine;

public static class Device
{
	/// <summary>
	/// The player's flick: press low on the screen, drag up over a few frames, let go.
	/// </summary>
	public static void Flick(Action frame)
	{
		for (int step = 0; step <= 4; step++)
		{
			Host.mousePosition = new Vector3(Screen.width * 0.5f, Screen.height * (0.15f + 0.1f * step), 0f);
			Host.mouseButton = step < 4;
			frame();
		}
	}

	/// <summary>
	/// The player taps Play on the scoreboard shown before a turn, once it has been up for half a
	/// second, as a player reads it first.
	/// </summary>
	public static void TapPlay(Action frame)
	{
		for (int i = 0; i < 15; i++)
		{
			frame();
		}
		Tap("PlayButton");
	}

	/// <summary>
	/// The player taps a button that the screen shows, found by its name or path; false when none
	/// is shown.
	/// </summary>
	public static bool Tap(string button)
	{
		GameObject go = GameObject.Find(button);
		if (go != null)
		{
			go.SendMessage("OnClick");
		}
		return go != null;
	}

	/// <summary>
	/// Whether the offer of three more balls is fully shown.
	/// </summary>
	public static bool ThreeMoreShown()
	{
		return GameObject.Find("BuyThreeMorePanel").GetComponent<UIPanelAlpha>().alpha == 1f;
	}

	/// <summary>
	/// The player turns down the offer of three more balls once it is fully shown; false while it
	/// isn't.
	/// </summary>
	public static bool DismissThreeMore()
	{
		return ThreeMoreShown() && Tap("BuyThreeMorePanel/DismissButton");
	}

	/// <summary>
	/// A thrown ball on its way up the lane, or null.
	/// </summary>
	public static Ball RollingBall()
	{
		return UnityEngine.Object.FindObjectsOfType(typeof(Ball)).Cast<Ball>().FirstOrDefault(b => b.IsRolling());
	}

	/// <summary>
	/// The active board's holes that score, by name.
	/// </summary>
	public static Hole[] ScoringHoles()
	{
		return UnityEngine.Object.FindObjectsOfType(typeof(Hole)).Cast<Hole>().Where(h => h.points > 0).OrderBy(h => h.name).ToArray();
	}

	public static void Reach(Ball ball, Hole hole)
	{
		hole.SendMessage("OnTriggerEnter", ball.collider);
	}
}
