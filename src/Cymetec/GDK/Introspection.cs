using UnityEngine;
using System;
using System.Reflection;
using System.Collections.Generic;
using Cymetec.GDK;

namespace Cymetec.GDK
{
	/// Provides access to custom classes that the game developer creates
	/// (since GDK has no knowledge of these).
	/// Uses an attribute-based approach to discovery of custom classes, like so:
	/// [MyTurnConfig()]
	/// public class AgarConfig : TurnConfig { }
	public class Introspection {
		public static Type CustomTurnConfigType;
		public static Type CustomTurnStateType;
		public static Type CustomTurnResultsType;
		public static Type CustomPlayerType;
		public static GameController GameController;
		public static Dictionary< string, FieldInfo > PlayerCopyFields;
		public static Dictionary< string, FieldInfo > ConfigCopyFields;

		/// <summary>
		/// Runs once, on first use of any Introspection member, and scans every assembly loaded in
		/// the domain at that moment.
		/// </summary>
		static Introspection()
		{
			Assembly[] assems = AppDomain.CurrentDomain.GetAssemblies();
			var allTypes = new List< Type >();
			for( int i = 0; i < assems.Length; ++i ) {
				try {
					// If GetTypes throws, none of that assembly's types are added, including those
					// that did load.
					allTypes.AddRange(assems[i].GetTypes());
				}
				catch(Exception e) {
					// cs verifier will stop assemblies from loading classes they can't resolve.
					// The solution is to design for this case using factories/reflection, so here we just want to swallow this
					Console.Error.WriteLine(e.Message);
				}
			}
			// Must run before the two field scans, which call GetFields on CustomPlayerType and
			// CustomTurnConfigType as set here.
			TryToFindYourCustomClasses(allTypes);
			TryToFindPersistentPlayerStateFields(CustomPlayerType);
			TryToFindPersistentConfigFields(CustomTurnConfigType);
		} // ctor

		/// <summary>
		/// Each type is tested for one role only, in the order config, state, results, player. Only
		/// the config match needs no base class. When several types match a role, the last one
		/// scanned wins.
		/// </summary>
		private static void TryToFindYourCustomClasses(List<Type> types)
		{
			Type testConfigAtt;
			Type testStateAtt;
			Type testResultsAtt;
			Type testPlayerAtt;
			// Only the test build sets Testing, which picks the MyTest* attributes over the My* ones.
			if( Testing == true ) {
				testConfigAtt = typeof( MyTestTurnConfig );
				testStateAtt = typeof( MyTestTurnState );
				testResultsAtt = typeof( MyTestTurnResults );
				testPlayerAtt = typeof( MyTestPlayer );
			}
			else {
				testConfigAtt = typeof( MyTurnConfig );
				testStateAtt = typeof( MyTurnState );
				testResultsAtt = typeof( MyTurnResults );
				testPlayerAtt = typeof( MyPlayer );
			}

			for( int i = 0; i < types.Count; ++i) {
				// Inherit is true, so a subclass of a marked class also matches and can replace
				// its base as the chosen type.
				var attrsConfig = types[i].GetCustomAttributes(testConfigAtt, true);
				if( attrsConfig.Length > 0 ) {
					CustomTurnConfigType = types[i];
				}
				else {
					var attrsState = types[i].GetCustomAttributes(testStateAtt, true);
					if( attrsState.Length > 0 && types[i].IsSubclassOf( typeof( TurnState ) )) {
						CustomTurnStateType = types[i];
					}
					else {
						var attrsResults = types[i].GetCustomAttributes(testResultsAtt, true);
						if( attrsResults.Length > 0 && types[i].IsSubclassOf( typeof( TurnResults ) )) {
							CustomTurnResultsType = types[i];
						}
						else {
							var attrsPlayer = types[i].GetCustomAttributes(testPlayerAtt, true);
							if( attrsPlayer.Length > 0 && types[i].IsSubclassOf( typeof( Player ) )) {
								CustomPlayerType = types[i];
							}
						}
					}
				}
			} // for( int i = 0; i < types.Count; i++)

			// A missing type is only logged, on many channels at once, and its field stays null.
			if( CustomTurnConfigType == null ) {
				Logger.LogError("Introspection.TryToFindYourCustomClasses: Did you forget to label your custom TurnConfig with the [MyTurnConfig]?",
					Logger.Channel.DEBUG | Logger.Channel.SERIALIZATION | Logger.Channel.LOCAL_PLAY | Logger.Channel.MESSAGING | Logger.Channel.CACHE | Logger.Channel.GAME_CALLBACKS | Logger.Channel.INVENTORY_COMMODITIES_IAP | Logger.Channel.STATE | Logger.Channel.ACHIEVEMENTS | Logger.Channel.ANALYTICS | Logger.Channel.STATS | Logger.Channel.ASSET_LOADING | Logger.Channel.PERFORMANCE);
			}
			if( CustomTurnStateType == null ) {
				Logger.LogError("Introspection.TryToFindYourCustomClasses: Did you forget to label your custom TurnState with the [MyTurnState]?",
					Logger.Channel.DEBUG | Logger.Channel.SERIALIZATION | Logger.Channel.LOCAL_PLAY | Logger.Channel.MESSAGING | Logger.Channel.CACHE | Logger.Channel.GAME_CALLBACKS | Logger.Channel.INVENTORY_COMMODITIES_IAP | Logger.Channel.STATE | Logger.Channel.ACHIEVEMENTS | Logger.Channel.ANALYTICS | Logger.Channel.STATS | Logger.Channel.ASSET_LOADING | Logger.Channel.PERFORMANCE);
			}
			if( CustomTurnResultsType == null ) {
				Logger.LogError("Introspection.TryToFindYourCustomClasses: Did you forget to label your custom TurnResults with the [MyTurnResults]?",
					Logger.Channel.DEBUG | Logger.Channel.SERIALIZATION | Logger.Channel.LOCAL_PLAY | Logger.Channel.MESSAGING | Logger.Channel.CACHE | Logger.Channel.GAME_CALLBACKS | Logger.Channel.INVENTORY_COMMODITIES_IAP | Logger.Channel.STATE | Logger.Channel.ACHIEVEMENTS | Logger.Channel.ANALYTICS | Logger.Channel.STATS | Logger.Channel.ASSET_LOADING | Logger.Channel.PERFORMANCE);
			}
			if( CustomPlayerType == null ) {
				Logger.LogError("Introspection.TryToFindYourCustomClasses: Did you forget to label your custom Player with the [MyPlayer]?",
					Logger.Channel.DEBUG | Logger.Channel.SERIALIZATION | Logger.Channel.LOCAL_PLAY | Logger.Channel.MESSAGING | Logger.Channel.CACHE | Logger.Channel.GAME_CALLBACKS | Logger.Channel.INVENTORY_COMMODITIES_IAP | Logger.Channel.STATE | Logger.Channel.ACHIEVEMENTS | Logger.Channel.ANALYTICS | Logger.Channel.STATS | Logger.Channel.ASSET_LOADING | Logger.Channel.PERFORMANCE);
			}
		} // TryToFindYourCustomClasses()

