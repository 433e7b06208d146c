using JsonFx.Json;
using Cymetec.GDK;
using static SBSchema;
using Cymetec.GDK.Extensions;
using System;
using System.Collections.Generic;

// SkeeballGameSettings is an object which encapsulates the configuration data for the skeeball game.
// This allows us to configure all aspects of the game server side editable through a website config.
public class SkeeballGameSettings : GameSettingsBase
{
	// base balls earned per round
	public long NumberOfBallsPerRound = DefaultValues.NumberOfBallsPerRound;	// global (ball prompts above this number)

	// throw speed for ball launching
	public double MinBallVelocity = DefaultValues.MinBallVelocity;		// global
	public double MaxBallVelocity = DefaultValues.MaxBallVelocity;		// global

	// tilt force applied to the ball
	public double TiltForceCoefficient = DefaultValues.TiltForceCoefficient;

	// powerup constants for server context
	public double PowerupSlowTimeScale = DefaultValues.PowerupSlowTimeScale;
	public double PowerupClusterBallCount = DefaultValues.PowerupClusterBallCount;
	
	// cap on the free balls granted per round
	public long MaxFreeBallsPerRound = DefaultValues.MaxFreeBallsPerRound;

	// every N "regular balls" missed, grant a free ball
	public long MissesBeforeFreeBall = DefaultValues.MissesBeforeFreeBall;

	// how many balls can you earn total in the bonus round
	public long MaxBonusRoundBalls = DefaultValues.MaxBonusRoundBalls;
	
	// should we delay 'Bonus Round Goal' so it animates in?
	// this is in milliseconds
	public long GoalSurfacingTimeDelay = DefaultValues.GoalSurfacingTimeDelay;
	/////////////////// Special User Prompts /////////////////////////////////
	// first turn is index 0, each round is 2 turns
	public string AheadBallPromptChanceByRound = "[1.0, 1.0, 1.0, 1.0]";
	public string BehindBallPromptChanceByRound = "[0.5, 0.5, 0.5, 0.5]";
	public string AheadTournamentBallPromptChanceByRound = "[1.0, 1.0, 1.0, 1.0]";
	public string BehindTournamentBallPromptChanceByRound = "[0.5, 0.5, 0.5, 0.5]";

	// first turn is index 0, each round is 2 turns
	public string PowerupRefillPromptChanceByRound = "[0.0, 0.0, 1.0, 1.0]";

	// JSON blob mapping MachineId to its two powerups: {MachineId:[Powerup1, Powerup2]}
	public string MachinePowerupMappingString = "{\"Classic\":[\"StraightShot\",\"LaneChargers\"],\"Basketball\":[\"ClusterBalls\",\"SweetShot\"],\"Galaxy\":[\"SlowMoBall\",\"TripleBall\"],\"Pinball\":[\"SweetShot\",\"MultiBall\"],\"CandyLand\":[\"TripleBall\",\"SweetShot\"],\"Western\":[\"TripleBall\",\"SlowMoBall\"],\"Jungle\":[\"MultiBall\",\"LaneChargers\"],\"Pirate\":[\"ClusterBalls\",\"LaneChargers\"],\"Farm\":[\"MultiBall\",\"LaneChargers\"],\"Winter\":[\"TripleBall\",\"SlowMoBall\"],\"Carnival\":[\"ClusterBalls\",\"LaneChargers\"],\"Casino\":[\"TripleBall\",\"SlowMoBall\"],\"Golf\":[\"StraightShot\",\"LaneChargers\"],\"Football\":[\"TripleBall\",\"SlowMoBall\"],\"WinterGames\":[\"ClusterBalls\",\"LaneChargers\"],\"Valentines\":[\"MultiBall\",\"LaneChargers\"],\"Hunting\":[\"StraightShot\",\"LaneChargers\"],\"Kitchen\":[\"StraightShot\",\"LaneChargers\"],\"Castle\":[\"StraightShot\",\"LaneChargers\"],\"Groovy\":[\"StraightShot\",\"LaneChargers\"]}";

	// Machine Select UI configuration
	// {MachineEntry[], SelectedMachine:MachineId}
	// NOTE: make sure to keep this synced with DefaultMachineSelectConfig in SBSchema.cs
	public string MachineSelectionConfigString = "{\"MachineEntries\":[{\"Machine\":\"Classic\",\"Badge\":\"Free\"},{\"Machine\":\"Basketball\",\"Badge\":\"Popular\"},{\"Machine\":\"Galaxy\",\"Badge\":\"None\"},{\"Machine\":\"Pinball\",\"Badge\":\"None\"},{\"Machine\":\"CandyLand\",\"Badge\":\"None\"},{\"Machine\":\"Jungle\",\"Badge\":\"Secret\"},{\"Machine\":\"Western\",\"Badge\":\"Tournament\"},{\"Machine\":\"Pirate\",\"Badge\":\"None\"},{\"Machine\":\"Farm\",\"Badge\":\"None\"} ,{\"Machine\":\"Winter\",\"Badge\":\"New\"},{\"Machine\":\"Carnival\",\"Badge\":\"New\"},{\"Machine\":\"Casino\",\"Badge\":\"New\"},{\"Machine\":\"Golf\",\"Badge\":\"New\"},{\"Machine\":\"Football\",\"Badge\":\"New\"},{\"Machine\":\"WinterGames\",\"Badge\":\"New\"},{\"Machine\":\"Valentines\",\"Badge\":\"New\"},{\"Machine\":\"Hunting\",\"Badge\":\"ComingSoon\"},{\"Machine\":\"Kitchen\",\"Badge\":\"ComingSoon\"},{\"Machine\":\"Castle\",\"Badge\":\"ComingSoon\"},{\"Machine\":\"Groovy\",\"Badge\":\"ComingSoon\"}],\"SelectedMachine\":\"Classic\"}";
	
