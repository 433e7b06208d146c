using UnityEngine;
using JsonFx.Json;
using System.IO;
using System;

namespace Cymetec.GDK
{
	/// <summary>
	/// This object is exported as serialized configuration.
	/// It should be written so that it can be serialized to
	/// JSON and plain fields.
	/// </summary>
	public class GDKConfig
	{
		public bool EnableHarness;
		public bool DebugJNI;
		public bool UnlimitedCoins;
		public bool UnlimitedStars;
		public int LoggingChannels;

		public GDKConfig()
		{
		}

		public GDKConfig(GDKConfig other)
		{
			this.EnableHarness = other.EnableHarness;
			this.DebugJNI = other.DebugJNI;
			this.UnlimitedCoins = other.UnlimitedCoins;
			this.UnlimitedStars = other.UnlimitedStars;
			this.LoggingChannels = other.LoggingChannels;
		}

		public static bool AreEqual(GDKConfig a, GDKConfig b)
		{
			if (a.EnableHarness != b.EnableHarness) { return false; }
			if (a.DebugJNI != b.DebugJNI) { return false; }
			if (a.UnlimitedCoins != b.UnlimitedCoins) { return false; }
			if (a.UnlimitedStars != b.UnlimitedStars) { return false; }
			if (a.LoggingChannels != b.LoggingChannels) { return false; }

			return true;
		}
	}

	/// <summary>
	/// Configuration object. The singleton is handed by the Introspection class.
	/// </summary>
	public class Configuration
	{
		// settings and defaults
		private const string ConfigurationResource = "gdk"; // gdk.txt is the expected file in the Resources folder

		// set defaults
		#if UNITY_IOS
		private static bool _enableHarness = false;
		#elif UNITY_ANDROID
		private static bool _enableHarness = false;
		#else
		private static bool _enableHarness = true;
		#endif
		private static bool _debugJNI = false;
		private static bool _unlimitedCoins = false;
		private static bool _unlimitedStars = false;
		private static int _loggingChannels = 0;

		// only used to check whether config read from file
		private static bool _set = false;

		// retrieve accessors
		public static bool EnableHarness { 
			get {
				if (!_set) { UnityEngine.Debug.LogError("Configuration: EnableHarness: value read before being set"); }
				return _enableHarness; 
			}
			set {
				_enableHarness = value;
			}
		}
		public static bool DebugJNI { 
			get {
				if (!_set) { UnityEngine.Debug.LogError("Configuration: DebugJNI: value read before being set"); }
				return _debugJNI; 
			}
			set {
				_debugJNI = value;
			}
		}
		public static bool UnlimitedCoins { 
			get {
				if (!_set) { UnityEngine.Debug.LogError("Configuration: UnlimitedCoins: value read before being set"); }
				return _unlimitedCoins; 
			} 
			set {
				_unlimitedCoins = value;
			}
			
		}
		public static bool UnlimitedStars { 
			get {
				if (!_set) { UnityEngine.Debug.LogError("Configuration: UnlimitedStars: value read before being set"); }
				return _unlimitedStars; 
			} 
			set {
				_unlimitedStars = value;
			}
		}
		public static int LoggingChannels {
			get {
				if (!_set) { UnityEngine.Debug.LogError("Configuration: LoggingChannels: value read before being set"); }
				return _loggingChannels;
			} 
			set {
				_loggingChannels = value;
			}
		}

		static Configuration()
		{
			ReadConfigFromResources();
		}

		private static void ReadConfigFromResources()
		{
			TextAsset asset = Resources.Load (Configuration.ConfigurationResource) as TextAsset;

			GDKConfig gdkConfig = new GDKConfig();

			if (asset != null) {
				try {
					gdkConfig = JsonReader.Deserialize<GDKConfig>(asset.text);
				}
				catch (Exception e) {
					Debug.LogError ("Introspection: could not deserialize gdk.txt. Ensure the JSON is valid:\n" + e.Message);
				}
			}
			else {
				Debug.LogError(
					string.Format("Introspection: could not find {0}.txt within Resources. Using default configuration settings.",ConfigurationResource));
			}
			
			// populate our configuration variables
			_set = true;
			SetValuesWithConfig(gdkConfig);
			LogConfig ();
		}

		public static void LogConfig()
		{
			Debug.Log ("********** GDK Config ***********");
			Debug.Log ("EnableHarness: " + Configuration.EnableHarness);
			Debug.Log ("UnlimitedCoins: " + Configuration.UnlimitedCoins);
			Debug.Log ("UnlimitedStars: " + Configuration.UnlimitedStars);
			Debug.Log ("DebugJNI: " + Configuration.DebugJNI);
			Debug.Log ("LoggingChannels: " + Configuration.LoggingChannels);
			Debug.Log ("**********************************");
		}

		public static GDKConfig GetConfigFromValues()
		{
			GDKConfig gdkConfig = new GDKConfig ();
			gdkConfig.DebugJNI = DebugJNI;
			gdkConfig.EnableHarness = EnableHarness;
			gdkConfig.UnlimitedCoins = UnlimitedCoins;
			gdkConfig.UnlimitedStars = UnlimitedStars;
			gdkConfig.LoggingChannels = LoggingChannels;

			return gdkConfig;
		}

		public static void SetValuesWithConfig(GDKConfig config)
		{
			EnableHarness = config.EnableHarness;
			DebugJNI = config.DebugJNI;
			UnlimitedCoins = config.UnlimitedCoins;
			UnlimitedStars = config.UnlimitedStars;
			LoggingChannels = config.LoggingChannels;
			Logger.EnabledChannels = (Logger.Channel)config.LoggingChannels;
		}

		public static void Persist()
		{
			string json = JsonWriter.Serialize (GetConfigFromValues ());

			string folderPath = "Assets/Resources/";
			if (!Directory.Exists (folderPath)) {
				Directory.CreateDirectory(folderPath);
			}

			string filePath = folderPath + "gdk.txt";

			if (File.Exists (filePath))
				File.Delete (filePath);

			Debug.Log (filePath);

			using (StreamWriter file = new StreamWriter(filePath)) {
				file.Write(json);
			}
		}
	}
}
