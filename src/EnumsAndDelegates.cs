/*
 * Gathers shared game enums and the event delegate signatures used across gameplay and UI code.
 * The flag enums combine into composite masks, so callers can test a whole group of bonuses with
 * one bitwise AND. The delegates fix the argument lists that event publishers and subscribers must
 * agree on.
 */
using UnityEngine;

/// <summary>
/// Values are explicit from PowerupSpawn on, so no member has the value 1, and casting 1 to
/// BallType yields an unnamed value.
/// </summary>
public enum BallType { Ball, PowerupSpawn=2, NotABall=3 }

#region Bonus items
/// <summary>
/// Used to flag bonus attributes
/// </summary>
[System.Flags]
public enum BonusFlags
{
	None = 0,
	/// <summary>
	/// Each flag takes its own bit, so several can be set at once; ShowStars | Bonus2x is 1 + 4 =
	/// 5.
	/// </summary>
	ShowStars = 1 << 0,
	ShakeCamera = 1 << 1,
	Bonus2x = 1 << 2,
	Bonus3x = 1 << 3,
	Bonus4x = 1 << 4,
	BonusCoins = 1 << 5,
	BonusBall = 1 << 6,
	BonusLane2x = 1 << 7,
	BonusLane3x = 1 << 8,
	BonusLane4x = 1 << 9,
	ShowTextPopus = 1 << 10,
	/// <summary>
	/// Covers the cup multipliers and BonusBall but not the lane, coin or display flags; (flags
	/// &amp; AnyBonus) != 0 tests for any of them.
	/// </summary>
	AnyBonus = Bonus2x | Bonus3x | Bonus4x | BonusBall,
	AnyCupBonus = Bonus2x | Bonus3x | Bonus4x,

	AnyLaneBonus = BonusLane2x | BonusLane3x | BonusLane4x,

	/// <summary>
	/// Groups the two flags that carry no multiplier, camera shake and stars.
	/// </summary>
	NonMultiplierBonuses = ShakeCamera | ShowStars,
}
#endregion

/// <summary>
/// A bit mask of bonus types without the Flags attribute, so ToString on a combined value such as
/// BonusHoles | BonusLanes prints 9 rather than member names.
/// </summary>
public enum BonusItems
{
	None = 0,
	BonusHoles = 1 << 0,
	BonusBalls = 1 << 1,
	BonusCoins = 1 << 2,
	BonusLanes = 1 << 3,
	
	AllBonuses = BonusHoles | BonusBalls | BonusCoins | BonusLanes,
	/// <summary>
	/// Clears the coin bit from the full mask: 15 &amp; ~4 = 11.
	/// </summary>
	AllBonusesMinusCoins = AllBonuses & ~BonusCoins
}

public enum CheckState { Unchecked=0, Completed=1 }

/// <summary>
/// Numbering skips 3 to 6: ReturnToMenu is 7 and later members count on from it, so ContinueGame is
/// 8.
/// </summary>
public enum Command {
	None,
	PauseGame,
	UnpauseGame,
	ReturnToMenu = 7,
	ContinueGame,
	ForfeitGame,
	ShowAchievements,
	PlayEditorMode,
	StartGame,
	ShowChat,
	BuyThreeMore,
	DismissBuyThreeMore,
	SelectMachine,
	ReturnToGame,
	RefillPowerUps,
	ShowStats,
	ShowOpponentStats,
	ShowPopOver,
	ShowTournamentStats,
}

public enum EmitterChannel {
	Reserved,
	Music,
	SpecialMusic,
	MenuMusic,
	Any,
}

public enum Fade { In, Out }

/// <summary>
/// Unknown is 100, well apart from Forfeit at 0 and Cancel at 1.
/// </summary>
public enum ForfeitAction { Forfeit, Cancel, Unknown = 100 }

public delegate void GameSummaryEventHandler(bool enable, bool immediate, bool allowPlay);
public delegate void GenericCallback();
public delegate void LoadingScreenEventHandler(bool enable);

/// <summary>
/// Unselected is -1 so that the machines count from 0, starting with Classic.
/// </summary>
public enum MachineId
{
	Unselected = -1,
	Classic = 0,
	Basketball,
	Galaxy,
	Pinball,
	CandyLand,
	Western,
	Jungle,
	Pirate,
	Farm,
	Winter,
	Carnival,
	Casino,
	Golf,
	Football,
	WinterGames,
	Valentines,
	Hunting,
	Kitchen,
	Castle,
	Groovy,
}

public enum MachineHint
{
	None = -1,
	EnoughTickets = 0,
	NotEnoughTickets = 1,
	PowerUp1 = 2,
	PowerUp2 = 3,
	SecretMachine = 4
}

public delegate bool MachineLoadCallback(MachineLoadStatus status);

public enum MachineLoadStatus {
	Undefined,
	Ready,
	Failure,
	ReentrantFailure,
	LoadingFromDisk,
	Downloading,
}

public delegate void OnActivateBonusBoardEventHandler(bool activated);
public delegate void OnBackButtonPressedEventHandler();
/// <summary>
/// The ball events share a hole index plus BonusFlags, so one handler shape serves throws, free
/// balls and last balls.
/// </summary>
public delegate void OnBallThrownEventHandler(int hole, BonusFlags flags);
public delegate void OnBonusBallReceivedEventHandler();
public delegate void OnBonusBoardActivatedEventHandler();
public delegate void OnCameraZoomEventHandler(Transform cameraZoomTransform);
public delegate void OnChangeBonusHoleEventHandler(int hole, BonusFlags flags);
public delegate void OnChangeBonusLaneEventHandler(int hole, BonusFlags flags);
public delegate void OnChangeBonusTextEventHandler(ScoreBoardId scoreboard, string text, bool flashing, float delaySecs);
public delegate void OnChatCountUpdatedEventHandler(int count);
public delegate void OnDragEventHandler(Vector2 pos, float distance);
public delegate void OnEnablePauseButtonEventHandler(bool enable);
public delegate void OnFOVCameraZoomEventHandler();
public delegate void OnFlickEventHandler(Vector2 startPos, Vector2 endPos, float velocity, float distance);
public delegate void OnFreeBallReceivedEventHandler(int hole, BonusFlags flags);
public delegate void OnGameResetEventHandler(bool restored);
public delegate void OnGameRestoredEventHandler();
public delegate void OnGameWonEventHandler();
public delegate void OnInGameGoalCompletedEventHandler(BetterList<string> completed);
public delegate void OnLastBallEventHandler(int hole, BonusFlags flags);
public delegate void OnMachineSelectedEventHandler(MachineId machineId);
public delegate void OnMachineUnlockedEventHandler(string machineCommodityKey);
