// Stand-in for the Unity player, the core app, the device and the physics engine: starts the app
// ("GDK" with SBGameController, as the first scene holds it), runs frames, plays the core's side of
// one turn, taps and flicks as the player, and reports each thrown ball reaching a hole. Exits 0
// once EndTurn (6) has gone to the core, 1 if that takes more than MaxFrames frames.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Cymetec.GDK;
using Microsoft.Win32.SafeHandles;
using Newtonsoft.Json.Linq;
using UnityEngine;

public static class Program
{
	private const float FrameSecs = 1f / 30f;
	private const int MaxFrames = 30 * 60 * 10;
	private const string SentPrefix = "sendScriptString: ";

	[DllImport("libc")] private static extern int dup(int fd);
	[DllImport("libc")] private static extern int dup2(int oldFd, int newFd);

	// What goes to fd 1 (the game's messages printed by stubs/jni, and its logs) lands in a file
	// first, so the core can read the messages; every line is passed on to the real stdout.
	private static string _capturePath;
	private static long _captureRead;
	private static StreamWriter _out;
	private static readonly Queue<JObject> _sent = new Queue<JObject>();

	public static int Main()
	{
		_capturePath = Path.GetTempFileName();
		int stdout = dup(1);
		_out = new StreamWriter(new FileStream(new SafeFileHandle((IntPtr)stdout, false), FileAccess.Write)) { AutoFlush = true };
		using (FileStream file = File.OpenWrite(_capturePath))
		{
			dup2((int)file.SafeFileHandle.DangerousGetHandle(), 1);
		}
		try
		{
			return Play();
		}
		finally
		{
			Console.Out.Flush();
			Pump();
			dup2(stdout, 1);
			File.Delete(_capturePath);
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
		int flickFrame = -1, ballsThrown = 0, rollingFrames = 0;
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
				GameObject.Find("PlayButton").SendMessage("OnClick");
				continue;
			}

			// The physics: a ball on its way up the lane drops into a hole after half a second.
			Ball rolling = UnityEngine.Object.FindObjectsOfType(typeof(Ball)).Cast<Ball>().FirstOrDefault(b => b.IsRolling());
			if (rolling != null)
			{
				if (++rollingFrames >= 15)
				{
					rollingFrames = 0;
					Hole[] holes = UnityEngine.Object.FindObjectsOfType(typeof(Hole)).Cast<Hole>().Where(h => h.points > 0).OrderBy(h => h.name).ToArray();
					Hole hole = holes[ballsThrown % holes.Length];
					ballsThrown++;
					hole.SendMessage("OnTriggerEnter", rolling.collider);
					Say("ball " + ballsThrown + " into " + hole.name + ": score " + game.GetScore());
				}
				continue;
			}

			// The player flicks: press low on the screen, drag up over a few frames, let go.
			if (flickFrame < 0 && game.IsGameActive() && game.GetBallsRemaining() > 0)
			{
				flickFrame = 0;
			}
			if (flickFrame >= 0)
			{
				Host.mousePosition = new Vector3(Screen.width * 0.5f, Screen.height * (0.15f + 0.1f * flickFrame), 0f);
				Host.mouseButton = flickFrame < 4;
				flickFrame = flickFrame < 4 ? flickFrame + 1 : -1;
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
		Console.Out.Flush();
		Pump();
		_out.WriteLine(line);
	}

	/// <summary>
	/// Passes the captured lines on to stdout and keeps the game's messages for the core.
	/// </summary>
	private static void Pump()
	{
		using (FileStream file = new FileStream(_capturePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
		{
			file.Position = _captureRead;
			byte[] bytes = new byte[file.Length - _captureRead];
			int count = file.Read(bytes, 0, bytes.Length);
			int end = count > 0 ? Array.LastIndexOf(bytes, (byte)'\n', count - 1) + 1 : 0;
			if (end <= 0)
			{
				return;
			}
			_captureRead += end;
			foreach (string line in System.Text.Encoding.UTF8.GetString(bytes, 0, end).Split('\n', StringSplitOptions.RemoveEmptyEntries))
			{
				_out.WriteLine(line);
				if (line.StartsWith(SentPrefix))
				{
					_sent.Enqueue(JObject.Parse(line.Substring(SentPrefix.Length)));
				}
			}
		}
	}
}
