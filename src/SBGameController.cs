using Cymetec.GDK;
using Cymetec.GDK.Extensions;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
///  CymetecGDK GameController for Skeeball
/// </summary>
public class SBGameController : GameController<SBTurnConfig, SBTurnState, SBTurnResults, SBPlayer>
{
    private GameManager _game = null;

    public static bool oldThrowStyle = false;
    public static bool debugLines = false;
    public static bool unlockAllMachines = false;
    private float turnStartTime;
    private float _loadtime = 0;

    private MachineLoadCallback bundleLoadErrorCallback;

    private AssetManifest_Game _gameManifestModel;
    public PowerUpType PowerUpPurchaseAttemptFlag;
    private Commodity _secretMachineCommodity;
    private int _keysEarned;
    private int _keysTotal;
    private bool _hasSentRequests;
    private SBAchievementsTracker achievementsTracker = new SBAchievementsTracker();

    public static event OnShowAlternateIdleScreenEventHandler OnShowAlternateIdleScreen;
    #region PUBLIC INTERFACE

    public int GetCommodityIdForKey(string key)
    {
        return Config.GetCommodityIdForKey(key);
    }

    public string GetCommodityKeyForId(int id)
    {
        return Config.GetCommodityKeyForId(id);
    }

    public List<KeyValuePair<string, int>> GetThisPlayerAwards()
    {
        List<KeyValuePair<string, int>> awards = new List<KeyValuePair<string, int>>();

        PlayerAward ticketAward = ThisPlayer.GetTicketAward(this);
        if (ticketAward != null)
        {
            awards.Add(new KeyValuePair<string, int>(ticketAward.CommodityKey, ticketAward.Quantity));
        }

        List<PlayerAward> powerUpAwards = ThisPlayer.GetPowerUpAwards(this);
        if (powerUpAwards != null)
        {
            for (int i = 0; i < powerUpAwards.Count; i++)
            {
                if (powerUpAwards[i].CommodityKey != "ExtraBall")
                {
                    awards.Add(new KeyValuePair<string, int>(powerUpAwards[i].CommodityKey, powerUpAwards[i].Quantity));
                }
            }
        }

        return awards;
    }

    public SkeeballTournamentMeta GetTournamentMetadata()
    {
        return new SkeeballTournamentMeta(Config.Tournament.Metadata);
    }

    public bool IsTablet
    {
        get
        {
            return _isTablet;
        }
    }

    public bool ShowMachineSelectTicketNuxOverlay
    {
        get
        {
            return CoreReady && Config.IsNewUser && Config.NewUserFlowCurrentRound == 3;
        }
    }

	public CymetecDeviceGameStatus DeviceGameStatus
	{
		get
		{
			return (CymetecDeviceGameStatus)Config.DeviceGameStatus;
		}
	}
    #endregion

    #region HANDLE_ASYNC_CMDS iOS
    public override void RestoreTurn()
    {
		LoadAssetManifestModel();

		PowerUpPurchaseAttemptFlag = PowerUpType.None;
        _game.OnRestoreTurn(Config, State);

        if (!DeterminePlayabilityAndHandleStatus())
        {
            return;
        }

        ClearAchievementTracking();
        RequestSummary();
        HandleRestoreTurnAnalytics();
        PreloadAd();
    }

    public override void NewTurn()
    {
		LoadAssetManifestModel();

		PowerUpPurchaseAttemptFlag = PowerUpType.None;
        if (!DeterminePlayabilityAndHandleStatus())
        {
            _game.OnShowScoreBoard(Config, State, false);
            if (!IsGameOver)
            {
                ShowOverlay();
            }
            return;
        }

        if (IsTournament)
        {
            _game.OnNewTournamentTurn(Config, State);
        }
        else
        {
            _game.OnNewTurn(Config, State);
        }

        ClearAchievementTracking();
        RequestSummary();
        PreloadAd();
    }

    public override void StartTutorial()
    {
		LoadAssetManifestModel();
        _game.OnNewTutorial(Config);
    }

    public override void ConfigureForFirstTurn()
    {
    }

    public override void WillInterrupt()
    {
        if (_game != null)
        {
            _game.OnSaveTurnState();
        }
    }

    public override void OnHarnessGUI()
    {
        if (GUILayout.Button("Test Scoring"))
        {
            _game.TestRoundString();
        }

        if (GUILayout.Button("Test MachineSelectConfig"))
        {
            Debug.Log(Config.GameSettings.GetMachineSelectConfig().Serialize());
        }

        bool newOldThrowStyle = GUILayout.Toggle(oldThrowStyle, "Old Throw Style");
        if (newOldThrowStyle != oldThrowStyle)
        {
            Cache.Save("oldThrowStyle", newOldThrowStyle);
            oldThrowStyle = newOldThrowStyle;

        }

        bool newDebugLines = GUILayout.Toggle(debugLines, "Enable Flick Path Debug");
        if (newDebugLines != debugLines)
        {
            Cache.Save("debugLines", newDebugLines);
            debugLines = newDebugLines;
        }

        if (GUILayout.Button("Delete Pinball Bucket"))
        {
            DeleteContentBucketFromDisc(GetMachineCommodity(MachineId.Pinball));
        }

        if (GUILayout.Button("Delete Candy Bucket"))
        {
            DeleteContentBucketFromDisc(GetMachineCommodity(MachineId.CandyLand));
        }

        bool newUnlockAllMachines = GUILayout.Toggle(unlockAllMachines, "All Machines Unlocked");
        if (newUnlockAllMachines != unlockAllMachines)
        {
            Cache.Save("unlockAllMachines", newUnlockAllMachines);
            unlockAllMachines = newUnlockAllMachines;
        }

	}

    public double GetBallPromptDisplayChance()
    {
        // ball prompt is dependent on whether the player is winning or losing
        bool isWinning = GameManager.Instance.IsCurrentPlayerWinningOrTied();
        return Config.GameSettings.GetBallPromptChanceForTurnIndex(isWinning, IsTournament, Config.CurrentTurnIndex);
    }

    public bool ShouldShowThreeMorePrompt()
    {
        double chance = GetBallPromptDisplayChance(); 
        return UnityEngine.Random.value <= chance;
    }

    private void HandlePerformanceMeasurements(Cymetec.GDK.BridgeMessage msg)
    {
        MeasuringTool.StopMeasuring(false);
        MeasuringTool.StartMeasuring(msg.ToString());
    }

    public override void PeekMessage(Bridge<SBTurnConfig, SBTurnState, SBTurnResults, SBPlayer>.BridgePacket bridgePacket)
    {

        Cymetec.GDK.BridgeMessage msg = (BridgeMessage)bridgePacket.Message;
        HandlePerformanceMeasurements(msg);

        // if we already have our game manager we need to do nothing
        if (_game != null)
        {
            return;
        }

        // if we receive core messages we need to load up the game before handling
        if (msg == BridgeMessage.CommandUnityNewTurn || msg == BridgeMessage.CommandUnityRestoreTurn ||
            msg == BridgeMessage.CommandUnityShowView || msg == BridgeMessage.CommandUnityStartTutorial)
        {
            PauseMessageQueue();
            if (OnShowAlternateIdleScreen != null)
            {
                OnShowAlternateIdleScreen(this, false);
            }
            Application.LoadLevelAsync("Skeeball");
        }
    }

    #endregion

    public void OnGameSceneLoaded(GameManager _gameManager)
    {
        _game = _gameManager;
        ResumeMessageQueue();
        GameSceneLoaded();
    }

    #region HANDLE_SYNC_CMDS

    public override void ShowView()
    {
        _game.OnShowArcadeView(Config);
    }

    public override void UpdatePlayerAvatar(SBPlayer player, Texture2D texture)
    {
        int playerIndex = -1;
        for (int i = 0; i < Config.Players.Count; i++)
        {
            if (Config.Players[i].PlayerId == player.PlayerId)
            {
                playerIndex = i;
                break;
            }
        }

        if (playerIndex > -1)
        {
            GameManager.PerformUpdatePlayerAvatar((PlayerIndex)playerIndex, player.PlayerId.ToString(), texture);
        }
    }

    public override void UpdateSettings()
    {
        if (_game != null)
        {
            _game.UpdateGameSettings(Config.GetTiltEnabled(), Config.SoundOn, Config.MusicOn);
        }
    }

    public override void IAPWillShow()
    {
        if (_game != null)
        {
            Logger.LogWarning("SBGameController.IAPWillShow", Logger.Channel.INVENTORY_COMMODITIES_IAP);
            _game.SetPausedForIAP(true);
        }
    }

    public override void IAPWillDismiss()
    {
        if (_game != null)
        {
            Logger.LogWarning("SBGameController.IAPWillDismiss", Logger.Channel.INVENTORY_COMMODITIES_IAP);
            _game.SetPausedForIAP(false);
        }
    }

    public override void ChatWillShow()
    {
        GameManager.PerformChatCountUpdated(UnReadMessageCount);
    }

    public override void ChatWillDismiss()
    {
        GameManager.PerformChatCountUpdated(UnReadMessageCount);
    }

    public override void AdWillShow()
    {
        if (_game != null)
        {
            _game.MuteAllSounds(true, true, true);
        }
    }

    public override void AdWillDismiss()
    {
        if (_game != null)
        {
            _game.UnMuteAllSounds(true, true, true);
        }
    }

    public override void BackButtonPressed()
    {
        if (_game != null)
        {
            _game.OnHandleBackButton();
        }
    }

    #endregion

    #region HANDLE_NOTIF_EVENTS

    public override void ChatUpdate()
    {
        GameManager.PerformChatCountUpdated(UnReadMessageCount);
    }


    public override void WillDismiss()
    {
        if (_game != null)
        {
            _game.StopAllSounds(false, true, true);
            _game.ResetTheGame(false);
            _game.ShowUI(UI.Loading, false, false);
        }
    }

