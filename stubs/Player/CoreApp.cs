// Stand-in for the core app (the native host that embeds the game): the messages it sends to the
// game, as JSON in the bridge's packet form, and their delivery through the Android channel.
using Cymetec.GDK;
using UnityEngine;

public static class CoreApp
{
	/// <summary>
	/// Delivers json to the game as the host does: AndroidChannel.PassString in pieces, then "DONE".
	/// </summary>
	public static void Send(string json, int pieceLength = 64)
	{
		AndroidChannel channel = GameObject.Find("GDK").GetComponent<AndroidChannel>();
		for (int i = 0; i < json.Length; i += pieceLength)
		{
			channel.PassString(json.Substring(i, System.Math.Min(pieceLength, json.Length - i)));
		}
		channel.PassString("DONE");
	}

	/// <summary>
	/// CoreReady (1005): the core is there to be talked to.
	/// </summary>
	public static string CoreReady()
	{
		return Serialization.Serialize(BridgeMessage.CommandUnityCoreReady, new SBTurnConfig(), null, null);
	}

	/// <summary>
	/// NewTurn (1000) of an online game between two players on the Classic machine, where it is the
	/// device's turn: the opponent (player 0) opened the game, the device (player 1) plays the
	/// even turns. Each player's earlier round scores are given; the inventory is empty.
	/// </summary>
	public static string NewTurn(int turnIndex, int[] opponentScores, int[] deviceScores)
	{
		SBTurnConfig config = new SBTurnConfig();
		config.GameId = "1001";
		config.CurrentTurnIndex = turnIndex;
		config.CurrentMachine = (int)MachineId.Classic;
		config.DeviceGameStatus = (int)CymetecDeviceGameStatus.DeviceGameStatusPlaying;
		config.Players.Add(NewPlayer(2002, "Opponent", false, opponentScores));
		config.Players.Add(NewPlayer(1001, "Device", true, deviceScores));
		return Serialization.Serialize(BridgeMessage.CommandUnityNewTurn, config, null, null);
	}

	/// <summary>
	/// The second turn of the game: the opponent has scored 1200 in the first.
	/// </summary>
	public static string NewTurn()
	{
		return NewTurn(2, new[] { 1200 }, new int[0]);
	}

	/// <summary>
	/// FinishedDownloadingContent (1028), the answer to DownloadContent (33) for contentUrl; an
	/// empty contentPath says the download failed.
	/// </summary>
	public static string FinishedDownloadingContent(string contentUrl, string commodityKey, string contentPath)
	{
		SBTurnConfig config = new SBTurnConfig();
		config.ContentUrl = contentUrl;
		config.ContentCommodityKey = commodityKey;
		config.ContentPath = contentPath;
		return Serialization.Serialize(BridgeMessage.CommandUnityFinishedDownloadingContent, config, null, null);
	}

	private static SBPlayer NewPlayer(long id, string name, bool isDevice, int[] scores)
	{
		SBPlayer player = new SBPlayer();
		player.PlayerId = id;
		player.PlayerName = name;
		player.IsDevice = isDevice;
		player.IsPlayersTurn = isDevice;
		player.PlayerScores.AddRange(scores);
		return player;
	}
}
