using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Cymetec.GDK;
using Newtonsoft.Json.Linq;
using NUnit.Framework;
using UnityEngine;

/// <summary>
/// The app as the tests run it: "GDK" with SBGameController is made once, as the first scene holds
/// it for the app's life. What the game sends to the core is read back from the lines stubs/jni
/// prints on stdout, which points at a file while the tests run.
/// </summary>
[SetUpFixture]
public class Core
{
	[DllImport("libc")] private static extern int dup(int fd);
	[DllImport("libc")] private static extern int dup2(int oldFd, int newFd);

	public static SBGameController Gdk;
	/// <summary>
	/// Every message the game has sent to the core, in order.
	/// </summary>
	public static readonly List<JObject> AllSent = new List<JObject>();
	private static string _sentPath;
	private static int _stdout;
	private static int _linesRead;

	[OneTimeSetUp]
	public void Boot()
	{
		_sentPath = Path.GetTempFileName();
		_stdout = dup(1);
		using (FileStream file = File.OpenWrite(_sentPath))
		{
			dup2((int)file.SafeFileHandle.DangerousGetHandle(), 1);
		}
		GameObject gdk = new GameObject("GDK");
		Gdk = gdk.AddComponent<SBGameController>();
	}

	[OneTimeTearDown]
	public void Shutdown()
	{
		dup2(_stdout, 1);
	}

	/// <summary>
	/// The messages the game sent to the core since the last call, as JSON objects.
	/// </summary>
	public static List<JObject> Sent()
	{
		List<JObject> messages = new List<JObject>();
		string[] lines = File.ReadAllLines(_sentPath);
		for (; _linesRead < lines.Length; _linesRead++)
		{
			const string prefix = "sendScriptString: ";
			if (lines[_linesRead].StartsWith(prefix))
			{
				messages.Add(JObject.Parse(lines[_linesRead].Substring(prefix.Length)));
			}
		}
		AllSent.AddRange(messages);
		return messages;
	}

	public static List<int> SentCodes()
	{
		return Sent().ConvertAll(message => (int)message["Message"]);
	}

	/// <summary>
	/// The core's message to the game, in pieces through AndroidChannel.PassString, then "DONE".
	/// </summary>
	public static void Send(string json)
	{
		AndroidChannel channel = Gdk.GetComponent<AndroidChannel>();
		for (int i = 0; i < json.Length; i += 16)
		{
			channel.PassString(json.Substring(i, System.Math.Min(16, json.Length - i)));
		}
		channel.PassString("DONE");
	}

	public static void Frames(int count, float deltaTime = 0.1f)
	{
		for (int i = 0; i < count; i++)
		{
			Host.Frame(deltaTime);
		}
	}
}
