/*
 * Sends log output to Unity's console, gated by a static bitmask of enabled channels, and keeps a
 * short ledger of bridge messages. Each channel-taking log method prints only when ChannelIsOpen
 * accepts its channel, and it prefixes the message with the channel name. The obsolete overloads
 * without a channel always print. The ledger is filled only when the harness is enabled and holds
 * the last ten entries, each cut to 36 characters.
 */
#pragma warning disable 1591

using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.ComponentModel;



namespace Cymetec.GDK
{

/// <summary>
/// Logger class used to enable channels which should be printed in the logs.
/// </summary>
public class Logger {

	/// <summary>
	/// Starts at NONE, so every channel-gated message is dropped until channels are added or
	/// EnabledChannels is set.
	/// </summary>
	private static Logger.Channel enabledChannels = Logger.Channel.NONE;

	/// <summary>
	/// A flag-style enum used to define the logging channels. This is necessary to prevent single channels from flooding the logs.
	/// </summary>
	[Flags]
	public enum Channel
	{
		[Description("no logging channel selected")]
		NONE = 0,
		[Description("general debug logging channels")]
		DEBUG = 1,
		[Description("serialization logging channel")]
		SERIALIZATION = 2,
		[Description("local play logging channel")]
		LOCAL_PLAY = 4,
		[Description("messaging logging channel")]
		MESSAGING = 8,
		[Description("cache logging channel")]
		CACHE = 16,
		[Description("game and/or callback logging channel")]
		GAME_CALLBACKS = 32,
		[Description("inventory, commodities or IAP logging channel")]
		INVENTORY_COMMODITIES_IAP = 64,
		[Description("state logging channel")]
		STATE = 128,
		[Description("achievements logging channel")]
		ACHIEVEMENTS = 256,
		[Description("analytics logging channel")]
		ANALYTICS = 512,
		[Description("stats logging channel")]
		STATS = 1024,
		[Description("asset loading logging channel")]
		ASSET_LOADING = 2048,
		[Description("performance logging channel")]
		PERFORMANCE = 4096,
	}
	
	/// <summary>
	/// 0x1fff is 8191, the sum of the thirteen flags from DEBUG (1) to PERFORMANCE (4096).
	/// </summary>
	public const Logger.Channel ALL = (Logger.Channel)0x1fff;
	
	public static Logger.Channel EnabledChannels { 
		get {
			return enabledChannels;
		}
		set {
			enabledChannels = value;
        }
    }
	
	public static bool ChannelIsOpen( Logger.Channel channel )
	{
		return enabledChannels.IsSet(channel);
	}
	
	public static void AddChannel( Logger.Channel channel )
	{
		FlagsExtensions.Set(ref enabledChannels, channel);
    }

	public static void RemoveChannel( Logger.Channel channel )
	{
		FlagsExtensions.Unset(ref enabledChannels, channel);
	}
	
	public static void AddLedgerEntryForMessage( BridgeMessage message )
	{
		if (!Configuration.EnableHarness) {
			return;
		}
		string s = message.ToString();

		switch (message) {
		case BridgeMessage.MSG_DEBUG_PAUSE_SWITCHER:
			AddLedgerEntry( "[---] " + s);
			break;
		default:
			// Message values of 1000 and above are tagged incoming and lower ones outgoing; for
			// example, value 1000 gets the prefix [IN].
			AddLedgerEntry(((int)message >= 1000 ? "[IN] " : "[OUT] ") + s);
			break;
		}
	}
	
	public static string GetLedgerString()
	{
		string result = string.Empty;
		foreach (string s in ledgerMessages) {
			result += s + "\n";
		}
		return result;
	}
	
	static List<string> ledgerMessages = new List<string>();
	static void AddLedgerEntry(string s)
	{
		// The oldest entry is dropped once ten are held. The 36-character cut includes the tag, so
		// an [OUT] entry keeps 30 characters of the message name.
		if (ledgerMessages.Count >= 10) {
			ledgerMessages.Remove(ledgerMessages[0]);
		}
		var message = s;
		if (s.Length > 36) {
			message = s.Substring(0, 36);
		}
		ledgerMessages.Add(message);
	}
    
    [Obsolete("Please define LogChannel")]
    public static void LogError( string message ) { UnityEngine.Debug.LogError( message ); }
    public static void LogError( string message, Logger.Channel channel )
	{
		if( ChannelIsOpen( channel ) ) {
			// A combined channel such as LOCAL_PLAY | STATE prints as its flag names joined by
			// commas.
			UnityEngine.Debug.LogError( string.Format( "({0}) {1}",channel, message ) );
		}

    }
    
    [Obsolete("Please define LogChannel")]
    public static void Log( string message ) { UnityEngine.Debug.Log( message ); }
    public static void Log( string message, Logger.Channel channel )
	{
		if( ChannelIsOpen( channel ) ) {
			UnityEngine.Debug.Log( string.Format( "({0}) {1}", channel, message ) );
		}
		
    }
    
    [Obsolete("Please define LogChannel")]
    public static void LogWarning( string message ) { UnityEngine.Debug.LogWarning( message ); }
    public static void LogWarning( string message, Logger.Channel channel )
 	{
		if( ChannelIsOpen( channel ) ) {
			UnityEngine.Debug.LogWarning( string.Format( "({0}) {1}", channel, message ) );
		}
		
    }
    
    public static void LogNotImplemented( string message ) {
		// Frame 0 of this trace is LogNotImplemented itself, so frame 2 is the caller of the
		// method that called it.
		StackTrace t = new StackTrace();
		LogWarning( string.Format( "Internal use only: Method {0} currently not implemented.\nStack: {1}\nMessage: {2}", t.GetFrame(2).GetMethod().Name, t.ToString(), message ), Logger.Channel.GAME_CALLBACKS );
	}

    public static void LogException( Exception e )
	{
		// All three parts go to DEBUG, so an exception shows only while that channel is open.
		LogError( e.StackTrace, Logger.Channel.DEBUG );
		LogError( e.Message, Logger.Channel.DEBUG );
		LogError( e.Source, Logger.Channel.DEBUG );
	}
}
}
