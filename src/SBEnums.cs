/// <summary>
/// Kind of play mode being executed
///		Normal
///		BonusRound
/// 	Replay
/// </summary>
public enum PlayMode
{
	Normal			= 0,
	BonusRound		= 1,
	Replay			= 2
}

/// <summary>
/// Who is playing at the moment and which side or player slot is it
/// Player One
/// Player Two or Cpu	(the oponent)
/// </summary>
public enum PlayerIndex
{
	One				= 0,
	Two				= 1
}

/// <summary>
/// Indices to index each power up type type
/// </summary>
public enum PowerUpIndex
{
	One				= 0,
	Two				= 1
}

/// <summary>
/// Power up types
/// </summary>
public enum PowerUpType
{
    None                = 0,
	ThreeMoreBalls		= 1,
	SlowMoBall			= 2,
	TripleBall			= 3,
	ClusterBalls		= 4,
	MagnetHoles			= 5,
	LaneChargers		= 6,
	SweetShot			= 7,
	StraightShot		= 8,
    MultiBall           = 9,
	/// <summary>
	/// MaxTypes is 10, one past MultiBall. Keep it last so loops and arrays sized by it cover every
	/// type, including None at 0.
	/// </summary>
	MaxTypes,
}

public enum TutorialState
{
	/// <summary>
	/// Starting is -1 so it comes before the first real step. FlickAFew is 0, and the steps count
	/// up by one to Last at 9.
	/// </summary>
	Null			= -2,
	Starting		= -1,
	FlickAFew		= 0,
	HitCups,
	TiltYourDevice,
	UseStraightShot,
	UsePowerUpCombos,
	SetupBonusBoard,
	UnlockBonusBoards,
	FinishTutorial,
	GetSocial,
	Last
}

public enum ScrollMode
{
    None            = 0,
    Centering,
    EnsureVisible,
    Beginning,
}

public enum ScrollDir
{
    Forward         = 0,
    Backwards,
}

public enum SwipeDir 
{
    /// <summary>
    /// Invalid is 0, so an unset SwipeDir reads as no direction.
    /// </summary>
    Invalid         = 0,
    Left,
    Right,
    Up,
    Down
}

public enum ScoreBoardId
{
    None            = 0,
    MainScoreBoard,
    HighScoreBoard,
}

public enum PromptAction
{
	Buy,
	Close,
	/// <summary>
	/// Unknown is 100, which leaves room after Close (1) for new actions without renumbering.
	/// </summary>
	Unknown			= 100,
}

public enum UISound
{
	DefaultClick = 0,
	DefaultTick,
	MenuCategory,
	BallIncrement,
	PanelOpen,
	PanelSwitch,
	PanelClose,
	ScoreTick,
	Purchase,
	RewardTicket
}

public enum UnlockType
{
	WithTickets		= 0,
	WithIAP,
}

public enum TutorialCommand
{
	None			= 0,
	SkipTutorial,
	ActivateLaneChargers,
	ActivateStraightShot,
	FinishTutorial,
	PlayBonusBoard,
	HideGenericOverlay,
	NextMessage,
}

public enum TutorialSprite
{
	Undefined		= 0,
	TiltGraphic,
	LaneChargerButton,
	StraightShotButton
}

public enum PurchaseFlow
{
	PreTurn			= 0,
	InGame,
	Unknown			= 100
}

public enum PurchaseAction
{
	Buy				= 0,
	Cancel,	
	Unknown			= 100
}