    public override void ShowIdleScreen()
    {
        // if native code has reason to show the idle screen.
        // we should assume that the player is actually playing a cymetec game,
        // OR they are leaving our game to go do something else

        if (_game != null)
        {
            _game.ResetTheGame(false);
            _game.ShowUI(UI.Idle, false, false);
        }
        else
        {
            if (OnShowAlternateIdleScreen != null)
            { 
                OnShowAlternateIdleScreen(this, true);
            }
        }
    }
    #endregion

    #region GAMECONTROLLER MTHDS
    public override void Update()
    {
        _loadtime += Time.deltaTime;
        base.Update();
    }

    public override void Awake()
    {
        DontDestroyOnLoad(this);
        oldThrowStyle = Cache.Load<bool>("oldThrowStyle");
        debugLines = Cache.Load<bool>("debugLines");
        unlockAllMachines = Cache.Load<bool>("unlockAllMachines");
        base.Awake();
    }

    private int GetMyScore()
    {
        return GameManager.Instance.GetPlayerTotalScoreAnalytics((PlayerIndex)ThisPlayerIndex); 
    }

    private int GetTheirScore()
    {
        return GameManager.Instance.GetPlayerTotalScoreAnalytics((PlayerIndex)NotThisPlayerIndex);
    }

    public void ShowAdOrOverlay()
    {
        ShowAd();
        ShowOverlay();
    }

    #region Achievements
    public void EndTurnAndShowAd(bool endOfGame)
    {
        RequestSummary();

        HandleEndTurnAnalytics();
        EndTurn();

        if (!endOfGame)
        {
            ShowAdOrOverlay();
        }

        if (GameManager.Instance.IsLastTurn())
        {
            HandleGameEndAnalytics();
        }

        if(IsTournament)
        {
            int roundScore = GameManager.Instance.GetPlayerTotalScore((PlayerIndex)ThisPlayerIndex);
            if (roundScore > TournamentPersonalBestScore)
            {
                TrackCustomStatistic("TopTournamentScore", roundScore, AggregationMethodEnum.Max, ConditionEnum.TurnOver);
            }
        }
    }

    private void HandleDeviceRejectedGame()
    {
        Logger.Log("------------------------> HandleDeviceRejectedGame()", Logger.Channel.GAME_CALLBACKS);
    }

    private void HandleOpponentRejectedGame()
    {
        Logger.Log("------------------------> HandleOpponentRejectedGame()", Logger.Channel.GAME_CALLBACKS);
    }

    private void HandleDeviceResignedGame()
    {
        Logger.Log("------------------------> HandleDeviceResignedGame()", Logger.Channel.GAME_CALLBACKS);
    }

    private void HandleOpponentResignedGame()
    {
        Logger.Log("------------------------> HandleOpponentResignedGame()", Logger.Channel.GAME_CALLBACKS);
    }

    private void HandleWonGame()
    {
        Logger.Log("------------------------> HandleWonGame()", Logger.Channel.GAME_CALLBACKS);
    }

    private void HandleLostGame()
    {
        Logger.Log("------------------------> HandleLostGame()", Logger.Channel.GAME_CALLBACKS);
    }

    private void HandleTieGame()
    {
        Logger.Log("------------------------> HandleTieGame()", Logger.Channel.GAME_CALLBACKS);
    }

    private void HandleNotMyTurn()
    {
        Logger.Log("------------------------> HandleNotMyTurn()", Logger.Channel.GAME_CALLBACKS);
    }

    public bool DeterminePlayabilityAndHandleStatus()
    {
        if (IsPlayersTurnIndex != ThisPlayerIndex)
        {
            HandleNotMyTurn();
            return false;
        }

        switch(DeviceGameStatus)
        {
            case CymetecDeviceGameStatus.DeviceGameStatusDeviceRejected:
                HandleDeviceRejectedGame();
                break;
            case CymetecDeviceGameStatus.DeviceGameStatusOpponentResigned:
                HandleOpponentResignedGame();
                break;
            case CymetecDeviceGameStatus.DeviceGameStatusOpponentRejected:
                HandleOpponentRejectedGame();
                break;
            case CymetecDeviceGameStatus.DeviceGameStatusDeviceResigned:
                HandleDeviceResignedGame();
                break;
            case CymetecDeviceGameStatus.DeviceGameStatusDeviceWon:
            case CymetecDeviceGameStatus.DeviceGameStatusDeviceLost:
            case CymetecDeviceGameStatus.DeviceGameStatusTied:

                ComputeGameResults results = ComputeResults();

                // call specific handlers for each device-level event required
                if (results.isTie)
                {
                    HandleTieGame();
                }
                else
                {
                    if (results.winningPlayerIndex == ThisPlayerIndex)
                    {
                        HandleWonGame();
                    }
                    else
                    {
                        HandleLostGame();
                    }
                }

                break;

            case CymetecDeviceGameStatus.DeviceGameStatusPlaying:
                return true;
            case CymetecDeviceGameStatus.DeviceGameStatusEmpty:
            case CymetecDeviceGameStatus.DeviceGameStatusOpponentWon:
                return true;
        }
        return false;
    }

    public ComputeGameResults ComputeResults()
    {
        int thisScore = 0;
        int otherScore = 0;
        ComputeGameResults results = new ComputeGameResults();

        results.thisPlayerScore = thisScore;
        results.otherPlayerScore = otherScore;
        results.isGameOver = (Config.CurrentTurnIndex == 6);
        results.isTie = (thisScore == otherScore) && results.isGameOver;
        results.winningPlayerIndex = (thisScore == otherScore) ? (int?)null : ((thisScore > otherScore) ? ThisPlayerIndex : NotThisPlayerIndex);

        return results;
    }

    public override void AchievementComplete(Achievement achievement)
    {
        Logger.LogWarning("SBGameController_Achievements.AchievementComplete: " + achievement.Title + " (" + achievement.Metric + ")", Logger.Channel.ACHIEVEMENTS);
        achievementsTracker.UpdateCompletedAchievement(achievement);        
    }

    public override void AchievementSummary(List<Achievement> achievements)
    {
        if (achievements.Count > 0)
		{
            try
            {
                Logger.LogWarning("AchievementSummary - pop achievements Config.TurnEnded:" + Config.TurnEnded, Logger.Channel.DEBUG);
                achievementsTracker.AddSummaryAchs(achievements);
            }
            catch (Exception e)
             {
                Logger.LogError("SBGameController_Achievements.AchievementSummary: failed to parse achievement metadata\n" + e.StackTrace, Logger.Channel.ACHIEVEMENTS);
             }
        }
		else{
            Logger.LogWarning("SBGameController_Achievements.AchievementSummary: received no achievements", Logger.Channel.ACHIEVEMENTS);
        }
    }

    public List<TrackedAchievement> GetDisplayAchievements()
    {
        return achievementsTracker.GetDisplayAchs();
    }

    public void ClearAchievementTracking()
    {
        achievementsTracker.ResetConsecutiveAchCounters();

        if (CoreReady)
        {
            achievementsTracker.ClearAchLists();
        }
        else // in Dev mode no need to load server config and check incompleted achievements.
        {
            achievementsTracker.SetupDummyAchievementTracking();
        }
    }

    public void TrackRoundScore(int score)
    {

        //Section: RoundScores
        if (!CoreReady || Config.IsTutorial)
        {
            return;
        }

        if (score >= 9000)
        {
            TrackProgress(Config.GameId, "RoundScore", 9000);
            LogTracking("RoundScore", 9000);

        }
        else if (score >= 6000)
        {
            TrackProgress(Config.GameId, "RoundScore",6000);
            LogTracking("RoundScore", 6000);
        }
        else if (score >= 4000)
        {
            TrackProgress(Config.GameId, "RoundScore",4000);
            LogTracking("RoundScore", 4000);
        }
    }

    public void TrackTournamentScore(int score)
    {
        //Section: TournamentScore
        if (!CoreReady || Config.IsTutorial || score < 10000)
        {
            return;
        }
        TrackProgress(Config.GameId, "TournamentScore", score);
        LogTracking("TournamentScore", score);

    }

    public void TrackConsecutiveBuckets(string consecutiveBuckets)
    {
        //Section: Consecutive Buckets
        if (!CoreReady || Config.IsTutorial)
        {
            return;
        }

        if(string.IsNullOrEmpty(consecutiveBuckets))
        {
            achievementsTracker.ConsecutiveBucketsCounter.Clear();
            return;
        }

        try
        {
            int progressComplete = achievementsTracker.TrackConsecutiveAchievements(consecutiveBuckets, SBSchema.ConsecutiveBucketsArray, achievementsTracker.ConsecutiveBucketsCounter);
            if (progressComplete > -1)
            {
                TrackProgress(Config.GameId, consecutiveBuckets, progressComplete);
                LogTracking(consecutiveBuckets, progressComplete);
            }
        }
        catch 
        {
            Logger.LogError("Error while tracking consecutive buckets: " + consecutiveBuckets, Logger.Channel.ACHIEVEMENTS);
        }
    }

    public void TrackConsecutiveCupMultipliers(string cupMultiplier)
    {
        //Section: Consecutive Cups
        if (!CoreReady || Config.IsTutorial)
        {
            return;
        }

        if (cupMultiplier == null)
        {
            achievementsTracker.ConsecutiveCupCounter.Clear();
            return;
        }        

        int progressComplete = achievementsTracker.TrackConsecutiveAchievements(cupMultiplier, SBSchema.ConsecutiveCupsArray, achievementsTracker.ConsecutiveCupCounter);
        if (progressComplete > -1)
        {
            TrackProgress(Config.GameId, cupMultiplier, progressComplete);
            LogTracking(cupMultiplier, progressComplete);
        }
    }

