public enum UI	// overlays used in the game
{
	/// <summary>
	/// None is 0, so an unset UI field reads as no overlay.
	/// </summary>
	None	= 0,
	Loading,
	ShowVersus,
	GameSummary,
	PauseGame,
	Replay,
	InGameCoalsCompleted,
	ShowGoals,
	SelectMachine,
	PowerUpIAP,
	PowerUpRefill,
	Tutorial,
	Idle,
	ArcadeView
}