	// JSON blob mapping CupType names to ticket counts
	public string CupTicketMappingString = "{\"None\":0,\"Ten\":1,\"Twenty\":2,\"Thirty\":3,\"Fourty\":4,\"Fifty\":5,\"Sixty\":6,\"OneHundred\":10,\"OneFifty\":15,\"TwoHundred\":20,\"ThreeHundred\":30,\"FourHundred\":40,\"FiveHundred\":50,\"SixHundred\":60,\"OneThousand\":100}";
	
	// max ticket earn limit per cup
	// NOTE: if we ever did a special case where this was not global we would require a new cup ticket mapping
	public long MaxTicketsPerCup = DefaultValues.MaxTicketsPerCup; // global

	// Powerup Types By Machine mapping cache
	private Dictionary<string, PowerUpType[]> _cachedPowerupMapping;

	private Dictionary<SBSchema.CupType, int> _cupMapping;
	private MachineSelectConfig _cachedSelectionConfig;

	// global game configuration application methods
	public int GetTicketsForCup(int cupPoints)
	{
		// Cup points are matched to CupType by numeric value, so a value with no enum member gets
		// 1 ticket.
		if (!Enum.IsDefined(typeof(SBSchema.CupType), cupPoints))
		{
			// we don't have cup type defined for this value
			Logger.LogError(string.Format("SkeeballGameSettings: GetTicketsForCup: no enum for cup with points = {0}", cupPoints), Logger.Channel.DEBUG);
			return 1;
		}
		
		var cup = (SBSchema.CupType)cupPoints;
		
		// lazy load the mapping
		if (_cupMapping == null)
		{
			try
			{
				// The parsed mapping is cached on first use, so later edits to
				// CupTicketMappingString are not seen.
				var dict = CupTicketMappingString.Deserialize<Dictionary<string, int>>();
				
				_cupMapping = new Dictionary<CupType, int>();
				foreach (var key in dict.Keys)
				{
					// use the <string> to reference the JSON object
					// use the <SBSchema.CupType> to reference the enum that JSON server will be reading from
					var cupType = (SBSchema.CupType)Enum.Parse(typeof(SBSchema.CupType), key);
					_cupMapping[cupType] = dict[key];
				}
			}
			catch (Exception e)
			{
				// failed to parse the string for some reason, revert to default
				_cupMapping = new Dictionary<CupType, int>();
				Logger.LogException(e);
				Logger.LogError(string.Format("SkeeballGameSettings: GetTicketsForCup: failed to parse mapping JSON blob {0}", CupTicketMappingString), Logger.Channel.DEBUG);
			}
		}
		
		if (_cupMapping.ContainsKey(cup))
		{
			return _cupMapping[cup];
		}
		
		// A defined cup that is missing from the JSON also pays 1 ticket.
		return 1;
	}

	public PowerUpType[] GetMachinePowerupMapping(MachineId machineId)
	{
		if (_cachedPowerupMapping == null)
		{
			try
			{
				// Cached on first call; keys are machine names matched against
				// MachineId.ToString().
				_cachedPowerupMapping = MachinePowerupMappingString.Deserialize<Dictionary<string, PowerUpType[]>>();
			}
			catch (Exception e)
			{
				// A failed parse is cached as empty, so every machine then gets the fallback pair.
				_cachedPowerupMapping = new Dictionary<string, PowerUpType[]>();
				Logger.LogException(e);
				Logger.LogError(string.Format("GetMachinePowerUpTypes: failed to deserilize mapping JSON blob for {0} {1}", machineId.ToString(), MachinePowerupMappingString), Logger.Channel.DEBUG);
			}
		}
		
		try
		{
			var powerupTypes = _cachedPowerupMapping[machineId.ToString()];
			// Exactly two powerups are copied out, so callers cannot change the cached array; a
			// list shorter than two throws and falls back.
			return new PowerUpType[2] { powerupTypes[0], powerupTypes[1] };
		}
		catch (Exception e)
		{
			Logger.LogException(e);
			Logger.LogError(string.Format("GetMachinePowerUpTypes: failed to find powerup mapping for {0}", machineId.ToString()), Logger.Channel.DEBUG);
			// Fallback pair used for an unknown machine or a short list.
			return new PowerUpType[2] { PowerUpType.MultiBall, PowerUpType.LaneChargers };
		}
	}
	