    public void TrackCupMultipliers(string cupMultiplier)
    {
        //Section: Cup Multipliers
		if (!CoreReady || Config.IsTutorial || cupMultiplier == null)
        {
            return;
        }

        if (achievementsTracker.CheckIfAchIsIncomplete(cupMultiplier))
        {
            TrackProgress(Config.GameId, cupMultiplier,1);
            LogTracking(cupMultiplier, 1);
        }
    }

    public void TrackConsecutiveLaneMultipliers(string laneMultiplier)
    {
        //Section: Consecutive Lanes
        if (!CoreReady || Config.IsTutorial)
        {
            return;
        }

        if (laneMultiplier == null)
        {
            achievementsTracker.ConsecutiveLaneCounter.Clear();
            return;
        }

        int progressComplete = achievementsTracker.TrackConsecutiveAchievements(laneMultiplier, SBSchema.ConsecutiveLanesArray, achievementsTracker.ConsecutiveLaneCounter);
        if (progressComplete > -1)
        {
            TrackProgress(Config.GameId, laneMultiplier, progressComplete);
            LogTracking(laneMultiplier, progressComplete);
        }
    }

    public void TrackLaneMultipliers(string laneMultiplier)
    {
        //Section: Lane Multipliers
		if (!CoreReady || Config.IsTutorial || laneMultiplier == null)
        {
            return;
        }

        if (achievementsTracker.CheckIfAchIsIncomplete(laneMultiplier))
        {
            TrackProgress(Config.GameId, laneMultiplier, 1);
            LogTracking(laneMultiplier, 1);
        }
    }

    public void TrackStatsAchievement(string statsAchievement)
    {
		if (!CoreReady || Config.IsTutorial || statsAchievement == null || statsAchievement == string.Empty)
        {
            return;
        }

        if (statsAchievement == "TournamentScore" || achievementsTracker.CheckIfAchIsIncomplete(statsAchievement))
        {
            TrackProgress(Config.GameId, statsAchievement, 1);
            LogTracking(statsAchievement, 1);
        }
    }


    public void TrackMiscDailyAchievement(string dailyAchievement)
    {
        //Section: Daily Achievements
		if (!CoreReady || Config.IsTutorial)
        {
            return;
        }

        if (achievementsTracker.CheckIfAchIsIncomplete(dailyAchievement))
        {
            TrackProgress(Config.GameId, dailyAchievement, 1);
            LogTracking(dailyAchievement, 1);
        }
    }

    public void TrackDailyOneThrow(int score)
    {
        if (!CoreReady || Config == null || Config.IsTutorial || score < 800)
        {
            return;
        }

        string metricKey = string.Empty;
        if (score >= 4800)
        {
            metricKey = "Score4800PointsOneThrow";
        }
        else if (score >= 3200)
        {
            metricKey = "Score3200PointsOneThrow";

        }
        else if (score >= 2400)
        {
            metricKey = "Score2400PointsOneThrow";

        }
        else if (score >= 1600)
        {
            metricKey = "Score1600PointsOneThrow";

        }
        else if (score >= 800)
        {
            metricKey = "Score800PointsOneThrow";

        }
        if (!metricKey.Equals(string.Empty) && achievementsTracker.CheckIfAchIsIncomplete(metricKey))
        {
            TrackProgress(Config.GameId, metricKey, 1);
            LogTracking(metricKey, 1);
        }
        
    }


    public void TrackMachineSpecificDaily(string machineScored, int score)
    {
        if (!CoreReady || Config == null || Config.IsTutorial)
        {
            return;
        }
        
        string metricKey = string.Empty;

        switch (machineScored)
        {
            case "ScoreMachine4":
                if(score == 100)
                {
                    metricKey = "ScoreMachine4_100Bucket";
                }
                else if (score == 200)
                {
                    metricKey = "ScoreMachine4_200Bucket";
                }
                break;
            case "ScoreMachine5":
                if (score == 200)
                {
                    metricKey = "ScoreMachine5_200Bucket";
                }
                break;

            default:
                break;
        }

        if (!string.IsNullOrEmpty(metricKey) && achievementsTracker.CheckIfAchIsIncomplete(metricKey))
        {
            TrackProgress(Config.GameId, metricKey, score);
            LogTracking(metricKey, score);
        }
    }

    

    public void TrackScoreMachineAchievement(string scoreMachine, int score)
    {
        if (!CoreReady || Config.IsTutorial || score < 1)
        {
            return;
        }

        TrackProgress(Config.GameId, scoreMachine, score);
        LogTracking(scoreMachine, score);
    }

    public void TrackScoreBonusBoardAchievement(string scoreBonusBoard, int score)
    {
        if (!CoreReady || Config.IsTutorial || score < 1)
        {
            return;
        }

        TrackProgress(Config.GameId, scoreBonusBoard, score);
        LogTracking(scoreBonusBoard, score);

        if (score >= 2500)
        {
            if(achievementsTracker.CheckIfAchIsIncomplete("ScoreBonusBoardPoints"))
            {
                TrackProgress(Config.GameId, "ScoreBonusBoardPoints", 1);
                LogTracking("ScoreBonusBoardPoints", 1);
            }
        }
    }

    public void TrackBonusBoardTileOrCreep(string boardType, int tileOrCreepAmount)
    {
        if (!CoreReady || Config.IsTutorial  ||  tileOrCreepAmount ==0)
        {
            return;
        }
        string metricKey = string.Empty;

        if (boardType == "ScoreMachine1")
        {
            if (tileOrCreepAmount == 100 || tileOrCreepAmount == 200 || tileOrCreepAmount == 500)
            {
                metricKey = boardType + "BonusBoard" + tileOrCreepAmount + "Bucket";
            }
            else
            {
                Logger.LogError(tileOrCreepAmount + " not supported for " + boardType, Logger.Channel.ACHIEVEMENTS);
            }
        }
        else if (boardType == "ScoreMachine2")
        {
            if (tileOrCreepAmount == 50 || tileOrCreepAmount == 100 || tileOrCreepAmount == 200 || tileOrCreepAmount == 300)
            {
                metricKey = boardType + "BonusBoard" + tileOrCreepAmount + "Bucket";
            }
            else
            {
                Logger.LogError(tileOrCreepAmount + " not supported for " + boardType, Logger.Channel.ACHIEVEMENTS);
            }
        }
        else if (boardType == "ScoreMachine3")
        {
            if (tileOrCreepAmount == 200 || tileOrCreepAmount == 400 || tileOrCreepAmount == 600)
            {
                metricKey = boardType + "BonusBoard" + tileOrCreepAmount + "Bucket";
            }
            else
            {
                Logger.LogError(tileOrCreepAmount + " not supported for " + boardType, Logger.Channel.ACHIEVEMENTS);
            }
        }
        else if (boardType == "ScoreMachine4")
        {
            if (tileOrCreepAmount == 500)
            {
                metricKey = boardType + "BonusBoard" + tileOrCreepAmount + "Bucket";
            }
            else
            {
                Logger.LogError(tileOrCreepAmount + " not supported for " + boardType, Logger.Channel.ACHIEVEMENTS);
            }
        }

        if (!metricKey.Equals(string.Empty) && achievementsTracker.CheckIfAchIsIncomplete(metricKey))
        {
			TrackProgress(Config.GameId, metricKey, 1);
			LogTracking(boardType, tileOrCreepAmount);
        }
    }


    public void TrackPowerUpUse(PowerUpType powerUpType)
    {
        //Section: UsePowerup
        if (!CoreReady || Config.IsTutorial)
        {
            return;
        }

        string metricKey = string.Empty;
        switch (powerUpType)
        {
            case PowerUpType.ClusterBalls:
                metricKey = "UsePowerupE";
                break;
            case PowerUpType.SweetShot:
                metricKey = "UsePowerupC";
                break;
            case PowerUpType.LaneChargers:
                metricKey = "UsePowerupB";
                break;
            case PowerUpType.SlowMoBall:
                metricKey = "UsePowerupF";
                break;
            case PowerUpType.StraightShot:
                metricKey = "UsePowerupA";
                break;
            case PowerUpType.TripleBall:
                metricKey = "UsePowerupD";
                break;
            default:
                break;
        }

        if (!metricKey.Equals(string.Empty))
        {
            //StatsAchievement
            TrackCustomStatistic("PowerupsUsed", 1, AggregationMethodEnum.Add, ConditionEnum.TurnOver);
            //Daily
            if (achievementsTracker.CheckIfAchIsIncomplete("Daily" + metricKey))
            {
                LogTracking("Daily" + metricKey, 1);
                TrackProgress(Config.GameId, "Daily" + metricKey, 1);
            }
            //Regular
            TrackProgress(Config.GameId, metricKey, 1);
            LogTracking(metricKey, 1);
        }
    }

    private void LogTracking(string metricKey, int quantity)
    {
        Logger.LogWarning("TRACKING: " + metricKey + " " + quantity, Logger.Channel.ACHIEVEMENTS);
    }
    #endregion

    #region Analytics

    private int GetCommodityQuantity(string key)
    {
        var commodity = Config.GetCommodityForCommodityId(Config.GetCommodityIdForKey(key));
        if (commodity != null && commodity.CommodityId >= 0)
        {
            return commodity.Quantity;
        }
        
        Logger.LogError(string.Format("SBGameController: GetCommodityQuantity: could not find quantity of commodity with key = {0}", key), Logger.Channel.DEBUG);
        
        return 0;
    }

    private List<int> GetPowerupInventoryArray()
    {
        var powerUps = new List<int>();
        for (int i = 0; i < (int)PowerUpType.MaxTypes; ++i)
        {
            powerUps.Add(GetPowerUpCount((PowerUpType)i));
        }

        return powerUps;
    }

