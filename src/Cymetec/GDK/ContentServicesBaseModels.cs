/*
 * Plain data models for content-service payloads. A World holds a tree of Maps, and each Map can
 * nest further Maps and Levels. Levels carry entry costs as CommodityDebit and awards as
 * CommodityCredit, and maps carry unlock requirements. The tournament classes describe an event's
 * schedule, prices, prizes and the player's standings. Constructors start every list and most
 * dictionaries empty, so a freshly built object can be filled without null checks. The only
 * behaviour is CommodityDebit's price-text fallback.
 */
using System.Collections.Generic;
using Cymetec.GDK;
namespace Cymetec.GDK {
	public class StartLevelRequest
	{
		public int	LevelId;
		public int	Status;
		/// <summary>
		/// Nullable, so a request can leave the price unset; the other fields are value types or a
		/// string and default to 0 or null.
		/// </summary>
		public int?	CommodityPriceId;
		public string LevelName;
	}

// ---------- WORLD ----------
// The root node of a world payload
	public class RecentlyUnlocked
	{
		public List<Map> Maps;
		public List<Level> Levels;

		/// <summary>
		/// Both lists start empty, so a new instance can be appended to at once.
		/// </summary>
		public RecentlyUnlocked()
		{
			Maps = new List<Map>();
			Levels = new List<Level>();
		}
	}

	public class World
	{
		public List<Map> Maps;
		public RecentlyUnlocked RecentlyUnlocked;
		
		public World()
		{
			Maps = new List<Map>();
			// The nested RecentlyUnlocked is built here as well, so World.RecentlyUnlocked.Maps is
			// usable straight after construction.
			RecentlyUnlocked = new RecentlyUnlocked();
		}
	}


// ---------- MAP ----------
// The part of the payload which describes a map (may include children).
	public class Map
	{
		public int  Id;
		public int  CommodityId;
		public string    Name;
		public string    Type;
		public int  Status;
		/// <summary>
		/// Child maps use this same class, so the tree can be any depth, and each node can also
		/// hold its own Levels.
		/// </summary>
		public List<Map>  Maps;
		public List<Level>  Levels;
		public string    ContentPath;
		public string    ContentUrl;
		public bool   UseTemporaryStorage;
		public List<MapUnlockRequirement>  UnlockRequirements;
		public List<CommodityCredit>  Awards;
		public Dictionary<string,object>  Metadata;

		/// <summary>
		/// All four collections start empty, while the ContentPath, ContentUrl, Name and Type
		/// strings stay null until set.
		/// </summary>
		public Map()
		{
			Maps = new List<Map>();
			Levels = new List<Level>();
			UnlockRequirements = new List<MapUnlockRequirement>();
			Awards = new List<CommodityCredit>();
			Metadata = new Dictionary<string, object>();
		}
	}

// ---------- LEVEL ----------
// The part of the payload which describes a level.
	public class Level
	{
		public int  Id;
		public string    Name;
		public int  Status;
		public string    ContentPath;
		public string    ContentUrl;
		public List<CommodityDebit>  EntryCosts;
		public List<CommodityCredit>  Awards;
		public bool  HasDownloadableContent;
		
		/* This dictionary contains free-form information from
		 * TD.  The backend will treat unknown keys as custom data.
		 * To preserve the TD metadata, simply pass back all of the
		 * metadata you received.
		 */
		public Dictionary<string,object>  Metadata;

		public Level()
		{
			EntryCosts = new List<CommodityDebit>();
			Awards = new List<CommodityCredit>();
			Metadata = new Dictionary<string, object>();
		}
	}


	// The requirements needed to unlock this map.
	public class MapUnlockRequirement
	{
		public MapUnlockRequirementTypeEnum  Type;
		public int?  MapId;
		public int?  LevelId;
		public string  StatFriendlyName;
		public string  StatInternalName;
		public int?  StatQuantity;
		public CommodityDebit  Payment;

		/// <summary>
		/// MapId, LevelId, StatQuantity and Payment are left null here, so a requirement built in
		/// code has only its Type set.
		/// </summary>
		public MapUnlockRequirement()
		{
			// With no other value assigned, a requirement counts as CompleteLevel.
			Type = MapUnlockRequirementTypeEnum.CompleteLevel;
		}
	}

// ---------- COMMODITY ----------

	public class CommodityCredit
	{
		public int CommodityId;
		public string CommodityName;
		public string MappedType;
		public string CommodityKey;
		public int Quantity;
	}

	public class CommodityDebit
	{
		public int CommodityPriceId;
		public int DenominationCommodityId;
		public string DenominationCommodityName;
		public decimal Price;
		public string LocalizedPrice;
		public string IAPSku;

		/// <summary>
		/// Returns LocalizedPrice when it has text; otherwise formats Price with a dollar sign and
		/// two decimals in the current culture. For example, Price 1.5 with no LocalizedPrice gives
		/// "$1.50" under a culture that uses a dot.
		/// </summary>
		public string GetLocalizedPrice()
		{
			if (string.IsNullOrEmpty(LocalizedPrice))
			{
				return string.Format("${0:f2}", Price);	
			}
			return LocalizedPrice;
		}
	}

	public class TournamentMetaData
	{
		public string Id;
		public string Name;
		public string Start;
		public string End;
		public string LastEntry;
		public TournamentType type;
		public int FirstEntryCost;
		public int ReentryCost;
		public bool HasFreeEntry;
		public bool IsReentry;
		public bool AllowMultipleEntries;
		public int GrandPrize;
		public int PlacePrize;
		public int HonorableMentionPrize;
		public bool ShowTakeOver;
		public int PromoId;
		public TournamentStanding Standings;
		public TournamentBuddyStanding BuddiesStandings;
		public Dictionary<string, string> Metadata;
		
		/// <summary>
		/// Strings start as empty strings rather than null, but Standings, BuddiesStandings and
		/// Metadata start null, so readers must check those three before use.
		/// </summary>
		public TournamentMetaData()
		{
			Id = string.Empty;
			Name = string.Empty;
			Start = string.Empty;
			End = string.Empty;
			LastEntry = string.Empty;
			// The field name is lowercase, unlike its siblings; a new instance starts as
			// TournamentType.Unknown.
			type = TournamentType.Unknown;
			FirstEntryCost = 0;
			ReentryCost = 0;
			HasFreeEntry = false;
			IsReentry = false;
			AllowMultipleEntries = false;
			GrandPrize = 0;
			PlacePrize = 0;
			HonorableMentionPrize = 0;
			ShowTakeOver = false;
			PromoId = 0;
			Standings = null;
			BuddiesStandings = null;
			Metadata = null;
		}
	}
	
	public class TournamentStanding
	{
		public int PlayerHighScore;
		public int GrandPrizeScore;
		public int HonorableMentionScore;
		public int PlaceScore;
		
		public TournamentStanding()
		{
			PlayerHighScore = 0;
			GrandPrizeScore = 0;
			HonorableMentionScore = 0;
			PlaceScore = 0;
		}
	}

	public class TournamentBuddyStanding
	{
		/// <summary>
		/// Starts null, so a standing with no top player reads as null with TopScore 0.
		/// </summary>
		public Player TopPlayer;
		public int TopScore;

		public TournamentBuddyStanding()
		{
			TopPlayer = null;
			TopScore = 0;
		}
	}
}
