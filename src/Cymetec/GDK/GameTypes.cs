namespace Cymetec.GDK
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Extensions;

    #region TurnConfig

    /// <summary>
	/// Any data required to begin a turn.
	/// </summary>
	public class TurnConfig<PlayerType> where PlayerType : Player
	{
		/// <summary>
		/// The override for the core's device game status.
		/// </summary>
		public int DeviceGameStatus;
		
		/// <summary>
		/// True if it's a local game.
		/// </summary>
		public bool IsLocalGame;
		
		/// <summary>
		/// The tutorial type.
		/// </summary>
		public int TutorialType;
		
		/// <summary>
		/// The number of unread messages for the current player.
		/// </summary>
		public int UnReadMessageCount;
		
		/// <summary>
		/// The session ID (contained within a UUID) for this game play session.
		/// </summary>
		public string ServerSessionId;

		/// <summary>
		/// On a single screen game, the game will render the view specified here.
		/// If it's null, the will_start_turn callback is called instead.  
		/// </summary>
		public string View;
		
        /// <summary>
        /// Game settings remote config stuffs
        /// </summary>
        public GameSettingsBase GameSettings;
		
		/// <summary>
		/// True if the turn is part of a tutorial.
		/// </summary>
		public bool IsTutorial;
		
		/// <summary>
		/// The starting game context (as part of the "start a new game" flow).
		/// </summary> 
		public int StartGameContext;
		
		/// <summary>
		/// True if the turn is part of a new user tutorial.
		/// </summary>
		public bool IsNewUser;
		
		public bool UseSplitView;
		
		/// <summary>
		/// If the turn is part of a new user tutorial, this property specifies the current 
		/// round / part of the tutorial.
		/// </summary>
		public int? NewUserFlowCurrentRound;
		
		/// <summary>
		/// Additional customized settings or data that need to be seeded from the core
		/// into the game before a turn begins.
		/// </summary>
		public Dictionary<string, string> AppSettings = new Dictionary<string, string>();
		
		/// <summary>
		/// Whether or not the user's sound is on.
		/// </summary>
		public bool SoundOn = true;
		
		/// <summary>
		/// Whether or not the user's music is on.
		/// </summary>
		public bool MusicOn = true;
		
		/// <summary>
		/// The index of the current turn, in whatever context that makes sense to indicate.
		/// This also has extra meaning for some tournaments.
		/// </summary>
		public int CurrentTurnIndex = 1;
		
		public string GameId = "-1";
		
		public bool IsDebug;
		
		public string ClientVersion;
		
		public List<UnreadMessage> UnreadMessages = new List<UnreadMessage>();
		
		public World World;
		
		public TournamentMetaData Tournament;
		
		/// <summary>
		/// Identifies the commodity type to be spent on an unlock/upgrade action.
		/// </summary>
		public Commodity UnlockCommodity;
		
		/// <summary>
		/// The total number of keys for the current user.
		/// </summary>
		public int KeysTotal;
		
		public int KeysEarned;
		
		/// <summary>
		/// True if the user has pending outbound requests for friends to play.
		/// </summary>
		public bool HasSentRequests;
		
		/// <summary>
		/// The current level's data.
		/// </summary>
		public Level Level;
		
		/// <summary>
		/// The next level's data.
		/// </summary>
		public Level NextLevel;
		
		/// <summary>
		/// The level info to show, e.g. on the new user flow.
		/// </summary>
		public Level ShowLevel;
		
		/// <summary>
		/// Opaque dictionary that gets populated with the current game data.  The bridge
		/// does not parse the _CurrentGame_ parameter included with a turn_config dictionary.
		/// </summary>
		public Dictionary<string, object> CurrentGame;
		
		/// <summary>
		/// URL of the game documents folder (for the specific app).
		/// </summary>
		public string DocumentsUrl;
		
		/// <summary>
		/// URL of the .zip file containing additional game resources.
		/// </summary>
		public string BundleUrl;
		
		/// <summary>
		/// The URL containing the full app to load.  (Bundle + content + code.)
		/// </summary>
		public string ContentUrl;

		/// <summary>
		/// The location the remote content was downloaded to by the core.
		/// </summary>
		public string ContentPath;
		
		/// <summary>
		/// True if the user canceled the game.
		/// </summary>
		public bool UserCanceled;
		
		/// <summary>
		/// The winning player id, if any.
		/// </summary>
		public long WinningPlayerId = -1;

		public string ContentCommodityKey;
		
		public List<Commodity> Commodity = new List<Commodity>();
		
		public Inventory Inventory = new Inventory();

		public List<PlayerType> Players = new List<PlayerType>();
		
		public List<CustomStatistic> CustomStatistics = new List<CustomStatistic>();

		/// <summary>
		/// True if the game has ended.
		/// </summary>
		public bool TurnEnded;
		
		/// <summary>
		/// True if the turn is a local single player game.
		/// </summary>
		public bool IsShowingSinglePlayer;
		
        /// <summary>
        /// Updates the list of commodities based on the incoming data.
        /// </summary>
        /// <param name="commodities">The updated commodities.</param>
        public void UpdateCommodities(List<Commodity> commodities)
        {
            // Merges by IAPSku: unknown skus are appended, known ones are updated in place, so
            // existing references to those Commodity objects stay valid.
            for(int i = 0; i < commodities.Count; i++)
            {
                Commodity incomingCommodity = commodities[i];
                Commodity match = Commodity.Find(c => c.IAPSku == incomingCommodity.IAPSku);
                if(null == match)
                {
                    // The incoming object itself is stored, not a copy, so later changes by the
                    // caller show up in this list.
                    Commodity.Add(incomingCommodity);
                }
                else
                {
                    // Only these fields are overwritten; fields such as CommodityId, Credits and
                    // ContentPath keep their old values on a match.
                    match.Name = incomingCommodity.Name;
                    match.Price = incomingCommodity.Price;
                    match.Quantity = incomingCommodity.Quantity;
                    match.DenonimationCommodityId = incomingCommodity.DenonimationCommodityId;
                    match.DenominationCommodityName = incomingCommodity.DenominationCommodityName;
                    match.CommodityKey = incomingCommodity.CommodityKey;
                }
            }
        }
		
		public void SetCommodityContentPath(string commodityKey, string contentPath)
		{
			// Only the first commodity with this key is updated; with no match the path is dropped
			// without any log.
			Commodity commodity = Commodity.Find(c => c.CommodityKey == commodityKey);
			if(null != commodity)
			{
				commodity.ContentPath = contentPath;
			}
		}
		
		/// <summary>
		/// Updates the TurnConfig's inventory's line items.
		/// </summary>
		public void UpdateInventoryLineItems(List<InventoryLineItem> lineItems)
		{
			for(int i = 0; i < lineItems.Count; i++)
			{
				InventoryLineItem incomingLineItem = lineItems[i];
				// Matches by CommodityKey, unlike UpdateCommodities, which matches by IAPSku.
				InventoryLineItem match = Inventory.LineItems.Find(item => item.CommodityKey == incomingLineItem.CommodityKey);
				if(null == match)
				{
					Inventory.LineItems.Add(incomingLineItem);
				}
				else
				{
					// Only name and quantity are copied onto an existing entry; Cap and Memo keep
					// their old values.
					match.CommodityName = incomingLineItem.CommodityName;
					match.Quantity = incomingLineItem.Quantity;
				}
			}
		}
		
        /// <summary>
        /// Returns the Commodity object matching the given key.
        /// </summary>
        /// <param name="commodityKey">The commodity key representing the required commodity.</param>
        /// <returns>The Commodity object with a matching Key, if there is one, and a new GDK.Config.Commodity object otherwise.</returns>
        public Commodity CommodityByCommodityKey(string commodityKey)
        {
            // Returns a fresh default Commodity when nothing matches, so the result is never null
            // and changing it does not touch this list.
            return Commodity.Find(c => c.CommodityKey == commodityKey) ?? new Commodity();
        }
		
		/// <summary>
		/// Returns the CommodityId that maps to the given commodity key.
		/// </summary>
		public int GetCommodityIdForKey(string commodityKey)
		{
			Commodity commodity = Commodity.Find(c => c.CommodityKey == commodityKey);
			if(null != commodity)
			{
				return commodity.CommodityId;
			}
			
			Logger.LogError(string.Format("Config: GetCommodityIdForKey: found no matching commodity for key {0}",
					commodityKey), Logger.Channel.INVENTORY_COMMODITIES_IAP);
			// -1 marks a missing key; callers must check for it, since no exception is thrown.
			return -1;
		}
		
		/// <summary>
		/// Returns the CommodityKey for the provided commodityId
		/// </summary>
		/// <returns>The Commodity Key if found, otherwise an empty string.</returns>
		/// <param name="commodityId">Commodity identifier.</param>
		public string GetCommodityKeyForId (int commodityId) 
		{
			Commodity commodity = Commodity.Find(c => c.CommodityId == commodityId);
			if (null != commodity)
			{
				return commodity.CommodityKey;
			}
			
			Logger.LogError (string.Format("Config: GetCommodityKeyForId: found no matching commodity for Id {0}", 
					commodityId), Logger.Channel.INVENTORY_COMMODITIES_IAP);
			return string.Empty;
		}
		
		/// <summary>
		/// Gets the commodity for commodity identifier given
		/// </summary>
		/// <returns>The commodity for commodity identifier.</returns>
		/// <param name="commodityId">Commodity I.</param>
		public Commodity GetCommodityForCommodityId(int commodityId)
		{
			// The default Commodity stands in for a miss, and the check below treats any id of 0
			// or less as not found.
			Commodity commodity = Commodity.Find(c => c.CommodityId == commodityId) ?? new Commodity();
			
			// This also logs a stored commodity whose own id is 0 or negative, not only a failed
			// lookup.
			if (commodity.CommodityId <= 0)
			{
				Logger.LogError(string.Format("TurnConfig.GetCommodityForCommodityId: could not find matching commodity with id {0}",
						commodityId), Logger.Channel.INVENTORY_COMMODITIES_IAP);
				// Dumps the whole commodity list so a failed lookup can be compared against what
				// was actually loaded.
				Logger.LogError(string.Format("{0}", JsonFx.Json.JsonWriter.Serialize(Commodity)), Logger.Channel.INVENTORY_COMMODITIES_IAP);
			}
			
			return commodity;
		}
		
		/// <summary>
		/// Gets the commodity for commodity key given
		/// </summary>
		/// <returns>The commodity for commodity key.</returns>
		/// <param name="commodityKey">Commodity key.</param>
		public Commodity GetCommodityForCommodityKey(string commodityKey)
		{
			Commodity commodity = Commodity.Find(c => c.CommodityKey == commodityKey);
			if (null == commodity) 
			{
				commodity = new Commodity();
				Logger.LogError("Commodity with COmmodityKey " + commodityKey + " not found", Logger.Channel.INVENTORY_COMMODITIES_IAP);
			}
			return commodity;
		}
		
		/// <summary>
		/// Returns a Commodity's upgrade credit, by Commodity Id.
		/// </summary>
		/// <returns>The commodity credit.</returns>
		/// <param name="commodityId">Commodity identifier.</param>
		[Obsolete("Rather use commodityKey functions.")]
		public CommodityCreditItem[] GetCommodityCreditItems(int commodityId)
		{
			Commodity commodity = Commodity.Find(c => c.CommodityId == commodityId);
			if(null == commodity)
			{
				Logger.LogWarning(string.Format("TurnConfig.GetCommodityCreditItems: CommodityId {0} has no corresponding Credits",
						commodityId), Logger.Channel.INVENTORY_COMMODITIES_IAP);
				// Returns null, not an empty array, so callers must null-check.
				return null;
			}
			
			return commodity.Credits;
		}
		
		/// <summary>
		/// Returns the commodity's upgrade credit, by Commodity Key
		/// </summary>
		/// <param name="commodityKey">The Commodity Key</param>
		/// <returns>The list of credit items for the given commodity.</returns>
		public CommodityCreditItem[] GetCommodityCreditItems(string commodityKey)
		{
			Commodity commodity = Commodity.Find(c => c.CommodityKey == commodityKey);
			if(null == commodity)
			{
				// The message says CommodityId but prints the key passed in.
				Logger.LogWarning(string.Format("TurnConfig.GetCommodityCreditItems: CommodityId {0} has no corresponding Credits",
						commodityKey), Logger.Channel.INVENTORY_COMMODITIES_IAP);
				return null;
			}
			
			return commodity.Credits;
		}
		
		/// <summary>
		/// Returns true if this instance contains all the data that is required to run.
		/// </summary>
		public bool Valid {
			get {
				// Multiplayer needs at least two players; single player is valid even with a null
				// or empty Players list.
				return IsSinglePlayer || (null != Players && Players.Count >= 2);
			}
		}
		
		/// <summary>
		/// True if the game is intended to run as a single player game.
		/// </summary>
		public bool IsSinglePlayer {
			get {
				return (StartGameContext == (int)StartContextEnum.SinglePlayer) || IsShowingSinglePlayer;
			}
		}
		
		/// <summary>
		/// True if the player is currently running in a tournament session.
		/// </summary>
		public bool IsTournament {
			get {
				// A tournament object with an empty Id does not count as a tournament.
				return (null != Tournament) && (!string.IsNullOrEmpty(Tournament.Id));
			}
		}
		
		/// <summary>
		/// True if the current game has reached an end state.
		/// </summary>
		public bool IsGameOver {
			get {
				// Every status except Playing and Request counts as game over,
				// including any status value not in the enum.
				return !((DeviceGameStatus == (int)CymetecDeviceGameStatus.DeviceGameStatusPlaying) || 
						(DeviceGameStatus == (int)CymetecDeviceGameStatus.DeviceGameStatusRequest));
			}
		}
	}
	#endregion

	#region TurnResults
	/// <summary>
	/// Any data that needs to get sent back to the core after a turn.
	/// </summary>
	public class TurnResults 
	{	
		/// <summary>
        /// Device Game Status:
		/// Represents the state of the completed turn, 
		/// describing the most recent state of the game
		/// </summary>
		public int? DeviceGameStatus;
		
		/// <summary>
		/// Score to process as an award
		/// </summary>
		public int? ScoreForAward;
		
		/// <summary>
		/// Score to process as an award for the opponent
		/// </summary>
		public int? OpponentScoreForAward;
		
		/// <summary>
		/// Description of the last turn
		/// </summary>
		public string LastTurnDescription;
		
		/// <summary>
		/// Purchase Commodity:
		/// Set to commodity id user wants to purchase
		/// Set to 0 or nil otherwise
		/// </summary>
		public string PurchaseCommodity;
		
		/// <summary>
		/// The inventory collected during the game.
		/// </summary>
		public List<InventoryLineItem> InventoryCollected = new List<InventoryLineItem>();
		
		/// <summary>
		/// A list of strings, one for each achievement the user got during the game session.
		/// </summary>
		public List<string> UnlockedAchievements = new List<string>();
		
		/// <summary>
		/// The StartGameContextType value, in whatever context that makes sense to indicate.
		/// </summary> 
		public int StartGameContext;
		
		/// <summary>
		/// The game score, which is tallied at the end of a game.
		/// </summary>
		public List<int> Scores = new List<int>();
		
		/// <summary>
		/// The opponent's game scores, which get tallied at the end of a game.
		/// </summary>
		public List<int> OpponentScores = new List<int>();

		public List<CustomStatistic> CustomStatistics = new List<CustomStatistic>();
		
		/// <summary>
		/// Allows core to check the playerID in the event that the user logs out within the game.
		/// </summary>
		public int PlayerId = -1;

		public string PlayerName;
		
		public int TutorialType;
		
		/// <summary>
		/// The id of the winning player
		/// </summary>
		public long WinningPlayerId = -1;
		
		public bool IsFembotLust;
		
		public Dictionary<string, object> Analytics = new Dictionary<string, object> ();
		
		/// <summary>
		/// The request to start a game.
		/// </summary>
		public StartLevelRequest StartLevelRequest;
		
		public int StoreLayout;
		
		/// <summary>
		/// Path for storing/retrieving temporary content that will be moved by the core
		/// onto a standard path (uses File.Move(), so should not need to network.) 
		/// </summary>
		public string ContentUrl;
		
		/// <summary>
		/// True if the game content did not exist, temporary flag to support friends/tournaments relationship until fixed server-side.
		/// </summary>
		public bool UseTemporaryStorage;

		public string ContentCommodityKey;

		/// <summary>
		/// Set to true if the player represented by the player id was won
		/// </summary>
		public void MarkAsWon(Player player)
		{
			if(null == player) 
			{
				Logger.LogError("TurnResults.MarkAsWon: Null player.", Logger.Channel.GAME_CALLBACKS);
				return;
			}
			// WinningPlayerId is set either way; the device status is Won only when the winner is
			// the device player, otherwise Lost.
			WinningPlayerId = player.PlayerId;
			if(player.IsDevice) 
			{
				DeviceGameStatus = (int)CymetecDeviceGameStatus.DeviceGameStatusDeviceWon;
			}
			else 
			{
				DeviceGameStatus = (int)CymetecDeviceGameStatus.DeviceGameStatusDeviceLost;
			}
		}
		
		/// <summary>
		/// Sets the game state to tied.
		/// </summary>
		public void MarkAsTie()
		{
			DeviceGameStatus = (int)CymetecDeviceGameStatus.DeviceGameStatusTied;
		}
		
		/// <summary>
		/// True if the turn result marks the game as over (i.e. device does not later retake its turn after the opponent..)
		/// </summary>
		public bool IsGameOver {
			get {
				// DeviceGameStatus is nullable here, so a null status compares unequal to both
				// values and counts as game over.
				return !((DeviceGameStatus == (int)CymetecDeviceGameStatus.DeviceGameStatusPlaying) ||
						(DeviceGameStatus == (int)CymetecDeviceGameStatus.DeviceGameStatusRequest));
			}
		}
		
		/// <summary>
		/// Empty hooks for subclasses to strip data before results are sent; the base class does
		/// nothing.
		/// </summary>
		public virtual void TrimData()
		{
		}
		
		public virtual void TrimGameSettings()
		{
		}
	}
	#endregion

	#region TurnState
	/// <summary>
	/// The state carried between turns.
	/// </summary>
	public class TurnState
	{
		/// <summary>
		/// A list of strings for externally formatted messages that may need to be replayed after
		/// the game has started if the core wasn't up in time to process requests during a resume. 
		/// They should be delivered in the same order as the GameController's DeliverMessage method,
		/// with the parameters to the DeliverMessage call separated by newlines '\n'.
		/// </summary>
		public List<string> DeferredMessages = new List<string>();
		
		public List<BridgeMessage> DeferredMessageEnums = new List<BridgeMessage>();
		
		/// <summary>
		/// Default initializer for unserialization.
		/// </summary>
		public TurnState() {}
		
		/// <summary>
		/// Initializer to selectively copy parts of another TurnState object.
		/// </summary>
		/// <param name="state">The state instance to copy data from.</param>
		public TurnState(TurnState state)
		{
			// Copies the entries into new lists, so changing the lists of either state does not
			// affect the other. The messages themselves are shared.
			DeferredMessages.AddRange(state.DeferredMessages);
			DeferredMessageEnums.AddRange(state.DeferredMessageEnums);
		}
	}
	#endregion
}