    public GameContextData GetGameContext()
    {
        try
        {
            var gameContext = new GameContextData();
            gameContext.GameId = this.Config.GameId;
            gameContext.PlayerId = this.ThisPlayer.PlayerId.ToString();
            gameContext.OpponentId = this.OtherPlayer.PlayerId.ToString();
            gameContext.BotGame = this.ThisPlayer.PlayerType == (int)Cymetec.GDK.PlayerType.Robot; 
            gameContext.Tournament = this.IsTournament;
            gameContext.NUXgame = this.Config.IsNewUser;
            gameContext.Phantom = this.Config.StartGameContext == (int)StartContextEnum.PhantomFacebookFriend;          
            gameContext.StartContext = ((StartContextEnum)this.Config.StartGameContext).ToString();
            gameContext.MyScore = GetMyScore();
            gameContext.TheirScore = GetTheirScore();
            gameContext.ScoreDifferential = gameContext.MyScore - gameContext.TheirScore;
            gameContext.TurnIndex = this.Config.CurrentTurnIndex;
            gameContext.RoundNumber = (this.Config.CurrentTurnIndex - 1) / 2;
            gameContext.TimeStamp = DateTime.Now;
            gameContext.TicketsHeld = GetTicketBalance();
            gameContext.TokensHeld = GetTokenBalance();
            gameContext.PowerupInventory = GetPowerupInventoryArray();

            return gameContext;
        }
        catch (System.Exception ex)
        {
            Logger.LogException(ex);
            Logger.LogError("GetGameContext: error", Logger.Channel.ANALYTICS);
            return new GameContextData();
        }
    }

    private string GetKeyForId(int commodityId)
    {
        return Config.GetCommodityKeyForId(commodityId);
    }

    private string GetWonItems()
    {
        string wonItemsStr = string.Empty;

        if (ThisPlayer.Awards == null)
        {
            return wonItemsStr;
        }

        // non power-up awards are passed as strings
        for (int i = 0; i < ThisPlayer.Awards.Count; ++i)
        {
            if (!wonItemsStr.Equals(string.Empty))
            {
                wonItemsStr += "|";
            }
            wonItemsStr += GetKeyForId(ThisPlayer.Awards[i].CommodityId) + " ; " + ThisPlayer.Awards[i].Quantity;
        }

        Logger.Log("SBGameController_Analytics.GetWonItems Using wonItemsStr: " + wonItemsStr, Logger.Channel.ANALYTICS);
 
        return wonItemsStr;
    }

    private bool IsDisplayingOnSaleBadge()
    {
        try
        {
            var machineEntries = this.Config.GameSettings.GetMachineSelectConfig().MachineEntries;
            for (int i = 0; i < machineEntries.Count; ++i)
            {
                if (machineEntries[i].Badge == SBSchema.BadgeType.OnSale)
                {
                    return true;
                }
            }
        }
        catch (System.Exception ex)
        {
            Logger.LogException(ex);
            Logger.LogError("SBGameController: IsDisplayingOnSaleBadge: failed inspect machine entries", Logger.Channel.ANALYTICS);
            return false;
        }

        return false;
    }

    public void Analytics_MachineSelect_VersionMismatch(int applicationVersion, int contentVersion)
    {
        SBAnalytics.GetMachineSelectionEvent().VersionMismatches.Add(string.Format("Application Version: {0} Content Version {1}", applicationVersion, contentVersion));
    }

    public void Analytics_MachineSelect_DownloadFailure(string reasonDescription)
    {
        var analyticsModel = SBAnalytics.GetMachineSelectionEvent();

        string os = "Editor";
#if UNITY_ANDROID
		os = "Android";
#elif UNITY_IPHONE
		os = "Ios";
#endif

        analyticsModel.DownloadFailureReasons.Add(string.Format("[{0}|{1}] {2}", os, Config.ClientVersion, reasonDescription));
        analyticsModel.NumDownloadFailures++;

        SBAnalytics.SendMachineSelectionEvent();
    }

    public void Analytics_MachineSelect_AttemptPurchaseWithTickets()
    {
        SBAnalytics.GetMachineSelectionEvent().PurchaseClicksTickets++;
    }

    public void Analytics_MachineSelect_AttemptPurchaseWithDollars()
    {
        SBAnalytics.GetMachineSelectionEvent().PurchaseClicksDollars++;
    }

    public void Analytics_MachineSelect_DownloadSuccess(float downloadTimeInSeconds)
    {
        var analyticsModel = SBAnalytics.GetMachineSelectionEvent();
        analyticsModel.NumDownloadSuccesses++;
        analyticsModel.DownloadTimes.Add(downloadTimeInSeconds);
    }

    public void Analytics_MachineSelect_DownloadRequested()
    {
        SBAnalytics.GetMachineSelectionEvent().NumDownloadRequests++;
    }

    public void Analytics_MachineSelect_UnlockedMachine(string machineName)
    {
        SBAnalytics.GetMachineSelectionEvent().MachinesUnlockedByPlayer.Add(machineName);
    }

    public void Analytics_MachineSelect_MadeSelection()
    {
        SBAnalytics.GetMachineSelectionEvent().NumMachineSelections++;
    }

    public void Analytics_MachineSelect_Swipe(bool left)
    {
        var analyticsModel = SBAnalytics.GetMachineSelectionEvent();
        if (left)
        {
            analyticsModel.SwipesLeft++;
        }
        else
        {
            analyticsModel.SwipesRight++;
        }
    }
    
    public void Analytics_MachineSelect_PurchaseWithDollars(float dollarsSpent)
    {
        var machineSelectionEvent = SBAnalytics.GetMachineSelectionEvent();

        // only deal with cents 
        machineSelectionEvent.MoneySpentInCents += (int)(dollarsSpent * 100.0f);
    }

    public void HandleEnterMachineSelect()
    {
        if(!Config.Valid)
        {
            Logger.LogWarning("Config invalid; abort analytics HandleEnterMachineSelect", Logger.Channel.ANALYTICS);
            return;
        }

        SBAnalytics.ResetMachineSelectionEvent();
        var machineSel = SBAnalytics.GetMachineSelectionEvent();
        Serialization.ShallowCopy(GetGameContext(), machineSel);
        machineSel.DisplayedOnSaleBadge = IsDisplayingOnSaleBadge();
    }

    public void HandleLeaveMachineSelect()
    {
        var machineSel = SBAnalytics.GetMachineSelectionEvent();
        machineSel.TicketsHeldAfterSelection = GetTicketBalance();
        machineSel.TicketsSpent = machineSel.TicketsHeld - machineSel.TicketsHeldAfterSelection;

        SBAnalytics.SendMachineSelectionEvent();
    }

    public void HandleGameStartAnalytics()
    {
        try
        {
            if (Config.IsTutorial)
            {
                return;
            }

            SBAnalytics.ResetGameStartEvent();
            var gameStart = SBAnalytics.GetGameStartEvent();
            Serialization.ShallowCopy(GetGameContext(), gameStart);
            //--
            gameStart.Machine = GameManager.GetMachineManager().GetActiveMachineName();
            
            SBAnalytics.SendGameStartEvent();
        }
        catch (System.Exception ex)
        {
            Logger.LogException(ex);
            Logger.LogError("HandleGameStartAnalytics ERROR", Logger.Channel.ANALYTICS);
        }
    }

    public void HandleExtraBallsPurchaseFlow(PromptAction action)
    {
        try
        {
            SBAnalytics.ResetExtraBallsPromptEvent();
            var analyticsModel = SBAnalytics.GetExtraBallsPromptEvent();
            Serialization.ShallowCopy(GetGameContext(), analyticsModel);
            analyticsModel.PromptAction = action;
            analyticsModel.DisplayChance = (float)GetBallPromptDisplayChance();
            analyticsModel.NumExtraBalls = GetCommodityQuantity("ExtraBall");
            analyticsModel.Price = (float)PowerUps.GetPowerUpCost(PowerUpType.ThreeMoreBalls);

            SBAnalytics.SendExtraBallsPromptEvent();
        }
        catch (System.Exception ex)
        {
            Logger.LogException(ex);
            Logger.LogError("HandleExtraBallsPurchaseFlow: error", Logger.Channel.ANALYTICS);
        }
    }

    public void HandlePowerupPurchaseFlow(PurchaseAction action, PurchaseFlow flow, PowerUpType selectedPowerup)
    {
        try        
        {
            SBAnalytics.ResetPowerupPurchaseEvent();
            var analyticsModel = SBAnalytics.GetPowerupPurchaseEvent();
            Serialization.ShallowCopy(GetGameContext(), analyticsModel);
            //--
            analyticsModel.PurchaseAction = action;
            analyticsModel.PurchaseFlow = flow;
            analyticsModel.NumPowerups = GetPowerUpPurchaseQuantity(selectedPowerup);
            analyticsModel.Price = (float)PowerUps.GetPowerUpCost(selectedPowerup);
            analyticsModel.PowerupName = selectedPowerup.ToString();
            analyticsModel.MachineName = GameManager.GetActiveMachine().machineId.ToString();
            SBAnalytics.SendPowerupPurchaseEvent();
        }
        catch (System.Exception ex)
        {
            Logger.LogException(ex);
            Logger.LogError("HandlePowerupPurchaseFlow: error", Logger.Channel.ANALYTICS);
        }
    }

    public void HandleTutorialStep(int step, int durationInSeconds, string notes)
    {
        try
        {
            SBAnalytics.SendTutorialStepEvent(step, durationInSeconds, notes);
        }
        catch (System.Exception ex)
        {
            Logger.LogException(ex);
            Logger.LogError("HandleNextTutorialStep: error", Logger.Channel.ANALYTICS);
        }
    }

