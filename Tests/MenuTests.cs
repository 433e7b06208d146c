/*
 * Starts a turn with Play, then clicks pause panel buttons directly or sends serialized bridge
 * messages as the core. The tests check the game manager's pause and UI state, the sound emitters
 * and the input flag. They also check whether a flick still throws and which codes the game sends
 * back to the core.
 */
using System.Collections.Generic;
using Cymetec.GDK;
using Newtonsoft.Json.Linq;
using NUnit.Framework;
using UnityEngine;

/// <summary>
/// Pausing and leaving a turn: the pause panel's buttons, the device's back button (1009), the
/// core's settings (1024) and the game's reactions to the core's ads, store and chat.
/// </summary>
public class MenuTests
{
	private static Transform PausePanel
	{
		get { return GameObject.Find("PausePanel").transform; }
	}

	private static void Tap(string button)
	{
		// A button under the pause panel is preferred; otherwise it is found anywhere in the
		// scene. OnClick is sent straight to the object, skipping touch input, and one frame then
		// runs.
		Transform pauseChild = PausePanel.FindChild(button);
		(pauseChild != null ? pauseChild.gameObject : GameObject.Find(button)).SendMessage("OnClick");
		Play.Frame();
	}

	private static AudioSource Emitter(int channel)
	{
		return GameObject.Find("SoundEmitter_" + channel).GetComponent<AudioSource>();
	}

	private static string Message(BridgeMessage message, SBTurnConfig config)
	{
		// A null config becomes a default one, so commands that carry no settings still serialize.
		return Serialization.Serialize(message, config ?? new SBTurnConfig(), null, null);
	}

	[Test]
	public void PauseButtonPausesTheRoundAndResumeButtonGoesOn()
	{
		Play.StartTurn(CoreApp.NewTurn());

		Tap("PauseButton");

		Assert.IsTrue(Play.Game.IsRoundPaused());
		Assert.AreEqual(UI.PauseGame, Play.Game.GetLastUI());
		Assert.IsTrue(PausePanel.FindChild("ResumeButton").gameObject.activeInHierarchy);
		// Channel 4's emitter is muted while paused, and Play.Throw returning null shows a flick
		// throws nothing.
		Assert.IsTrue(Emitter(4).mute);
		Assert.IsNull(Play.Throw());

		Tap("ResumeButton");

		Assert.IsFalse(Play.Game.IsRoundPaused());
		Assert.IsNotNull(Play.Throw());
	}

	[Test]
	public void ForfeitInThePauseAsksTheCoreForTheResignDialog()
	{
		Play.StartTurn(CoreApp.NewTurn());
		Tap("PauseButton");

		Tap("ForfeitButton");

		List<JObject> sent = Core.Sent();
		Assert.IsTrue(sent.Exists(m => (string)m.SelectToken("Results.Analytics.MixPanel.Forfeit.Action") == "Forfeit"));
		// The analytics event comes before the last message sent, which is coded 18. Resuming
		// afterwards leaves the round unpaused.
		Assert.AreEqual(18, (int)sent[sent.Count - 1]["Message"]);
		Tap("ResumeButton");
	}

	[Test]
	public void MenuAndPopOverButtonsOnATabletAskTheCoreForItsMenu()
	{
		Play.StartTurn(CoreApp.NewTurn());
		SBTurnConfig tablet = new SBTurnConfig();
		tablet.UseSplitView = true;
		// A core-ready message with UseSplitView set stands for a tablet. Both the pause menu
		// button and the idle screen's pop-over button then send a message coded 32 first.
		Core.Send(Message(BridgeMessage.CommandUnityCoreReady, tablet));
		Tap("PauseButton");

		Tap("MenuButton");

		Assert.AreEqual(32, (int)Core.Sent()[0]["Message"]);
		Tap("ResumeButton");
		Core.Send(Message(BridgeMessage.CommandUnityShowIdleScreen, null));
		// Draining here makes index 0 of the next read the pop-over tap's own message.
		Core.Sent();
		Assert.IsTrue(Device.Tap("LoadingPanel/OverlayPanel/PopOverButton"));
		Assert.AreEqual(32, (int)Core.Sent()[0]["Message"]);
	}

	[Test]
	public void BackButtonClosesThePauseAndLeavesARoundInPlay()
	{
		Play.StartTurn(CoreApp.NewTurn());
		Tap("PauseButton");

		// The first back press only closes the pause. The second, with a round in play, sends a
		// message coded 9.
		Core.Send(Message(BridgeMessage.CommandUnityBackButtonPressed, null));
		Assert.IsFalse(Play.Game.IsRoundPaused());
		Assert.AreEqual(UI.None, Play.Game.GetLastUI());
		Core.Sent();

		Core.Send(Message(BridgeMessage.CommandUnityBackButtonPressed, null));
		Assert.AreEqual(9, (int)Core.Sent()[0]["Message"]);
	}

	[Test]
	public void SettingsFromTheCoreTurnSoundMusicAndTiltOffAndOn()
	{
		Play.StartTurn(CoreApp.NewTurn());
		SBTurnConfig settings = new SBTurnConfig();
		settings.SoundOn = false;
		settings.MusicOn = false;
		settings.SetTiltEnabled(false);

		Core.Send(Message(BridgeMessage.CommandUnityUpdateSettings, settings));

		Assert.IsFalse(GameManager.IsSoundEnabled());
		Assert.IsFalse(GameManager.IsMusicEnabled());
		Assert.IsFalse(GameManager.tiltEnabled);
		// With sound off, PlaySound returns -1 instead of a channel.
		Assert.AreEqual(-1, Play.Game.PlaySound(new AudioClip(), 1f));

		// A default SBTurnConfig turns sound and tilt back on, so those are its defaults.
		Core.Send(Message(BridgeMessage.CommandUnityUpdateSettings, new SBTurnConfig()));

		Assert.IsTrue(GameManager.IsSoundEnabled());
		Assert.IsTrue(GameManager.tiltEnabled);
	}

	[Test]
	public void AdsMuteTheGameAndTheStorePausesInput()
	{
		Play.StartTurn(CoreApp.NewTurn());
		// The returned channel picks the emitter that is checked against the ad's mute and unmute.
		int channel = Play.Game.PlaySound(new AudioClip(), 1f);

		Core.Send(Message(BridgeMessage.CommandUnityAdWillShow, null));
		Assert.IsTrue(Emitter(channel).mute);
		Core.Send(Message(BridgeMessage.CommandUnityAdWillDismiss, null));
		Assert.IsFalse(Emitter(channel).mute);

		Core.Send(Message(BridgeMessage.CommandUnityIAPWillShow, null));
		// While the store is shown, UI input is off and a flick throws no ball; its dismiss
		// restores both.
		Assert.IsFalse(UICamera.inputEnabled);
		Assert.IsNull(Play.Throw());
		Core.Send(Message(BridgeMessage.CommandUnityIAPWillDismiss, null));
		Assert.IsTrue(UICamera.inputEnabled);
		Assert.IsNotNull(Play.Throw());
	}
}
