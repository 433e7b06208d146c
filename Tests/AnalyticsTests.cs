/*
 * Drives the game controller's analytics calls and a frame that throws, then reads back what
 * reached the core through Core.Sent and Core.SentErrors. Each test first calls the reader once to
 * move past output left by earlier tests, so only its own messages are checked. Tracked asserts a
 * message's code and then unwraps the payload stored under Results.Analytics, the provider and the
 * event name.
 */
using System;
using System.Collections.Generic;
using Cymetec.GDK;
using Newtonsoft.Json.Linq;
using NUnit.Framework;
using UnityEngine;

/// <summary>
/// What the game reports to the core outside its turns: analytics events (TrackEvent, 13) and
/// forwarded errors (the error string).
/// </summary>
public class AnalyticsTests
{
	private const string LoadTimeEvent = "PERFORMANCE_UnityGameLoadTimeInSeconds";

	/// <summary>
	/// A subclass that only adds a field, used to show the manager sends nothing for it.
	/// </summary>
	private class NamelessEvent : AnalyticsEvent
	{
		public int Value = 1;
	}

	/// <summary>
	/// Throws on every Update, so one frame run by Core.Frames raises an uncaught exception.
	/// </summary>
	private class Thrower : MonoBehaviour
	{
		private void Update()
		{
			throw new InvalidOperationException("thrown in Update");
		}
	}

	private static JToken Tracked(JObject message, string provider, string eventName)
	{
		Assert.AreEqual(13, (int)message["Message"]);
		return message["Results"]["Analytics"][provider][eventName];
	}

	[Test]
	public void TutorialStepIsTrackedWithItsEventDictionary()
	{
		// Drains earlier output so that sent[0] is this call's message.
		Core.Sent();

		Core.Gdk.HandleTutorialStep(2, 5, "swipe");

		List<JObject> sent = Core.Sent();
		Assert.AreEqual(1, sent.Count);
		JToken step = Tracked(sent[0], "MixPanel", "TutorialStepComplete");
		Assert.AreEqual(2, (int)step["Step"]);
		Assert.AreEqual(5, (int)step["StepDuration"]);
		Assert.AreEqual("swipe", (string)step["Notes"]);
	}

	[Test]
	public void GameContextEventCarriesTheContextFieldsToo()
	{
		Core.Sent();

		Core.Gdk.HandleForfeitFlow(ForfeitAction.Cancel);

		JToken forfeit = Tracked(Core.Sent()[0], "MixPanel", "Forfeit");
		Assert.AreEqual("Cancel", (string)forfeit["Action"]);
		Assert.IsNotNull(forfeit["GameId"]);
		Assert.IsNotNull(forfeit["TicketsHeld"]);
	}

	[Test]
	public void LoadTimeIsTrackedOnceOnTheFirstGameLevel()
	{
		Core.Sent();

		Core.Gdk.OnLevelWasLoaded(0);
		Core.Gdk.OnLevelWasLoaded(1);
		Core.Gdk.OnLevelWasLoaded(1);
		// Level 0 loads first and level 1 twice. The search covers AllSent, which holds every
		// message of the whole run, so exactly one match means neither the repeat load nor any
		// earlier test sent another.
		Core.Sent();

		List<JObject> loadTimes = Core.AllSent.FindAll(m => m.SelectToken("Results.Analytics.Flurry." + LoadTimeEvent) != null);
		Assert.AreEqual(1, loadTimes.Count);
	}

	[Test]
	public void EventWithoutANameIsNotSent()
	{
		Core.Sent();

		AnalyticsManager<SBTurnResults>.SharedManager().SendMixpanelEvent(new NamelessEvent());

		Assert.IsEmpty(Core.Sent());
	}

	[Test]
	public void ExceptionInAFrameIsForwardedToTheCore()
	{
		Core.SentErrors();
		GameObject thrower = new GameObject("thrower");
		thrower.AddComponent<Thrower>();

		Core.Frames(1);
		UnityEngine.Object.DestroyImmediate(thrower);

		// The expected string is the exception's type name and its message, joined by a colon.
		CollectionAssert.AreEqual(new[] { "InvalidOperationException: thrown in Update" }, Core.SentErrors());
	}

	[Test]
	public void PlainErrorLogsAreNotForwarded()
	{
		Core.SentErrors();

		// Unlike the exception above, a logged error is expected to send nothing.
		Debug.LogError("a plain error");

		Assert.IsEmpty(Core.SentErrors());
	}
}