    public void HandleGameEndAnalytics()
    {
        try
        {
            SBAnalytics.ResetGameEndEvent();
            var analyticsModel = SBAnalytics.GetGameEndEvent();
            Serialization.ShallowCopy(GetGameContext(), analyticsModel);
            //--
            analyticsModel.NumPowerUpsHeldPostRound = GetNumInventoryPowerUps();
            analyticsModel.WinningPlayer = (GetMyScore() > GetTheirScore()) ? "Player" + ThisPlayerIndex.ToString() : "Player" + NotThisPlayerIndex.ToString();
            analyticsModel.Machine = GameManager.GetMachineManager().GetActiveMachineName();

            if (!Config.IsTutorial)
            {
                SBAnalytics.SendGameEndEvent();
            }
        }
        catch (System.Exception ex)
        {
            Logger.LogException(ex);
            Logger.LogError("HandleGameEndAnalytics ERROR", Logger.Channel.ANALYTICS);
        }
    }

    public void HandleNewTurnAnalytics()
    {
        try
        {
            SBAnalytics.ResetTurnEndEvent();
            SBAnalytics.GetTurnEndEvent().Machine = GameManager.GetMachineManager().GetActiveMachineName();

            this.turnStartTime = Time.time;
        }
        catch (System.Exception ex)
        {
            Logger.LogException(ex);
            Logger.LogError("HandleNewTurnAnalytics ERROR", Logger.Channel.ANALYTICS);
        }
    }

    public void HandleRestoreTurnAnalytics()
    {
        try
        {
            if (State.turnEndEvent == null)
            {
                HandleNewTurnAnalytics(); // HandleNewTurnAnalytics sets things up. 
                return;
            }

            SBAnalytics.RestoreTurnEndEvent(this.State.turnEndEvent);
        }
        catch (System.Exception ex)
        {
            Logger.LogException(ex);
            Logger.LogError("HandleRestoreTurnAnalytics ERROR", Logger.Channel.ANALYTICS);
        }
    }

    public void HandleEndTurnAnalytics()
    {
        if (Config.IsTutorial)
        {
            return;
        }

        try
        {
            var analyticsModel = SBAnalytics.GetTurnEndEvent();
            analyticsModel.Score = GetMyScore();
            analyticsModel.Duration = Mathf.CeilToInt(Time.time - this.turnStartTime);
            Serialization.ShallowCopy(Results.BoardData, analyticsModel);
            Serialization.ShallowCopy(Results.BonusData, analyticsModel);
            Serialization.ShallowCopy(GetGameContext(), analyticsModel);

            SBAnalytics.SendTurnEndEvent();
        }
        catch (System.Exception ex)
        {
            Logger.LogException(ex);
            Logger.LogError("HandleEndTurnAnalytics ERROR", Logger.Channel.ANALYTICS);
        }
    }

    public void HandleForfeitFlow(ForfeitAction action)
    {
        try
        {
            SBAnalytics.SendForfeitEvent(action, GetGameContext());
        }
        catch (System.Exception ex)
        {
            Logger.LogException(ex);
            Logger.LogError("HandleForfeitFlow ERROR", Logger.Channel.ANALYTICS);
        }
    }

    #region TurnEndEvent Session Analytics

    public void Analytics_SetBonusBoardScore(int score)
    {
        SBAnalytics.GetTurnEndEvent().BonusBoardScore = score;
    }

    public void Analytics_OnPowerUpUsed(PowerUpType powerUp)
    {
        string key = PowerUps.GetPowerUpCommodityKey(powerUp);

        SBAnalytics.GetTurnEndEvent().UsedPowerupCommodityKeys.Add(key);
    }

    public void Analytics_OnChat()
    {
        SBAnalytics.GetTurnEndEvent().Chat = true;
    }

    public void Analytics_OnExtraBallShown()
    {
        SBAnalytics.GetTurnEndEvent().FreeBallCupShown++;
    }

    public void Analytics_SweetShotCupSuccess()
    {
        SBAnalytics.GetTurnEndEvent().SweetShotCupSuccess++;
    }

    public void Analytics_OnAchievementEarned(string achievementMetric)
    {
        SBAnalytics.GetTurnEndEvent().AchievementStatEarned.Add(achievementMetric);
    }

    public void Analytics_OnDailyAchievementEarned(string achievementMetric)
    {
        SBAnalytics.GetTurnEndEvent().DailyAchievements.Add(achievementMetric);
    }

    public void Analytics_OnThrowComplete(int score)
    {
        SBAnalytics.GetTurnEndEvent().ThrowByThrowScore.Add(score);
    }
    #endregion

    public void OnLevelWasLoaded(int level)
    {
        if (level != 0)
        {
            TrackFirstLoadTime((int)_loadtime);
        }
    }
    #endregion
    #endregion

    #region Content
    
    private void LoadAssetManifestModel()
    {
        if (_gameManifestModel != null)
        {
            return;
        }
        
        // local asset manifest
        string assetManifestName = "skeeball_manifest_Mac.json";
#if UNITY_ANDROID
        assetManifestName = "skeeball_manifest_Android.json";
#endif

        Action<string> onError = (errorMsg) => Logger.LogError("LoadAssetManifestModel - Could not load AssetManifest: " + errorMsg, Logger.Channel.ASSET_LOADING);
        Action<AssetManifest_Game> onComplete = (manifest) => {

            Logger.Log("Asset Manifest loaded for game id: " + manifest.id, Logger.Channel.ASSET_LOADING);
            _gameManifestModel = manifest;
        };

        GetGameManifestViaWWW("streamingassets://" + assetManifestName, onComplete, onError);
    }

    private Commodity GetMachineCommodity(MachineId machineId, bool forceLoadFromStreamingAssets = false)
    {
        Commodity machineCommodity;
        string machineName = machineId + "Machine";
        if (!CoreReady)
        {
            // for dev mode, spoof a commodity but always load from streaming assets
            machineCommodity = new Commodity();
            machineCommodity.CommodityKey = machineId + "Machine";
            string host = "http://content-preview.example";
            int requiredVersion = 1;
            machineCommodity.ContentUrl = System.IO.Path.Combine(host, machineName);
            machineCommodity.ContentUrl = System.IO.Path.Combine(machineCommodity.ContentUrl, "<platform>");
            machineCommodity.ContentUrl = System.IO.Path.Combine(machineCommodity.ContentUrl, requiredVersion.ToString());
            machineCommodity.ContentUrl = System.IO.Path.Combine(machineCommodity.ContentUrl, machineName + ".assetbundle.zip");

            machineCommodity.HasDownloadableContent = true;
            machineCommodity.ContentPath = "streamingassets://" + machineName;
        }
        else
        {
            machineCommodity = this.Config.GetCommodityForCommodityKey(GameManager.GetMachineCommodityKey(machineId));

            if (machineCommodity == null)
            {
                Logger.LogError("GetSpoofedContentCommodity - could not retrieve Commodity for " + machineId, Logger.Channel.ASSET_LOADING);
                return null;
            }
        }

        if (forceLoadFromStreamingAssets)
        {
            machineCommodity.ContentPath = "streamingassets://" + machineName;
        }
        return machineCommodity;
    }

    public void DiscardMachineAssetBundle(MachineId machineId, bool removeSceneReferences)
    {
        // delay of 1 frame
        DiscardMachineAssetBundle(machineId, removeSceneReferences, 0.0f);
    }

    public void DiscardMachineAssetBundle(MachineId machineId, bool removeSceneReferences, float delay)
    {
        Logger.LogWarning("DiscardMachineAssetBundle machineId: " + machineId + " removeSceneReferences: " + removeSceneReferences, Logger.Channel.ASSET_LOADING);
        var commodity = GetMachineCommodity(machineId);
        if (commodity == null)
        {
            Logger.LogError("DiscardMachineAssetBundle - Invalid commodity for machine: " + machineId, Logger.Channel.ASSET_LOADING);
            return;
        }

        StartCoroutine(DiscardMachineAssetBundleDelayedRoutine(commodity, false, delay));
    }

    public void LoadMachinePrefab(MachineId machineId, MachineLoadCallback onMachineLoad)
    {
        StartCoroutine(LoadMachinePrefabRoutine(machineId, onMachineLoad));
    }
    
