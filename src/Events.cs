/*
 * Declares delegate signatures for game events: touch press, release and swipe input, game start,
 * scoring, pausing, replay, overlays, goals, power-ups, tutorial steps and player avatars.
 * Position arguments use UnityEngine's Vector2 and Vector3 types.
 */
using System.Collections.Generic;
using Cymetec.GDK;
using UnityEngine;

public delegate void OnPressEventHandler(Vector2 pos);
public delegate void OnReleaseEventHandler(Vector2 pos);
public delegate void OnSwipeEventHandler(SwipeDir dir, Vector2 startPos, Vector2 endPos, float velocity, float distance);
public delegate void OnStartingGameEventHandler(BonusItems selectedBonuses);
public delegate void OnScoredEventHandler(int hole, BonusFlags flags);
/// <summary>
/// Flags defaults to BonusFlags.None, so a call through this delegate may leave it out.
/// </summary>
public delegate void OnNewHighScoreEventHandler(int score, BonusFlags flags = BonusFlags.None);
public delegate void OnReplayGameEventHandler(bool enable);
public delegate void OnSelectMachineEventHandler(bool enable);
public delegate void OnPauseGameEventHandler(bool paused);
public delegate void OnShowRewardsEventHandler(bool enable, bool immediate);
public delegate void OnShowReplayScoreEventHandler(Vector3 pos, int points);
public delegate void OnShowVersusEventHandler(bool enable);
public delegate void OnShowOverlayEventHandler(bool show);
public delegate void OnShowGoalsEventHandler(bool preTurn, List<TrackedAchievement> goalsToShow);
public delegate void OnShowPowerUpIAPEventHandler(bool enable, PowerUpType powerUp);
public delegate void OnShowPowerUpRefillEventHandler(bool enable);
public delegate void OnPowerUpEnabledEventHandler(PowerUpType powerUp);
public delegate void OnRefreshPowerUpsEventHandler();
public delegate void OnShowThreeMoreEventHandler(bool enable);
public delegate void OnShowMachineNUXEventHandler();
public delegate void OnTutorialZoomEventHandler(Transform _zoom, float timeSecs);
public delegate void OnShowTutorialEventHandler(bool enable);
public delegate void OnShowMyArcadeEventHandler(bool enable);
public delegate void OnTutorialOverEventHandler();
/// <summary>
/// The player argument is PlayerIndex One (0) or Two (1).
/// </summary>
public delegate void OnUpdatePlayerAvatarEventHandler(PlayerIndex player, string playerId, Texture2D texture);

public delegate void OnShowAlternateIdleScreenEventHandler(SBGameController gdk, bool show);
public delegate void OnShowGenericNUXEventHandler(bool enable, string textMsg, GenericCallback callback);


public delegate void ReloadBallsEventHandler();
/// <summary>
/// This is the one signature here that returns a value. If several handlers are subscribed, the
/// call returns only the last handler's bool.
/// </summary>
public delegate bool OnWaitForThreeMoreEventHandler();