	public MachineSelectConfig GetMachineSelectConfig()
	{
		if (string.IsNullOrEmpty(MachineSelectionConfigString))
		{
			Logger.LogError(string.Format("GetMachineSelectConfig: null or empty json string. Using default"), Logger.Channel.DEBUG);
			// An empty string is replaced for good, so later calls parse this default.
			MachineSelectionConfigString = "{\"MachineEntries\":[{\"Machine\":\"Classic\",\"Badge\":\"Free\"},{\"Machine\":\"Basketball\",\"Badge\":\"Popular\"},{\"Machine\":\"Galaxy\",\"Badge\":\"None\"},{\"Machine\":\"Pinball\",\"Badge\":\"None\"},{\"Machine\":\"CandyLand\",\"Badge\":\"None\"},{\"Machine\":\"Jungle\",\"Badge\":\"Secret\"},{\"Machine\":\"Western\",\"Badge\":\"Tournament\"},{\"Machine\":\"Pirate\",\"Badge\":\"None\"},{\"Machine\":\"Farm\",\"Badge\":\"None\"} ,{\"Machine\":\"Winter\",\"Badge\":\"New\"},{\"Machine\":\"Carnival\",\"Badge\":\"New\"},{\"Machine\":\"Casino\",\"Badge\":\"New\"},{\"Machine\":\"Golf\",\"Badge\":\"New\"},{\"Machine\":\"Football\",\"Badge\":\"New\"},{\"Machine\":\"WinterGames\",\"Badge\":\"New\"},{\"Machine\":\"Valentines\",\"Badge\":\"New\"},{\"Machine\":\"Hunting\",\"Badge\":\"ComingSoon\"},{\"Machine\":\"Kitchen\",\"Badge\":\"ComingSoon\"},{\"Machine\":\"Castle\",\"Badge\":\"ComingSoon\"},{\"Machine\":\"Groovy\",\"Badge\":\"ComingSoon\"}],\"SelectedMachine\":\"Classic\"}";
		}

		try
		{
			// Parsed again on every call; the cached field only holds the last result.
			_cachedSelectionConfig = MachineSelectionConfigString.Deserialize<MachineSelectConfig>();
		}
		catch (Exception e)
		{
			Logger.LogException(e);
			Logger.LogError(string.Format("GetMachineSelectConfig: failed to parse"), Logger.Channel.DEBUG);
			
			// last-resort default
			var lastResortConfig = new MachineSelectConfig();
			// Last resort is a list with only Classic.
			lastResortConfig.MachineEntries.Add(new MachineEntry(MachineId.Classic, BadgeType.None));
			lastResortConfig.SelectedMachine = MachineId.Classic;
			
			_cachedSelectionConfig = lastResortConfig;
		}
		
		return _cachedSelectionConfig;
	}
	
	public double GetBallPromptChanceForTurnIndex(bool ahead, bool tournament, int turnIndex)
	{
		// The fallback is 0.5 when ahead and 1.0 when behind, the opposite of the default arrays'
		// values.
		double defaultChance = ahead ? 0.5d : 1.0d;
		
		// Turn index is taken as 1-based here: turns 1 and 2 map to round 0, turn 8 to round 3,
		// and turn 0 gives -1/2 = 0 through truncation.
		int roundIndex = (turnIndex-1) / 2;
		if (roundIndex < 0 || roundIndex >= SBConstants.TournamentRounds) // tournaments have 4 rounds
		{
			Logger.LogError(string.Format("GetBallPromptChanceForTurnIndex: round index out of range"), Logger.Channel.DEBUG);
			return defaultChance;
		}
		
		try
		{
			string arr;
			if (ahead)
			{
				arr = tournament ? AheadTournamentBallPromptChanceByRound : AheadBallPromptChanceByRound;
			}
			else
			{
				arr = tournament ? BehindTournamentBallPromptChanceByRound : BehindBallPromptChanceByRound;
			}

			// Parsed on every call; an array shorter than the round index throws and returns the
			// default.
			var chanceArray = JsonReader.Deserialize<double[]>(arr);
			return chanceArray[roundIndex];
		}
		catch (Exception e)
		{
			Logger.LogException(e);
			Logger.LogError("SkeeballGameSettings: GetBallPromptChanceForTurnIndex: failed to parse array json", Logger.Channel.DEBUG);
			return defaultChance;
		}
	}

	public double GetPowerupRefillPromptChanceForTurnIndex(int turnIndex)
	{
		double defaultChance = 1.0d;
		
		// There is no range check here; an out-of-range index throws inside the try and returns
		// 1.0.
		int roundIndex = (turnIndex-1) / 2;
		
		try
		{
			var chanceArray = JsonReader.Deserialize<double[]>(PowerupRefillPromptChanceByRound);
			return chanceArray[roundIndex];
		}
		catch (Exception e)
		{
			Logger.LogException(e);
			Logger.LogError("SkeeballGameSettings: GetPowerupRefillPromptChanceForTurnIndex: failed to parse array json", Logger.Channel.DEBUG);
			return defaultChance;
		}
	}
}