    private IEnumerator LoadMachinePrefabRoutine(MachineId machineId, MachineLoadCallback onMachineLoad)
    {
        while (_gameManifestModel == null)
        {
            // spin this loop - manifest is loaded clientside almost immediately, but this thread could have
            // started before that had finished
            Logger.Log("LoadMachinePrefabRoutine - Manifest not loaded, spin this loop untill it is", Logger.Channel.ASSET_LOADING);
            yield return new WaitForSeconds(0.1f);
        }

        string machineName = machineId + "Machine";
        var commodity = GetMachineCommodity(machineId);
        if (commodity == null || string.IsNullOrEmpty(commodity.ContentUrl))
        {
            if (commodity == null)
            {
                Logger.LogError("LoadMachinePrefabRoutine - Commodity not defined for " + machineId, Logger.Channel.ASSET_LOADING);
                Analytics_MachineSelect_DownloadFailure("Commodity not defined for " + machineName);
            }
            else if (string.IsNullOrEmpty(commodity.ContentUrl))
            {
                Logger.LogError("LoadMachinePrefabRoutine - Commodity.ContentUrl not defined for " + machineId, Logger.Channel.ASSET_LOADING);
                Analytics_MachineSelect_DownloadFailure("Commodity.ContentUrl not defined for " + machineName);
            }
            PromptUpgrade();
            onMachineLoad(MachineLoadStatus.Failure);
            yield break;
        }

        int requiredVersion = commodity.GetContentUrlVersion();
        // if we successfully pulled an AssetManifest model
        if (_gameManifestModel == null)
        {
            // the player is missing their manifest file from their install
            Logger.LogError("LoadMachinePrefabRoutine - AssetManifest_Game could not be retrieved for " + machineName, Logger.Channel.ASSET_LOADING);
            Analytics_MachineSelect_DownloadFailure("AssetManifest_Game could not be retrieved for " + machineName);
            onMachineLoad(MachineLoadStatus.Failure);
            yield break;
        }
        else
        {
            string platform = Cymetec.GDK.BundlePlatform.Ios.ToString();

#if UNITY_ANDROID
            platform = Cymetec.GDK.BundlePlatform.Android.ToString();
#endif
            // if we made it to this point, then we should be able to guarantee we pressed the 
            // machine asset from disk
            // since we were able to properly source an asset manifest from Game assets
            if (_gameManifestModel != null)
            {
                AssetManifest_Bundle bundleModel = _gameManifestModel.GetBundle(machineName, platform);
                if (bundleModel == null)
                {
                    Logger.LogError("LoadMachinePrefabRoutine - AssetManifest_Bundle could not be retreived for " + machineName, Logger.Channel.ASSET_LOADING);
                    Analytics_MachineSelect_VersionMismatch(-1, requiredVersion);
                    Analytics_MachineSelect_DownloadFailure("AssetManifest_Bundle could not be retrieved for " + machineName);
                    PromptUpgrade();
                    onMachineLoad(MachineLoadStatus.Failure);
                    yield break;
                }

                // requiredVersion is dated if the provided URL does not match the asset manifest for a given machine
                if (!commodity.ContentUrl.StartsWith("streamingassets:")) //we only want to consider requered version when we are actually going to download
                {
                    if (requiredVersion > bundleModel.version)
                    {
                        Logger.LogError(string.Format("GameController_Content.LoadMachinePrefabRoutine - requiredVersion is dated for {0}. App's required version: {1}, ContentUrl version: {2}", commodity.CommodityKey, bundleModel.version, requiredVersion), Logger.Channel.ASSET_LOADING);
                        Analytics_MachineSelect_VersionMismatch(bundleModel.version, requiredVersion);
                        Analytics_MachineSelect_DownloadFailure(string.Format("Version mismatch(A) for {0}. bundleModel.version:{1}, contentUrlVersion:{2}", machineName, bundleModel.version, requiredVersion));
                        PromptUpgrade();
                        onMachineLoad(MachineLoadStatus.Failure);
                        yield break;
                    }
                    else if (requiredVersion < bundleModel.version)
                    {
                        Analytics_MachineSelect_VersionMismatch(bundleModel.version, requiredVersion);
                        Analytics_MachineSelect_DownloadFailure(string.Format("Version mismatch(B) for {0}. bundleModel.version:{1}, contentUrlVersion:{2}", machineName, bundleModel.version, requiredVersion));
                    }
                }
            }
        }

        // Asset Bundle download failure event handling 
        Action<string> downloadCancelHandler = delegate (string canceledContentUrl)
        {
			Logger.LogWarning("Machine bucket download CANCELED: " + canceledContentUrl, Logger.Channel.ASSET_LOADING);
            if (onMachineLoad != null)
            {
                Analytics_MachineSelect_DownloadFailure("Download Cancelled got " + machineName);
                bundleLoadErrorCallback = onMachineLoad;
                if (!IsFirstTurn)
                {
                    onMachineLoad(MachineLoadStatus.Failure);
                }
                else
                {
                    GameManager.Instance.ShowGenericOverlay(true, "Download canceled. Make a selection to play another round",
                                                            new GenericCallback(OnLoadErrorDialogDismiss));
                }
            }
        };

        // Machine failure event handling 
        Action<string> bucketFailureHandler = delegate (string failedContentUrl)
        {
            Logger.LogError("Machine Bucket download FAILURE: " + failedContentUrl, Logger.Channel.ASSET_LOADING);
            if (onMachineLoad != null)
            {
                Analytics_MachineSelect_DownloadFailure(string.Format("Bucket retrieval failure for {0} from {1}", machineName, commodity.ContentUrl));
                onMachineLoad(MachineLoadStatus.Failure);
            }
        };

        // Machine success event handling 
        Action<ContentBucket> bucketSuccessHandler = delegate (ContentBucket content)
        {
            Logger.LogWarning("Machine Bucket load SUCCESS", Logger.Channel.ASSET_LOADING);
            if (!float.IsNaN(content.DownloadDuration))
            {
                Analytics_MachineSelect_DownloadSuccess(content.DownloadDuration);
            }

            // failure event handling
            Action onAssetBundleError = delegate
            {
                Logger.LogError("Failed to get AssetBundle " + machineName, Logger.Channel.ASSET_LOADING);

                // discard partial machines instances
                DiscardMachineAssetBundle(machineId, false);
                DeleteContentBucketFromDisc(commodity);

                Analytics_MachineSelect_DownloadFailure("Bundle retrieval failure for " + machineName);

                // handle machine not loaded
                if (onMachineLoad != null)
                {
                    bundleLoadErrorCallback = onMachineLoad;
                    GameManager.Instance.ShowGenericOverlay(true, "Something went wrong trying to load this machine - please try again (1)", new GenericCallback(OnLoadErrorDialogDismiss));
                }
            };

            Action<AssetBundle> onAssetBundleLoaded = delegate (AssetBundle assetBundle)
            {
                Logger.LogWarning("Get AssetBundle success "+machineName, Logger.Channel.ASSET_LOADING);
                var go = assetBundle.Load(machineName) as GameObject;
                if (!GameManager.GetMachineManager().AddCachedMachine(go, onMachineLoad != null))
                {
                    if (onMachineLoad != null)
                    {
                        bundleLoadErrorCallback = onMachineLoad;
                        GameManager.Instance.ShowGenericOverlay(true, "Something went wrong trying to load this machine - please try again (2)", new GenericCallback(OnLoadErrorDialogDismiss));
                    }
                }
                else if (onMachineLoad != null)
                {
                    onMachineLoad(MachineLoadStatus.Ready);
                }
            };

            // request the asset bundle
            content.GetAssetBundleWithFileName(onAssetBundleLoaded, onAssetBundleError, machineId+"Machine.assetbundle");
        };

        // request the machine for download
        RequestContentBucketForCommodity(commodity, bucketSuccessHandler, bucketFailureHandler, downloadCancelHandler);
    }

    public bool IsMachinePrefabOnDisk(MachineId machineId)
    {
        return IsContentOnDiskForCommodity(GetMachineCommodity(machineId));
    }

	private IEnumerator DiscardMachineAssetBundleDelayedRoutine(Commodity commodity, bool removeSceneReferences, float delay)
    {
        yield return new WaitForSeconds(delay);
        Logger.Log("DiscardMachineAssetBundleDelayedRoutine - unloading assetbundle and resources with delay of " + delay + " seconds", Logger.Channel.ASSET_LOADING);
        if (!string.IsNullOrEmpty(commodity.ContentUrl))
        {
            UnloadContentBucketForCommodity(commodity, removeSceneReferences);
        }
        Resources.UnloadUnusedAssets();
    }

    private void OnLoadErrorDialogDismiss()
    {
        // unknown error while loading level but appears to have loaded so we just continue with the error handler
        if (bundleLoadErrorCallback != null)
        {
            if (!_game.IsSelectingMachine())
            {
                bundleLoadErrorCallback(MachineLoadStatus.Failure);
            }
            
            bundleLoadErrorCallback = null;
        }
    }

    private string GetRandomPowerupCommodityKey()
    {
        return "BasketballMachine";
    }

    public void AwardPowerupsForEndOfNUF()
    {
        // powerupper award is to be given for NUF end
        int quantityPowerUps = SBSchema.SBConstants.NUFPowerupAwardQuantity;
        string randomPowerUpKey = GetRandomPowerupCommodityKey();

        AdjustInventoryQuantity(randomPowerUpKey, quantityPowerUps, "End of NUF powerup award", true);
    }

    // Secret Machine Stuff
    public bool SecretMachineIsAvailableForPurchase()
    {
        if (GetInventoryQuantity("JungleMachine") > 0 || GetInventoryQuantity("SecretMachine") > 0)
        {
            return false;
        }

        return _secretMachineCommodity != null;
    }

    public void AttemptPurchaseSecretMachine()
    {
        if (_secretMachineCommodity == null)
        {
            Logger.LogError("AttemptPurchaseSecretMachine: secretMachineCommodity is null. It is not available for purchase", Logger.Channel.INVENTORY_COMMODITIES_IAP);
            return;
        }

        PurchaseCommodity(_secretMachineCommodity, false);
    }

    public bool SecretMachineIsKeyPurchase()
    {
        if (_secretMachineCommodity == null)
        {
            return false;
        }

        return _secretMachineCommodity.DenominationCommodityKey == "Key";
    }

    public string GetSecretMachinePrice()
    {
        if (!SecretMachineIsAvailableForPurchase())
        {
            return string.Empty;
        }

        string denomination = _secretMachineCommodity.DenominationCommodityKey;
        if (denomination == "USD")
        {
            return string.Format("${0}", _secretMachineCommodity.Price.ToString("F2"));
        }
        else if (denomination == "Key")
        {
            return "UNLOCK";
        }
        else
        {
            Logger.LogError(string.Format("secretMachineCommidity has unrecognized DenominationCommodityKey {0}", denomination), Logger.Channel.INVENTORY_COMMODITIES_IAP);
            return string.Empty;
        }        
    }

    public SBGameController.SBTournamentStanding TournamentGetStanding(int playerScore, out int scoreToBeat)
	{
		if(Config == null || Config.Tournament == null)
		{
			scoreToBeat = playerScore;
			return SBTournamentStanding.None;
		}

		int tourneyScore = Mathf.Max(playerScore, Config.Tournament.Standings.PlayerHighScore);

		if(tourneyScore >= Config.Tournament.Standings.GrandPrizeScore)
		{
			scoreToBeat = Config.Tournament.Standings.GrandPrizeScore;
			return SBTournamentStanding.GrandPrize;
		}
		else if(tourneyScore >= Config.Tournament.Standings.PlaceScore)
		{
			scoreToBeat = Config.Tournament.Standings.PlaceScore;
			return SBTournamentStanding.Placed;
		}
		else if(tourneyScore >= Config.Tournament.Standings.HonorableMentionScore)
		{
			scoreToBeat = Config.Tournament.Standings.HonorableMentionScore;
			return SBTournamentStanding.HonorableMention;
		}
		else if(playerScore > Config.Tournament.Standings.PlayerHighScore)
		{
			scoreToBeat = Config.Tournament.Standings.PlayerHighScore; 
			return SBTournamentStanding.NewHighScore;
		}
        else
        {
			scoreToBeat = playerScore;
			return SBTournamentStanding.None;
		}
	}

