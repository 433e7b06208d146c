using System;
using System.Linq;
using System.Collections.Generic;
using Cymetec.GDK;
using Cymetec.GDK.Extensions;
using System.Diagnostics.CodeAnalysis;
using JsonFx.Json;
using Slinky;

/// <summary>
/// Meta data gets populated from the management of Tournament special case "MetaData" key value pairs. 
/// 
/// The default constructor creates a meta object with default values.
/// </summary>
[SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays")]
public class SkeeballTournamentMeta
{
	// turn balls
	public int BallsPerRound = SBSchema.DefaultTournamentMeta.BallsPerRound;

	// machine id by turn index
	public MachineId[] MachineToPlayByRound = SBSchema.DefaultTournamentMeta.MachineToPlayByRound;

	// create an empty meta object
	public SkeeballTournamentMeta()
	{
	}
	
	// create a meta object from metadata key value pairs
	// should look like {"BallsPerRound":"10", "MachineToPlayByRound":"["Classic", "Galaxy", "Galaxy", "Galaxy"]"}
	public SkeeballTournamentMeta(Dictionary<string, string> metaDict)
	{
		try
		{
			// Both keys are required; a missing key or bad value throws and is logged, so each
			// field keeps its default.
			BallsPerRound = int.Parse(metaDict["BallsPerRound"]);
			// If BallsPerRound parses but this line throws, BallsPerRound keeps the parsed value
			// while the machine list stays at the default.
			MachineToPlayByRound = JsonReader.Deserialize<MachineId[]>(metaDict["MachineToPlayByRound"]);
		}
		catch (Exception e)
		{
			Logger.LogException(e);
			Logger.LogError("SkeeballTournamentsMeta: failed to parse data out of dictionary", Logger.Channel.DEBUG);
		}
	}
	
	// Given the index of the turn starting from 0 to N, return the machine corresponding to that turn.
	public MachineId GetMachineForTurnIndex(int currentTurnIndex)
	{
		// Each round is two turns, so turn indexes 0 and 1 map to round 0, and 6 and 7 map to
		// round 3.
		int round = currentTurnIndex / 2;
		if (round < 0 || round >= SBSchema.SBConstants.TournamentRounds)
		{
			Logger.LogError("SkeeballTournamentMeta: GetMachineForTurnIndex: turnIndex must be between 1 and 4 inclusive", Logger.Channel.DEBUG);
			// An out-of-range turn falls back to Classic instead of throwing.
			return MachineId.Classic;
		}

		// A list of the wrong length is rejected as a whole rather than indexed partly.
		if (MachineToPlayByRound == null || MachineToPlayByRound.Length != SBSchema.SBConstants.TournamentRounds)
		{
			Logger.LogError("SkeeballTournamentMeta: GetMachineForTurnIndex: MachineToPlayByRound is not length " + SBSchema.SBConstants.TournamentRounds, Logger.Channel.DEBUG);
			return MachineId.Classic;
		}
		
		return MachineToPlayByRound[round];
	}
}
