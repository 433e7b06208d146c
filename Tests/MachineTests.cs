/*
 * Switches the active machine through MachineManager and through turn packets naming a machine,
 * with machine bundles supplied by registering prefabs with Host and writing a small file where
 * the core keeps downloads. Machines not on the device are requested from the core with message
 * 33, and the test replies with FinishedDownloadingContent pointing at that folder. Load progress
 * is observed through the status callback of SetActiveMachine. Tests that change the active
 * machine set Classic back afterwards, as the scene is shared.
 */
using System.Collections.Generic;
using System.IO;
using Cymetec.GDK;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NUnit.Framework;
using UnityEngine;

/// <summary>
/// Machine activation: a cached machine at once, another one from its content bucket, downloaded
/// by the core when it is not on the device, and the ways loading it can fail.
/// </summary>
public class MachineTests
{
	/// <summary>
	/// The machine's asset bundle as the core stores a download: a folder holding
	/// "&lt;Machine&gt;Machine.assetbundle", whose machine (with its default and bonus boards) the
	/// engine finds by the bundle's name. Returns the folder.
	/// </summary>
	private static string MachineContent(MachineId id)
	{
		string name = id + "Machine";
		Host.RegisterAssetBundle(name, new Dictionary<string, Object> { { name, MachinePrefab(id) } });

		string folder = Path.Combine(Application.persistentDataPath, "content", name);
		Directory.CreateDirectory(folder);
		// The file holds only the bundle name as text; the machine itself comes from the bundle
		// registered with Host.
		File.WriteAllText(Path.Combine(folder, name + ".assetbundle"), name);
		return folder;
	}

	/// <summary>
	/// The machine's prefab, with its default and bonus boards, as its asset bundle holds it.
	/// </summary>
	private static GameObject MachinePrefab(MachineId id)
	{
		GameObject machine = new GameObject(id + "Machine");
		// Kept inactive so the components added below do not wake on the template itself.
		machine.SetActive(false);
		machine.AddComponent<Machine>().machineId = id;
		foreach (bool isDefault in new[] { true, false })
		{
			GameObject board = new GameObject(isDefault ? "DefaultBoard" : "BonusBoard");
			board.transform.parent = machine.transform;
			board.AddComponent<BucketBoard>().isDefaultBoard = isDefault;
		}
		return Host.MakePrefab(machine);
	}

	private static Commodity MachineCommodity(MachineId id, string key, int version)
	{
		Commodity commodity = new Commodity();
		commodity.CommodityKey = key;
		commodity.HasDownloadableContent = true;
		// The <platform> part and the version both sit in the path; the first test expects android
		// in the sent URL.
		commodity.ContentUrl = "http://content.example/" + id + "Machine/<platform>/" + version + "/" + id + "Machine.assetbundle.zip";
		return commodity;
	}

	/// <summary>
	/// The core's turn 2 on the given machine, with the machine's commodity in the config.
	/// </summary>
	private static string TurnOn(MachineId id, Commodity commodity)
	{
		JObject packet = JObject.Parse(CoreApp.NewTurn());
		// The machine goes in as its enum value written as a string.
		packet["Config"]["PersistedGameState"]["CurrentMachine"] = ((int)id).ToString();
		packet["Config"]["Commodity"] = new JArray(JObject.FromObject(commodity));
		return packet.ToString(Formatting.None);
	}

	/// <summary>
	/// A turn's scoreboard on the Classic machine, where the player chooses what to play.
	/// </summary>
	private static void ShowScoreboard()
	{
		Core.Send(CoreApp.CoreReady());
		Core.Send(CoreApp.NewTurn());
		Play.Until(() => Play.Game != null && Play.Game.GetLastUI() == UI.GameSummary, 30);
		// Drains what the turn sent, so the test starts with no pending outgoing messages.
		Core.Sent();
	}

	[Test]
	public void UncachedMachineIsDownloadedByTheCoreThenLoadedFromItsBucketAndCached()
	{
		string folder = MachineContent(MachineId.Galaxy);
		Core.Send(CoreApp.CoreReady());
		string turn = TurnOn(MachineId.Galaxy, MachineCommodity(MachineId.Galaxy, "SpaceMachine", 1));
		Core.Sent();

		Core.Send(turn);
		List<JObject> sent = new List<JObject>();
		// Messages are gathered over frames, since the download request may come some frames after
		// the turn.
		Play.Until(() => { sent.AddRange(Core.Sent()); return sent.Exists(m => (int)m["Message"] == 33); }, 30);
		JObject download = sent.Find(m => (int)m["Message"] == 33);
		Core.Send(CoreApp.FinishedDownloadingContent((string)download["Results"]["ContentUrl"], "SpaceMachine", folder));
		Play.Until(() => GameManager.GetActiveMachine().GetMachineId() == MachineId.Galaxy, 30);

		Assert.AreEqual("http://content.example/GalaxyMachine/android/1/GalaxyMachine.assetbundle.zip", (string)download["Results"]["ContentUrl"]);
		Assert.AreEqual("SpaceMachine", (string)download["Results"]["ContentCommodityKey"]);
		Assert.AreEqual(MachineId.Galaxy, GameManager.GetActiveMachine().GetMachineId());
		Assert.AreEqual(UI.GameSummary, Play.Game.GetLastUI());

		// Checked with no frame passing: the cached machine is active at once, and no download is
		// asked for.
		Core.Send(turn);
		Assert.AreEqual(MachineId.Galaxy, GameManager.GetActiveMachine().GetMachineId());
		Assert.AreEqual(UI.GameSummary, Play.Game.GetLastUI());
		CollectionAssert.DoesNotContain(Core.SentCodes(), 33);
		GameManager.GetMachineManager().SetActiveMachine(MachineId.Classic, null);
	}