    public class ComputeGameResults
    {
        public int thisPlayerScore;
        public int otherPlayerScore;
        public int? winningPlayerIndex;
        public bool isTie;
        public bool isGameOver;
    }

    public enum SBTournamentStanding
    {
        None,
        NewHighScore,
        Placed,
        HonorableMention,
        GrandPrize,
    }

	public string TournamentPlayerToBeat
	{
		get
		{
            if (Config == null ||
                Config.Tournament == null ||
                Config.Tournament.BuddiesStandings == null ||
                Config.Tournament.BuddiesStandings.TopPlayer == null)
            {
                return string.Empty;
            }

            return Config.Tournament.BuddiesStandings.TopPlayer.PlayerName.ToUpper();
		}
	}

	public int TournamentPlayerToBeatScore
	{
		get
		{
            if (Config == null ||
                Config.Tournament == null ||
                Config.Tournament.BuddiesStandings == null ||
                Config.Tournament.BuddiesStandings.TopPlayer == null)
            {
                return 0;
            }

            return Config.Tournament.BuddiesStandings.TopScore;
		}
	}

    public int TournamentPersonalBestScore
	{
		get
		{
			if(Config == null || Config.Tournament == null)
			{
				return 0;
			}

			return Config.Tournament.Standings.PlayerHighScore;
		}
	}

	public bool TournamentIsOver
	{
		get
		{
			if(Config != null &&
				Config.IsTournament &&
				DeviceGameStatus == CymetecDeviceGameStatus.DeviceGameStatusDeviceWon)
			{
				return true;
			}

			return false;
		}
	}

    public int GetKeysTotal()
    {
        return _keysTotal;
    }

    public int GetKeysEarned()
    {
        return Math.Min(GetInventoryQuantity("Key"), 5);
    }

    public bool ShouldShowRemindFriends()
    {
        return _hasSentRequests;
    }

    #region CALLBACKS

    public override void ReceivedSecretMachineInfo(Commodity secretMachineCommodity, int keysTotal, int keysEarned, bool hasSentRequests)
    {
        if (secretMachineCommodity == null)
        {
            return;
        }

        _secretMachineCommodity = secretMachineCommodity;
        _keysTotal = keysTotal;
        _keysEarned = keysEarned;
        _hasSentRequests = hasSentRequests;
    }

    public override void UpdateInventory()
    {
		if (_game != null)
        {
            PowerUps.CachePowerUpCounts();
        }
    }

    public override void UpdateInventory(List<InventoryLineItem> inventoryDifference)
    {
        if (Config.CurrentTurnIndex > 8)
        {
            return;
        }

        for (int i = 0; i < inventoryDifference.Count; i++)
        {
            Logger.LogWarning("SBGameController_IAP UpdateInventory with inventoryDifference, Added " + inventoryDifference[i].Quantity + "x " + inventoryDifference[i].CommodityKey, Logger.Channel.INVENTORY_COMMODITIES_IAP);

            if (inventoryDifference[i].CommodityKey == "Energy")
			{
                continue;
            }

            switch (inventoryDifference[i].CommodityKey)
            {
                case "ClusterBall":
                case "LaneCharger":
                case "SlowTime":
                case "StraightShot":
                case "SweetShot":
                case "TripleBall":
                case "MultiBall":
                    // Note: This is required to make sure we don't trigger the power up
                    //   when the device has received a power up change that was not user generated (such as receiving an award from a friend)
                    if (PowerUpPurchaseAttemptFlag != PowerUpType.None)
                    {
                        if (PowerUpPurchaseAttemptFlag == GameManager.GetPowerUpTypeFromCommodityKey(inventoryDifference[i].CommodityKey))
                        {
                            GameManager.Instance.ActivatePowerUp(PowerUpPurchaseAttemptFlag);
                        }
                        PowerUpPurchaseAttemptFlag = PowerUpType.None;
                    }
                    break;
                case "ExtraBall":
                    // Note: This is required to make sure we don't trigger the power up
                    // when the device has received a power up change that was not user generated
                    if (PowerUpPurchaseAttemptFlag == PowerUpType.ThreeMoreBalls)
                    {
                        GameManager.Instance.ActivatePowerUp(PowerUpType.ThreeMoreBalls);
                        PowerUpPurchaseAttemptFlag = PowerUpType.None;
                    }

                    GameManager.Instance.DismissBuyThreeMore();
                    break;
                case "BasketballMachine":
                case "SpaceMachine":
                case "PinballMachine":
                case "CandyLandMachine":
                case "WesternMachine":
                case "JungleMachine":
                case "PirateMachine":
                case "CarnivalMachine":
                case "CasinoMachine":
                case "GolfMachine":
                case "FootballMachine":
                case "WinterGamesMachine":
                case "ValentinesMachine":
                case "SecretMachine":
                    GameManager.Instance.ActivateMachineUnlockFanfare(inventoryDifference[i].CommodityKey);
                    Analytics_MachineSelect_UnlockedMachine(inventoryDifference[i].CommodityKey);
                    break;
                case "Key":
                    RequestSecretMachineInfo();
                    break;
                default:
                    Logger.LogError("SBGameController_IAP.UpdateInventory(List<InventoryLineItem>) - Unsupported commodityKey: " + inventoryDifference[i].CommodityKey, Logger.Channel.INVENTORY_COMMODITIES_IAP);
                    break;
            }
        }

        GameManager.GetMachineManager().SyncMachinesWithInventory();
        PowerUps.CachePowerUpCounts();
    }

    public override void EarnedCurrency()
    {
    }

    public override void DidNotEarnCurrency()
    {
    }
    #endregion
    #endregion

    #region CORE CURRENCY & INVENTORY CALLS

    #region MACHINES

    #region UNLOCK
    public bool IsMachineUnlocked(MachineId machineId)
    {
        if (machineId == MachineId.Classic)
        {
            return true;
        }

        if (unlockAllMachines)
        {
            return true;
        }

        if (!CoreReady)
        {
            return GameManager.GetMachineManager().IsMachineUnlocked(machineId);
        }

        if (Config.Inventory.LineItems.Count > 0)
        {
            // one exception is needed here - the SecretMachine commodity unlocks the JungleMachine asset
            if (machineId == MachineId.Jungle && IsCommodityOwned("SecretMachine"))
			{
				return true;
			}

            if (IsCommodityOwned(GameManager.GetMachineCommodityKey(machineId)))
			{
				return true;
			}
        }

        return false;
    }

    public string GetMachineUnlockCost(MachineId machineId, string denominationKey)
	{
        if (Config.IsLocalGame)
        {
            switch(denominationKey)
            {
                case "Stars":
                    return "50";
                case "USD":
                    return "4.99";
                default:
                    return "N/A";
            }
        }

		string commodityKey = GameManager.GetMachineCommodityKey(machineId);
		
		if (IsMachineUnlocked(machineId))
		{
            return string.Empty;
		}

		if (string.IsNullOrEmpty(commodityKey))
		{
			Logger.LogError("SBGameController: GetMachineUnlockCost: machineId is not mapped to a commodityID", Logger.Channel.INVENTORY_COMMODITIES_IAP);
			return "Undefined";
		}

		Commodity commodity = Config.Commodity.Find(c => c.CommodityKey == commodityKey && c.DenominationCommodityKey == denominationKey);
        if (commodity == null)
        {
            Logger.LogError("SBGameController: GetMachineUnlockCost: Commodity not found: " + commodityKey + " denominationKey: " + denominationKey, Logger.Channel.INVENTORY_COMMODITIES_IAP);
            return "Undefined";
        }

        decimal price = commodity.Price;
		if (denominationKey == "USD")
		{
			return price.ToString("F2");
		}
		else if (denominationKey == "Stars")
		{
			return price.ToString("F0");
		}
		
        Logger.LogError("SBGameController: GetMachineUnlockCost: Unsupported Cymetec.GDK.DenominationCommodityKey", Logger.Channel.INVENTORY_COMMODITIES_IAP);
		return "Undefined";
	}

    public string GetMachineUnlockText(MachineId machineId)
    {
        if (!CoreReady)
        {
            return string.Empty;
        }

        string machineCommodityKey = GameManager.GetMachineCommodityKey(machineId);
        
        if (machineCommodityKey == "ClassicMachine")
        {
            return string.Empty;
        }

        CommodityCreditItem[] creditItems = Config.GetCommodityCreditItems(machineCommodityKey);
        if (creditItems == null)
        {
            return string.Empty;
        }

        int quantity = 0;
        foreach(var item in creditItems)
        {
            if(item.MappedValue >= 10 && item.MappedValue <= 99)
            {
                quantity += item.Quantity;
            }
        }

        return string.Format("UNLOCK TO GET {0} POWER UPS!", quantity);
    }

    public PowerUpType[] GetMachinePowerUpTypes(MachineId machineId)
    {
        return Config.GameSettings.GetMachinePowerupMapping(machineId);
    }