		/// <summary>
		/// Keeps only the public instance fields that carry [Copy], keyed by field name. If two
		/// returned fields share a name, the later one replaces the earlier.
		/// </summary>
		private static void TryToFindPersistentPlayerStateFields(Type customPlayerType)
		{
			PlayerCopyFields = new Dictionary< string, FieldInfo >();
			if( customPlayerType == null ) {
				return;
			}
			var fields = customPlayerType.GetFields();	
			for( int i = 0; i < fields.Length; ++i )
			{
				var copyAttrs = fields[i].GetCustomAttributes(typeof(Copy), true);
				if( copyAttrs.Length > 0 ) {
					PlayerCopyFields[fields[i].Name] = fields[i];
				}
			}
		} // TryToFindPersistentPlayerStateFields()

		/// <summary>
		/// Same rules as the player scan: public instance [Copy] fields keyed by name.
		/// </summary>
		private static void TryToFindPersistentConfigFields(Type customConfigType)
		{
			ConfigCopyFields = new Dictionary< string, FieldInfo >();
			if( customConfigType == null ) {
				return;
			}
			var fields = customConfigType.GetFields();	
			for( int i = 0; i < fields.Length; ++i )
			{
				var copyAttrs = fields[i].GetCustomAttributes(typeof(Copy), true);
				if( copyAttrs.Length > 0 ) {
					ConfigCopyFields[fields[i].Name] = fields[i];
				}
			}
		} // TryToFindPersistentConfigFields()

		/// <summary>
		/// These are fixed values: an Android, non-editor, non-local build that connects over TCP.
		/// </summary>
		public static bool iPhone { get { return false; } }
		public static bool Android { get { return true; } }
		public static bool Editor { get { return false; } }
		public static bool Local { get { return false; } } // Don't do any direct server communication through network sockets

		// used only for in-editor testing with Game Simulator: to initialize the game to non-connected single player
		public static bool SimulatorConnected { get; set; }
		public static bool TCP { get { return true; } } // Using TCP to connect
#if TESTING
		public static bool Testing { get { return true; } } // the test build
#else
		public static bool Testing { get { return false; } } // not test mode 
#endif

		/// <summary>
		/// Testing and SimulatorConnected are not logged.
		/// </summary>
		public static void LogConfiguration()
		{
			Debug.Log("********* Introspection **********");
			Debug.Log("(Introspection) GDK Configuration.Editor: " + Editor);
			Debug.Log("(Introspection) GDK Configuration.iPhone: " + iPhone);
			Debug.Log("(Introspection) GDK Configuration.Android: " + Android);
			Debug.Log("(Introspection) GDK Configuration.Local: " + Local);
			Debug.Log("(Introspection) GDK Configuration.TCP: " + TCP);
			Debug.Log("**********************************");
		} // LogConfiguration()
	} // class Introspection
} // namespace Cymetec.GDK
