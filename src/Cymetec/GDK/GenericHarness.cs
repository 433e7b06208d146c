/*
 * Draws an in-game debug panel with Unity's immediate-mode GUILayout so a tester can drive a
 * GameController by hand, so Render only works inside an OnGUI pass. Render draws an open/close
 * button and, while the panel is open, a tree of collapsible sections whose toggle flags live on
 * this instance and persist from frame to frame. Most buttons either build a config, serialize it
 * into a bridge message and push it through the controller's ReceiveHarnessJSON, or call a
 * controller method directly. Snapshots of config, state and results can be saved to and replayed
 * from three cache slots, or posted to a web service by a coroutine run on the controller. Nested
 * sections share indentCount, so each StartIndent must be matched by an EndIndent in the same
 * pass, and Render closes any left open.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Text;
using System.Collections.Generic;
using JsonFx.Json;
using Cymetec.GDK.Extensions;

namespace Cymetec.GDK
{
    /// <summary>
    /// Generic harness bound to one game's config, state, results and player types; each type must
    /// have a parameterless constructor because several buttons build a fresh ConfigType with new()
    /// before sending it.
    /// </summary>
    public class Harness<ConfigType, StateType, ResultsType, PlayerType>: Harness where ConfigType: TurnConfig<PlayerType>, new() where StateType : TurnState, new() where ResultsType : TurnResults, new() where PlayerType: Player, new()
	{

        // NOTE: all changes made here that could conceivably affect the integration
        // app also want to change the example integration code
        private const float HarnessWidth = 240f;
		/// <summary>
		/// HarnessWidth is the outer panel width; each nesting level takes HarnessIndent off the
		/// inner box width, so level 1 is 230, level 2 is 220 and level 3 is 210 units wide.
		/// </summary>
		private const float HarnessIndent = 10f;
        /// <summary>
        /// Every button ends up here, either as a direct call or as JSON fed to ReceiveHarnessJSON;
        /// the coroutine that posts snapshots also runs on this controller.
        /// </summary>
        private GameController<ConfigType, StateType, ResultsType, PlayerType> gameController;
		private bool showHarness;
		private GUISkin skin;
		/// <summary>
		/// Current nesting depth of StartIndent boxes; Render uses it after each pass to close any
		/// boxes an exception left open.
		/// </summary>
		private int indentCount;

        /// <summary>
        /// Text typed into the Message Parsing box; cleared after it is executed.
        /// </summary>
        [HideInInspector]
        public string inJSON = string.Empty;
        [HideInInspector]
        public string outJSON = string.Empty;
		/// <summary>
		/// Doubles as the status display of the snapshot upload: SaveToWebCoroutine rewrites it
		/// with progress, the server reply or a shortened error, and both upload buttons draw it.
		/// </summary>
		public string jiraItButtonLabel = "Jira It!";
        /// <summary>
        /// Holds the last JSON produced by RefreshHarnessJSON; a failed serialization leaves the
        /// previous text in place.
        /// </summary>
        public string configString;
        public string stateString;
        public string resultsString;
		[HideInInspector]
		private bool showParser;
		[HideInInspector]
        private bool showStateCapture;
        /// <summary>
        /// One flag per cache slot 1 to 3; true enables that slot's Read button and marks it for
        /// deletion by Clear All.
        /// </summary>
        private bool readCaptureEnabled_A;
        private bool readCaptureEnabled_B;
        private bool readCaptureEnabled_C;
        [HideInInspector]
        private bool showGameResolution;
		[HideInInspector]
        private bool showGameFlow;
		[HideInInspector]
        private string savedGameState;
		[HideInInspector]
        private bool showAchievements;
		[HideInInspector]
        private bool showInventory;
		[HideInInspector]
        private bool showCommodity;
		[HideInInspector]
        private bool showCommandLedger;
		[HideInInspector]
        private bool showMisc;
        [HideInInspector]
        public bool ShowFPS;
        [HideInInspector]
        public bool SpeedUpEnabled;
        [HideInInspector]
		private bool showAvatars;
		[HideInInspector]
        private bool renderNUX;				// Rendering attributes
        [HideInInspector]
		private bool renderCustom;
		[HideInInspector]
        private bool renderSinglePlayer;
		[HideInInspector]
        private bool renderMultiplayer;
		[HideInInspector]
        private bool renderGameCreation;
		[HideInInspector]
        private bool renderGenericGameflow;
		[HideInInspector]
        private bool renderStateAndMessaging;
		[HideInInspector]
        private bool renderMonetization;
		[HideInInspector]
        private bool renderModules;
		[HideInInspector]
        private bool renderUICallbacks;
		[HideInInspector]
        private bool renderUICalls;

        /// <summary>
        /// Starts with the panel closed, syncs the three slot flags with the cache so captures from
        /// earlier runs can be read, and loads the skin named HarnessSkin from Resources; the as
        /// cast yields null if the asset is missing or is not a GUISkin.
        /// </summary>
        public Harness(GameController<ConfigType, StateType, ResultsType, PlayerType> controller)
		{
            gameController = controller;
			showHarness = false;
            CheckForExistingCaptures();
			skin = Resources.Load("HarnessSkin") as GUISkin;
		}

		/// <summary>
		/// Opens a horizontal group, inserts the indent gap, then opens a boxed vertical group
		/// whose width shrinks with depth; both groups stay open until EndIndent.
		/// </summary>
		private void StartIndent() 
		{
			indentCount++;
			GUILayout.BeginHorizontal();
			GUILayout.Space(HarnessIndent);
			// indentCount is incremented before the width is computed, so the first nested box is
			// HarnessWidth minus one indent, for example 240 - 10 = 230.
			GUILayout.BeginVertical(GUI.skin.box, GUILayout.Width(HarnessWidth-(HarnessIndent*indentCount)));
		}

		private void EndIndent()
		{
			// The counter never goes below zero, but the two layout groups are ended regardless,
			// so an EndIndent without a matching StartIndent still unbalances GUILayout.
			if(indentCount > 0) indentCount--;
			GUILayout.EndVertical();
			GUILayout.EndHorizontal();
		}

		/// <summary>
		/// Sends the message from the game's Client to its Controller via the front-facing, serialization-requiring SendHarnessData method.
		/// This method manages all client->controller configActions, when using the harness.
		/// </summary>
		/// <param name="message"></param>
		private void SendMessage(BridgeMessage message)
		{
			// Only the message kind is forwarded; the three payload arguments are passed as null.
			ConfigType config = null;
			StateType state = null;
			ResultsType results = null;
			// Ensure that the harness finds the appropriate method 
			if((int)message >= 1000)
			{
				// SendMessage accepts only message values below 1000; anything at or above that is
				// logged on the messaging channel and dropped before it reaches the controller.
				Logger.LogError("Harness.SendMessage: wrong type of message", Logger.Channel.MESSAGING);
				return;
			}
			gameController.SendHarnessData(message, config, state, results);
		}

		private void ReceiveMessage(BridgeMessage message)
		{
			// The reverse of SendMessage: only values of 1000 or more are accepted here,
			// everything else is logged and ignored.
			if((int)message < 1000)
			{
				Logger.LogError("Harness.ReceiveMessage: wrong type of message", Logger.Channel.MESSAGING);
				return;
			}

			// The bare message is serialized and fed through the same JSON entry point as text
			// typed into the parser, so it is handled like any incoming packet.
			gameController.ReceiveHarnessJSON(Serialization.Serialize(message));
		}

		private void RefreshConfigJSON(object config)
		{
			// On failure the previous configString is kept and the error is logged at normal level
			// on the state channel, not as an error.
			try{
				this.configString = JsonWriter.Serialize(config);
			}catch(Exception e){
                Logger.Log(string.Format("Harness.RefreshConfigJSON: failed to refresh Config. {0}", e.Message), Logger.Channel.STATE);
			}
		}

		private void RefreshStateJSON(object state)
		{
			try{
                this.stateString =JsonWriter.Serialize(state);
			}catch(Exception e){
				Logger.Log(string.Format("RefreshConfigJSON: failed to refresh State. {0}", e.Message), Logger.Channel.STATE);
			}
		}

		private void RefreshResultsJSON(object results)
		{
			try{
                this.resultsString = JsonWriter.Serialize(results);
            }catch(Exception e){
				Logger.Log(string.Format("RefreshConfigJSON: failed to refresh Results. {0}", e.Message), Logger.Channel.STATE);
			}
		}

        /// <summary>
        /// Refreshes config, state and results in that order; each step catches its own exception,
        /// so a failure in one still lets the other two update.
        /// </summary>
        public void RefreshHarnessJSON(object config, object state, object results)
		{
			RefreshConfigJSON(config);
			RefreshStateJSON(state);
			RefreshResultsJSON(results);
		}

		/// <summary>
		/// Renders the message parser field, operating within a IndentationLayer()-wrapped context.
		/// Will serialize a user-entered network message packet and push it through the 'get' data gateway.
		/// </summary>
		private void RenderMessageParser()
		{
			// GUILayout.Toggle returns the new value each frame, so storing it back is what keeps
			// the section open or closed.
			showParser = GUILayout.Toggle(showParser, "Message Parsing");
			if(showParser){
				StartIndent();
				inJSON = GUILayout.TextArea(inJSON, GUILayout.Height(50));
                if (GUILayout.Button("Execute Command"))
                {
					// The text is passed as typed with no validation here, then the box is emptied
					// so the next frame shows a blank field.
					gameController.ReceiveHarnessJSON(inJSON.Substring(0));
                    inJSON = string.Empty;
                }
			
				EndIndent();
			}
		}

        /// <summary>
        /// Saves the controller's current config, state and results into slot captureSlot under the
        /// key state_capture_ plus the slot number, e.g. slot 2 gives state_capture_2; the packet
        /// is tagged as a RestoreTurn message so reading it back restores that turn.
        /// </summary>
        private void DoStateCapture(int captureSlot)
        {
            // e.g., state_capture_1, state_capture_2
            string key = "state_capture_" + captureSlot;
            // When Unity Restores a turn, it triggers state save functionality. Wrap this code in WillInterrupt/DidInterrupt to prevent capturing the state of the turn we are actually restoring.
            gameController.WillInterrupt();
            // There's no good way to ghost the turn without cross-namespace SerializableBridgePacket allocation, so the bound packet type is created through Activator.
            object bridgePacket = Activator.CreateInstance(Serialization.BoundBridgePacket, new object[] { BridgeMessage.CommandUnityRestoreTurn, gameController.Config, gameController.State, gameController.Results });
            key = Cache.Save(key, bridgePacket);
        }

        private void LoadCapture(int captureSlot)
        {
            string key = "state_capture_" + captureSlot;
            // Loads the slot as the packet type built from this harness's four type parameters,
            // then re-serializes it so the capture replays through the same JSON entry point as
            // any typed-in message.
            SerializableBridgePacket<ConfigType, StateType, ResultsType, PlayerType> bridgePacket = Cache.Load<SerializableBridgePacket<ConfigType, StateType, ResultsType, PlayerType>>(key);
            // Send this packet through the messaging pipeline
            gameController.ReceiveHarnessJSON(JsonFx.Json.JsonWriter.Serialize(bridgePacket));
        }
        
		/// <summary>
		/// Clears the captures.
		/// </summary>
		private void ClearCaptures()
		{
            // Delete all cache files so that AppController on API_DTO_UNITYGAME_010 does not try to deserialize data which may no longer match the model
            if (readCaptureEnabled_A)
            {
                // Only slots whose flag is set are deleted and reset, so the flags must match the
                // cache; CheckForExistingCaptures at construction and the Capture buttons keep
                // them in step.
                Cache.DeleteCacheFile("state_capture_1");
                readCaptureEnabled_A = false;
            }

            if (readCaptureEnabled_B)
            {
                Cache.DeleteCacheFile("state_capture_2");
                readCaptureEnabled_B = false;
            }

            if (readCaptureEnabled_C)
            {
                Cache.DeleteCacheFile("state_capture_3");
                readCaptureEnabled_C= false;
            }
		}

        private void CheckForExistingCaptures()
        {
            // The key names here must match the ones DoStateCapture and LoadCapture build from the
            // slot number, or Read buttons will be enabled or disabled for the wrong slots.
            readCaptureEnabled_A = Cache.Exists("state_capture_1");
            readCaptureEnabled_B = Cache.Exists("state_capture_2");
            readCaptureEnabled_C = Cache.Exists("state_capture_3");
        }

        /// <summary>
		/// Renders the State Capture and Read fields, operating within a IndentationLayer()-wrapped context.
		/// Will Write/Read(Deserialize) from the cache.
		/// </summary>
		private void RenderStateCapture()
        {
			showStateCapture = GUILayout.Toggle(showStateCapture, "State Capture");
			if(showStateCapture){
				StartIndent();
				// Starts the upload on the controller because the harness itself cannot run
				// coroutines; the button text follows the upload's progress through
				// jiraItButtonLabel.
				if (GUILayout.Button(jiraItButtonLabel)){
					gameController.StartCoroutine(SaveToWebCoroutine());
				}
				GUILayout.Label("Capture/Read from:");
                GUILayout.BeginHorizontal();
					// A capture sets the slot flag right away, so its Read button becomes enabled
					// in the same pass.
					if (GUILayout.Button("Capture 1"))
                    {
                        DoStateCapture(1);
						readCaptureEnabled_A = true;
                    }
					// GUI.enabled is global GUI state; setting it to the slot flag greys out the
					// Read button when nothing has been captured in that slot yet.
					GUI.enabled = readCaptureEnabled_A;
					if (GUILayout.Button("Read 1")){
                        LoadCapture(1);
					}
					GUI.enabled = readCaptureEnabled_A;
                GUILayout.EndHorizontal();
                GUILayout.BeginHorizontal();
					// Re-enables the GUI before the next row so the Capture 2 button is clickable
					// even when slot 1 is empty.
					GUI.enabled = true;
					if (GUILayout.Button("Capture 2"))
                    {
                        DoStateCapture(2);
						readCaptureEnabled_B = true;
                    }
					GUI.enabled = readCaptureEnabled_B;
					if (GUILayout.Button("Read 2")){
                        LoadCapture(2);
					}
					GUI.enabled = readCaptureEnabled_B;
                GUILayout.EndHorizontal();
                GUILayout.BeginHorizontal();
					GUI.enabled = true;
                    if (GUILayout.Button("Capture 3"))
                    {
                        DoStateCapture(3);
						readCaptureEnabled_C= true;
                    }
					GUI.enabled = readCaptureEnabled_C;
                    if (GUILayout.Button("Read 3")){
                        LoadCapture(3);
                    }
					GUI.enabled = readCaptureEnabled_C;
                GUILayout.EndHorizontal();
                // Restores GUI.enabled so Clear All and every control drawn after this section are
                // not greyed out by the last slot's flag.
                GUI.enabled = true;
                if (GUILayout.Button("Clear All"))
                {
                    ClearCaptures();
                }
				EndIndent();
			}
		}


		/// <summary>
		/// Snapshots the current config, state and results as a NewTurn packet, posts it as UTF-8
		/// JSON and reports the outcome on the button label across frames.
		/// </summary>
		private IEnumerator SaveToWebCoroutine()
		{
            // When Unity Restores a turn, it triggers state save functionality. Wrap this code in WillInterrupt/DidInterrupt to prevent capturing the state of the turn we are actually restoring.
			gameController.WillInterrupt();
            // There's no good way to ghost the turn without cross-namespace SerializableBridgePacket allocation, so the bound packet type is created through Activator.
			object captureObj = Activator.CreateInstance(Serialization.BoundBridgePacket, new object[] { BridgeMessage.CommandUnityNewTurn, gameController.Config, gameController.State, gameController.Results } );
			// Serialize here is an extension method on object taken from the Extensions namespace.
			string serializedMessage = captureObj.Serialize();
			var headers = new Hashtable();
			headers["Content-Type"] = "application/json";
			// Giving WWW a body makes it send a POST request with the Content-Type header from the
			// table.
			byte[] pBytes = System.Text.Encoding.UTF8.GetBytes(serializedMessage);
			WWW www = new WWW("http://harness-capture.example/save/gdk", pBytes, headers);
			// Set before yielding so the button shows that the upload is in progress while the
			// request runs over the following frames.
			jiraItButtonLabel = string.Format("Jiraing...");
			yield return www;
			// Success is judged only by an empty error string; the response body is then shown in
			// the label in front of the retry text.
			if(string.IsNullOrEmpty(www.error)){
				jiraItButtonLabel = string.Format("{0}. Jira Again!", www.text);
			}else{
				// Long errors are cut so the button stays readable: an error of 30 characters
				// becomes its first 22 characters plus "...", 25 in all; errors up to 25
				// characters are shown whole. The full text still goes to the log.
				jiraItButtonLabel = string.Format("Error: {0}", www.error.Length > 25 ? www.error.Substring(0, 22) + "..." : www.error);
				Logger.LogError(string.Format("Harness.SaveToWeb: Error: {0}", www.error), Logger.Channel.MESSAGING);
			}
		}

        /// <summary>
        /// Starts from the controller's first-turn local setup, rewrites the config into a
        /// two-player game with the given status and sends it as a NewTurn message.
        /// </summary>
        private void HarnessGameWithStatus(CymetecDeviceGameStatus status)
		{
            gameController.ConfigureForFirstTurnAndLocalGame();
            // Config is read after ConfigureForFirstTurnAndLocalGame, so the edits below apply to
            // that freshly set up config.
            ConfigType c = gameController.Config;
            c.IsLocalGame = false;
            // Players must have at least two entries here, since index 1 is written without a
            // check.
            c.Players[1].IsDevice = false;
            c.Players[1].IsPlayersTurn = false;
            // The config stores the status as its integer value.
            c.DeviceGameStatus = (int)status;

            switch (status)
            {
                // For a game still in play, player 0 is the device and it is player 1's turn,
                // which matches the Not your turn button.
                case CymetecDeviceGameStatus.DeviceGameStatusPlaying:
                    {
                        c.Players[0].IsDevice = true;
                        c.Players[0].IsPlayersTurn = false;
                        c.Players[1].IsDevice = false;
                        c.Players[1].IsPlayersTurn = true;
					}
					break;
				case CymetecDeviceGameStatus.DeviceGameStatusDeviceWon:
                    {	
                        // A device win names player 0 as winner, a device loss names player 1;
                        // rejected, resigned and tied statuses set no winner and keep only the
                        // fields set above.
                        c.WinningPlayerId = c.Players[0].PlayerId;
					}
					break;
				case CymetecDeviceGameStatus.DeviceGameStatusDeviceLost:
                    {	
                        c.WinningPlayerId = c.Players[1].PlayerId;
					}
					break;
			}

            // Only the config is sent; state and results are null in the message.
            gameController.ReceiveHarnessJSON(Serialization.Serialize(BridgeMessage.CommandUnityNewTurn, c, null, null));
		}

		/// <summary>
		/// Renders the game resolution buttons, operating within a IndentationLayer()-wrapped context.
		/// Allows you to play games with all of the "game result" states
		/// </summary>
        private void RenderGameResolution()
		{
			// Each button replays the game in one end state; Not your turn uses the Playing status
			// so the game continues with the opponent to move.
			showGameResolution = GUILayout.Toggle(showGameResolution, "Game Resolution");
			if(showGameResolution){
				StartIndent();

                if (GUILayout.Button("Device Rejected"))
                {
					HarnessGameWithStatus(CymetecDeviceGameStatus.DeviceGameStatusDeviceRejected);
                }
                if (GUILayout.Button("Opponent Rejected"))
                {
					HarnessGameWithStatus(CymetecDeviceGameStatus.DeviceGameStatusOpponentRejected);
                }
                if (GUILayout.Button("Device Resigned"))
                {
					HarnessGameWithStatus(CymetecDeviceGameStatus.DeviceGameStatusDeviceResigned);
                }
                if (GUILayout.Button("Opponent Resigned"))
                {
					HarnessGameWithStatus(CymetecDeviceGameStatus.DeviceGameStatusOpponentResigned);
                }
                if (GUILayout.Button("Device Won"))
                {
					HarnessGameWithStatus(CymetecDeviceGameStatus.DeviceGameStatusDeviceWon);
                }
                if (GUILayout.Button("Device Lost"))
                {
					HarnessGameWithStatus(CymetecDeviceGameStatus.DeviceGameStatusDeviceLost);
                }
                if (GUILayout.Button("Tied"))
                {
					HarnessGameWithStatus(CymetecDeviceGameStatus.DeviceGameStatusTied);
                }
                if (GUILayout.Button("Not your turn"))
                {
					HarnessGameWithStatus(CymetecDeviceGameStatus.DeviceGameStatusPlaying);
                }
				EndIndent();
			}
		}

        private void HarnessNewLocalGame()
		{
			// A new config keeps all its default values except IsLocalGame, so the controller
			// receives a clean local game.
			ConfigType c = new ConfigType();
			c.IsLocalGame = true;

			gameController.ReceiveHarnessJSON(Serialization.Serialize(BridgeMessage.CommandUnityNewTurn, c, null, null));
		}

        private void HarnessNewTurn()
        {
            // A NewTurn message with no config, state or results; any turn data has to come from
            // what the controller already holds.
            gameController.ReceiveHarnessJSON(Serialization.Serialize(BridgeMessage.CommandUnityNewTurn, null, null, null));
        }

        private void HarnessInterruptTurnAndDismiss()
        {
            gameController.InterruptTurnAndDismiss();
		}
		
		private void HarnessEndTurn()
		{
			gameController.EndTurn();
		}

        private void HarnessNewSinglePlayerTurn()
        {
            ConfigType c = new ConfigType();
            // Only the start context is set on a fresh config; the enum value is sent as an int.
            c.StartGameContext = (int)StartContextEnum.SinglePlayer;
            gameController.ReceiveHarnessJSON(Serialization.Serialize(BridgeMessage.CommandUnityNewTurn, c, null, null));
        }

		private void HarnessShowWorld()
		{
			gameController.ShowWorld();
		}

        private void HarnessShowView()
		{
			ConfigType c = new ConfigType();
            // The view is chosen by this fixed name string; no other config field is set.
            c.View = "PrizeSpinner";
            gameController.ReceiveHarnessJSON(Serialization.Serialize(BridgeMessage.CommandUnityShowView, c, null, null));
		}

		private void HarnessShowSinglePlayer()
		{
			ConfigType c = new ConfigType();
			// The single player screen is shown with an empty World and a local-game config.
			c.World = new World();
			c.IsLocalGame = true;
            gameController.ReceiveHarnessJSON(Serialization.Serialize(BridgeMessage.CommandUnityShowSinglePlayer, c, null, null));
		}

		private void HarnessDismissUnity()
		{
			// Goes through SendMessage, so the message value must be below 1000 to reach the
			// controller.
			this.SendMessage(BridgeMessage.CommandClientDismissUnity);
		}

        private void HarnessCreateSinglePlayerGame()
        {
            // Calls the controller with zero, no data, an empty string and the Started level
            // status as fixed test arguments.
            gameController.CreateSinglePlayerGame(0, null, string.Empty, LevelStatusEnum.Started);
        }

        private void HarnessCreateMultiPlayerGameWithUser()
        {
            // The multiplayer game is created against a fixed test player whose id and name are
            // hard-coded here.
            Player p = new Player();
            p.PlayerId  = 8333389;
            p.PlayerName = "7of9";   // "name me don't!"
            gameController.CreateMultiPlayerGameWithUser(p);
        }

        private void HarnessCreateRandomGame()
        {
            // Requests a random multiplayer game with fixed arguments zero and true.
            gameController.CreateMultiplayerGameRandom(0, true);
        }

		/// <summary>
		/// Renders the game flow buttons, operating within a IndentationLayer()-wrapped context.
		/// This includes the single player, multiplayer, game creation and generic game flow sections.
		/// </summary>
        private void RenderGameFlow()
        {
			// Groups four subsections, each with its own toggle; opened together they nest up to
			// three boxes deep, for example Game Flow, then Multiplayer, then NUX at 210 units
			// wide.
			showGameFlow = GUILayout.Toggle(showGameFlow, "Game Flow");
			if(showGameFlow){
				StartIndent();
                RenderSinglePlayer();
                RenderMultiplayer();
                RenderGameCreation();
                RenderGenericGameflow();
				EndIndent();
            }
        }

        /// <summary>
        /// Renders the achievement buttons, operating within a IndentationLayer()-wrapped context.
        /// </summary>
        private void RenderAchievements()
        {
			showAchievements = GUILayout.Toggle(showAchievements, "Achievements");
			if(showAchievements){
				StartIndent();
                if (GUILayout.Button("Track Dummy Metric"))
				{
                    // Reports a progress value of 1 for a fixed test metric and game id.
                    gameController.TrackProgress("gameid", "dummy-metric", 1);
				}
				if (GUILayout.Button("Request Summary"))
                {
                    gameController.RequestSummary();
				}
				EndIndent();
            }
        }

        private string GetLineItemDescription(InventoryLineItem item)
		{
			// Builds one line per item, for example "Key: k1 Name: Gold Quantity: 3".
			string description = string.Empty;
			description += "Key: " + item.CommodityKey;
			description += " Name: " + item.CommodityName;
			description += " Quantity: " + item.Quantity;
			return description;
		}

		private void RenderInventory()
		{
			showInventory = GUILayout.Toggle(showInventory, "View Inventory");
			if(showInventory){
				StartIndent();
                ConfigType c = gameController.Config;
                // Config and its Inventory are dereferenced without checks; an empty LineItems
                // list draws nothing inside the box.
                List<InventoryLineItem> lineItems = c.Inventory.LineItems;
				for(int i = 0; i < lineItems.Count; i++)
				{
					GUILayout.Label(GetLineItemDescription(lineItems[i]));								
				}
				EndIndent();
			}
		}

		private string GetCommodityDescription(Commodity commodity)
		{
			string description = string.Empty;
			// Builds one label per commodity showing its denomination, name, price, quantity and
			// store SKU in that order.
			description += "DenominationName: " + commodity.DenominationCommodityName;
			description += " Name: " + commodity.Name;
			description += " Price: " + commodity.Price.ToString();
			description += " Quantity: " + commodity.Quantity.ToString();
			description += " SKU: " + commodity.IAPSku;
			return description;
		}

		private void PurchaseCommodity(Commodity c)
		{
			// The denomination is matched by exact, case-sensitive name; "US Dollar" routes to the
			// dollar purchase and "Star" to the star purchase.
			if(c.DenominationCommodityName == "US Dollar"){
				gameController.PurchaseCommodityWithDollars(c.CommodityKey);
				return;
			}
			if(c.DenominationCommodityName == "Star"){
				gameController.PurchaseCommodityWithStars(c.CommodityKey);
				return;
			}

			// Any other denomination makes no purchase and only logs an error on the state
			// channel.
			Logger.LogError("Harness.PurchaseCommodity: commoodity has unknow denomination", Logger.Channel.STATE);
		}
		
		private void RenderCommodity()
		{
			showCommodity = GUILayout.Toggle(showCommodity, "View Commodities");
			if(showCommodity){
				StartIndent();
                List<Commodity> commodities = gameController.Config.Commodity;
				foreach(Commodity commodity in commodities)
				{
					GUILayout.Label(GetCommodityDescription(commodity));
					// Each commodity gets its own purchase button under its label; the button text
					// includes the name, so two commodities with the same name show identical
					// buttons.
					if(GUILayout.Button("Purchase " + commodity.Name))
					{
						PurchaseCommodity(commodity);
					}
				}
				EndIndent();
			}
		}

        private void RenderCommandLedger()
        {
			showCommandLedger = GUILayout.Toggle(showCommandLedger, "Command Ledger");
			if(showCommandLedger)
            {
				StartIndent();
                // Shows the logger's ledger text as a single label; it is re-read every frame the
                // section is open.
                GUILayout.Label(Cymetec.GDK.Logger.GetLedgerString());
				EndIndent();
			}
		}

        /// <summary>
        /// Renders the miscellaneous buttons, operating within a IndentationLayer()-wrapped context.
        /// Intended to provide non-categorizable functionality (e.g., a button with no relation to any other rendered method).
        /// </summary>
        private void RenderMisc()
        {
			showMisc = GUILayout.Toggle(showMisc, "Misc");
			if(showMisc){
				StartIndent();
                // Thrown inside an open indent box; Render's catch logs it and its cleanup loop
                // closes the box so the layout stays balanced.
                if (GUILayout.Button("Throw Exception"))
                {
                    throw new Exception();
                }
                if(GUILayout.Button("Null Pointer Exception"))
                {
                    // Calling a method on a null string raises a NullReferenceException, which
                    // Render catches and logs like the button above.
                    string str = null;
                    str.Replace("F","k");
                }
                if (GUILayout.Button("Force Ready"))
                {
					// Calls straight into the controller; no message or JSON is involved.
					gameController.ForceReady();
                }
                if (GUILayout.Button("Prompt Internal Error"))
                {
                    // Both prompts go through SendMessage and reach the controller only if their
                    // message values are below 1000.
                    this.SendMessage(BridgeMessage.CommandClientPromptInternalError);
                }
                if (GUILayout.Button("Prompt Upgrade"))
                {
                    this.SendMessage(BridgeMessage.CommandClientPromptUpgrade);
                }
				EndIndent();
            }
        }

        private void RenderFPSButton()
        {
            // ShowFPS is a public field, so the toggled value can be read by other code outside
            // this harness.
            ShowFPS = GUILayout.Toggle(ShowFPS, "Frames Per Second");
        }

        private void RenderSpeedUpToggle()
        {
            // The label shows the controller's current key and time scale; the toggle only flips
            // the public SpeedUpEnabled flag.
            SpeedUpEnabled = GUILayout.Toggle(SpeedUpEnabled, "Speed Up (Key:" + gameController.SpeedUpKey + ", Scale:" + gameController.SpeedUpTime);
        }

        /// <summary>
        /// Render all the known players' avatars.
        /// </summary>
        private void RenderAvatars()
        {
			showAvatars = GUILayout.Toggle(showAvatars, "Avatars");
			if(showAvatars){
                ConfigType config = gameController.Config;
                // Returns before StartIndent when there is no config or no players, so no box is
                // opened and the indent count stays balanced.
                if (config == null || config.Players == null || config.Players.Count == 0)
                {
                    return;
                }
                StartIndent();
                AvatarEntry avatar = null;
                int playerCount = config.Players.Count;
                GUILayout.BeginHorizontal();
                for (int i = 0; i < playerCount; i++)
                {
                    // Each player index gets one of three outcomes: no avatar entry, a 64 by 64
                    // texture with a one-based label such as Player 1 for index 0, or a message
                    // naming the file whose texture is missing.
                    avatar = gameController.GetAvatarForPlayerIndex(i);
                    if (avatar == null)
                    {
                        GUILayout.Label("[No Avatar available]");
                    }
                    else if (avatar.Tex != null)
                    {
                        GUILayout.BeginVertical();
                        GUILayout.Label(string.Format("[Player {0}]", i + 1));
                        GUILayout.Box(avatar.Tex, GUILayout.Width(64), GUILayout.Height(64));
                        GUILayout.EndVertical();
                    }
                    else
                    {
                        GUILayout.Label(string.Format("[Failed to find player {0} Avatar texture: {1}]", i + 1, avatar.File));
                    }
                }
                GUILayout.EndHorizontal();
                EndIndent();
            }
        }

        private void RenderAds()
        {
            // Drawn without its own indent because it sits inside the Monetization box.
            if (GUILayout.Button("Preload Ad"))
            {
                SendMessage(BridgeMessage.CommandClientPreloadAd);
            }
            if (GUILayout.Button("Show Ad"))
            {
                SendMessage(BridgeMessage.CommandClientShowAd);
            }
        }

		private void HarnessNUFGame(int newUserFlowCurrentRound)
		{
			// Sends a local, non-tutorial game at the given new-user-flow round; the buttons below
			// use rounds 1 to 5.
			ConfigType c = new ConfigType();
			c.IsLocalGame = true;
			c.IsTutorial = false;
			c.NewUserFlowCurrentRound = newUserFlowCurrentRound;
			gameController.ReceiveHarnessJSON(Serialization.Serialize(BridgeMessage.CommandUnityNewTurn, c, null, null));
		}

		private void RenderNUX()
		{
			renderNUX = GUILayout.Toggle(renderNUX, "NUX / NUF");
			if(renderNUX){
				StartIndent();
                if (GUILayout.Button("Tutorial Game"))
                {
					// The tutorial start goes through ReceiveMessage, so its message value must be
					// 1000 or more; the remaining buttons here use SendMessage and need values
					// below 1000.
					ReceiveMessage(BridgeMessage.CommandUnityStartTutorial);
                }
				if (GUILayout.Button("NUF Game 1"))
				{
					HarnessNUFGame(1);
				}
				if (GUILayout.Button("NUF Game 2"))
				{
					HarnessNUFGame(2);
				}
				if (GUILayout.Button("NUF Game 3"))
				{
					HarnessNUFGame(3);
				}
				if (GUILayout.Button("NUF Game 4"))
				{
					HarnessNUFGame(4);
				}
				if (GUILayout.Button("NUF Game 5"))
				{
					HarnessNUFGame(5);
				}
                if (GUILayout.Button("End Tutorial"))
                {
                    SendMessage(BridgeMessage.CommandClientEndTutorial);
                }
                if (GUILayout.Button("For NUF Games, End Turn"))
				{
                    SendMessage(BridgeMessage.CommandClientEndTurn);
                }
                if (GUILayout.Button("Show Overlay"))
                {
                    SendMessage(BridgeMessage.CommandClientShowOverlay);
                }
				EndIndent();
			}
		}

        private void RenderCustom()
        {
            // Lets the controller draw its own game-specific controls inside an indented box;
            // anything it throws is caught by Render.
            renderCustom = GUILayout.Toggle(renderCustom, "Custom");
            if (renderCustom)
            {
                StartIndent();
                gameController.OnHarnessGUI();
                EndIndent();
            }
        }

        /// <summary>
        /// Renders the Single Player buttons, operating within a IndentationLayer()-wrapped context.
        /// Intended to operate both as a standalone context (i.e., not called by RenderGameflowButtons),
        /// provided the GameController has a valid game state at the time of invokation.
        /// Give the user a method to show a selected/open/active View.
        /// Give the user a method to show the single player screen and the world.
        /// Give the user a method to start a new single player turn.
        /// </summary>
        private void RenderSinglePlayer()
        {
			renderSinglePlayer = GUILayout.Toggle(renderSinglePlayer, "Single Player");
			if(renderSinglePlayer){
				StartIndent();
                if (GUILayout.Button("Show View"))
				{
                    HarnessShowView();
				}
                if (GUILayout.Button("Show SinglePlayer"))
                {
                    HarnessShowSinglePlayer();
                }
                if (GUILayout.Button("Show World"))
                {
                    HarnessShowWorld();
                }
                if (GUILayout.Button("New SinglePlayer Turn"))
                {
                    HarnessNewSinglePlayerTurn();
                }
				EndIndent();
            }
        }

        /// <summary>
        /// Renders the Multiplayer buttons, operating within a IndentationLayer()-wrapped context.
        /// Intended to operate both as a standalone context (i.e., not called by RenderGameflowButtons),
        /// provided the GameController has a valid game state at the time of invokation.
        /// Give the user a method to say "NewLocalGame()" - starting it off cleanly.
        /// Give the user a method to start a new turn.
        /// </summary>
        private void RenderMultiplayer()
        {
			renderMultiplayer = GUILayout.Toggle(renderMultiplayer, "Multiplayer");
			if(renderMultiplayer){
				StartIndent();
				// Opening NUX or Game Resolution here nests their boxes one level deeper than
				// Multiplayer.
				RenderNUX();
                RenderGameResolution();
                if (GUILayout.Button("New Local Game"))
                {
					HarnessNewLocalGame();
                }
                if (GUILayout.Button("New Turn"))
                {
                    HarnessNewTurn();
                }
				EndIndent();
            }
        }

        private void RenderGameCreation()
        {
            renderGameCreation = GUILayout.Toggle(renderGameCreation, "Game Creation");
            if (renderGameCreation)
            {
                StartIndent();
                if (GUILayout.Button("Create SinglePlayer Game"))
                {
                    HarnessCreateSinglePlayerGame();
                }
                if (GUILayout.Button("Create MultiPlayer Game"))
                {
                    HarnessCreateMultiPlayerGameWithUser();
                }
                if (GUILayout.Button("Create Random Game"))
                {
                    HarnessCreateRandomGame();
                }
                EndIndent();
            }
        }

        /// <summary>
        /// Renders the Generic buttons, operating within a IndentationLayer()-wrapped context.
        /// Intended to operate both as a standalone context (i.e., not called by RenderGameflowButtons),
        /// provided the GameController has a valid game state at the time of invokation.
        /// Give the user a method to interrupt and dismiss the app.
        /// Give the user a method to end their turn, which will give turn advance to Unity and upload game state to the server.
        /// Give the user a method to show the idle screen and dismiss Unity.
        /// </summary>
        private void RenderGenericGameflow()
        {
			renderGenericGameflow = GUILayout.Toggle(renderGenericGameflow, "Generic");
			if(renderGenericGameflow){
				StartIndent();
				// Interrupt and End Turn are drawn only while the controller reports a valid game
				// state; the other three buttons always appear.
				bool hasValidGame = gameController.GameHasValidGameState();
                if (hasValidGame)
                {
                    if (GUILayout.Button("Interrupt Turn and Dismiss"))
                    {
						HarnessInterruptTurnAndDismiss();
                    }
                    if (GUILayout.Button("End Turn"))
                    {
						HarnessEndTurn();
                    }
                }
                if (GUILayout.Button("Show Idle Screen"))
                {
					// Idle screen and will-dismiss go through ReceiveMessage, while Dismiss Unity
					// goes through SendMessage, so they are split by message value at 1000.
					this.ReceiveMessage(BridgeMessage.CommandUnityShowIdleScreen);
                }
                if (GUILayout.Button("Will Dismiss"))
                {
					this.ReceiveMessage(BridgeMessage.CommandUnityWillDismissUnity);
                }
                if (GUILayout.Button("Dismiss Unity"))
                {
					this.HarnessDismissUnity();
                }
				EndIndent();
            }
        }

        /// <summary>
        /// Renders the state and error messaging buttons, operating within a IndentationLayer()-wrapped context.
        /// </summary>
        private void RenderStateAndMessaging()
        {
			renderStateAndMessaging = GUILayout.Toggle(renderStateAndMessaging, "State & Messaging");
			if(renderStateAndMessaging){
				StartIndent();
				this.RenderStateCapture();
				this.RenderCommandLedger();
				this.RenderMessageParser();
                if (GUILayout.Button("Dump to Log"))
                {
					// The three strings are printed right after asking the controller to refresh;
					// the output is whatever configString, stateString and resultsString hold at
					// that moment.
					gameController.RefreshHarnessJSON();
                    Debug.Log("CONFIG");
                    Debug.Log(this.configString);
                    Debug.Log("STATE");
                    Debug.Log(this.stateString);
                    Debug.Log("RESULTS");
                    Debug.Log(this.resultsString);
                }
                // The label is chosen before the click, and the click checks the queue state
                // again, so the button always flips the queue to the opposite of its state at the
                // time of the click.
                string messageQueueState = (gameController.CanProcessMessagesInQueue()) ? "Pause Message Queue" : "Resume Message Queue";
                if (GUILayout.Button(messageQueueState))
                {
                    if (gameController.CanProcessMessagesInQueue())
                    {
                        gameController.PauseMessageQueue();
                    }
                    else
                    {
                        gameController.ResumeMessageQueue();
                    }
                }
				EndIndent();
            }
        }

        /// <summary>
        /// Renders the monetization buttons, operating within a IndentationLayer()-wrapped context.
        /// Renders the ad buttons, the buttons to show the in-app purchase screen, the inventory and the commodities.
        /// </summary>
        private void RenderMonetization()
        {
			renderMonetization = GUILayout.Toggle(renderMonetization, "Monetization");
			if(renderMonetization){
				StartIndent();
                // Ad buttons, the two store screens, then the inventory and commodity lists all
                // share this one box.
                RenderAds();
                if (GUILayout.Button("Show IAP"))
                {
					gameController.ShowIAP();
                }
                if (GUILayout.Button("Show Alternate IAP"))
                {
                    // Same store screen as above but with a specific fast-track layout value.
                    gameController.ShowIAP(IapFastTrackLayout.IapFastTrackLayout5a);
                }
                RenderInventory();
				RenderCommodity();
				EndIndent();
            }
        }

        private void RenderModules()
        {
			renderModules = GUILayout.Toggle(renderModules, "Modules");
			if(renderModules){
				StartIndent();
                // Both subsections keep their own toggles; avatars may return early without
                // opening a box.
                RenderAchievements();
                RenderAvatars();
				EndIndent();
            }
        }
        
        private void RenderUICallbacks()
        {
			renderUICallbacks = GUILayout.Toggle(renderUICallbacks, "UI Callbacks");
            if (renderUICallbacks)
            {
                StartIndent();
                // Every button in this section simulates an incoming UI event through
                // ReceiveMessage, so each message value must be 1000 or more.
                if (GUILayout.Button("Chat Update"))
                {
                    this.ReceiveMessage(BridgeMessage.CommandUnityChatUpdate);
                }
                if (GUILayout.Button("Chat Will Show"))
                {
                    this.ReceiveMessage(BridgeMessage.CommandUnityChatWillShow);
                }
                if (GUILayout.Button("Chat Will Dimiss"))
                {
                    this.ReceiveMessage(BridgeMessage.CommandUnityChatWillDismiss);
                }
                if(GUILayout.Button("Back Button Pressed"))
                {
                    this.ReceiveMessage(BridgeMessage.CommandUnityBackButtonPressed);
                }
                if(GUILayout.Button("IAP Will Show"))
                {
                    this.ReceiveMessage(BridgeMessage.CommandUnityIAPWillShow);
                }
                if (GUILayout.Button("IAP Will Dismiss"))
                {
                    this.ReceiveMessage(BridgeMessage.CommandUnityIAPWillDismiss);
                }
                if (GUILayout.Button("Ad Will Show"))
                {
                    this.ReceiveMessage(BridgeMessage.CommandUnityAdWillShow);
                }
                if (GUILayout.Button("Ad Will Dismiss"))
                {
                    this.ReceiveMessage(BridgeMessage.CommandUnityAdWillDismiss);
                }
                EndIndent();
            }
        }

        private void RenderUICalls()
        {
			renderUICalls = GUILayout.Toggle(renderUICalls, "UI Calls");
            if (renderUICalls)
            {
                StartIndent();
                if (GUILayout.Button("Show Resign Dialog"))
                {
                    // The first six buttons here go through SendMessage and need message values
                    // below 1000; the last two call the controller directly.
                    this.SendMessage(BridgeMessage.CommandClientShowResignDialog);
                }
                if (GUILayout.Button("Minimize EOT"))
                {
                    this.SendMessage(BridgeMessage.CommandClientMinimizeOverlay);
                }
                if (GUILayout.Button("Maximize EOT"))
                {
                    this.SendMessage(BridgeMessage.CommandClientMaximizeOverlay);
                }
                if (GUILayout.Button("Show Device Stats"))
                {   
                    this.SendMessage(BridgeMessage.CommandClientShowDeviceStats);
                }
                if (GUILayout.Button("Show Opponent Stats"))
                {
                    this.SendMessage(BridgeMessage.CommandClientShowOpponentStats);
                }
                if (GUILayout.Button("Show Chat"))
                {
                    this.SendMessage(BridgeMessage.CommandClientShowChat);
                }
                if (GUILayout.Button("Picture Brag"))
                {
                    gameController.PictureBrag();
                }
                if (GUILayout.Button("Show Menu Popover"))
                {
                    gameController.ShowMenuPopover();
                }
                EndIndent();
            }
        }

		public void Render()
		{
			// Outside the editor the whole GUI is drawn at twice the size, so the 240-unit panel
			// takes 480 pixels on screen; the matrix is reset to identity on both exit paths.
			if(!Introspection.Editor)
			{
				// Since GUI applies to the whole window (i.e., can't really just get a corner of the window), rather than carefully determine all the system fonts across iOS versions and platforms, let's just scale the whole window appropriately
				GUI.matrix = Matrix4x4.Scale(new Vector3(2, 2, 2));
			}

            GUI.skin = this.skin;
            // The panel box is drawn black while open and fully transparent while closed, then the
            // color returns to white so the buttons inside draw normally.
            GUI.color = (showHarness) ? Color.black : Color.clear;
            GUILayout.BeginVertical(GUI.skin.box, GUILayout.Width(HarnessWidth));
            GUI.color = Color.white;
			if(!showHarness)
			{
				// The panel opens on its button, or on the Escape key while running in the editor;
				// the new value takes effect in this same pass.
				showHarness = (GUILayout.Button("Open Harness")) ||
				    	      (Introspection.Editor && Input.GetKeyDown(KeyCode.Escape));
			}else if(GUILayout.Button("Close Harness")){
				showHarness = false;
			}
			// When the panel is closed only the open button is drawn, and the outer vertical is
			// closed and GUI.matrix reset; everything after this point runs only while the
			// panel is shown.
			if(!showHarness)
			{
				GUILayout.EndVertical();
				GUI.matrix = Matrix4x4.identity;
				return;
			}
            GUI.contentColor = Color.white; 
			try
			{
                // Same upload as in State Capture, placed at the top of the open panel; both
                // buttons share the label.
                if (GUILayout.Button(jiraItButtonLabel))
				{
					gameController.StartCoroutine(this.SaveToWebCoroutine());
				}
				this.RenderCustom();
				this.RenderGameFlow();
				this.RenderStateAndMessaging();
                this.RenderMonetization();
                this.RenderModules();
                this.RenderUICallbacks();
                this.RenderUICalls();
				this.RenderMisc();
				this.RenderFPSButton();
                if (Introspection.Editor)
                {
                    this.RenderSpeedUpToggle();
                }
			}
			catch (Exception e)
			{ 
				// Any exception from a section, including the test throws in Misc, is logged on
				// the debug channel instead of leaving the GUI pass.
				Logger.LogError(e.ToString(), Logger.Channel.DEBUG);
			}
			// Assuming there are no methods failing to collapse their indent context at the finally of their blocks, immediately after the try/catch attempt, reduce indent.
			while(indentCount > 0)
			{
				// Closes every box left open, for example one from Misc if Throw Exception fired
				// between its StartIndent and EndIndent, so the outer vertical group below ends in
				// balance.
				this.EndIndent();
			}
            GUILayout.EndVertical();
			// The matrix is reset so the scaling does not carry over to GUI drawn by other code
			// later in the frame.
			GUI.matrix = Matrix4x4.identity;

		}
	}

}