	public bool AttemptMachinePurchase(MachineId machineId, string denominationKey)
	{
		Logger.Log("--- AttemptMachinePurchase() " + machineId, Logger.Channel.INVENTORY_COMMODITIES_IAP);
		
		if (!CoreReady)
		{
			return true;
		}

        string commodityKey = GameManager.GetMachineCommodityKey(machineId);
        if (string.IsNullOrEmpty(commodityKey))
        {
            Logger.LogError("SBGameController: AttemptMachinePurchase: MachineId" + machineId + " has no corresponding commodityKey", Logger.Channel.INVENTORY_COMMODITIES_IAP);
            return false;
        }

        Commodity commodity;
        if (denominationKey == "Stars")
        {
            Logger.LogWarning("AttemptMachinePurchase with DenominationStar", Logger.Channel.INVENTORY_COMMODITIES_IAP);
        	return PurchaseCommodityWithStars(commodityKey);
        }
		else if (denominationKey == "USD")
        {
            Logger.LogWarning("AttemptMachinePurchase with DenominationDollarUS", Logger.Channel.INVENTORY_COMMODITIES_IAP);
			commodity = Config.Commodity.Find(c => c.CommodityKey == commodityKey && c.DenominationCommodityKey == denominationKey);
			return PurchaseCommodity(commodity, true);
        }

		Logger.LogError("SBGameController_IAP.AttemptMachinePurchase - buying a machine with " + denominationKey + " is not supported", Logger.Channel.INVENTORY_COMMODITIES_IAP);
		return false;
	}

	#endregion

	#endregion

	#region POWERUPS

	public int GetPowerUpCount(PowerUpType powerUp)
    {
        if (Config.Inventory.LineItems.Count > 0)
        {
            string commodityKey = PowerUps.GetPowerUpCommodityKey(powerUp);
            if (!string.IsNullOrEmpty(commodityKey))
            {
                InventoryLineItem powerUpItem = Config.Inventory.GetLineItemForCommodityKey(commodityKey);
                if (powerUpItem.Quantity > 0)
                {
                    return powerUpItem.Quantity;
                }
            }
        }
        
        if (!CoreReady)
        {
			return (int)powerUp;
		}

		return 0;
    }

    public int GetNumInventoryPowerUps()
    {
        int numInventoryPowerUps = 0;

        if (Config.Inventory.LineItems.Count > 0)
        {
            foreach (PowerUpType powerUp in Enum.GetValues(typeof(PowerUpType)))
            {
                if (powerUp != PowerUpType.None && powerUp != PowerUpType.MaxTypes)
                {
                    numInventoryPowerUps += GetPowerUpCount(powerUp);
                }
            }
        }

        return numInventoryPowerUps;
    }

    public decimal GetPowerUpCost(PowerUpType powerUpType, string denomination = "USD")
    {
        if(Config.IsLocalGame)
        {
            return new decimal(0);
        }

        var commodityKey = PowerUps.GetPowerUpCommodityKey(powerUpType);
        if (string.IsNullOrEmpty(commodityKey))
        {
            Logger.LogError("SBGameController: GetPowerUpCost: powerUpType has no corresponding commodityKey", Logger.Channel.INVENTORY_COMMODITIES_IAP);
            return (decimal)0.0f;
        }

        Commodity commodity = Config.Commodity.Find(c => c.CommodityKey == commodityKey && c.DenominationCommodityKey == denomination 
            && (c.Credits == null || c.Credits.Length == 0 || c.Credits.Length == 1));

        if (commodity == null)
        {
            Logger.LogError("SBGameController: GetPowerUpCost: Commodity not found: " + commodityKey + " denomination: " + denomination, Logger.Channel.INVENTORY_COMMODITIES_IAP);
            return (decimal)0.0f;
        }
        else if (denomination == "USD" || denomination == "Stars")
        {
            return commodity.Price;
        }

        Logger.LogError("SBGameController: GetPowerUpCost: Unsupported Cymetec.GDK.DenominationCommodityKey", Logger.Channel.INVENTORY_COMMODITIES_IAP);
        return (decimal)0.0f;
    }

    public int GetPowerUpPurchaseQuantity(PowerUpType powerUpType, string denomination = "USD")
    {
        return GetPowerUpPurchaseQuantity(PowerUps.GetPowerUpCommodityKey(powerUpType), denomination);
    }

    public int GetPowerUpPurchaseQuantity(string commodityKey, string denomination="USD")
    {
        if (string.IsNullOrEmpty(commodityKey))
        {
            Logger.LogError("SBGameController_IAP: GetPowerUpPurchaseQuantity: powerUpType has no corresponding commodityKey", Logger.Channel.INVENTORY_COMMODITIES_IAP);
            return 3;
        }

        Commodity commodity = Config.Commodity.Find(c => c.CommodityKey == commodityKey && c.DenominationCommodityKey == denomination
           && (c.Credits == null || c.Credits.Length == 0 || c.Credits.Length == 1));

        if (commodity == null)
        {
            Logger.LogError("SBGameController_IAP: GetPowerUpPurchaseQuantity: Commodity not found: " + commodityKey + " denomination: " + denomination, Logger.Channel.INVENTORY_COMMODITIES_IAP);
            return 0;
        }
        else if (denomination == "USD" || denomination == "Stars")
        {
            return commodity.Quantity;
        }

        Logger.LogError("SBGameController_IAP: GetPowerUpPurchaseQuantity: Unsupported Cymetec.GDK.DenominationCommodityKey", Logger.Channel.INVENTORY_COMMODITIES_IAP);
        return 0;
    }

    public bool AttemptPowerUpPurchase(PowerUpType powerUpType)
    {
        Logger.Log("--- SBGameController.AttemptPowerUpPurchase() " + powerUpType, Logger.Channel.INVENTORY_COMMODITIES_IAP);

        if (!CoreReady)
        {
            return true;
        }

        var commodityKey = PowerUps.GetPowerUpCommodityKey(powerUpType);
        if (string.IsNullOrEmpty(commodityKey))
        {
            Logger.LogError("SBGameController: AttemptToUsePowerUp: powerUpType" + powerUpType + " has no corresponding commodityKey", Logger.Channel.INVENTORY_COMMODITIES_IAP);
            return false;
        }

        // Note: Since we're sending the entire set of items allowed for purchase now...
        // We need to track at analytics what the user has for each item before purchasing to make sense out of the data later on.
        var analyticsModel = SBAnalytics.GetTurnEndEvent();

        // This is so we can know how many items the user has...
        // So when later on we complete a transaction, we can know how many items of a specific type were purchased.
        int quantity = GetCommodityQuantity(commodityKey);
        for (int i = 0; i < quantity; ++i)
        {
            analyticsModel.PurchasedPowerupCommodityKeys.Add(commodityKey);
        }

        Commodity commodity = Config.Commodity.Find(c => c.CommodityKey == commodityKey && c.DenominationCommodityKey == "USD");

        return PurchaseCommodity(commodity, true);
    }

    public bool AttemptToUsePowerUp(PowerUpType powerUpType)
    {
        Logger.Log("--- AttemptToUsePowerUp() " + powerUpType, Logger.Channel.INVENTORY_COMMODITIES_IAP);

        if (GetPowerUpCount(powerUpType) < 1)
        {
            Logger.LogWarning("SBGameController: AttemptToUsePowerUp: aborted insufficient powerup: " + powerUpType, Logger.Channel.INVENTORY_COMMODITIES_IAP);
            return false;
        }

        if (Config.IsLocalGame)
        {
            Logger.Log("--- AttemptToUsePowerUp() - Local Game: " + powerUpType, Logger.Channel.INVENTORY_COMMODITIES_IAP);
			return true;
        }

        var commodityKey = PowerUps.GetPowerUpCommodityKey(powerUpType);
        if (string.IsNullOrEmpty(commodityKey))
        {
            Logger.LogError("SBGameController: AttemptToUsePowerUp: powerUpType has no corresponding commodityKey", Logger.Channel.INVENTORY_COMMODITIES_IAP);
            return false;
        }

        int quantityToUse = -1;

        // If ball prompting is activated, we need to overwrite behavior
		if (commodityKey == "ExtraBall")
		{
			// check to make sure we have an extra ball on our person
            int count = FindLargestQuantityForInventoryWithCommodityKey(commodityKey);
			if (count < 1)
			{
				return false;
			}

            // dismiss ball prompting
            if (count >= 3)
            {
                quantityToUse = -3;
            }
            else
            {
                quantityToUse = -count;
            }
            Logger.LogWarning("SBGameController_IAP.AttemptToUsePowerUp - we have " + count + "x ExtraBall(s); adjust invetory by: " + quantityToUse, Logger.Channel.INVENTORY_COMMODITIES_IAP);
            GameManager.Instance.DismissBuyThreeMore();
		}

		return AdjustInventoryQuantity(commodityKey, quantityToUse, string.Format("Using {0} PowerUp", commodityKey), true);
    }
    #endregion

    #region PULICHE
    public void AwardTicketsForPoints(int cupPoints)
	{
		int maxTickets = (int)Config.GameSettings.MaxTicketsPerCup;
		int ticketQty = Math.Max(0, Config.GameSettings.GetTicketsForCup(cupPoints));
		ticketQty = Math.Min(ticketQty, maxTickets);

		AwardTickets(ticketQty, string.Format("ticket award for {0} cup", cupPoints));
	}

    public void AwardTickets(int tickets, string memo)
	{
		AdjustInventoryQuantity("Stars", tickets, memo, false);
	}

    private int GetTicketsCollectedThisTurn()
    {
        int ticketCount = 0;
        for(int i = 0; i < Results.InventoryCollected.Count; i++ )
        {
			var item = Results.InventoryCollected[i];
            if(item.CommodityKey == "Stars")
            {
                ticketCount += item.Quantity;
            }
        }

        return ticketCount;
    }

    public int GetTicketBalance()
    {
        return GetStars() + GetTicketsCollectedThisTurn();
    }
    public int GetTokenBalance()
    {
        return GetCoins();
    }
    #endregion
    #endregion
}