	[Test]
	public void MachineAlreadyOnTheDeviceLoadsFromDiskWithoutADownload()
	{
		ShowScoreboard();
		Commodity pinball = MachineCommodity(MachineId.Pinball, "PinballMachine", 1);
		pinball.ContentPath = MachineContent(MachineId.Pinball);
		Core.Gdk.Config.Commodity.Add(pinball);
		List<MachineLoadStatus> statuses = new List<MachineLoadStatus>();

		// False because the machine is not yet active on return; it becomes active once the load
		// from disk reports Ready.
		bool active = GameManager.GetMachineManager().SetActiveMachine(MachineId.Pinball, status => { statuses.Add(status); return true; });
		Play.Until(() => statuses.Contains(MachineLoadStatus.Ready), 10);

		Assert.IsFalse(active);
		CollectionAssert.AreEqual(new[] { MachineLoadStatus.LoadingFromDisk, MachineLoadStatus.Ready }, statuses);
		Assert.AreEqual(MachineId.Pinball, GameManager.GetActiveMachine().GetMachineId());
		CollectionAssert.DoesNotContain(Core.SentCodes(), 33);
		GameManager.GetMachineManager().SetActiveMachine(MachineId.Classic, null);
	}

	[Test]
	public void FullCacheUnloadsTheLeastRecentlyUsedMachineButNeverTheActiveOne()
	{
		ShowScoreboard();
		Machine classic = GameManager.GetActiveMachine();
		MachineManager manager = GameManager.GetMachineManager();
		foreach (MachineId id in new[] { MachineId.Farm, MachineId.Winter, MachineId.Carnival, MachineId.Casino })
		{
			// One frame before each addition, so the four machines are added in separate frames.
			Play.Frame();
			Assert.IsTrue(manager.AddCachedMachine(MachinePrefab(id), false));
		}
		Play.Frame();

		Assert.IsFalse(classic == null);
		Assert.AreSame(classic, GameManager.GetActiveMachine());
		// The cache stays at its limit by dropping Farm, the first of the four added, while
		// Classic, active and older still, is kept.
		Assert.AreEqual(manager.maxCachedMachines, manager.GetNumMachines());
		Assert.IsNull(manager.GetCachedMachine(MachineId.Farm, false));
	}

	[Test]
	public void MachineThatCannotBeLoadedReportsTheFailure()
	{
		ShowScoreboard();
		// Jungle's content is version 2 and Pirate's version 1; Western gets no commodity at all.
		Core.Gdk.Config.Commodity.Add(MachineCommodity(MachineId.Jungle, "JungleMachine", 2));
		Core.Gdk.Config.Commodity.Add(MachineCommodity(MachineId.Pirate, "PirateMachine", 1));
		Dictionary<MachineId, List<MachineLoadStatus>> statuses = new Dictionary<MachineId, List<MachineLoadStatus>>();
		Dictionary<MachineId, List<int>> sent = new Dictionary<MachineId, List<int>>();
		foreach (MachineId id in new[] { MachineId.Western, MachineId.Jungle, MachineId.Pirate })
		{
			List<MachineLoadStatus> reported = statuses[id] = new List<MachineLoadStatus>();
			GameManager.GetMachineManager().SetActiveMachine(id, status => { reported.Add(status); return true; });
			// Pirate's failure comes only with the core's reply after the loop, so for it this
			// wait runs to its limit.
			Play.Until(() => reported.Contains(MachineLoadStatus.Failure), 10);
			sent[id] = Core.SentCodes();
		}
		// Empty folder: the core reports the Pirate download as failed.
		Core.Send(CoreApp.FinishedDownloadingContent("http://content.example/PirateMachine/android/1/PirateMachine.assetbundle.zip", "PirateMachine", ""));

		CollectionAssert.Contains(sent[MachineId.Western], 22, "no content for the machine: the app must be upgraded");
		CollectionAssert.Contains(sent[MachineId.Jungle], 22, "content newer than the app");
		CollectionAssert.Contains(sent[MachineId.Pirate], 33, "the download, which the core then fails");
		foreach (List<MachineLoadStatus> reported in statuses.Values)
		{
			// Each of the three machines reported Downloading first, then Failure.
			CollectionAssert.AreEqual(new[] { MachineLoadStatus.Downloading, MachineLoadStatus.Failure }, reported);
		}
		Assert.AreEqual(MachineId.Classic, GameManager.GetActiveMachine().GetMachineId());
	}
}
