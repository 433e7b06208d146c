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
		GameObject gdk = new GameObject("GDK");
		Gdk = gdk.AddComponent<SBGameController>();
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
		_lines.AddRange(CoreLink.ReadLines());
		List<JObject> messages = new List<JObject>();
		for (; _sentRead < _lines.Count; _sentRead++)
		{
			JObject message = CoreLink.SentMessage(_lines[_sentRead]);
			if (message != null)
			{
				messages.Add(message);
			}
		}
		AllSent.AddRange(messages);
		return messages;
	}

	/// <summary>
	/// The error strings the game sent to the core since the last call.
	/// </summary>
	public static List<string> SentErrors()
	{
		_lines.AddRange(CoreLink.ReadLines());
		List<string> errors = new List<string>();
		for (; _errorsRead < _lines.Count; _errorsRead++)
		{
			const string prefix = "sendErrorString: ";
			if (_lines[_errorsRead].StartsWith(prefix))
			{
				errors.Add(_lines[_errorsRead].Substring(prefix.Length));
			}
		}
		return errors;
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
