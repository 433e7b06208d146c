// Stand-in for the Unity player, the core app, the device and the physics engine: starts the app
// ("GDK" with SBGameController, as the first scene holds it), runs frames, plays the core's side of
// one turn, taps and flicks as the player, and reports each thrown ball reaching a hole. Exits 0
// once EndTurn (6) has gone to the core, 1 if that takes more than MaxFrames frames.
using System;
using System.Collections.Generic;
using Cymetec.GDK;
using Newtonsoft.Json.Linq;
using UnityEngine;

public static class Program
{
	private const float FrameSecs = 1f / 30f;
	private const int MaxFrames = 30 * 60 * 10;

	private static readonly Queue<JObject> _sent = new Queue<JObject>();

	public static int Main()
	{
		CoreLink.Open();
		try
		{
			return Play();
		}
		finally
		{
			Pump();
			CoreLink.Close();
		}
	}

	private static int Play()
	{
		GameScene.Register();
		new GameObject("GDK").AddComponent<SBGameController>();
		Frame();
		SendToGame(CoreApp.CoreReady());
		SendToGame(CoreApp.NewTurn());

		bool tappedPlay = false;
		int ballsThrown = 0, rollingFrames = 0;
		for (int frame = 0; frame < MaxFrames; frame++)
		{
			Frame();
			while (_sent.Count > 0)
			{
				JObject message = _sent.Dequeue();
				int code = (int)message["Message"];
				if (code == (int)BridgeMessage.CommandClientDownloadContent)
				{
					// This core has no content to fetch: it answers that the download failed.
					JToken results = message["Results"];
					SendToGame(CoreApp.FinishedDownloadingContent((string)results["ContentUrl"], (string)results["ContentCommodityKey"], ""));
				}
				else if (code == (int)BridgeMessage.CommandClientEndTurn)
				{
					Say("core: EndTurn after " + ballsThrown + " balls, scores " + message["Results"]["Scores"].ToString(Newtonsoft.Json.Formatting.None));
					return 0;
				}
			}

			GameManager game = GameManager.Instance;
			if (game == null)
			{
				continue;
			}

			// The player taps Play on the scoreboard shown before the turn.
			if (!tappedPlay && game.GetLastUI() == UI.GameSummary)
			{
				tappedPlay = true;
				Say("device: tap Play");
				Device.TapPlay(Frame);
				continue;
			}

			// The player turns down the offer of three more balls once it is shown.
			if (Device.DismissThreeMore())
			{
				Say("device: tap Dismiss on the three-more prompt");
				continue;
			}

			// The physics: a ball on its way up the lane drops into a hole after half a second.
			Ball rolling = Device.RollingBall();
			if (rolling != null)
			{
				if (++rollingFrames >= 15)
				{
					rollingFrames = 0;
					Hole[] holes = Device.ScoringHoles();
					Hole hole = holes[ballsThrown % holes.Length];
					ballsThrown++;
					Device.Reach(rolling, hole);
					Say("ball " + ballsThrown + " into " + hole.name + ": score " + game.GetScore());
				}
				continue;
			}

			if (game.IsGameActive() && game.GetBallsRemaining() > 0)
			{
				Device.Flick(Frame);
			}
		}
		Say("the turn did not end within " + MaxFrames + " frames");
		return 1;
	}

	private static void Frame()
	{
		Host.Frame(FrameSecs);
		Pump();
	}

	private static void SendToGame(string json)
	{
		Say("core -> game: " + json);
		CoreApp.Send(json);
		Pump();
	}

	private static void Say(string line)
	{
		Pump();
		CoreLink.Stdout.WriteLine(line);
	}

	/// <summary>
	/// Passes the captured lines on to stdout and keeps the game's messages for the core.
	/// </summary>
	private static void Pump()
	{
		foreach (string line in CoreLink.ReadLines())
		{
			CoreLink.Stdout.WriteLine(line);
			JObject message = CoreLink.SentMessage(line);
			if (message != null)
			{
				_sent.Enqueue(message);
			}
		}
	}
}
