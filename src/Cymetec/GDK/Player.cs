namespace Cymetec.GDK
{
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// Inventory of a specific commodity which is awarded to a player
	/// </summary>
	public class PlayerAward 
	{
		/// <summary>
		/// Name of the commodity
		/// </summary>
		public string Name = "InvalidName";
		
		/// <summary>
		/// Id of the commodity
		/// </summary>
		public int CommodityId = -1;
		
		/// <summary>
		/// Unique commodity key of the commodity
		/// </summary>
		public string CommodityKey = "InvalidCommodityKey";
		
		/// <summary>
		/// Public facing quantity of the commodity which is placed in the players inventory
		/// IE 1 ==> 1 Commodity
		/// </summary>
		public int Quantity;
		
		/// <summary>
		/// How the commodity was awarded to the player
		/// </summary>
		public int IncentiviaztionType;
		
		/// <summary>
		/// What the award is
		/// </summary>
		public int ItemType;
		
		/// <summary>
		/// Id of the category in which the commodity falls under
		/// </summary>
		public int CommodityCategoryId = -1;

		/// <summary>
		/// Unique key of the category in which the commodity falls under
		/// </summary>
		public string CategoryKey = "InvalidCategoryKey";
		
		/// <summary>
		/// Does the commodity get consumed
		/// </summary>
		public bool IsConsumable;
	}
	
	/// <summary>
	/// A Cymetec player.
	/// </summary>
	public class Player
	{
		/// <summary>
		/// Returns true if it is this player's turn
		/// </summary>
		public bool IsPlayersTurn;
		
		/// <summary>
		/// Returns true if this represents a player that is running on a device
		/// </summary>
		public bool IsDevice;
		
		/// <summary>
		/// Player's Cymetec account/profile Id
		/// </summary> 
		public long PlayerId;
		
		/// <summary>
		/// Player's Cymetec account/profile name
		/// </summary>
		public string PlayerName;
		
		/// <summary>
		/// Player's profile image
		/// </summary>
		public string ImageUrl;
		
		/// <summary>
		/// List of awards/inventory the player has received
		/// </summary>
		public List<PlayerAward> Awards = null;
		
		/// <summary>
		/// Type of player that this is
		/// </summary>
		public int PlayerType = (int)Cymetec.GDK.PlayerType.Human;
		
		public Player()
		{
			IsPlayersTurn = false;
			IsDevice = false;
			PlayerId = -1;
			PlayerName = "Unknown";
			ImageUrl = string.Empty;
			PlayerType = (int)Cymetec.GDK.PlayerType.Human;
			// Awards stays null rather than empty, so callers must null-check before iterating.
			Awards = null;
		}
		
		/// <summary>
		/// Shallow copy: Awards is the same list object, so adding or removing awards on either
		/// Player shows on both.
		/// </summary>
		public Player(Player player)
		{
			IsPlayersTurn = player.IsPlayersTurn;
			IsDevice = player.IsDevice;
			PlayerId = player.PlayerId;
			PlayerName = player.PlayerName;
			ImageUrl = player.ImageUrl;
			PlayerType = player.PlayerType;
			Awards = player.Awards;
		}
	}

	/// <summary>
	/// Display names of commodities; the keys used for lookup are in CommodityKeys and differ for
	/// coins ("Coin" versus "Coins").
	/// </summary>
	public class CommodityNames
	{
		public const string Star = "Star";
		public const string Coin = "Coin";
	}
	
	// Mirrors the definitions in the configuration, we need it to be static referenceable if 
	// someone wants to switch to a different flavor of reward
	public class CommodityKeys
	{
		public const string Coins = "Coins";
		public const string Stars = "Stars";  // i.e. ScoreAward
		public const string NoAds = "NoAds";
		/// <summary>
		/// The constant name is plural but the key value is singular; lookups compare against the
		/// value "Key".
		/// </summary>
		public const string Keys = "Key";     // i.e. KeyAward
	}
	
	
	public class AnalyticsEvents
	{
		public const string GameLoadTime = "PERFORMANCE_UnityGameLoadTimeInSeconds";
	}

	/// <summary>
	/// Commodity keys that represent denominations
	/// </summary>
	public class DenominationCommodityKey
	{
		public const string DenominationDollarUS = "USD";
		/// <summary>
		/// Same value as CommodityKeys.Stars, so a denomination key can be used directly as a
		/// commodity key.
		/// </summary>
		public const string DenominationStars = "Stars"; // ScoreAward
		public const string DenominationCoins = "Coins";
		public const string DenominationKey = "Key";     // KeyAward
	}
	
	public class DenominationCommodityName
	{
		public const string DenominationDollarUS = "US Dollar";
		public const string DenominationStar = "Star";
		public const string DenominationCoins = "Coin";
	}

	/// <summary>
	/// Class containing hard coded message snippets, will be used by the TelephoneLog system
	/// </summary>
	public class MessageConstants
	{
		/// <summary>
		/// Format arguments are quantity first, then item, for example "Spoof purchasing 3x Coins".
		/// </summary>
		public const string SpoofPurchaseMemo = "Spoof purchasing {0}x {1}";
	}

	/// <summary>
	/// Class containing string constants.
	/// </summary>
	public class StringConstants
	{
		public const string PersistedGameStateKey = "PersistedGameState";
		public const string PersistedPlayerStateKey = "PersistedPlayerState";
		public const string ScoresKey = "Scores";
		public const string PlayersKey = "Players";
		public const string CopyKey = "Copy";
		public const string UpdatePlayerStateKey = "UpdatePlayerState";
		public const string UpdateGameStateKey = "UpdateGameState";

		public const string MessageKey = "Message";
		public const string ConfigKey = "Config";
		public const string ResultsKey = "Results";
		public const string StateKey = "State";
		public const string IsPlayersTurnKey = "IsPlayersTurn";
	}

    public class UnreadMessage
    {
        public string SenderPlayerId;
        public string Message;
        public bool IsSystem;

        public UnreadMessage()
        {
            SenderPlayerId = string.Empty;
            Message = string.Empty;
            IsSystem = false;
        }
    }

    public class GameSettingsBase
    {
        /// <summary>
        /// Ratio of Awards Coin to Coins
        /// </summary>
        public double AwardCoinRatio;

        /// <summary>
        /// Modifies energy on game win
        /// </summary>
        public int AwardEnergyOnWin;

        /// <summary>
        /// Modifies energy on game loss
        /// </summary>
        public int AwardEnergyOnLoss;

        /// <summary>
        /// Modifies energy if player tied
        /// </summary>
        public int AwardEnergyOnTie;

        /// <summary>
        /// Modifies stars on game win
        /// </summary>
        public int AwardStarsOnWin;

        /// <summary>
        /// Modifies stars on game loss
        /// </summary>
        public int AwardStarsOnLoss;

        /// <summary>
        /// Modifies stars if player tied
        /// </summary>
        public int AwardStarsOnTie;
    }
}
