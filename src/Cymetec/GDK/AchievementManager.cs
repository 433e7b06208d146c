namespace Cymetec.GDK
{
    using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;
    using Extensions;
	using TypedCoreCommunication;
    
    /// <summary>
    /// A non-generic base so the manager can be referred to without its four type arguments.
    /// </summary>
    public class AchievementManager
    {
    }

    /// <summary>
    /// AchievementCompleteConfig is a typed object which holds individual achievement
	/// details for when an achievement is completed
    /// </summary>
    public class AchievementCompleteConfig
    {
        public Achievement Achievement;
    }

    /// <summary>
    /// AchievementSummaryConfig is a typed object which holds achievement details to show
	/// at the end of each turn
    /// </summary>
    public class AchievementSummaryConfig 
    {
        public List<Achievement> Achievements;
    }

    /// <summary>
    /// This object is recieved from the msg_achievment_complete communication from the core
    /// Translated to type specific object
    /// </summary>
	public class AchievementCompleteEventArgs : GenericEvent
	{
        public AchievementCompleteConfig Config;
	}

    /// <summary>
    /// This object is recieved from the achievement summary communication from the core
    /// Translated to type specific object
    /// </summary>
	public class AchievementSummaryEventArgs : GenericEvent
	{
        public AchievementSummaryConfig Config;
	}

	/// <summary>
	/// Achievement progress to be sent over telephone log.
	/// </summary>
	public class AchievementProgress 
	{
		public string GameId;
		public string Metric;
		public int Quantity;
	}
	
	/// <summary>
	/// A message to passed to the core detailing the progress of an achievement.
	/// </summary>
	public class AchievementProgressMessage 
	{
		public int Message;
		public AchievementProgress Results;
	}

    /// <summary>
    /// The AchievementManager handles all things achievement related for a game, and this
    /// is the object the game developer accesses to get achievement specific functionality
    /// </summary>
	public class AchievementManager<ConfigType, StateType, ResultsType, PlayerType> : AchievementManager, IManager 
	where ConfigType : TurnConfig<PlayerType>, new() 
	where StateType : TurnState, new() 
	where ResultsType : TurnResults, new() 
	where PlayerType : Player, new()
	{
		private GameController<ConfigType, StateType, ResultsType, PlayerType> _gameController;

        /// <summary>
        /// Constructor for AchievementManager
        /// </summary>
        /// <param name="gameController">Reference to the instanitated GameController object</param>
		public AchievementManager(GameController<ConfigType, StateType, ResultsType, PlayerType> gameController)
        {
            _gameController = gameController;
        }

        /// <summary>
        /// Initialization function for AchievementManager, should be attached in the MessageRouter function
        /// under the GameController class. Needs to be called during GameController::CoreLayer_messageReceived
        /// to sort events correctly.
        /// </summary>
        /// <param name="messageRouter">Reference to the message router dictionary in the GameController class</param>
        public void Initialize(Dictionary<BridgeMessage, MessageHandler> messageRouter)
        {
			// += on the indexer reads the existing entry first, so the router must already hold a
			// key for each message or this throws.
			messageRouter[BridgeMessage.CommandUnityAchievementComplete] += HandleAchievementCompleteMessage;
			messageRouter[BridgeMessage.CommandUnityAchievementSummary] += HandleAchievementSummaryMessage;
        }

        /// <summary>
        /// Function called to sort messages that are no longer being used, should be attached in the MessageRouter function
        /// under the GameController class. Needs to be called during GameController::CoreLayer_messageReceived
        /// to sort events correctly.
        /// </summary>
        /// <param name="messageRouter">Reference to the message router dictionary in the GameController class</param>
        public void Shutdown(Dictionary<BridgeMessage, MessageHandler> messageRouter)
        {
			// Must remove the same handler methods that Initialize added, or the handlers stay
			// attached after shutdown.
			messageRouter[BridgeMessage.CommandUnityAchievementComplete] -= HandleAchievementCompleteMessage;
			messageRouter[BridgeMessage.CommandUnityAchievementSummary] -= HandleAchievementSummaryMessage;
        }

        /// <summary>
        /// Verifies all fields in a given Achievement object are valid, returns an error if one is found
        /// </summary>
        /// <param name="achievement">The achievement object to validate</param>
        /// <returns>True if valid, false otherwise</returns>
		private bool ValidateAchievement(Achievement achievement)
		{
			// Every check runs and logs before the result is returned, so one call reports all
			// problems instead of only the first.
			bool valid = true;
			
			if(achievement.Scope == (int)AchievementScopeEnum.NA)
			{
				Logger.LogError("AchievementManager.ValidateAchievement: Unknown Scope", Logger.Channel.ACHIEVEMENTS);
				valid = false;
			}
			
			if(achievement.RewardType == (int)AchievementRewardEnum.NA)
			{
				Logger.LogError("AchievementManager.ValidateAchievement: Unknown Reward Type", Logger.Channel.ACHIEVEMENTS);
				valid = false;
			}
			
			if(string.IsNullOrEmpty(achievement.Title))
			{
				Logger.LogError("AchievementManager.ValidateAchievement: Null Title", Logger.Channel.ACHIEVEMENTS);
				valid = false;
			}

			if(string.IsNullOrEmpty(achievement.Metric))
			{
				Logger.LogError("AchievementManager.ValidateAchievement: Null Metric", Logger.Channel.ACHIEVEMENTS);
				valid = false;
			}

			if(string.IsNullOrEmpty(achievement.InternalMetric))
			{
				Logger.LogError("AchievementManager.ValidateAchievement: Null Internal Metric", Logger.Channel.ACHIEVEMENTS);
				valid = false;
			}
			
			// With MetricQuantity 5, MetricProgress may range from 0 to 5.
			if(achievement.MetricProgress > achievement.MetricQuantity)
			{
				Logger.LogError("AchievementManager.ValidateAchievement: Progress greater than Quantity", Logger.Channel.ACHIEVEMENTS);
				valid = false;
			}
			
			if(achievement.MetricProgress < 0)
			{
				Logger.LogError("AchievementManager.ValidateAchievement: Progress less than 0", Logger.Channel.ACHIEVEMENTS);
				valid = false;
			}
			
			if(achievement.MetricQuantity < 1)
			{
				Logger.LogError("AchievementManager.ValidateAchievement: Quantity less than 1", Logger.Channel.ACHIEVEMENTS);
				valid = false;
			}
			
			return valid;
		}
		
		/// <summary>
		/// Verifies all fields on a given CustomStatistic object are valid, returns an error if one is found
		/// </summary>
		/// <param name="customStat">The custom statistic object to validate</param>
		/// <returns>True if valid, false otherwise</returns>
		private bool ValidateCustomStatistic(CustomStatistic customStat)
		{
			bool valid = true;
			
			if(string.IsNullOrEmpty(customStat.Name))
			{
				Logger.LogError("AchievementManager.ValidateCustomStatistic: Null Name", Logger.Channel.ACHIEVEMENTS);
				valid = false;
			}
			
			// Zero is rejected along with negatives, so a stat with value 0 cannot be recorded.
			if(customStat.Value <= 0)
			{
				Logger.LogError("AchievementManager.ValidateCustomStatistic: 0 or Negative Value", Logger.Channel.ACHIEVEMENTS);
				valid = false;
			}
			
			// Accepts 0 through Sum (2) only; an enum cast from an out-of-range int is caught
			// here.
			if(customStat.AggregationMethod <= (int)AggregationMethodEnum.MIN_AGGREGATION_METHOD || customStat.AggregationMethod >= (int)AggregationMethodEnum.MAX_AGGREGATION_METHOD)
			{
				Logger.LogError("AchievementManager.ValidateCustomStatistic: Unknown Aggregation Method", Logger.Channel.ACHIEVEMENTS);
				valid = false;
			}
			
			// Accepts 0 through Always (3) only.
			if(customStat.Condition <= (int)ConditionEnum.MIN_CONDITION || customStat.Condition >= (int)ConditionEnum.MAX_CONDITION)
			{
				Logger.LogError("AchievementManager.ValidateCustomStatistic: Unknown Condition", Logger.Channel.ACHIEVEMENTS);
				valid = false;
			}
			
			return valid;
		}
		
		/// <summary>
		/// Tracks the progress of a game event, metric, if tracked acts toward the completion of achievements
		/// being tracked by achievement tracking server.
		/// </summary>
		/// <param name="gameId">Id of the current game</param>
		/// <param name="metric">The metric to track</param>
		/// <param name="quantity">The quantity adjustment</param>
		/// <returns>Returns true when event, metric, has been tracked. Returns false if given game id does not
		/// match current game, if given metric is empty, or quantity adjustment is less than one.</returns>
		public bool TrackProgress(string gameId, string metric, int quantity)
		{
			// Progress is only accepted for the game currently held by the controller.
			if(gameId != _gameController.Config.GameId)
			{
				Logger.LogError("AchievementManager.TrackProgress: gameId does does not match GameController's GameId", Logger.Channel.ACHIEVEMENTS);
				return false;
			}
			
			if(string.IsNullOrEmpty(metric))
			{
				Logger.LogError("AchievementManager.TrackProgress: Empty metric", Logger.Channel.ACHIEVEMENTS);
				return false;
			}
			
			if(quantity <= 0)
			{
				Logger.LogError("AchievementManager.TrackProgress: 0 or negative quantity change", Logger.Channel.ACHIEVEMENTS);
				return false;
			}
			
			/* define the achievement progress results, setting each value */
			AchievementProgress achievementProgress = new AchievementProgress();
			achievementProgress.GameId = gameId;
			achievementProgress.Metric = metric;
			achievementProgress.Quantity = quantity;
			
			/* define an achievement progress message, its message value, and its results, which contain the
			 * achievement progress object we set above
			 * Commands the core to track the achievement of a given game's metric in a given quantity */
			AchievementProgressMessage achievementProgreessMessage = new AchievementProgressMessage();
			achievementProgreessMessage.Results = achievementProgress;
			achievementProgreessMessage.Message = (int)BridgeMessage.CommandClientTrackAchievementProgress;
			// Sent as a deferred message, so it can reach the core later instead of at once.
			_gameController.SendDeferredModuleJSONToCore(achievementProgreessMessage.Serialize(), BridgeMessage.CommandClientTrackAchievementProgress);
			return true;
		}

        /// <summary>
        /// Called by the game logic to track a custom statistic during the game, useful for achievement tracking
        /// </summary>
        /// <param name="name">Name of the custom statistic</param>
        /// <param name="value">Value of the recorded stat</param>
        /// <param name="aggregationMethod">How stats are aggregated in a multiplay setting</param>
        /// <param name="condition">Under what conditions the event is tracked</param>
        /// <returns>True if the stat was tracked, false otherwise</returns>
		public bool TrackCustomStatistic(string name, int value, AggregationMethodEnum aggregationMethod, ConditionEnum condition)
		{
			CustomStatistic customStat = new CustomStatistic(name, value, aggregationMethod, condition);
			if(ValidateCustomStatistic(customStat))
			{
				// Appended to the current results, so the stat travels with the turn results;
				// invalid stats are dropped after the errors are logged.
				_gameController.Results.CustomStatistics.Add(customStat);
				return true;
			}
			return false;
		}

        /// <summary>
        /// Callback for message packed from core when achievement was complete
        /// </summary>
		private void HandleAchievementCompleteMessage(BridgeMessage bridgeMessage, Hashtable eventDict)
        {
			Achievement achievement = eventDict.Coerce<AchievementCompleteEventArgs>().Config.Achievement;
			
			// The result of validation is ignored, so an invalid achievement is still passed on,
			// with its errors logged.
			ValidateAchievement(achievement);
			_gameController.AchievementComplete(achievement);
        }

        /// <summary>
        /// Callback for message packed from core when requesting achievement data
        /// </summary>
		private void HandleAchievementSummaryMessage(BridgeMessage bridgeMessage, Hashtable eventDict)
        {
			List<Achievement> achievements = eventDict.Coerce<AchievementSummaryEventArgs> ().Config.Achievements;
			
			// Throws if the core sent no list, since Achievements is not null-checked.
			foreach(Achievement achievement in achievements)
			{
				ValidateAchievement(achievement);
			}
	            
            _gameController.AchievementSummary(achievements);
        }
    }
}
