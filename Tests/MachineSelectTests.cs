/*
 * Drives the machine select panel through whole turns. Each test has the core send messages whose
 * commodity and inventory sections are rewritten to offer one extra machine. The player is moved
 * with synthetic taps and mouse drags. The tests then read the panel's labels, overlays,
 * screenshots and static selection, and the messages the game sent to the core. Every wait of a
 * fixed length is Play.Until with a condition that is never true, which runs exactly that many
 * frames of 1/30 s.
 */
using Cymetec.GDK;
using Newtonsoft.Json.Linq;
using NUnit.Framework;
using UnityEngine;

/// <summary>
/// The machine select and My Arcade: browsing with swipes, what the preview shows of a locked
/// machine, playing only an unlocked one.
/// </summary>
public class MachineSelectTests
{
	/// <summary>
	/// Looked up by name on every read, so this throws once no active object named
	/// MachineSelectPanel exists.
	/// </summary>
	private static Transform Panel
	{
		get { return GameObject.Find("MachineSelectPanel").transform; }
	}

	private static MachineId Selected
	{
		// The first test shows the static selection becomes null after a machine is played;
		// reading this then throws a NullReferenceException.
		get { return UIMachineSelectPanel.selected.machineId; }
	}

	private static string Text(string label)
	{
		return Panel.FindChild(label).GetComponent<UILabel>().text;
	}

	/// <summary>
	/// The Locked and Unlocked overlays are labels too, and their alpha of 0 or 1 is how the tests
	/// tell which one is showing.
	/// </summary>
	private static float Alpha(string overlay)
	{
		return Panel.FindChild(overlay).GetComponent<UILabel>().alpha;
	}

