using System.Collections.Generic;
using Cymetec.GDK;
using JsonFx.Json;

/// <summary>
/// Turn results have the added upkeep information needed to store player progress.
/// Including their actual score, inventory power-ups, 
/// </summary>
[MyTurnResults]
public class SBTurnResults : TurnResults
{
	[Copy]
	public BoardThrowData BoardData;
	[Copy]
	public BonusThrowData BonusData;
	[Copy]
	public List<int> PlayerScores = new List<int>();
	[Copy]
	public int CurrentMachine = -1;
	[Copy]
	public SkeeballGameSettings GameSettings = new SkeeballGameSettings();
	
	/// Constructs a results expected from a turn "take".
	public SBTurnResults() : base()
	{
	}
	
	// used by server impl for MakeTakeResultsJson
	public SBTurnResults(SBTurnConfig config, SBTurnState state, SBTurnResults results, SBPlayer player)
		: base()
	{
		// With bad input the object is left at its field defaults, with CurrentMachine still -1.
		if (state == null || results == null || player == null || state.scoresAddedThisTurn == null || state.scoresAddedThisTurn.Count == 0)
		{
			Logger.LogError("SBTurnResults: invalid constructor arguments", Logger.Channel.DEBUG);
			return;
		}
		
		var scores = state.scoresAddedThisTurn;
		// The description uses only the last score added this turn.
		int lastScore = scores[scores.Count - 1];
		
		MachineId machineRunOn = (MachineId)config.CurrentMachine;
		//have the final description be the first user as it was the original turn taken.
		LastTurnDescription = string.Format("Scored {0} points on {1}", lastScore.ToString(), GameManager.GetMachineManager().GetMachineDisplayName(machineRunOn));
		CurrentMachine = config.CurrentMachine;
		InventoryCollected = results.InventoryCollected;
		// The lists are assigned by reference and not copied, so later changes to the player or
		// state show up here.
		PlayerScores = player.PlayerScores;
		Scores = scores;
		//Copy back any custom statistics from the turn results.
		CustomStatistics = results.CustomStatistics;
		
		BoardData = state.boardThrowData;
		BonusData = state.bonusThrowData;
	}

	/// <summary>
	/// Drops only the settings; TrimData also clears scores and throw data.
	/// </summary>
	public override void TrimGameSettings()
	{
		GameSettings = null;
	}

	public override void TrimData()
	{
		GameSettings = null;
		PlayerScores = null;
		BoardData = null;
		BonusData = null;
	}
}
