using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using NUnit.Framework;
using UnityEngine;

/// <summary>
/// The app as the tests run it: "GDK" with SBGameController is made once, as the first scene holds
/// it for the app's life, and the game scene is registered as stubs/Player registers it. What the
/// game sends to the core is read back through stubs/Player's CoreLink.
/// </summary>
[SetUpFixture]
public class Core
{
	public static SBGameController Gdk;
	/// <summary>
	/// Every message the game has sent to the core, in order.
	/// </summary>
	public static readonly List<JObject> AllSent = new List<JObject>();
	private static readonly List<string> _lines = new List<string>();
	private static int _sentRead;
	private static int _errorsRead;

	[OneTimeSetUp]
	public void Boot()
	{
		CoreLink.Open();
		GameScene.Register();
		Gdk = new GameObject("GDK").AddComponent<SBGameController>();
	}

	[OneTimeTearDown]
	public void Shutdown()
	{
		CoreLink.Close();
	}

	/// <summary>
	/// The messages the game sent to the core since the last call, as JSON objects.
	/// </summary>
	public static List<JObject> Sent()
	{
		List<JObject> messages = Take(ref _sentRead, CoreLink.SentMessage);
		AllSent.AddRange(messages);
		return messages;
	}

	/// <summary>
	/// The error strings the game sent to the core since the last call.
	/// </summary>
	public static List<string> SentErrors()
	{
		const string prefix = "sendErrorString: ";
		return Take(ref _errorsRead, line => line.StartsWith(prefix) ? line.Substring(prefix.Length) : null);
	}

	/// <summary>
	/// What parse finds in the lines printed since read, which moves past them.
	/// </summary>
	private static List<T> Take<T>(ref int read, System.Func<string, T> parse) where T : class
	{
		_lines.AddRange(CoreLink.ReadLines());
		List<T> found = new List<T>();
		for (; read < _lines.Count; read++)
		{
			T item = parse(_lines[read]);
			if (item != null)
			{
				found.Add(item);
			}
		}
		return found;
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
		CoreApp.Send(json, 16);
	}

	public static void Frames(int count, float deltaTime = 0.1f)
	{
		for (int i = 0; i < count; i++)
		{
			Host.Frame(deltaTime);
		}
	}
}