	/// <summary>
	/// Whether a screenshot quad on show holds the named screenshot.
	/// </summary>
	private static bool ShowsScreenshot(string name)
	{
		// Only enabled renderers count, so a hidden quad that still holds the texture does not
		// pass.
		foreach (Renderer quad in GameObject.Find("MachineScreenshots").GetComponentsInChildren<Renderer>())
		{
			if (quad.enabled && quad.material.mainTexture.name == name)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// The core's message with the device owning `owned` of the Basketball machine, whose unlock
	/// costs 50 tickets or $2.99.
	/// </summary>
	private static string WithBasketball(string message, int owned)
	{
		// Both sections are overwritten, not merged. Any commodity or inventory line the core's
		// message carried is dropped, leaving exactly the two Basketball offers and one inventory
		// line of quantity owned.
		JObject json = JObject.Parse(message);
		json["Config"]["Commodity"] = JArray.FromObject(new[]
		{
			new Commodity { CommodityKey = "BasketballMachine", DenominationCommodityKey = "Stars", Price = 50, IAPSku = "basketball.stars", ContentUrl = "http://127.0.0.1/1/basketball", HasDownloadableContent = true },
			new Commodity { CommodityKey = "BasketballMachine", DenominationCommodityKey = "USD", Price = 2.99m, IAPSku = "basketball.usd", ContentUrl = "http://127.0.0.1/1/basketball", HasDownloadableContent = true },
		});
		json["Config"]["Inventory"] = JObject.FromObject(new { LineItems = new[] { new InventoryLineItem { CommodityKey = "BasketballMachine", Quantity = owned } } });
		return json.ToString();
	}

	/// <summary>
	/// The first turn of a new game: the core sends it, the player goes on from the versus screen
	/// to the machine select.
	/// </summary>
	private static void OpenMachineSelect()
	{
		// The ready message goes first, then turn 1 with no scores on either side and Basketball
		// not owned. Waiting for the versus screen also waits for the game manager to exist.
		Core.Send(CoreApp.CoreReady());
		Core.Send(WithBasketball(CoreApp.NewTurn(1, new int[0], new int[0]), 0));
		Play.Until(() => Play.Game != null && Play.Game.GetLastUI() == UI.ShowVersus);
		Device.Tap("SelectMachineButton");
		// A condition that is never true runs exactly 10 frames, giving the panel time to open
		// before the tests read it.
		Play.Until(() => false, 10);
	}

	/// <summary>
	/// The player's swipe across the upper half of the screen.
	/// </summary>
	private static void Swipe(SwipeDir dir)
	{
		// Five frames put x at 0.2, 0.35, 0.5, 0.65 and 0.8 of the width, and a left swipe mirrors
		// this to run from 0.8 down to 0.2. The button is held for the first four frames and
		// released on the fifth, which ends the drag.
		for (int step = 0; step <= 4; step++)
		{
			float x = 0.2f + 0.15f * step;
			Host.mousePosition = new Vector3(Screen.width * (dir == SwipeDir.Left ? 1f - x : x), Screen.height * 0.6f, 0f);
			Host.mouseButton = step < 4;
			Play.Frame();
		}
		// Ten more frames let the grid settle on the new machine before Selected is read.
		Play.Until(() => false, 10);
	}

	[Test]
	public void PlayerSwipesThroughTheMachinesAndPlaysTheUnlockedOne()
	{
		OpenMachineSelect();
		Assert.AreEqual(UI.SelectMachine, Play.Game.GetLastUI());
		Assert.AreEqual(MachineId.Classic, Selected);
		Assert.AreEqual(1f, Alpha("Unlocked"));

		// Swiping left moves from Classic to Basketball, which is locked because OpenMachineSelect
		// set its quantity to 0.
		Swipe(SwipeDir.Left);
		Assert.AreEqual(MachineId.Basketball, Selected);
		Assert.IsTrue(ShowsScreenshot("machine_basketball_shot0"));
		Assert.AreEqual(1f, Alpha("Locked"));
		Assert.AreEqual("50", Text("TicketCost"));
		Assert.AreEqual("$2.99", Text("IAPCost"));
		// Tapping play on a locked machine leaves the select screen in place.
		Device.Tap("MachineSelectPanel/PlayMachineButton");
		Play.Until(() => false, 10);
		Assert.AreEqual(UI.SelectMachine, Play.Game.GetLastUI());

		Swipe(SwipeDir.Right);
		Assert.AreEqual(MachineId.Classic, Selected);
		// Draining the sent list here makes the later search see only messages caused by playing
		// Classic.
		Core.Sent();
		Device.Tap("MachineSelectPanel/PlayMachineButton");
		Play.Until(() => Play.Game.IsGameActive());

		Assert.IsNull(UIMachineSelectPanel.selected);
		Assert.AreEqual((int)MachineId.Classic, Core.Gdk.Config.CurrentMachine);
		// Both swipes are counted, including the one that reached the locked machine, so the
		// analytics hold one left and one right.
		JToken selection = Core.Sent().Find(m => m.SelectToken("Results.Analytics.MixPanel.MachineSelection") != null)
			.SelectToken("Results.Analytics.MixPanel.MachineSelection");
		Assert.AreEqual(1, (int)selection["SwipesLeft"]);
		Assert.AreEqual(1, (int)selection["SwipesRight"]);
	}

	[Test]
	public void LockedMachinePlaysOnlyOnceTheCoreSaysItsCommodityIsOwned()
	{
		OpenMachineSelect();
		Swipe(SwipeDir.Left);

		// An inventory update owning one Basketball turns the selected machine from locked to
		// unlocked while the panel is open, and its ticket cost label becomes blank.
		Core.Send(WithBasketball(Serialization.Serialize(BridgeMessage.CommandUnityUpdateInventory, new SBTurnConfig(), null, null), 1));
		Play.Until(() => false, 10);

		Assert.AreEqual(0f, Alpha("Locked"));
		Assert.AreEqual(1f, Alpha("Unlocked"));
		Assert.AreEqual("", Text("TicketCost"));
		Core.Sent();
		Device.Tap("MachineSelectPanel/PlayMachineButton");
		// Playing this owned machine sends a message coded 33. Its ContentUrl is echoed back in
		// the finished-download reply.
		JObject download = Core.Sent().Find(m => (int)m["Message"] == 33);
		Assert.IsNotNull(download);
		Core.Send(CoreApp.FinishedDownloadingContent((string)download["Results"]["ContentUrl"], "BasketballMachine", ""));
	}

	[Test]
	public void MyArcadeOpensOnTheCheapestLockedMachineAndDoesNotPlay()
	{
		Play.StartTurn(CoreApp.NewTurn());
		// My Arcade is opened by a show-view message after a turn is already under way, again with
		// Basketball not owned.
		Core.Send(WithBasketball(Serialization.Serialize(BridgeMessage.CommandUnityShowView, new SBTurnConfig(), null, null), 0));
		Play.Until(() => Play.Game != null && Play.Game.GetLastUI() == UI.ArcadeView);
		Play.Until(() => false, 10);

		Assert.AreEqual(MachineId.Basketball, Selected);
		Assert.AreEqual("50", Text("TicketCost"));
		Swipe(SwipeDir.Right);
		Assert.AreEqual(MachineId.Classic, Selected);
		// In My Arcade the Unlocked overlay stays hidden even for Classic, and tapping play does
		// not leave the arcade view.
		Assert.AreEqual(0f, Alpha("Unlocked"));
		Device.Tap("MachineSelectPanel/PlayMachineButton");
		Play.Until(() => false, 10);
		Assert.AreEqual(UI.ArcadeView, Play.Game.GetLastUI());
	}

	[Test]
	public void MachineSelectOpensOnTheFirstMachineAtTheStartOfTheGrid()
	{
		OpenMachineSelect();
		// The grid reference is taken once here and read again after the second opening.
		Transform grid = Panel.FindChild("DraggableMachineGrid");
		Swipe(SwipeDir.Left);
		Play.Until(() => false, 30);
		// Thirty extra frames let the swipe's motion finish, so the grid has moved off its origin.
		Assert.AreNotEqual(Vector3.zero, grid.localPosition);

		OpenMachineSelect();
		Play.Until(() => false, 30);

		Assert.AreEqual(MachineId.Classic, Selected);
		// Reopening must put the grid back at x 0, within 1 unit, with Classic selected again.
		Assert.AreEqual(0f, grid.localPosition.x, 1f);
	}
}
