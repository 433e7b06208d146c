using System.Collections.Generic;
using Cymetec.GDK;
using Newtonsoft.Json.Linq;
using NUnit.Framework;
using UnityEngine;

/// <summary>
/// The tutorial: the core starts it (1008), the player throws and presses power-ups as its pages
/// ask, each step is tracked (13) and the end is told to the core (EndTutorial, 12).
/// </summary>
public class TutorialTests
{
	private const string PowerUpButtons = "TutorialPanel/PowerUps/PowerUpButtons/";

	private static Transform Panel
	{
		get { return GameObject.Find("TutorialPanel").transform; }
	}

	/// <summary>
	/// The core's StartTutorial with a tutorial config; returns once the tutorial is shown.
	/// </summary>
	private static void StartTutorial(string gameId)
	{
		SBTurnConfig config = new SBTurnConfig();
		config.IsTutorial = true;
		config.GameId = gameId;
		// A board change still under way from an earlier game would end mid-tutorial.
		Play.Until(() => GameManager.GetActiveMachine() == null || !GameManager.GetActiveMachine().InhibitThrowing());
		Core.Send(CoreApp.CoreReady());
		Core.Sent();
		Core.Send(Serialization.Serialize(BridgeMessage.CommandUnityStartTutorial, config, null, null));
		Play.Until(() => Play.Game != null && Play.Game.GetLastUI() == UI.Tutorial);
	}

	private static bool Shows(TutorialState page)
	{
		return Panel.FindChild(page.ToString()).GetComponent<UILabel>().enabled;
	}

	/// <summary>
	/// The player throws once as the page asks, pressing the power-ups the power-up pages show.
	/// </summary>
	private static void PlayAStep()
	{
		if (Shows(TutorialState.UseStraightShot) || Shows(TutorialState.UsePowerUpCombos))
		{
			Device.Tap(PowerUpButtons + "StraightShot");
		}
		if (Shows(TutorialState.UsePowerUpCombos))
		{
			Device.Tap(PowerUpButtons + "LaneChargers");
		}
		Ball ball = Play.Throw();
		if (ball != null)
		{
			Device.Reach(ball, Device.ScoringHoles()[0]);
		}
		Play.Until(() => false, 90);
	}

	/// <summary>
	/// Plays the steps until the tutorial is over; returns what the game sent meanwhile.
	/// </summary>
	private static List<JObject> PlayToTheEnd()
	{
		for (int i = 0; i < 20 && Play.Game.GetLastUI() == UI.Tutorial; i++)
		{
			PlayAStep();
		}
		return Core.Sent();
	}

	/// <summary>
	/// The tutorial steps tracked in the messages, each as its number and name.
	/// </summary>
	private static List<string> Steps(List<JObject> sent)
	{
		List<string> steps = new List<string>();
		foreach (JObject message in sent)
		{
			JToken step = message.SelectToken("Results.Analytics.MixPanel.TutorialStepComplete");
			if (step != null)
			{
				steps.Add((int)step["Step"] + " " + (string)step["Notes"]);
			}
		}
		return steps;
	}

	[Test]
	public void CoreStartsTheTutorialTheStepsAreTrackedInOrderAndItEnds()
	{
		StartTutorial("tutorial-1");
		Assert.AreEqual("tutorial-1", Core.Gdk.Config.GameId);

		List<JObject> sent = PlayToTheEnd();
		CollectionAssert.AreEqual(new[] { "-1 Starting", "0 FlickAFew", "1 HitCups", "2 TiltYourDevice", "3 UseStraightShot",
			"4 UsePowerUpCombos", "5 SetupBonusBoard", "6 UnlockBonusBoards", "7 FinishTutorial" }, Steps(sent));
		Assert.AreEqual(12, (int)sent[sent.Count - 1]["Message"]);
		Assert.AreEqual(UI.Loading, Play.Game.GetLastUI());
	}

	[Test]
	public void SkipTappedOnceItShowsEndsTheTutorialWithTheStepMarkedSkipped()
	{
		StartTutorial("tutorial-3");
		for (int i = 0; i < 10 && !Shows(TutorialState.TiltYourDevice); i++)
		{
			PlayAStep();
		}
		Play.Until(() => false, 60);

		Device.Tap("TutorialPanel/SkipButton/Button");
		Play.Until(() => Play.Game.GetLastUI() != UI.Tutorial);

		List<JObject> sent = Core.Sent();
		CollectionAssert.AreEqual(new[] { "-1 Starting", "0 FlickAFew", "1 HitCups", "2 TiltYourDevice_Skipped" }, Steps(sent));
		Assert.AreEqual(12, (int)sent[sent.Count - 1]["Message"]);
	}

	[Test]
	public void WeakFirstFlickShowsTheSwipeReminderThenLetsThePlayerThrowAgain()
	{
		StartTutorial("tutorial-2");
		Play.Until(() => false, 45);
		Transform reminder = Panel.FindChild("SwipeReminder");

		// A slow drag up the screen over two seconds.
		for (int step = 0; step <= 60; step++)
		{
			Host.mousePosition = new Vector3(Screen.width * 0.5f, Screen.height * (0.15f + 0.004f * step), 0f);
			Host.mouseButton = step < 60;
			Play.Frame();
		}
		Assert.Less(Ball.lastThrowVelocityScale, 0.25f);
		Device.Reach(Device.RollingBall(), Device.ScoringHoles()[0]);
		Play.Until(() => false, 30);
		Assert.AreEqual(1f, reminder.GetComponent<TweenAlpha>().to);

		Ball ball = Play.Throw();
		Assert.IsNotNull(ball);
		Device.Reach(ball, Device.ScoringHoles()[0]);
		Play.Until(() => false, 80);
		Assert.AreEqual(0f, reminder.GetComponent<UILabel>().alpha);
		PlayToTheEnd();
	}
}
