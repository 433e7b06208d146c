/*
 * Drives the harness through Host.pressedButton: a test names a label and runs one frame of OnGUI,
 * and the host clears the name when a button or toggle with that label is drawn. A section is
 * opened and closed by pressing the same label twice, so each test presses its way back out in
 * reverse order, and the TearDown sends the dismiss message. Core.Sent and Core.SentErrors are
 * drained before an action so that the codes and errors checked afterwards are its own.
 */
using System.IO;
using Cymetec.GDK;
using Newtonsoft.Json.Linq;
using NUnit.Framework;
using UnityEngine;

/// <summary>
/// The debug harness: shown by the core (1014), hidden again (1015), drawn in the GDK's OnGUI and
/// used by pressing its buttons. Each test closes what it opens, as the harness keeps its panels
/// open between frames.
/// </summary>
public class HarnessTests
{
	private const string ShowHarness = "{\"Message\":1014}";
	private const string DismissHarness = "{\"Message\":1015}";

	/// <summary>
	/// Presses the button or toggle with this label for one frame; true if one was drawn.
	/// </summary>
	private static bool Press(string label)
	{
		Host.pressedButton = label;
		Core.Frames(1);
		// A label that is still set means no button or toggle with that label was drawn.
		bool drawn = Host.pressedButton == null;
		Host.pressedButton = null;
		return drawn;
	}

	[TearDown]
	public void HideTheHarness()
	{
		Core.Send(DismissHarness);
	}

	[Test]
	public void HarnessShowsOnShowHarnessAndHidesOnDismiss()
	{
		Core.Send(DismissHarness);
		// With the harness dismissed, no Open Harness button is drawn.
		Assert.IsFalse(Press("Open Harness"));
		Core.Send(ShowHarness);
		Core.Sent();

		Assert.IsTrue(Press("Open Harness"));
		Press("UI Calls");
		Assert.IsTrue(Press("Show Chat"));
		Press("UI Calls");
		Press("Close Harness");
		Core.Send(DismissHarness);

		// Of all the presses, only Show Chat sends a message, code 11.
		CollectionAssert.AreEqual(new[] { 11 }, Core.SentCodes());
		Assert.IsFalse(Press("Open Harness"));
	}

	[Test]
	public void CommandLedgerRecordsMessagesOnlyWhileTheHarnessIsShown()
	{
		Core.Send(DismissHarness);
		Core.Gdk.ShowWorld();
		// Outgoing commands are not written to the ledger while the harness is dismissed.
		StringAssert.DoesNotContain("[OUT] CommandClientShowWorld", Logger.GetLedgerString());

		Core.Send(ShowHarness);
		Core.Gdk.ShowWorld();

		StringAssert.Contains("[OUT] CommandClientShowWorld", Logger.GetLedgerString());
	}

	[Test]
	public void CaptureWritesTheTurnToTheCacheAndClearAllDeletesIt()
	{
		// Capture 2 writes this file and Clear All deletes it.
		string capture = Path.Combine(Application.persistentDataPath, "state_capture_2.txt");
		Core.Send(ShowHarness);
		Press("Open Harness");
		Press("State & Messaging");
		Press("State Capture");

		Assert.IsTrue(Press("Capture 2"));
		JObject packet = JObject.Parse(File.ReadAllText(capture));
		Press("Clear All");
		Press("State Capture");
		Press("State & Messaging");
		Press("Close Harness");

		// The capture holds the current turn as a message with code 1001 and this game's id.
		Assert.AreEqual(1001, (int)packet["Message"]);
		Assert.AreEqual(Core.Gdk.Config.GameId, (string)packet["Config"]["GameId"]);
		Assert.IsFalse(File.Exists(capture));
	}

	[Test]
	public void GamesOwnHarnessSwitchIsSavedInTheCache()
	{
		bool oldThrowStyle = SBGameController.oldThrowStyle;
		Core.Send(ShowHarness);
		Press("Open Harness");
		Press("Custom");

		// The toggle flips oldThrowStyle and saves it at once; the second press restores both the
		// value and the cached copy.
		Assert.IsTrue(Press("Old Throw Style"));
		bool saved = Cache.Load<bool>("oldThrowStyle");
		Press("Old Throw Style");
		Press("Custom");
		Press("Close Harness");

		Assert.AreEqual(!oldThrowStyle, saved);
		Assert.AreEqual(oldThrowStyle, SBGameController.oldThrowStyle);
		Assert.AreEqual(oldThrowStyle, Cache.Load<bool>("oldThrowStyle"));
	}

	[Test]
	public void FramesPerSecondToggleDrawsTheMetersReadingUntilItIsCleared()
	{
		Core.Send(ShowHarness);
		Press("Open Harness");
		Assert.IsTrue(Press("Frames Per Second"));
		Press("Close Harness");
		// Twelve frames of 0.125 s make 8 frames per second, the only label drawn.
		Core.Frames(12, 0.125f);
		CollectionAssert.AreEqual(new[] { "8 FPS" }, Host.drawnLabels);

		Press("Open Harness");
		Press("Frames Per Second");
		Press("Close Harness");

		// Turning the toggle off again leaves no label drawn.
		Assert.IsEmpty(Host.drawnLabels);
	}

	[Test]
	public void SectionThatThrowsIsCaughtAndTheHarnessKeepsWorking()
	{
		Core.Send(ShowHarness);
		Press("Open Harness");
		Press("Misc");
		Core.Sent();
		Core.SentErrors();

		// The harness catches the exception, sends no error to the core and still answers the next
		// button.
		Assert.IsTrue(Press("Throw Exception"));
		Assert.IsTrue(Press("Prompt Upgrade"));
		Press("Misc");
		Press("Close Harness");

		// Only Prompt Upgrade sends a message, code 22.
		CollectionAssert.AreEqual(new[] { 22 }, Core.SentCodes());
		Assert.IsEmpty(Core.SentErrors());
	}
}
