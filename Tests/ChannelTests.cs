using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Cymetec.GDK;
using NUnit.Framework;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// The channels the fixed flags don't choose: TCPChannel, the editor's link to the simulator on
/// 127.0.0.1:3000/3001, and iOSChannel, whose sending is native to iOS and can't run here.
/// </summary>
public class ChannelTests
{
	/// <summary>
	/// The simulator connecting to the channel's receive port, while the channel (re)starts
	/// listening.
	/// </summary>
	private static TcpClient Simulator()
	{
		for (int i = 0; ; i++)
		{
			try
			{
				return new TcpClient("127.0.0.1", TCPChannel.RECEIVE_PORT);
			}
			catch (SocketException) when (i < 100)
			{
				Thread.Sleep(20);
			}
		}
	}

	private static void Write(TcpClient simulator, string text)
	{
		byte[] bytes = Encoding.ASCII.GetBytes(text);
		simulator.GetStream().Write(bytes, 0, bytes.Length);
	}

	/// <summary>
	/// Disabling the channel stops its listener; the simulator's last line then lets the thread
	/// reading it end.
	/// </summary>
	private static void Stop(GameObject link, TcpClient simulator)
	{
		Object.Destroy(link);
		Core.Frames(1);
		Write(simulator, "bye\n");
		simulator.Close();
	}

	[Test]
	public void SimulatorLinesArriveOneByOneAndGameMessagesGoToTheSendPort()
	{
		GameObject link = new GameObject("SimulatorLink");
		TCPChannel channel = link.AddComponent<TCPChannel>();
		List<string> received = new List<string>();
		channel.OnMessageReceived += received.Add;
		TcpClient simulator = Simulator();
		TcpListener core = new TcpListener(IPAddress.Loopback, TCPChannel.SEND_PORT);
		core.Start();
		string sent;
		try
		{
			Write(simulator, "{\"Message\":1005}\nDONE\n{\"Message\":1011}\n");
			Loopback.Until(() => received.Count == 2);
			channel.SendScriptString("{\"Message\":1}");
			using (TcpClient game = core.AcceptTcpClient())
			{
				sent = new StreamReader(game.GetStream()).ReadToEnd();
			}
		}
		finally
		{
			core.Stop();
			Stop(link, simulator);
		}

		Assert.AreEqual(new[] { "{\"Message\":1005}", "{\"Message\":1011}" }, received);
		Assert.AreEqual("{\"Message\":1}", sent);
	}

	[Test]
	public void ClosedSimulatorCanReconnectAndSendingWithoutItDropsTheMessage()
	{
		GameObject link = new GameObject("SimulatorLink");
		TCPChannel channel = link.AddComponent<TCPChannel>();
		List<string> received = new List<string>();
		channel.OnMessageReceived += received.Add;
		TcpClient first = Simulator();
		Write(first, "{\"Message\":1005}\n");
		Loopback.Until(() => received.Count == 1);
		first.Close();
		// The channel tears its listener down as soon as it reads the end of the connection.
		Thread.Sleep(50);
		TcpClient second = Simulator();
		bool connectedAfterSend;
		try
		{
			Write(second, "{\"Message\":1011}\n");
			Loopback.Until(() => received.Count == 2);
			channel.SendScriptString("{\"Message\":1}");
			connectedAfterSend = Introspection.SimulatorConnected;
		}
		finally
		{
			Stop(link, second);
		}

		Assert.AreEqual("{\"Message\":1011}", received[1]);
		Assert.IsFalse(connectedAfterSend);
	}

	[Test]
	public void IOSChannelPassesTheCoresStringsOnButTheDoneToken()
	{
		iOSChannel channel = new GameObject("iOSChannel").AddComponent<iOSChannel>();
		List<string> received = new List<string>();
		channel.OnMessageReceived += received.Add;

		channel.PassString("{\"Message\":1005}");
		channel.PassString("DONE");

		Assert.AreEqual(new[] { "{\"Message\":1005}" }, received);
		Object.Destroy(channel.gameObject);
	}
}
