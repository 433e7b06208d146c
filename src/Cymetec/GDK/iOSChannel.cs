/*
 * Routes messages through the native iOS side: outgoing script and error strings go to two
 * functions linked into the app binary via "__Internal", and Unity's Update and OnApplicationPause
 * callbacks are re-raised as the channel's events. Incoming strings arrive through PassString and
 * reach OnMessageReceived unless Channels.Ignore contains them.
 */
using System.Runtime.InteropServices;
using UnityEngine;

namespace Cymetec.GDK
{
	public class iOSChannel : MonoBehaviour, IJSONChannel{

		[DllImport("__Internal")]
		static extern void _sendScriptString (string s);

		[DllImport("__Internal")]
		static extern void _sendErrorString (string s);

		public event SimpleCallback OnUpdate;
		public event BoolCallback OnOnApplicationPause;
		public event CompleteMessageCallback OnMessageReceived;

		void ChannelLog(string s)
		{
			Logger.Log ("iOSChannel: "+s, Logger.Channel.MESSAGING);
		}

		public void Awake () {
			DontDestroyOnLoad (this);
			ChannelLog ("Awake");
		}

		void Update ()
		{
			if (OnUpdate != null)
				OnUpdate ();
		}

		void OnApplicationPause (bool arg)
		{
			if (OnOnApplicationPause != null)
				OnOnApplicationPause (arg);
		}

		public void SendScriptString(string s)
		{
			ChannelLog ("sending: " + s);
			_sendScriptString (s);
		}

		public void SendErrorString(string s)
		{
			ChannelLog ("sending error: "+s);
			_sendErrorString (s);
		}

		public void PassString(string s)
		{
			ChannelLog ("receiving: "+s);
			if (OnMessageReceived != null && !Channels.Ignore.Contains(s))
				OnMessageReceived (s);
		}
	}
}
