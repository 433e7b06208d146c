using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Cymetec.GDK;

/// <summary>
/// Per-turn board throw record, created with the turn state and copied onto the results.
/// </summary>
public class BoardThrowData
{
	// state set at the very beginning
	public int NumThrowsStart;
	public int NumFreeThrowsEarned;
	
	// [copied onto tournament win objects right before UI to verify amounts]
	//
	// state set when throw is purchased (before animations, whether confirmed by client)
	public int NumThrowsPurchased;			// 0 or 1, whether a throw was purchased for a dollar
	
	// state set on every "record"
	public List<ScoredBall> BoardBalls = new List<ScoredBall>();
	
	// state set on board goal
	public int NumBoardFlubs;				// tracks number of flubs from board
}

/// <summary>
/// Per-turn bonus-lane throw record, separate from board throws.
/// </summary>
public class BonusThrowData
{
	// state set at the beginning
	public int NumBonusThrowsStart;			// count of how many bonus throws were started
	public int NumBonusThrowsEarned;		// for tournament, number of bonus throws earned
	
	// [copied over after lane presentation regardless of purchase, copies 100%]
	//
	// state set on every action
	public List<ScoredBall> BonusBalls = new List<ScoredBall>();
	
	// state set on goal
	public int NumBonusFlubs;
}

/// <summary>
/// A ball that was scored with points EarnedPoints
/// </summary>
public class ScoredBall
{
	// NOTE: anything here added will copy through. This class is used as data storage for the turn.
	// firebase sometimes drops bools. be careful and convert back and forth to int to be safe.
	public bool GutterBall = false;
	public int BasePoints;
	public int TotalPoints;
	/// <summary>
	/// The flag and type fields are stored as plain ints.
	/// </summary>
	public int OverrideBonusFlags = 0;
	public int LaneBonusFlags = 0;
	public int PowerupBonusFlags = 0;
	public int Type = 0;
	public List<int> ActivePowerupTypes = new List<int>();
}

/// <summary>
/// Each player clicks create turn on the results menu.
/// </summary>
[MyTurnState]
public class SBTurnState : TurnState
{
	public int ballsRemaining;
	public int currentScore;
	public PlayMode currentPlayMode;
	
	public bool bonusBoardTriggered;
	public int bonusBallsEarned;
	
	public bool offeredThreeMore;
	public bool offeredRefill;
	public int freeBallsEarned;
	public List<PowerUpType> activePowerUps;
	
	public BonusItems selectedBonuses;
	
	public SBTurnEndEvent turnEndEvent;
	
	// the list of scores for a turn, a record of each time a score was added
	public List<int> scoresAddedThisTurn;
	
	// flag for whether the game should continue after a score reveal
	public bool suppressContinueButton;
	
	// flag for determining whether or not we should post scores
	public bool beforePostingScores;
	
	// flag to determine whether we gave the user a custom setup 
	public bool turnInitialized;
	
	// new board throwdata state
	// created on results launch, tracks the board throwing per turn
	public BoardThrowData boardThrowData;
	
	// new bonus throw data state
	// tracks bonus throws
	public BonusThrowData bonusThrowData;
	
	// tracks state for the inventory view
	public int missedBonusLaneCount;
	public int missedBonusBucketCount;
	public int missedFreeBallCount;
	
	/// <summary>
	/// The default state starts in Normal mode with BonusHoles selected and empty lists, so no list
	/// is null.
	/// </summary>
	public SBTurnState() : base()
	{
		ballsRemaining = 0;
		currentScore = 0;
		currentPlayMode = PlayMode.Normal;
		bonusBoardTriggered = false;
		bonusBallsEarned = 0;
		offeredThreeMore = false;
		offeredRefill = false;
		freeBallsEarned = 0;
		activePowerUps = new List<PowerUpType>();
		selectedBonuses = BonusItems.BonusHoles;
		scoresAddedThisTurn = new List<int>();
		suppressContinueButton = false;
		// Starts true, meaning scores have not been posted yet.
		beforePostingScores = true;
		turnInitialized = false;
		boardThrowData = new BoardThrowData();
		bonusThrowData = new BonusThrowData();
		missedBonusLaneCount = 0;
		missedBonusBucketCount = 0;
		missedFreeBallCount = 0;
	}

	public SBTurnState(SBTurnState state)
		: base(state)
	{
		// A null source leaves every field at the type default, with null lists, unlike the
		// parameterless constructor.
		if (state == null)
		{
			return;
		}

		// A shallow copy, so both states share the same lists and throw-data objects.
		Serialization.ShallowCopy(state, this);
	}
}
