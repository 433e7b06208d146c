#pragma warning disable 618

using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using JsonFx.Json;

using Cymetec.GDK.Extensions;

using UnityEngine;

using Object=UnityEngine.Object;

namespace Cymetec.GDK
{
    public abstract class GameController<ConfigType, StateType, ResultsType, PlayerType> : GameController
        where ConfigType : TurnConfig<PlayerType>, new()
        where StateType : TurnState, new()
        where ResultsType : TurnResults, new()
        where PlayerType : Player, new()
    {
        private bool _trackedFirstLoad = false;
        internal bool _isTablet = false;

        #region Classes

        public class ContentBucketRequest
        {
            public ContentBucketRequest(string contentCommodityKey, string contentUrl, Action<ContentBucket> successHandler, Action<string> failureHandler, Action<string> cancelHandler)
            {
                ContentCommodityKey = contentCommodityKey;
                ContentUrl = contentUrl;
                SuccessHandler = successHandler;
                FailureHandler = failureHandler;
                CancelHandler = cancelHandler;
            }

            public string ContentCommodityKey;

            public string ContentUrl;

            public Action<ContentBucket> SuccessHandler;
            public Action<string> FailureHandler;
            public Action<string> CancelHandler;

            public float StartTime = float.NaN;
        }

        #endregion Classes

        #region Private Fields

        private AvatarManager avatarManager;
        private ExceptionForwarding<ConfigType, StateType, ResultsType, PlayerType> exceptionForwarding;
        private Harness<ConfigType, StateType, ResultsType, PlayerType> harness;
        private InventoryManager<ConfigType, StateType, ResultsType, PlayerType> inventoryManager;
        private static Bridge<ConfigType, StateType, ResultsType, PlayerType> bridge;
        private AnalyticsManager<ResultsType> analyticsManager;
        private AchievementManager<ConfigType, StateType, ResultsType, PlayerType> achievementManager;
        private Cache cache;
        private FPSMeter fpsMeter;

        private Action showAdCallback;
        private Action iapDismissedHandler;

        private ResultsType results;
        private ConfigType config;
        private StateType state;

        private Dictionary<BridgeMessage, MessageHandler> messageRouter;
        private bool checkForSpeedUp;
        private float messageCooldown;

        #endregion Private Fields

        private Dictionary<string, ContentBucketRequest> _contentRequests = new Dictionary<string, ContentBucketRequest>();
        private Dictionary<string, ContentBucket> _contentBuckets = new Dictionary<string, ContentBucket>();
        public abstract void NewTurn();
        public KeyCode SpeedUpKey = KeyCode.Z;
        public float SpeedUpTime = 10f;

        #region Public Properties

        public virtual ConfigType Config
        {
            get
            {
                return config;
            }
            set
            {
                config = value;
                RefreshHarnessJSON();
            }
        }

        public virtual StateType State
        {
            get
            {
                return state;
            }
            set
            {
                state = value;
                RefreshHarnessJSON();
            }
        }

        public virtual ResultsType Results
        {
            get
            {
                return results;
            }

            set
            {
                results = value;
                RefreshHarnessJSON();
            }
        }

        public int UnReadMessageCount
        {
            get
            {
                if (config == null) return 0;
                
                return config.UnReadMessageCount;
            }
        }

        public bool CoreReady
        {
            get
            {
                return bridge.CoreReady;
            }
        }

        public bool GameHasValidGameState()
        {
            if (Config == null)
            {
                return false;
            }

            if (State == null)
            {
                return false;
            }

            if (Results == null)
            {
                return false;
            }

            return true;
        }

        public bool CanProcessMessagesInQueue()
        {
            return bridge.IsReadyToProcessMessages;
        }

        public bool IsDebug
        {
            get
            {
                return bridge.IsDebug;
            }
        }

        public PlayerType ThisPlayer
        {
            get
            {
                return Config.Players[ThisPlayerIndex];
            }
        }

        public PlayerType OtherPlayer
        {
            get
            {
                return Config.Players[NotThisPlayerIndex];
            }
        }

        public int ThisPlayerIndex
        {
            get
            {
                if (Config.IsSinglePlayer)
                {
                    return IsPlayersTurnIndex;
                }
                else if (Config.IsLocalGame)
                {
                    return IsPlayersTurnIndex;
                }
                else
                {
                    return IsDevicePlayerIndex;
                }
            }
        }

        public int NotThisPlayerIndex
        {
            get
            {
                if (Config.IsSinglePlayer)
                {
                    return IsNotPlayersTurnIndex;
                }
                else if (Config.IsLocalGame)
                {
                    return IsNotPlayersTurnIndex;
                }
                else
                {
                    return IsNotDevicePlayerIndex;
                }
            }
        }

        public int IsDevicePlayerIndex
        {
            get
            {
                for (int i = 0; i < Config.Players.Count; ++i)
                {
                    if (Config.Players[i].IsDevice)
                    {
                        return i;
                    }
                }
                return 0;
            }
        }

        public int IsNotDevicePlayerIndex
        {
            get
            {
                for (int i = 0; i < Config.Players.Count; ++i)
                {
                    if (!Config.Players[i].IsDevice)
                    {
                        return i;
                    }
                }
                return 1;
            }
        }

        public int IsPlayersTurnIndex
        {
            get
            {
                for (int i = 0; i < Config.Players.Count; ++i)
                {
                    if (Config.Players[i].IsPlayersTurn)
                    {
                        return i;
                    }
                }
                return 0;
            }
        }

        public int IsNotPlayersTurnIndex
        {
            get
            {
                for (int i = 0; i < Config.Players.Count; ++i)
                {
                    if (!Config.Players[i].IsPlayersTurn)
                    {
                        return i;
                    }
                }
                return Config.Players.Count - 1;
            }
        }

        public bool IsGameOver
        {
            get
            {
                if (Config == null)
                {
                    return false;
                }
                return config.IsGameOver;
            }
        }

        public bool IsTournament
        {
            get
            {
                if (Config == null)
                {
                    return false;
                }
                return config.IsTournament;
            }
        }

        public bool IsMyTurn
        {
            get
            {
                try
                {
                    if (Config == null)
                    {
                        return false;
                    }

                    if (Config.TurnEnded)
                    {
                        return false;
                    }

                    return ThisPlayer.IsPlayersTurn && ThisPlayer.IsDevice;
                }
                catch (Exception ex)
                {
                    Logger.LogError(string.Format("IsMyTurn: No valid config.\nError: {0}", ex.Message), Logger.Channel.GAME_CALLBACKS);
                    return false;
                }
            }
        }

        public bool IsMyTurnAndGameIsPlaying
        {
            get
            {
                return !IsGameOver && IsMyTurn;
            }
        }

        public bool IsFirstTimeSeeingThisGame
        {
            get
            {
                if (Config == null)
                {
                    return false;
                }
                return (ThisPlayerIndex == 0 && config.CurrentTurnIndex == 1) || (ThisPlayerIndex == 1 && config.CurrentTurnIndex == 2);
            }
        }

        public bool IsSinglePlayer
        {
            get
            {
                if (Config == null)
                {
                    return false;
                }
                return config.IsSinglePlayer;
            }
        }

        public bool IsFirstTurn
        {
            get
            {
                if (Config == null)
                {
                    return false;
                }
                return config.CurrentTurnIndex == 1;
            }
        }

        public bool IsGameForfeited
        {
            get
            {
                if (Config.DeviceGameStatus == (int)CymetecDeviceGameStatus.DeviceGameStatusDeviceResigned || Config.DeviceGameStatus == (int)CymetecDeviceGameStatus.DeviceGameStatusOpponentResigned)
                {
                    return true;
                }

                return false;
            }
        }

        #endregion Public Properties

        #region Achievement Manager

        /// <summary>
        /// Setups the achievement manager.
        /// </summary>
        private void SetupAchievementManager()
        {
            achievementManager = new AchievementManager<ConfigType, StateType, ResultsType, PlayerType>(this);
            achievementManager.Initialize(messageRouter);
        }

        public bool TrackProgress(string gameId, string metric, int quantity)
        {
            return achievementManager.TrackProgress(gameId, metric, quantity);
        }

        public bool TrackCustomStatistic(string name, int value, AggregationMethodEnum aggregationMethod, ConditionEnum condition)
        {
            return achievementManager.TrackCustomStatistic(name, value, aggregationMethod, condition);
        }

        /// <summary>
        /// Request an Achievement Summary.
        /// CALL THIS BEFORE ShowAchievements
        /// </summary>
        public void RequestSummary()
        {
            SendCommand(BridgeMessage.CommandClientRequestAchievementSummary);
        }

        public void ShowAchievements()
        {
            SendCommand(BridgeMessage.CommandClientShowAchievements);
        }

        /// <summary>
        /// Achievement Complete.
        /// </summary>
        /// <param name="achievement">Achievement.</param>
        public virtual void AchievementComplete(Achievement achievement)
        {
            Logger.LogNotImplemented("GameController originated.");
        }

        /// <summary>
        /// Send achievement summary back to unity.
        /// </summary>
        /// <param name="achievements">Achievements.</param>
        public virtual void AchievementSummary(List<Achievement> achievements)
        {
            Logger.LogNotImplemented("GameController originated.");
        }
        #endregion Achievement Manager

        #region Analytics Manager

        private void SetupAnalyticsManager()
        {
            analyticsManager = new AnalyticsManager<ResultsType>();
            analyticsManager.TrackEvent = OnTrackEvent;
        }

        public void OnTrackEvent(string providerKey, Dictionary<string, object> eventDictionary)
        {
            try
            {
                Logger.Log(JsonWriter.Serialize(eventDictionary), Logger.Channel.ANALYTICS);
            }
            catch
            {
                Logger.LogError("GameController: OnTrackEvent: failed to serialize event.", Logger.Channel.SERIALIZATION | Logger.Channel.MESSAGING | Logger.Channel.ANALYTICS);
            }
            
            ResultsType results = new ResultsType();
            results.TrimData();
            results.Analytics = new Dictionary<string, object> { { providerKey, eventDictionary } };
            bridge.SendDataToCore(BridgeMessage.CommandClientTrackEvent, null, null, results);
        }

        public void TrackFirstLoadTime(float secondsOfLoading)
        {
            if (_trackedFirstLoad)
            {
                Logger.LogError("GameController: TrackFirstLoad: already tracked this even. ignoring", Logger.Channel.ANALYTICS);
                return;
            }
            _trackedFirstLoad = true;

            Dictionary<string, object> eventDict = new Dictionary<string, object>();
            eventDict ["time"] = secondsOfLoading;

            analyticsManager.SendFlurryEvent("PERFORMANCE_UnityGameLoadTimeInSeconds", eventDict);
        }
        #endregion Analytics Manager

		#region Asset Management

		public T GetGameManifestViaFileStream<T>(string manifestPath)
		{
            if (string.IsNullOrEmpty(manifestPath))
            {
                Logger.LogError("GameController.DynamicContent: GetGameManifest: bad manifest filename: " + manifestPath, Logger.Channel.ASSET_LOADING);
                return default(T);
            }

            string text = string.Empty;

            if (manifestPath.StartsWith("http"))
            {
                Logger.LogError("http manifest loading not supported", Logger.Channel.ASSET_LOADING);
            }
            else
            {
                if (manifestPath.StartsWith("streamingassets://"))
                {
                    manifestPath = manifestPath.Remove(manifestPath.IndexOf("streamingassets://"), "streamingassets://".Length);
                    manifestPath = Path.Combine(Application.streamingAssetsPath, manifestPath);
                }
                else if (manifestPath.StartsWith("file://"))
                {
                    manifestPath = manifestPath.Remove(manifestPath.IndexOf("file://"), "file://".Length);
                    manifestPath = WWW.UnEscapeURL(manifestPath);
                }

                try
                {
                    StreamReader reader = new StreamReader(manifestPath);
                    text = reader.ReadToEnd();
                    reader.Close();
                }
                catch (Exception ex)
                {
                    Logger.LogException(ex);
                    Logger.LogError(string.Format("couldn't find game manifest {0}", manifestPath), Logger.Channel.ASSET_LOADING);
                }
            }

            if (!string.IsNullOrEmpty(text))
            {
                try
                {
                    return JsonReader.Deserialize<T>(text);
                }
                catch (Exception ex)
                {
                    Logger.LogException(ex);
                    Logger.LogError("GameController.DynamicContent: GetGameManifest: failed to deserialize manifest", Logger.Channel.ASSET_LOADING);
                    Logger.LogError("Manifest JSON = " + text, Logger.Channel.ASSET_LOADING);
                }
            }

            return default(T);
        }

		public void GetGameManifestViaWWW<T>(string manifestPath, Action<T> success, Action<string> failure)
		{
            if (string.IsNullOrEmpty(manifestPath))
            {
                Logger.LogError("GameController.DynamicContent: GetGameManifestViaWWW: bad manifest filename: " + manifestPath, Logger.Channel.ASSET_LOADING);
                return;
            }

            if (manifestPath.StartsWith("streamingassets://"))
            {
                manifestPath = manifestPath.Remove(manifestPath.IndexOf("streamingassets://"), "streamingassets://".Length);
                manifestPath = Path.Combine(Application.streamingAssetsPath, manifestPath);
            }

            if (!manifestPath.StartsWith("file://") 
             && !manifestPath.StartsWith("jar:"))
            {
                manifestPath = "file://" + manifestPath;
            }

            StartCoroutine(GetGameManifestViaWWWRoutine<T>(manifestPath, success, failure));
		}

		private IEnumerator GetGameManifestViaWWWRoutine<T>(string filePath, Action<T> success, Action<string> failure)
		{
            Logger.Log("Loading Asset Manifest via WWW from: " + filePath, Logger.Channel.ASSET_LOADING);
            WWW data = new WWW(filePath);
            yield return data;

            if (string.IsNullOrEmpty(data.error))
            {
                try
                {
                    success(JsonReader.Deserialize<T>(data.text));
                }
                catch (Exception e)
                {
                    
                    Logger.LogException(e);
                    Logger.LogError("GameController.DynamicContent: GetGameManifestViaWWWRoutine: failed to deserialize manifest", Logger.Channel.ASSET_LOADING);
                    Logger.LogError("Manifest JSON = " + data.text, Logger.Channel.ASSET_LOADING);
                    failure("Json Deserialize Error: " + e.Message);
                }
            }
            else
            {
                Logger.LogError("GetGameManifestViaWWWRoutine - Could not load Asset Manifest: " + data.error, Logger.Channel.ASSET_LOADING);
                failure(data.error);
            }
		}

        /// <summary>
        /// Deletes the content bucket from disc.
        /// </summary>
        /// <returns><c>true</c>, if content bucket from disc was deleted, <c>false</c> otherwise.</returns>
        /// <param name="commodity">Commodity.</param>
        public bool DeleteContentBucketFromDisc(Commodity commodity)
        {
            if 
            (
					IsContentOnDiskForCommodity(commodity) 
				&& commodity.ContentUrl.StartsWith("http:")
            )
            {
                string bucketPath = GetCommodityCoreBucketPath(commodity);

                bucketPath = CleanPathForSytemIO(bucketPath);

				Logger.LogWarning("GameController.DynamicContent.DeleteContentBucketFromDisc - DELETING BUCKET FOR " + commodity.CommodityKey + " from " + bucketPath, Logger.Channel.ASSET_LOADING);
				
				try
				{
	                Directory.Delete(bucketPath, true);
                    
                    // if this was all deleted, reset the client content path
                    if (!string.IsNullOrEmpty(commodity.ContentPath))
                    {
                        Config.SetCommodityContentPath(commodity.CommodityKey, string.Empty);
                    }

					return true;
				}
				catch (System.IO.IOException ex)
				{
					Logger.LogError("GameController.DynamicContent.DeleteContentBucketFromDisc - IOException: " + ex.Message, Logger.Channel.ASSET_LOADING);
				}
            }

            return false;
        }

        /// <summary>
        /// Determines whether this instance is content on disk for commodity the specified commodity.
        /// </summary>
        /// <returns><c>true</c> if this instance is content on disk for commodity the specified commodity; otherwise, <c>false</c>.</returns>
        /// <param name="commodity">Commodity.</param>
        public bool IsContentOnDiskForCommodity(Commodity commodity)
        {
            if (commodity == null)
            {
				Logger.LogError("IsContentOnDiskForCommodity - commodity is null", Logger.Channel.ASSET_LOADING);
                return false;
            }
            
            // any content in asset bundles will already be in the filesystem
            if (commodity.HasDownloadableContent && !string.IsNullOrEmpty(commodity.ContentPath))
            {
				Logger.Log("IsContentOnDiskForCommodity - commodity has contentPath: " + commodity.ContentPath, Logger.Channel.ASSET_LOADING);
                return true;
            }

            if (string.IsNullOrEmpty(commodity.ContentUrl))
            {
                Logger.LogError("IsContentOnDiskForCommodity - commodity.ContentUrl noty provided", Logger.Channel.ASSET_LOADING);
                return false;
            }

            if (string.IsNullOrEmpty(Config.DocumentsUrl))
            {
                Logger.LogError("IsContentOnDiskForCommodity - DocumentsUrl not provided", Logger.Channel.ASSET_LOADING);
                return false;
            }

            // if this is local content, we already have it
            if (commodity.ContentUrl.StartsWith("streamingassets:"))
            {
                return true;
            }

            string bucketPath = GetCommodityCoreBucketPath(commodity);
            bucketPath = CleanPathForSytemIO(bucketPath);

            if (Directory.Exists(bucketPath))
            {
                return true;
            }

			Logger.LogWarning("IsContentOnDiskForCommodity - Commodity not on disc at " + bucketPath, Logger.Channel.ASSET_LOADING);
            return false;
        }

        /// <summary>
        /// Determines whether this instance is content downloading for commodity the specified commodity.
        /// </summary>
        /// <returns><c>true</c> if this instance is content downloading for commodity the specified commodity; otherwise, <c>false</c>.</returns>
        /// <param name="commodity">Commodity.</param>
        public bool IsContentDownloadingForCommodity(Commodity commodity)
        {
            return _contentRequests.ContainsKey(commodity.ContentUrl);
        }

        /// <summary>
        /// Determines whether this instance is content available for commodity the specified commodity.
        /// </summary>
        /// <returns><c>true</c> if this instance is content available for commodity the specified commodity; otherwise, <c>false</c>.</returns>
        /// <param name="commodity">Commodity.</param>
        public bool IsContentAvailableForCommodity(Commodity commodity)
        {
            if (commodity == null)
            {
                Logger.LogError("IsContentAvailableForCommodity: commodity is null", Logger.Channel.ASSET_LOADING);
                return false;
            }
            
            return commodity.HasDownloadableContent;
        }

        /// <summary>
        /// Unloads the content bucket for commodity.
        /// </summary>
        /// <param name="commodity">Commodity. whose content bucket we should unload</param>.
        public void UnloadContentBucketForCommodity(Commodity commodity, bool removeSceneReferences = false)
        {
            if (commodity == null || string.IsNullOrEmpty(commodity.ContentUrl))
            {
                Logger.LogError("UnloadContentBucketForCommodity - null commodity or commodity.ContentUrl", Logger.Channel.ASSET_LOADING);
                return;
            }
            
            commodity.ContentUrl = StripContentUrlTokens(commodity.ContentUrl);
            
            if (_contentBuckets.ContainsKey(commodity.ContentUrl))
            {
                _contentBuckets[commodity.ContentUrl].Unload(removeSceneReferences);
                _contentBuckets.Remove(commodity.ContentUrl);
            }
            else
            {
                Logger.LogError("UnloadAllContentForCommodity: no content bucket for commodity", Logger.Channel.ASSET_LOADING);
            }
        }

        /// <summary>
        /// Requests the content bucket for commodity.
        /// </summary>
        /// <param name="commodity">Commodity.</param>
        /// <param name="successHandler">Success handler.</param>
        /// <param name="failureHandler">Failure handler.</param>
        public void RequestContentBucketForCommodity(Commodity commodity, Action<ContentBucket> successHandler, Action<string> failureHandler, Action<string> cancelHandler)
        {
            if (commodity == null)
            {
                Logger.LogError("RequestContentBucketForCommodity: commodity is null", Logger.Channel.ASSET_LOADING);
                failureHandler(null);
                return;
            }
            
            commodity.ContentUrl = StripContentUrlTokens(commodity.ContentUrl);

            if (commodity.ContentUrl.StartsWith("streamingassets://"))
            {
                commodity.ContentPath = commodity.ContentUrl;
            }

            if (!IsContentAvailableForCommodity(commodity))
            {
                Logger.LogError("RequestContentBucketForCommodity: commodity does not have dynamic content", Logger.Channel.ASSET_LOADING);
                failureHandler(commodity.ContentUrl);
                return;
            }
            if (!IsContentOnDiskForCommodity(commodity))
            {
                if (IsContentDownloadingForCommodity(commodity))
                {
                    Logger.LogError("RequestContentBucketForCommodity: content bucket is already downloading", Logger.Channel.ASSET_LOADING);
                    failureHandler(commodity.ContentUrl);
                    return;
                }

                if (commodity.ContentUrl.StartsWith("steamingassets://"))
                {
					Logger.Log("RequestContentBucketForCommodity: local asset download", Logger.Channel.ASSET_LOADING);
                }
                else
                {
                    Logger.Log("RequestContentBucketForCommodity: requesting download from " + commodity.ContentUrl, Logger.Channel.ASSET_LOADING);
                    ContentBucketRequest req = new ContentBucketRequest(commodity.CommodityKey, commodity.ContentUrl, successHandler, failureHandler, cancelHandler);
                    req.StartTime = UnityEngine.Time.time;

                    RequestCoreContentDownload(req);
                    return;
                }
            }
            else
            {
                // make sure we have a content path -- needed to ensure that asset version is accounted for
                if (String.IsNullOrEmpty(commodity.ContentPath))
                {
                    commodity.ContentPath = GetCommodityCoreBucketPath(commodity);
                }
			}

            Logger.LogWarning("RequestContentBucketForCommodity " + "\nContentPath:" + commodity.ContentPath, Logger.Channel.ASSET_LOADING);

            ContentBucket bucket = GetContentBucketForCommodity(commodity);

            if (bucket != null)
            {
                successHandler(bucket);
            }
        }

        private void FinishedDownload(Bridge<ConfigType, StateType, ResultsType, PlayerType>.CoreEventArgs e)
        {            
            ConfigType configToParseForDynamicContentInformation = e.Packet.DeserializeConfig();

            if (string.IsNullOrEmpty(configToParseForDynamicContentInformation.ContentPath))
            {
                // request failed, release the hounds
                if (_contentRequests.ContainsKey(configToParseForDynamicContentInformation.ContentUrl))
                {
                    ContentBucketRequest request = _contentRequests[configToParseForDynamicContentInformation.ContentUrl];
                    _contentRequests.Remove(configToParseForDynamicContentInformation.ContentUrl);
                    
                    if (configToParseForDynamicContentInformation.UserCanceled)
                    {
                        Logger.LogWarning("Download canceled " + configToParseForDynamicContentInformation.ContentUrl, Logger.Channel.ASSET_LOADING);
                        request.CancelHandler(configToParseForDynamicContentInformation.ContentUrl);
                    }
                    else
                    {
                        Logger.LogError("There was an error downloading " + configToParseForDynamicContentInformation.ContentUrl, Logger.Channel.ASSET_LOADING);
                        request.FailureHandler(configToParseForDynamicContentInformation.ContentUrl);
                    }
                }
                return;
            }
            
            Config.SetCommodityContentPath(configToParseForDynamicContentInformation.ContentCommodityKey, configToParseForDynamicContentInformation.ContentPath);

            // success, create the content bucket and fire off waiting listeners
            ContentBucket bucket = new ContentBucket(configToParseForDynamicContentInformation.ContentPath);
            _contentBuckets[configToParseForDynamicContentInformation.ContentUrl] = bucket;

            if (_contentRequests.ContainsKey(configToParseForDynamicContentInformation.ContentUrl))
            {
                ContentBucketRequest request = _contentRequests[configToParseForDynamicContentInformation.ContentUrl];
                _contentRequests.Remove(configToParseForDynamicContentInformation.ContentUrl);
                if (!float.IsNaN(request.StartTime))
                {
                    bucket.SetDownloadDuration(request.StartTime);
                }
                request.SuccessHandler(bucket);
            }
            else
            {
                // nobody has requested this content, but we can hang on to it since we went through the trouble of downloading it
            }
        }

		/// <summary>
		/// Gets the commodity core bucket path.
		/// </summary>
		/// <returns> the Documents folder filepath where this bucket would be</returns>
		/// <param name="commodity">Commodity. we need the content URL</param>
		private string GetCommodityCoreBucketPath(Commodity commodity)
		{
            commodity.ContentUrl = StripContentUrlTokens(commodity.ContentUrl);

			string bucketDirName = AssetBundleHelper.ComputeStringSHA1(commodity.ContentUrl);

			return Path.Combine(Config.DocumentsUrl, bucketDirName);
		}

		/// <summary>
		/// Requests the core content download.
		/// </summary>
        /// <param name="req">Req.</param>
		private void RequestCoreContentDownload(ContentBucketRequest req)
		{
			if (req == null)
			{
                Logger.LogError("RequestCoreContentDownload: ContentBucketRequest is null", Logger.Channel.ASSET_LOADING);
				return;
			}

            ResultsType results = new ResultsType();
            results.TrimData();
            results.ContentUrl = req.ContentUrl;
            results.UseTemporaryStorage = false;
            results.ContentCommodityKey = req.ContentCommodityKey;

            bridge.SendDataToCore(BridgeMessage.CommandClientDownloadContent, null, null, results);

            _contentRequests[req.ContentUrl] = req;

			// we will receive a message notifiying us when the content is downloaded, which will make it available in GetContentBucketForCommodity
		}

		/// <summary>
		/// Gets the content bucket for commodity.
		/// </summary>
		/// <returns>The content bucket for commodity, returns null if the content bucket is not available (or not downloaded, depending on your use case)</returns>
		/// <param name="commodity">Commodity.</param>
		private ContentBucket GetContentBucketForCommodity(Commodity commodity)
		{
            // note that this can be called if the content bucket was removed outside of the scope of this object,
            // so need to call it even if the content bucket has not be removed
            if (!_contentBuckets.ContainsKey(commodity.ContentUrl))
            {
				if (IsContentOnDiskForCommodity(commodity))
				{
                    _contentBuckets[commodity.ContentUrl] = new ContentBucket(commodity.ContentPath);
				}
				else
				{
					Logger.LogWarning("GetContentBucketForCommodity: contentbucket not available on disk", Logger.Channel.ASSET_LOADING);
					return null;
				}
            }

            return _contentBuckets[commodity.ContentUrl];
		}
        
        private string CleanPathForSytemIO(string path)
        {
            path = WWW.UnEscapeURL(path);

            if (path.StartsWith("file://localhost"))
            { 
                path = path.Remove(path.IndexOf("file://localhost"), "file://localhost".Length);
            }
            else if (path.StartsWith("file://"))
            { 
                path = path.Remove(path.IndexOf("file://"), "file://".Length);
            }

            return path;
        }

        /// <summary>
        /// Strips the content URL tokens.
        /// </summary>
        /// <returns>The content URL tokens.</returns>
        /// <param name="contentUrl">Content URL.</param>
        private string StripContentUrlTokens(string contentUrl)
        {
            contentUrl = StripPlatformToken(contentUrl);
            contentUrl = StripVersionToken(contentUrl);
            return contentUrl;
        }

        /// <summary>
        /// Strips the platform token.
        /// </summary>
        /// <returns>The platform token.</returns>
        /// <param name="contentUrl">Content URL.</param>
        private string StripPlatformToken(string contentUrl)
        {
            if (!contentUrl.Contains("<platform>"))
            {
                return contentUrl;
            }
            
            #if UNITY_ANDROID
                contentUrl = contentUrl.Replace("<platform>", "android");
            #elif UNITY_IPHONE
                contentUrl = contentUrl.Replace("<platform>", "ios");
            #endif
            
            return contentUrl;
        }

        private string StripVersionToken(string contentUrl)
        {
            if (!contentUrl.Contains("<version>") || string.IsNullOrEmpty(config.ClientVersion))
            {
                return contentUrl;
            }

            contentUrl = contentUrl.Replace("<version>", config.ClientVersion);
            return contentUrl;
        }
		#endregion Asset Management

        #region SetUp

        private void SetupInternal()
        {
            DontDestroyOnLoad(this);
            
            if (Results == null)
            {
                Results = new ResultsType();
            }

            if (Config == null)
            {
                Config = new ConfigType();
            }
            
            if (State == null)
            {
                State = new StateType();
            }

            Introspection.GameController = this;
            
            if (bridge == null)
            {
                bridge = new Bridge<ConfigType, StateType, ResultsType, PlayerType>(this);
            }

            exceptionForwarding = new ExceptionForwarding<ConfigType, StateType, ResultsType, PlayerType>(this);

            harness = new Harness<ConfigType, StateType, ResultsType, PlayerType>(this);

            fpsMeter = new FPSMeter();

            cache = gameObject.AddComponent<Cache>();

            SetupMessageRouter();

            if (Introspection.Editor)
            {
                StartCoroutine(CheckForSpeedUpKey());
            }
        }
        
        private void SetupMessageRouter()
        {   
            messageRouter = new Dictionary<BridgeMessage, MessageHandler>();

            for (BridgeMessage message = BridgeMessage.CommandUnityNewTurn; message < BridgeMessage.BRIDGE_MESSAGE_UNITY_BOUND_MAX; ++message)
            {
                messageRouter[message] = (handledMessage, data) => { return; };
            }
        }
        #endregion SetUp

        #region Harness

        public void ForceReady()
        {
            bridge.ForceReady();
        }

        private void SendCommand(BridgeMessage message)
        {
            bridge.SendDataToCore(message, null, null, null);
        }

        public void ForwardExceptionJSON(string json)
        {
            bridge.ForwardExceptionJSON(json); 
        }

        public void RefreshHarnessJSON()
        {
            if (harness != null && (Configuration.EnableHarness) == true)
            {
                harness.RefreshHarnessJSON(Config, State, Results);
            }
        }

        public void ReceiveHarnessJSON(string json)
        {
            bridge.ConsumeJSON(json); 
        }

        public void SendHarnessData(BridgeMessage message, ConfigType config, StateType state, ResultsType results)
        {
            bridge.SendDataToCore(message, config, state, results);
        }

        public void SendDeferredModuleJSONToCore(string json, BridgeMessage message)
        {
            if (HasValidStateForDeferredMessages())
            {
                State.DeferredMessages.Add(json);
                State.DeferredMessageEnums.Add(message);
            }
            else
            {
                Logger.LogError("GameController: SendDeferredModuleJSONToCore: invalid state object - sending now", Logger.Channel.MESSAGING);
                SendModuleJSONToCore(json, message);
            }
        }

        public void SendModuleJSONToCore(string json, BridgeMessage message)
        {
            bridge.SendModuleJSONToCore(json, message);
        }
        #endregion Harness

        #region Game Life Cycle 

        private void UpdateSessionToken()
        {
            if (string.IsNullOrEmpty(Config.ServerSessionId))
            {
                if (Introspection.Editor)
                {
                    User.ThisUser.SessionToken = "00000000-0000-0000-0000-000000000000";
                }
                else
                {
                    Logger.LogWarning("GameController.NewTurn: No session token received from user when one was expected.", Logger.Channel.GAME_CALLBACKS | Logger.Channel.STATE);
                }
            }
            else
            {
                User.ThisUser.SessionToken = Config.ServerSessionId.ToUpperInvariant();
            }
        }

        public void PauseMessageQueue()
        {
            bridge.IsReadyToProcessMessages = false;
        }

        public void ResumeMessageQueue()
        {
            bridge.IsReadyToProcessMessages = true;
        }

        private IEnumerator CheckForSpeedUpKey()
        {
            checkForSpeedUp = true;
            
            while (checkForSpeedUp)
            {
                if (harness.SpeedUpEnabled)
                {
                    if (Input.GetKey(SpeedUpKey))
                    {
                        Time.timeScale = SpeedUpTime;
                    }
                    else
                    {
                        Time.timeScale = 1.0f;
                    }
                }
                yield return new WaitForFixedUpdate();
            }
        }

        public void AbortSinglePlayerGame()
        {
            bridge.AbortSinglePlayerGame();
        }

        private void HandleCoreReady(Bridge<ConfigType, StateType, ResultsType, PlayerType>.CoreEventArgs e)
        {
            ConfigType conf = e.Packet.DeserializeConfig();
            if (conf != null && conf.UseSplitView)
            {
                _isTablet = true;
            }
        }

        public void PromptUpgrade()
        {
            SendCommand(BridgeMessage.CommandClientPromptUpgrade);
        }

        public void PromptInternalError()
        {
            bridge.PromptInternalError();
        }
        
        private void ShowHarness()
        {
            Configuration.EnableHarness = true;
        }
        
        private void DismissHarness()
        {
            Configuration.EnableHarness = false;
        }

        #endregion Game Life Cycle 

        #region Inventory and IAP

        private void SetupInventoryManager()
        {
            inventoryManager = new InventoryManager<ConfigType, StateType, ResultsType, PlayerType>();
            inventoryManager.gameController = this;
            inventoryManager.DebitInventory += OnDebitInventory;
            inventoryManager.TryPurchaseCommodity += OnPurchaseCommodity;
        }

        public void RemindFriends()
        {
            SendCommand(BridgeMessage.CommandClientSecretMachineRemindFriends);
        }

        public void RequestKeys()
        {
            SendCommand(BridgeMessage.CommandClientSecretMachineAskForKeys);
        }

        public void RequestSecretMachineInfo()
        {
            SendCommand(BridgeMessage.CommandClientSecretMachineRequestInfo);
        }

        public virtual void ReceivedSecretMachineInfo(Commodity secretMachineCommodity, int keysTotal, int keysEarned, bool hasSentRequests)
        {
            // override me
            Logger.LogNotImplemented("GameController originated.");
        }

        private void HandleSecretMachineInfo(Bridge<ConfigType, StateType, ResultsType, PlayerType>.CoreEventArgs args)
        {
            var config = args.Packet.DeserializeConfig();
            if (config == null)
            {
                Logger.LogError("HandleSecretMachineInfo: recieved null config", Logger.Channel.INVENTORY_COMMODITIES_IAP);
                ReceivedSecretMachineInfo(null, 0, 0, false);
                return;
            }
            
            ReceivedSecretMachineInfo(config.UnlockCommodity, config.KeysTotal, config.KeysEarned, config.HasSentRequests);
        }

        #region Inventory Manager

        /// <summary>
        /// Gets current Star quantity.
        /// </summary>
        /// <returns>The stars.</returns>
        public int GetStars()
        {
            return inventoryManager.GetStars();
        }

        /// <summary>
        /// Gets current Coin quantity.
        /// </summary>
        /// <returns>The coins.</returns>
        public int GetCoins()
        {
            return inventoryManager.GetCoins();
        }
        
        public bool DebitStars(int numStars, string memo)
        {
            return inventoryManager.DebitStars(numStars, memo);
        }
        
        public bool DebitCoins(int numCoins, string memo)
        {
            return inventoryManager.DebitCoins(numCoins, memo);
        }

        public bool CreditCoins(int numCoins, string memo)
        {
            return inventoryManager.CreditCoins(numCoins, memo);
        }
        
        /// <summary>
        /// Gets the quantity of an object for commodityKey.
        /// </summary>
        /// <returns>The inventory quantity.</returns>
        /// <param name="commodityKey">CommodityKey.</param>
        public int GetInventoryQuantity(string commodityKey)
        {
            return inventoryManager.GetInventoryQuantity(commodityKey);
        }

        public int GetInventoryCap(string commodityKey)
        {
            return inventoryManager.GetInventoryCap(commodityKey);
        }
        
        public int FindLargestQuantityForInventoryWithCommodityKey(string commodityKey)
        {
            List<InventoryLineItem> unsortedInventory = inventoryManager.GetInventoryForCommodityKey(commodityKey);
            
            if(unsortedInventory == null || unsortedInventory.Count == 0)
            {
                Logger.LogError(string.Format("GameController.FindLargestQuantityForInventoryWithCommodityKey: no inventory found for commodityKey = {0}", commodityKey), Logger.Channel.INVENTORY_COMMODITIES_IAP);
                return 0;
            }
            
            int maxQuantity = 0;
            for(int i = 0; i < unsortedInventory.Count; ++i)
            {
                if(unsortedInventory[i].Quantity > maxQuantity)
                    maxQuantity = unsortedInventory[i].Quantity;
            }
            return maxQuantity;
        }

        public bool AdjustInventoryQuantity(string commodityKey, int adjustment, string memo, bool makeLocalAdjustment)
        {
            return inventoryManager.AdjustInventoryQuantity(commodityKey, adjustment, memo, makeLocalAdjustment);
        }
        
        /// <summary>
        /// Determines whether this instance is commodity owned the specified commodityKey.
        /// </summary>
        /// <returns>True if commodityKey is owned, False otherwise.</returns>
        /// <param name="commodityKey">Commodity key.</param>
        public bool IsCommodityOwned(string commodityKey)
        {
            return inventoryManager.IsCommodityOwned(commodityKey);
        }

        /// <summary>
        /// Purchases commodity using the most efficient currency.
        /// If purchasing with star or coin has insufficient funds and showIAPIfInsufficientCurrency is true will open the IAP screens.
        /// </summary>
        /// <returns>True. Coin and Star purchases are immediate and no need for callbacks.</returns>
        public bool PurchaseCommodity(Commodity commodityToPurchase, bool showIAPIfInsufficientCurrency = false)
        {
           return inventoryManager.PurchaseCommodity(commodityToPurchase, showIAPIfInsufficientCurrency);
        }

        public bool PurchaseCommodityWithCoins(string commodityKey)
        {
           return inventoryManager.PurchaseCommodityWithCoins(commodityKey);
        }
        
        public bool PurchaseCommodityWithStars(string commodityKey)
        {
           return inventoryManager.PurchaseCommodityWithStars(commodityKey);
        }

        public bool PurchaseCommodityWithDollars(string commodityKey)
        {
           return inventoryManager.PurchaseCommodityWithDollars(commodityKey);
        }

        public bool PurchaseCommodityWithDollarsAndSKU(string iapSKU)
        {
           return inventoryManager.PurchaseCommodityWithDollarsAndSKU(iapSKU);
        }

        public void RequestInventoryUpdate()
        {
            inventoryManager.CreditCoins(0, "Requesting inventory update.");
        }

        public void SpoofPurchaseCommodity(Commodity commodityToPurchase)
        {
            if (commodityToPurchase == null)
            {
                Logger.LogWarning("GameController.SpoofPurchaseCommodity - Invalid commodity", Logger.Channel.INVENTORY_COMMODITIES_IAP);
                return;
            }

            Logger.LogWarning("GameController.SpoofPurchaseCommodity - " + commodityToPurchase.Name, Logger.Channel.INVENTORY_COMMODITIES_IAP);
            UpdateInventory(inventoryManager.AddCommodityToInventory(commodityToPurchase));
        }

        /// <summary>
        /// simulates updating inventory
        /// </summary>
        /// <param name="commodityKey">Commodity key.</param>
        /// <param name="adjustment">Adjustment.</param>
        public void SpoofAdjustInventoryQuantity(string commodityKey, int adjustment)
        {
            Logger.LogWarning("GameController.SpoofAdjustInventoryQuantity - commodityKey:" + commodityKey + " adjustment:" + adjustment, Logger.Channel.INVENTORY_COMMODITIES_IAP);

            inventoryManager.SimulateAdjustInventoryQuantity(commodityKey, adjustment);
            UpdateInventory();
        }

        #endregion Inventory Manager

        #region IAP and Ads

        /// <summary>
        /// Shows the IAP.
        /// </summary>
        public void ShowIAP()
        {
            SendCommand(BridgeMessage.CommandClientShowIAP);
        }

        /// <summary>
        /// Shows the IAP. 
        /// </summary>
        /// <param name="iapDismissed">This delegate, if provided, will trigger when the iap is dismissed</param>
        public void ShowIAP(Action iapDismissed)
        {
            iapDismissedHandler = iapDismissed;
            SendCommand(BridgeMessage.CommandClientShowIAP);
        }
        
        /// <summary>
        /// Shows the IAP with a fast track
        /// </summary>
        public void ShowIAP(IapFastTrackLayout layout, Action iapDismissed)
        {
            iapDismissedHandler = iapDismissed;
            
            // Send out the store layout
            ResultsType results = new ResultsType();
            results.StoreLayout = (int)layout;
            results.TrimData();
            bridge.SendDataToCore(BridgeMessage.CommandClientShowIAP, null, null, results);
        }
        
        /// <summary>
        /// Shows the IAP with a fast track
        /// </summary>
        public void ShowIAP(IapFastTrackLayout layout)
        {
            // Send out the store layout
            ResultsType results = new ResultsType();
            results.StoreLayout = (int)layout;
            results.TrimData();
            bridge.SendDataToCore(BridgeMessage.CommandClientShowIAP, null, null, results);
        }
        
        public void PreloadAd()
        {
            if (Config.IsTutorial)
            {
                return;
            }
            
            SendCommand(BridgeMessage.CommandClientPreloadAd);
        }
        
        public void ShowAd()
        {
            showAdCallback = null;
            SendCommand(BridgeMessage.CommandClientShowAd);
        }

        public void ShowAd(Action adDismissed)
        {
            showAdCallback = adDismissed;
            SendCommand(BridgeMessage.CommandClientShowAd);
        }

        private void OnPurchaseCommodity(Commodity commodity)
        {
            if (Introspection.Editor && !Introspection.SimulatorConnected)
            {
                ConfigType fakeConfig = new ConfigType();
                InventoryLineItem lineItem = Config.Inventory.GetLineItemForCommodityKey(commodity.CommodityKey).Clone();
                lineItem.Quantity += commodity.Quantity;
                lineItem.CommodityKey = commodity.CommodityKey;
                lineItem.CommodityName = commodity.Name;
                fakeConfig.UpdateInventoryLineItems(new List<InventoryLineItem>() { lineItem });
                bridge.SimulateDataFromCore(BridgeMessage.CommandUnityUpdateInventory, fakeConfig, null, null);
            }
            else
            {
                ResultsType results = new ResultsType();
                results.TrimData();
                results.PurchaseCommodity = commodity.IAPSku;
                bridge.SendDataToCore(BridgeMessage.CommandClientPurchaseCommodity, null, null, results);
            }
        }

        private void OnDebitInventory(InventoryLineItem lineItem)
        {
            if (Introspection.Editor && !Introspection.SimulatorConnected)
            {
                ConfigType fakeConfig = new ConfigType();

                InventoryLineItem currentLineItem = Config.Inventory.GetLineItemForCommodityKey(lineItem.CommodityKey).Clone();
                currentLineItem.Quantity += lineItem.Quantity;
                currentLineItem.CommodityKey = lineItem.CommodityKey;
                currentLineItem.CommodityName = lineItem.CommodityName;
                fakeConfig.UpdateInventoryLineItems(Config.Inventory.LineItems);
                bridge.SimulateDataFromCore(BridgeMessage.CommandUnityUpdateInventory, fakeConfig, null, null);
            }
            else
            {
                ResultsType results = new ResultsType();
                results.TrimData();
                results.InventoryCollected.Add(lineItem);
                bridge.SendDataToCore(BridgeMessage.RequestClientAdjustInventory, null, null, results);
            }
        }

        public void ShowBuyOrEarnCurrency()
        {
            SendCommand(BridgeMessage.CommandClientShowBuyOrEarnCurrency);
        }
        
        /// <summary>
        /// This callback is fired whenever the user clicks earn currency and 
        /// the action is completed (viewed an ad, etc).
        /// </summary>
        public virtual void EarnedCurrency()
        {
            Logger.LogNotImplemented("GameController originated.");
        }
        
        /// <summary>
        /// This callback is fired whenever the user clicks earn currency and 
        /// the action was cancelled by the user (did not finish viewing the ad.)
        /// </summary>
        public virtual void DidNotEarnCurrency()
        {
            Logger.LogNotImplemented("GameController originated.");
        }

        #endregion
        #region Inventory and IAP Messaging

        /// <summary>
        ///  This callback can be called by any module. All calls UpdateInventory originate from InventoryManager.cs
        ///  It is most commonly fired whenever a change has been made to the player's inventory.
        ///  
        ///  NOTE: ONLY CALL THIS FUNCTION AS AN OVERRIDE OF GameController! 
        ///  This function has no implemnetation, so a new implementation of GameController will break
        ///  standard inventory processing.
        /// </summary>
        public virtual void UpdateInventory()
        {
            Logger.LogNotImplemented("GameController originated.");
        }
        
        /// <summary>
        /// This callback is fired whenever a change has been made to the player's inventory and 
        /// includes a list of the difference. Most commonly this function is called by UnityCore.onReceive.
        /// </summary>
        /// <param name="inventoryChanged">The difference in player's inventory</param>
        public virtual void UpdateInventory(List<InventoryLineItem> inventoryDifference)
        {
            UpdateInventory();
        }
        
        /// <summary>
        /// Must be called on NewTurn()
        /// </summary>
        /// <param name="args">Arguments.</param>
        private void UpdateInventoryInternal(Bridge<ConfigType, StateType, ResultsType, PlayerType>.CoreEventArgs args)
        {
            ConfigType config = args.Packet.DeserializeConfig();

            if (config != null)
            { 
                if (!Config.Valid)
                {
                    Logger.LogError("UpdateInventory: Config is not valid", Logger.Channel.INVENTORY_COMMODITIES_IAP);
                    return;
                }
            
                List<InventoryLineItem> lineItemsThatHaveChangedQuantities = new List<InventoryLineItem>();
            
                foreach(InventoryLineItem item in config.Inventory.LineItems)
                {
                    int? quantity = Config.Inventory.GetQuantityForCommodityKey(item.CommodityKey);

                    if (quantity.HasValue && quantity.Value < item.Quantity)
                        lineItemsThatHaveChangedQuantities.Add(item);
                }

                bool hasQuantityChanges = lineItemsThatHaveChangedQuantities.Count > 0;
                Config.UpdateCommodities(config.Commodity);
                Config.UpdateInventoryLineItems(config.Inventory.LineItems);

                if (hasQuantityChanges)
                {
                    Logger.Log(string.Format("GameController.UpdateInventoryInternal: Difference in Inventory:\n{0}", lineItemsThatHaveChangedQuantities.Serialize()), Logger.Channel.INVENTORY_COMMODITIES_IAP);
                    UpdateInventory(lineItemsThatHaveChangedQuantities);
                }
                else
                {
                    Logger.LogError(string.Format("GameController.UpdateInventoryInternal: No Quantity Changes in Inventory.\n"), Logger.Channel.INVENTORY_COMMODITIES_IAP);
                    UpdateInventory();
                }
            }
            else
            {
                Logger.LogWarning("GameController.UpdateInventoryInternal: Cannot update inventory on null config.", Logger.Channel.INVENTORY_COMMODITIES_IAP | Logger.Channel.STATE);
            }
        }

        public void Dismiss()
        {
            SendCommand(BridgeMessage.CommandClientDismissUnity);
        }

        public void DismissUnity()
        {
            SendCommand(BridgeMessage.CommandClientDismissUnity);
        }

        public void InterruptTurn()
        {
            WillInterrupt();

            bridge.InterruptTurn();
        }

        public void InterruptTurnAndDismiss()
        {
            WillInterrupt();

            bridge.InterruptTurnAndDismiss();
        }

        public void EndTurn()
        {
            SendAndClearDeferredMessages();
            bridge.EndTurn();
        }

        public void ShowWorld()
        {
            SendCommand(BridgeMessage.CommandClientShowWorld);
        }

        public void CreateSinglePlayerGame(int levelId, int? commodityPriceId, string levelName = "", LevelStatusEnum requestedLevelStatus = LevelStatusEnum.Started)
        {
            ResultsType results = new ResultsType();
            results.TrimData();

            results.StartGameContext = (int)StartContextEnum.SinglePlayer;

            results.StartLevelRequest = new StartLevelRequest();
            results.StartLevelRequest.Status = (int)requestedLevelStatus;
            results.StartLevelRequest.LevelId = levelId;
            results.StartLevelRequest.CommodityPriceId = commodityPriceId;
            results.StartLevelRequest.LevelName = levelName;

            SendHarnessData(BridgeMessage.CommandClientCreateGame, null, null, results);
        }

        public void CreateMultiPlayerGameWithUser(Player opponent)
        {
            ResultsType results = new ResultsType();
            results.TrimData();

            results.StartGameContext = (int)StartContextEnum.Friend;
            results.PlayerId = (int)opponent.PlayerId;
            results.PlayerName = opponent.PlayerName;

            SendHarnessData(BridgeMessage.CommandClientCreateGame, null, null, results);
        }

        public void CreateMultiplayerGameRandom(int tutorialType, bool isFembotLust)
        {
            ResultsType results = new ResultsType();
            results.TrimData();

            results.StartGameContext = (int)StartContextEnum.Random;
            results.TutorialType = -1;
            results.IsFembotLust = false;

            SendHarnessData(BridgeMessage.CommandClientCreateGame, null, null, results);
        }

        private void HandleNewTurnMessage(Bridge<ConfigType, StateType, ResultsType, PlayerType>.CoreEventArgs e)
        {
            ConfigType config = e.Packet.DeserializeConfig();
            if (config == null)
            {
                Logger.LogWarning("GameController.NewTurn: The config provided to NewTurn is null. Initializing a local game.", Logger.Channel.GAME_CALLBACKS | Logger.Channel.STATE);
                Config = new ConfigType();

                ConfigureForFirstTurnAndLocalGame();

                if (CoreReady == true)
                {
                    Config.IsLocalGame = false;
                }
            }
            else
            {
                Config = config;
                
                if (Config.IsTutorial == true)
                {
                    Logger.LogWarning("GameController.NewTurn: Calling NewTurn with a config with IsTutorial = true.", Logger.Channel.GAME_CALLBACKS | Logger.Channel.STATE);
                }

                if (Config.CurrentTurnIndex < 1)
                {
                    Config.CurrentTurnIndex = 1;
                }

                if (Config.CurrentTurnIndex == 1)
                {
                    if (Config.IsLocalGame == true)
                    {
                        ConfigureForFirstTurnAndLocalGame();
                    }
                    else if (Config.IsSinglePlayer == true)
                    {
                        ConfigureForFirstTurnSinglePlayer();
                    }
                    else
                    {
                        ConfigureForFirstTurn();
                    }
                }
            }

            UpdateSessionToken();
            
            InternalNewTurn();

            UpdateAvatarsInternal(e);
            UpdateInventoryInternal(e);
            UpdateSettingsInternal(e);
        }
        
        private void InternalNewTurn()
        {
            Results = new ResultsType();
            State = new StateType();

            NewTurn();
        }
        
        private void HandleRestoreTurnMessage(Bridge<ConfigType, StateType, ResultsType, PlayerType>.CoreEventArgs e)
        {
            RestoreTurn(
                e.Packet.DeserializeConfig(), 
                e.Packet.DeserializeState(), 
                e.Packet.DeserializeResults()
            );

            UpdateAvatarsInternal(e);
            UpdateInventoryInternal(e);
            UpdateSettingsInternal(e);
        }

        public virtual void RestoreTurn(ConfigType config, StateType state, ResultsType results)
        {
            Config = config;
            State = state;
            Results = results;
            RestoreTurn();
        }

        public virtual void RestoreTurn()
        {
            NewTurn();
        }

        public virtual void WillDismiss()
        {
            Logger.LogNotImplemented("GameController originated.");
        }
        
        public virtual void ShowIdleScreen()
        {
            Logger.LogNotImplemented("GameController originated.");
        }
            
        private void HandleShowViewMessage(Bridge<ConfigType, StateType, ResultsType, PlayerType>.CoreEventArgs e)
        {
            ShowView(e.Packet.DeserializeConfig() ?? new ConfigType());
            ConfigureForFirstTurnSinglePlayer();
            UpdateInventoryInternal(e);
            UpdateSettingsInternal(e);
        }

        public virtual void ShowView(ConfigType config)
        {
            Config = config;
            ShowView();
        }
        
        public virtual void ShowView()
        {
            Logger.LogNotImplemented("GameController originated.");
        }

        private void HandleShowSinglePlayerMessage(Bridge<ConfigType, StateType, ResultsType, PlayerType>.CoreEventArgs e)
        {
            Config = e.Packet.DeserializeConfig() ?? new ConfigType();
            Config.IsShowingSinglePlayer = true;
            ShowSinglePlayer();
        }

        public virtual void ShowSinglePlayer()
        {
            Logger.LogNotImplemented("GameController originated.");
        }

        public virtual void BackButtonPressed()
        {
            Logger.LogNotImplemented("GameController originated.");
        }

        public virtual void ConfigureForFirstTurn()
        {
            // override me
        }

        public virtual void ConfigureForFirstTurnSinglePlayer()
        {
            // status
            Config.DeviceGameStatus = (Config.DeviceGameStatus == (int)CymetecDeviceGameStatus.DeviceGameStatusEmpty) 
                ? (int)CymetecDeviceGameStatus.DeviceGameStatusPlaying 
                : Config.DeviceGameStatus;
            Config.WinningPlayerId = -1;

            // tutorial
            Config.IsTutorial = false;
            
            // players
            if (Config.Players == null)
            {
                Config.Players = new List<PlayerType>();
            }

            if (Config.Players.Count == 0)
            {
                Config.Players.Add(new PlayerType()
                               {
                                    PlayerName = "Player 1",
                                    IsPlayersTurn = true,
                                    IsDevice = true,
                                    PlayerId = 12145153135
                               }
                );

            }
            if (Config.Players.Count == 1)
            {
                bool isOpponentADevice = (Config.StartGameContext != (int)StartContextEnum.SinglePlayer);

                Config.Players[0].IsPlayersTurn = true;
                Config.Players[0].IsDevice = true;

                Config.Players.Add(new PlayerType()
                               {
                                    PlayerName = "Player 2",
                                    IsDevice = isOpponentADevice,
                                    PlayerId = 1145234515
                               }
                );
            }
        }
        
        public virtual void ConfigureForFirstTurnAndLocalGame()
        {
            // defaults

            // status
            Config.IsLocalGame = true;
            Config.DeviceGameStatus = (Config.DeviceGameStatus == (int)CymetecDeviceGameStatus.DeviceGameStatusEmpty) 
                ? (int)CymetecDeviceGameStatus.DeviceGameStatusPlaying 
                : Config.DeviceGameStatus;
            Config.WinningPlayerId = -1;

            // tutorial
            Config.IsTutorial = false;
            
            // players
            if (Config.Players == null)
            {
                Config.Players = new List<PlayerType>();
            }

            if (Config.Players.Count == 0)
            {
                Config.Players.Add(new PlayerType()
                               {
                                    PlayerName = "Player 1",
                                    IsPlayersTurn = true,
                                    IsDevice = true,
                                    PlayerId = 12145153135
                               }
                );
            }
            if (Config.Players.Count == 1)
            {
                bool isOpponentADevice = (Config.StartGameContext != (int)StartContextEnum.SinglePlayer);

                Config.Players[0].IsPlayersTurn = true;
                Config.Players[0].IsDevice = true;

                Config.Players.Add(new PlayerType()
                               {
                                    PlayerName = "Player 2",
                                    IsDevice = isOpponentADevice,
                                    PlayerId = 1145234515
                               }
                );
            }

            //overrides

            ConfigureForFirstTurn(); // you need to provde a new implementation of ConfigureForFirstTurn, this is a place holder.
        }

        public virtual void WillInterrupt()
        {
            // SDK Customers should PERFORM ALL SAVE OPERATIONS WITHIN THIS FUNCTION
            throw new Exception("Must override me!");
        }

        public virtual void PeekMessage(Bridge<ConfigType, StateType, ResultsType, PlayerType>.BridgePacket bridgePacket)
        {
            Logger.Log(string.Format("GameController.PeekMessage:\n{0}", bridgePacket.MessageName), Logger.Channel.MESSAGING);
        }

        public void EndTutorial()
        {
            if (!Config.IsTutorial)
            {
                Logger.LogWarning(
                    string.Format("GameController: Calling EndTutorial when the game is not in a tutorial mode might have unexpected behavior.\nConfig tutorial state: {0}\nConfig new user state: {1}", Config.IsTutorial, Config.IsNewUser), 
                    Logger.Channel.GAME_CALLBACKS
                );
            }
            SendCommand(BridgeMessage.CommandClientEndTutorial);
        }
        
        private void HandleStartTutorialMessage(Bridge<ConfigType, StateType, ResultsType, PlayerType>.CoreEventArgs e)
        {
            ConfigType config = e.Packet.DeserializeConfig();
            if (config != null && config.IsTutorial == false)
            {
                Logger.LogWarning("GameController: Calling StartTutorial with a config with IsTutorial = false.", Logger.Channel.GAME_CALLBACKS | Logger.Channel.STATE);
            }
            else if (config == null)
            {
                config = new ConfigType();
            }
            Config = config;
            ConfigureForFirstTurnAndLocalGame();
            Config.IsTutorial = true;
            StartTutorial(config);
            UpdateAvatarsInternal(e);
            UpdateInventoryInternal(e);
        }

        public virtual void ConfigureForTutorial()
        {
            ConfigureForFirstTurnAndLocalGame();
            config.IsTutorial = true;
        }

        public virtual void StartTutorial()
        {
        }

        public virtual void StartTutorial(ConfigType config)
        {
            Config = config;
            Results = new ResultsType();
            State = new StateType();
            StartTutorial();
        }

        #endregion
        #endregion Game Life Cycle 

        #region Avatar Manager

        private void SetupAvatarManager()
        {
            avatarManager = new AvatarManager();
            avatarManager.Initialize(messageRouter);
            avatarManager.UpdateAvatar = OnUpdateAvatar;
        }

        public AvatarEntry GetAvatarForPlayerIndex(int playerIndex)
        {
            return avatarManager.GetAvatarForPlayerIndex(playerIndex);
        }

        #endregion Avatar Manager

        #region HUD and IN GAME

        /// <summary>
        /// Called when the Unity Side is ready for messages.
        /// </summary>
        public void GameSceneLoaded()
        {
            SendCommand(BridgeMessage.CommandClientGameSceneLoaded);
        }
        
        /// <summary>
        /// Tells Core to show the overlay.
        /// </summary>
        public void ShowOverlay()
        {
            SendCommand(BridgeMessage.CommandClientShowOverlay);
        }

        /// <summary>
        /// Tells Core to minimize the overlay.
        /// </summary>
        public void MinimizeOverlay()
        {
            SendCommand(BridgeMessage.CommandClientMinimizeOverlay);
        }

        /// <summary>
        /// Tells Core to maximize the overlay.
        /// </summary>
        public void MaximizeOverlay()
        {
            SendCommand(BridgeMessage.CommandClientMaximizeOverlay);
        }

        /// <summary>
        /// Sent to core indicating that a resign should be confirmed. Core is responsible for
        /// showing any UI that safeguards against a gesture.
        /// </summary>
        public void ShowResignDialog()
        {
            SendCommand(BridgeMessage.CommandClientShowResignDialog);
        }

        public void ShowDeviceStats()
        {
            SendCommand(BridgeMessage.CommandClientShowDeviceStats);
        }

        public void ShowOpponentStats()
        {
            SendCommand(BridgeMessage.CommandClientShowOpponentStats);
        }

        public void ChatMessageRead()
        {
            SendCommand(BridgeMessage.CommandClientChatMessageRead);
        }

        public void ShowChat()
        {
            SendCommand(BridgeMessage.CommandClientShowChat);
        }

        public void PictureBrag()
        {
            SendCommand(BridgeMessage.CommandClientPictureBrag);
        }

        public void ShowMenuPopover()
        {
            SendCommand(BridgeMessage.CommandClientShowPopover);
        }

        /// <summary>
        /// Indicates to SDK customer that an ad is about to be displayed.
        /// </summary>
        public virtual void AdWillShow()
        {
            Logger.LogNotImplemented("GameController originated.");
        }
        
        /// <summary>
        /// send notification that ad is dismissed
        /// </summary>
        private void HandleAdWillDismissMessage()
        {
            if (showAdCallback != null)
            {
                showAdCallback();
                showAdCallback = null;
            }
            else
            {
                AdWillDismiss();
            }
        }

        public virtual void AdWillDismiss()
        {
            Logger.LogNotImplemented("GameController originated.");
        }
        public virtual void IAPWillShow()
        {
            Logger.LogNotImplemented("GameController originated.");
        }
        
        private void HandleIAPWillDismissMessage()
        {
            if (iapDismissedHandler != null)
            {
                iapDismissedHandler();
                iapDismissedHandler = null;
            }
            else
            {
                IAPWillDismiss();
            }
        }

        public virtual void IAPWillDismiss()
        {
            Logger.LogNotImplemented("GameController originated.");
        }

        public virtual void ChatWillShow()
        {
            Logger.LogNotImplemented("GameController originated.");
        }

        public virtual void ChatWillDismiss()
        {
            Logger.LogNotImplemented("GameController originated.");
        }

        private void ChatWillDismissInternal()
        {
            if (Config != null)
            {
                Config.UnReadMessageCount = 0;
            }
            ChatWillDismiss();
        }

        public virtual void ChatUpdate()
        {
            Logger.LogNotImplemented("GameController originated.");
        }

        private void ChatUpdateInternal(Bridge<ConfigType, StateType, ResultsType, PlayerType>.CoreEventArgs args)
        {
            ConfigType config = args.Packet.DeserializeConfig();
            if (config != null)
            {
                Config.UnreadMessages = config.UnreadMessages;
                Config.UnReadMessageCount = config.UnReadMessageCount;
            }
            else
            {
                Logger.LogWarning("GameController.ChatUpdateInternal: Cannot update chat on null config.", Logger.Channel.MESSAGING | Logger.Channel.GAME_CALLBACKS);
            }
            ChatUpdate();
        }

        #endregion

        #region Avatar

        private void OnUpdateAvatar(AvatarEntry entry, int playerIndex)
        {
            UpdatePlayerAvatar(Config.Players[playerIndex], entry.Tex);
        }

        public virtual void UpdatePlayerAvatar(PlayerType player, Texture2D texture)
        {
            Logger.LogNotImplemented("GameController originated.");
        }
        
        private void UpdateAvatarsInternal(Bridge<ConfigType, StateType, ResultsType, PlayerType>.CoreEventArgs args)
        {
            try
            {
                if (args == null)
                {
                    Logger.LogError("Failed to update avatars: args is null", Logger.Channel.DEBUG);
                    return;
                }

                if (args.Packet == null)
                {
                    Logger.LogError("Failed to update avatars: packet is null", Logger.Channel.DEBUG);
                    return;
                }

                if (args.Packet.Config == null)
                {
                    Logger.LogError("Failed to update avatars: Config is null", Logger.Channel.DEBUG);
                    return;
                }

                List<SerializablePlayer> serializablePlayers = args.Packet.Config.Players;

                if (serializablePlayers == null)
                {
                    Logger.Log("Failed to update avatars: serializablePlayers is null", Logger.Channel.DEBUG);
                    return;
                }

                List<Player> players = serializablePlayers.Cast<Player>().ToList();
                
                if (players != null)
                {
                    avatarManager.UpdateAvatars(players);
                }
                else
                {
                    Logger.LogError("Failed to update avatars", Logger.Channel.DEBUG);
                }
            }
            catch
            {
                if (!Introspection.Editor)
                {
                    Logger.LogWarning("GameController: Failed to update avatars.", Logger.Channel.GAME_CALLBACKS);
                }
            }
        }

		#endregion Avatar

        #region Settings
        
        public virtual void UpdateSettings()
        {
            Logger.LogNotImplemented("GameController originated.");
        }

        private void UpdateSettingsInternal(Bridge<ConfigType, StateType, ResultsType, PlayerType>.CoreEventArgs e)
        {
            try
            {
                ConfigType config = e.Packet.DeserializeConfig();

                Config.MusicOn = config.MusicOn;
                Config.SoundOn = config.SoundOn;
                Config.AppSettings = config.AppSettings;
                UpdateSettings();
            }
            catch
            {
                Logger.LogWarning("UpdateSettingsInternal: failed to update settings. Null Config?", Logger.Channel.MESSAGING | Logger.Channel.GAME_CALLBACKS);
            }
        }

        #endregion Settings

        #region Unity Cycle

        public virtual void Awake()
        {
            SetupInternal();
            SetupModules();
        }
        
        public virtual void Update()
        {
            if (avatarManager != null)
            {
                avatarManager.Update();
            }

            if (fpsMeter != null)
            {
                fpsMeter.Update();
            }
            
            MeasuringTool.Update();

            AttemptSendDeferredMessage();
        }

        public virtual void OnGUI()
        {
            if (Configuration.EnableHarness)
            {
                harness.Render();
                if (harness.ShowFPS)
                {
                    GUILayout.Label(fpsMeter.GetFPS());
                }
            }
        }

        private void AttemptSendDeferredMessage()
        {
            if (!HasValidStateForDeferredMessages())
            {
                return;
            }

            int numDeferredMessage = State.DeferredMessages.Count;

            if (numDeferredMessage == 0)
            {
                return;
            }

            if (messageCooldown > 0)
            {
                messageCooldown -= Time.deltaTime;
                return;
            }

            messageCooldown = 0.25f;

            bridge.SendModuleJSONToCore(State.DeferredMessages[numDeferredMessage - 1], State.DeferredMessageEnums[numDeferredMessage - 1]);
            State.DeferredMessages.RemoveAt(numDeferredMessage - 1);
            State.DeferredMessageEnums.RemoveAt(numDeferredMessage - 1);
        }

        private void SendAndClearDeferredMessages()
        {
            if (HasValidStateForDeferredMessages())
            {
                for (int index = 0; index < State.DeferredMessages.Count; ++index)
                {
                    bridge.SendModuleJSONToCore(State.DeferredMessages[index], State.DeferredMessageEnums[index]);
                }

                State.DeferredMessages.Clear();
                State.DeferredMessageEnums.Clear();
            }
        }

        private bool HasValidStateForDeferredMessages()
        {
            return State != null && 
                State.DeferredMessages != null && 
                State.DeferredMessageEnums != null && 
                State.DeferredMessages.Count == State.DeferredMessageEnums.Count;
        }

        public void SimulateBridgeMessageWithJSON(string json)
        {
            bridge.SimulateDataFromCoreWithJSON(json);
        }

        public void OnMessageReceived(Hashtable eventDict, Bridge<ConfigType, StateType, ResultsType, PlayerType>.CoreEventArgs e)
        {
            int messageCode = e.Packet.Message;

            if (messageCode < 1000)
            {
                Logger.LogError("GameController: OnMessageReceived: bad message enum", Logger.Channel.SERIALIZATION | Logger.Channel.MESSAGING);
                return;
            }

            BridgeMessage bridgeMessage = (BridgeMessage)messageCode;
            
            Logger.AddLedgerEntryForMessage(bridgeMessage);

            MessageHandler messageHandler = messageRouter[bridgeMessage];

            if (messageHandler != null)
            { 
                messageHandler(bridgeMessage, eventDict);
            }

            else
            {
               Logger.LogWarning("GameController.OnMessageReceived: No listeners for " + bridgeMessage, Logger.Channel.MESSAGING); 
            }

            switch (bridgeMessage)
            {
                case BridgeMessage.CommandUnityNewTurn:
                    HandleSecretMachineInfo(e);
                    HandleNewTurnMessage(e); break;
                case BridgeMessage.CommandUnityRestoreTurn:
                    HandleSecretMachineInfo(e);
                    HandleRestoreTurnMessage(e); break;
                case BridgeMessage.CommandUnityStartTutorial:
                    HandleStartTutorialMessage(e); break;
                case BridgeMessage.CommandUnityCoreReady:
                    HandleCoreReady(e); break;
                case BridgeMessage.CommandUnityWillDismissUnity:
                    WillDismiss(); break;
                case BridgeMessage.CommandUnityChatUpdate:
                    ChatUpdateInternal(e); break;
                case BridgeMessage.CommandUnityAdWillDismiss:
                    HandleAdWillDismissMessage(); break; 
                case BridgeMessage.CommandUnityAdWillShow:
                    AdWillShow(); break;
                case BridgeMessage.CommandUnityIAPWillDismiss:
                    HandleIAPWillDismissMessage(); break;
                case BridgeMessage.CommandUnityIAPWillShow:
                    IAPWillShow(); break;
                case BridgeMessage.CommandUnityChatWillDismiss:
                    ChatWillDismissInternal(); break;
                case BridgeMessage.CommandUnityChatWillShow:
                    ChatWillShow(); break;
                case BridgeMessage.CommandUnityUpdateInventory:
                    UpdateInventoryInternal(e); break;
                case BridgeMessage.RequestUnityInterruptTurn:
                    InterruptTurn(); break;
                case BridgeMessage.CommandUnityEarnedCurrency:
                    EarnedCurrency(); break;
                case BridgeMessage.CommandUnityDidNotEarnCurrency:
                    DidNotEarnCurrency(); break;
                case BridgeMessage.CommandUnityUpdateSettings:
                    UpdateSettingsInternal(e); break;
                case BridgeMessage.CommandUnityShowView:
                    HandleShowViewMessage(e); break;
                case BridgeMessage.CommandUnityShowIdleScreen:
                    ShowIdleScreen(); break;
                case BridgeMessage.CommandUnityShowHarness:
                    ShowHarness(); break;
                case BridgeMessage.CommandUnityDismissHarness:
                    DismissHarness(); break;
                case BridgeMessage.CommandUnityBackButtonPressed:
                    BackButtonPressed(); break;
                case BridgeMessage.CommandUnityShowSinglePlayer:
                    HandleShowSinglePlayerMessage(e); break;
                case BridgeMessage.CommandUnityAchievementComplete:
                    break;
                case BridgeMessage.CommandUnityAchievementSummary:
                    break;
                case BridgeMessage.CommandUnityFinishedDownloadingContent:
                    FinishedDownload(e); break;
                case BridgeMessage.CommandUnitySecretMachineInfo:
                    HandleSecretMachineInfo(e); break;
                default:
                    Logger.Log(string.Format("GameController: The message with code {0} was unexpected.", e.Packet.Message), Logger.Channel.SERIALIZATION | Logger.Channel.MESSAGING);
                    break;
            }

        }
        
        #endregion Unity Cycle

        #region Setup Modules

        /// <summary>
        /// Sets up any module that uses GameController for it's core logic.
        /// </summary>
        private void SetupModules()
        {
            SetupInventoryManager();
            SetupAvatarManager();
            SetupAnalyticsManager();
            SetupAchievementManager();
        }

        #endregion Setup Modules

        /// <summary>
        /// Called when the harness is displayed, in OnGUI. Override and use GUILayout.Button to add functions to call.
        /// </summary>
        public virtual void OnHarnessGUI()
        {
            GUILayout.Label("GameController.OnHarnessGUI: No custom GUI specified. Write GUILayout.Button commands in an override of the OnHarnessGUI in your implementation of a GameController.");
        }
    }
}
