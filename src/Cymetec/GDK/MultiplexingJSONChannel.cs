/*
 * Fans outgoing messages out to every channel it holds and funnels their incoming events back
 * through its own events. AddChannel attaches a new channel component to the same GameObject,
 * stores it in a list shared by all instances, and subscribes to its events. Awake must run before
 * Count or AddChannel, because Awake creates that list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Cymetec.GDK
{
	public class MultiplexingJSONChannel : MonoBehaviour, IJSONChannel
	{
		public int Count { get { return CommunicationsInterfaces.Count; } }

		static List<IJSONChannel> CommunicationsInterfaces;

		/// <summary>
		///     Registers the channel by subscribing channel events to multiplexed events
		/// </summary>
		/// <param name="channel">The channel to register to the multiplexer</param>
		void RegisterChannel (IJSONChannel channel)
		{
			// Each handler reads the multiplexer's own event when the channel raises it, so
			// listeners subscribed after registration still receive forwarded messages. If nothing
			// is subscribed, the raise does nothing.
			channel.OnMessageReceived += (s) => {
				if (OnMessageReceived != null)
					OnMessageReceived (s);
			};
			channel.OnUpdate += () => {
				if (OnUpdate != null)
					OnUpdate ();
			};
			channel.OnOnApplicationPause += (bool status) => {
				if (OnOnApplicationPause != null)
					OnOnApplicationPause (status);
			};
		}

		public void SendErrorString (string s)
		{
			foreach (IJSONChannel interf in CommunicationsInterfaces) {
				// The try is per channel, so one channel throwing does not stop delivery to the
				// rest. The failure is logged with that channel's type name and the message.
				try {
					if (interf != null) {
						interf.SendErrorString (s);
					} else {
						Logger.LogError("MultiplexingJSONChannel.SendErrorString: channel is null!", Logger.Channel.DEBUG);
					}
				} catch (Exception e) {
					Logger.LogError (
						string.Format ("MultiplexingJSONChannel.SendErrorString: The channel of type {0} could not send the message.\nMessage: {1}\nException: {2}",
						               interf.GetType ().Name, s, e.Message), Logger.Channel.DEBUG);
				}
			}
		}

		public void SendScriptString (string s)
		{
			foreach (IJSONChannel interf in CommunicationsInterfaces) {
				try {
					if (interf != null){
						interf.SendScriptString (s);
					} else {
						Logger.LogError("MultiplexingJSONChannel.SendScriptString: channel is null!", Logger.Channel.DEBUG);
					}
				} catch (Exception e) {
					Logger.LogError (
						string.Format ("MultiplexingJSONChannel.SendScriptString: The channel of type {0} could not send the message.\nMessage: {1}\nException: {2}",
						               interf.GetType ().Name, s, e.Message), Logger.Channel.DEBUG);
				}
			}

		}

		public event SimpleCallback OnUpdate;
		public event BoolCallback OnOnApplicationPause;
		public event CompleteMessageCallback OnMessageReceived;

		public void Awake ()
		{
			// The list is static, so another instance's Awake keeps the channels already added
			// instead of replacing them.
			if (CommunicationsInterfaces == null)
				CommunicationsInterfaces = new List<IJSONChannel> ();
			DontDestroyOnLoad (this);
		}

		public ChannelType AddChannel<ChannelType>() where ChannelType : Component, IJSONChannel
		{
			ChannelType channel = gameObject.AddComponent<ChannelType>();
			CommunicationsInterfaces.Add(channel);
			RegisterChannel(channel);
			return channel;
		}


		public void PassString (string s)
		{
			// we will never actually receive anything
			return;
		}
	}
}
