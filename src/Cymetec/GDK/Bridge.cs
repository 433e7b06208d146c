using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Cymetec.GDK.Extensions;

namespace Cymetec.GDK
{
    public class Bridge<ConfigType, StateType, ResultsType, PlayerType> 
        where ConfigType : TurnConfig<PlayerType>, new()
        where StateType : TurnState, new()
        where ResultsType : TurnResults, new()
        where PlayerType : Player, new()
    {
        /// <summary>
        /// Set by the constructor; a second construction throws, so only one Bridge exists per
        /// generic instantiation.
        /// </summary>
        public static Bridge<ConfigType, StateType, ResultsType, PlayerType> BridgeInstance = null;
        public bool CoreReady { get; set; }

        public bool IsDebug { get; set; }

        protected GameController<ConfigType, StateType, ResultsType, PlayerType> controller;
        protected MultiplexingJSONChannel communicationInterface;
        
        private Queue<string> _msgQueue;
        
        /// <summary>
        /// Starts true; the constructor sets it true again when the queue is created, before which
        /// this setter must not run with a queued message because _msgQueue is null.
        /// </summary>
        private bool _isReadyToProcessMessages = true;
        public bool IsReadyToProcessMessages
        {
            get
            {
                return _isReadyToProcessMessages;
            }
            set
            {
                _isReadyToProcessMessages = value;
                // Setting this back to true drains whatever piled up while paused, on the caller's
                // stack, so the setter can run message handlers.
                if (value && _msgQueue.Count > 0)
                {
                    Logger.Log("Bridge.IsReadyToProcessMessages: The queue has been resumed. " +
                               "Side effects!", Logger.Channel.MESSAGING);
                    ProcessQueuedMessages();
                }
            }
        }

        public class BridgePacket : SerializableBridgePacket<ConfigType, StateType, ResultsType, PlayerType>
        {
            public BridgePacket():base()
            {
                Config = null;
                State = default(StateType);
                Results = null;
                Message = 0;
                MessageName = BridgeMessage.CommandNone.ToString();
            }

            public BridgePacket(BridgeMessage message, ConfigType config = null, StateType state = default(StateType), ResultsType results = null)
            :base(message, config, state, results)
            {
                
            }
        }
        
        // these event parameter classes are left public because of where
        // they're used
        public class CoreEventArgs : EventArgs
        {
            public BridgePacket Packet;
            public Bridge<ConfigType, StateType, ResultsType, PlayerType> Bridge;
            public GameController<ConfigType, StateType, ResultsType, PlayerType> Controller;

            public CoreEventArgs(BridgePacket packet,
                                 Bridge<ConfigType, StateType, ResultsType, PlayerType> bridge,
                                 GameController<ConfigType, StateType, ResultsType, PlayerType> controller)
            {
                Packet = packet;
                Bridge = bridge;
                Controller = controller;
            }
        }

        public Bridge(GameController<ConfigType, StateType, ResultsType, PlayerType> gameController)
        {
            // Because BridgeInstance is static and never cleared here, a later Bridge of the same
            // type arguments always throws.
            if (BridgeInstance != null)
            {
                throw new InvalidOperationException("Trying to instantiate more than one Bridge");                
            }
            
            Bridge<ConfigType, StateType, ResultsType, PlayerType>.BridgeInstance = this;
            
            CoreReady = false;
            IsDebug = true;
            controller = gameController;
            // The channel component lives on the controller's GameObject; incoming messages are
            // hooked up before any channel is added so none are missed.
            communicationInterface = gameController.gameObject.AddComponent<MultiplexingJSONChannel>();
            communicationInterface.OnUpdate += this.OnCoreUpdate;
            communicationInterface.OnOnApplicationPause += this.OnApplicationPause;

            // start listening for messages from the core
            StartListeningForMessages();

            Introspection.LogConfiguration();

            if (Introspection.Editor)
            {
                //sandbox token for development purposes
                User.ThisUser.SessionToken = "YOUR_SANDBOX_SESSION_TOKEN";

                // if we're in the editor, we can add the TCP interface
                if (Introspection.TCP)
                {
                    try
                    {
                        communicationInterface.AddChannel<TCPChannel>();
                    }
                    catch (Exception e)
                    {
                        Logger.LogError(string.Format("Bridge: Could not add a TCP channel in editor/simulator mode.\n" +
                                          "Exception: {0}", e.Message),
                                        Logger.Channel.MESSAGING);
                    }
                }
            }
            else if (Introspection.Android) // android device
            {
                try
                {
                    communicationInterface.AddChannel<AndroidChannel>();
                }
                catch (Exception e)
                {
                    Logger.LogError(string.Format("Bridge: Could not add Android Core channel.\n" +
                                                  "Exception: {0}", e.Message),
                                    Logger.Channel.MESSAGING);
                }
            }
            else if (Introspection.iPhone) // iOS device
            {
                try
                {
                    communicationInterface.AddChannel<iOSChannel>();
                }
                catch (Exception e)
                {
                    Logger.LogError(string.Format("Bridge: Could not add iOS Core channel.\n" +
                                              "Exception: {0}", e.Message),
                                    Logger.Channel.MESSAGING);
                }
            }

            // A missing channel is logged but not fatal; outgoing messages then go nowhere.
            if (communicationInterface.Count == 0)
            {
                Logger.LogError("Bridge: No communication interfaces added.",
                                Logger.Channel.MESSAGING);
            }
            
            // The ready notice is sent after channel setup, so it goes through whichever channels
            // were added.
            SendDataToCore(BridgeMessage.CommandClientReady, null, null, null);

            Logger.Log("Bridge: Loaded.", Logger.Channel.MESSAGING);
        }
        
        // handle a JSON message received from the core
        private void OnCoreMessageReceived(string s)
        {
            // enqueue the message and process it together
            // with all the previously received ones
            lock (_msgQueue)
            {
                _msgQueue.Enqueue(s);
            }
            if (IsReadyToProcessMessages)
            {
                ProcessQueuedMessages();
            }
        }

        // process all the messages in the queue
        private void ProcessQueuedMessages()
        {
            string jsonString = String.Empty;
            BridgePacket packet = null;
            // The count is read outside the lock; the peek, handling and dequeue run inside it, so
            // a message is only removed after it has been handled.
            while (_msgQueue.Count > 0)
            {
                lock (_msgQueue)
                {
                    // Peek rather than dequeue, so a message whose PeekMessage pauses the queue
                    // stays at the head and is seen again when processing resumes.
                    jsonString = _msgQueue.Peek();
                    
                    // get an intermediate class for the message envelope
                    packet = PacketFromMessage(jsonString);
                    
                    // handle instant messages
                    controller.PeekMessage(packet); 
                    // PeekMessage may have cleared IsReadyToProcessMessages; in that case the head
                    // message is left queued and the loop stops.
                    if (IsReadyToProcessMessages)
                    {
                        // dequeue it and process it
                        _msgQueue.Dequeue();
                        // ProcessMessage runs inside the queue lock, so handlers that re-enter
                        // OnCoreMessageReceived on the same thread re-take the lock and add to the
                        // queue, which this loop then drains.
                        ProcessMessage(jsonString, packet);
                    }
                    else
                    {
                        // A message has delayed the rest of the queue. 
                        break; 
                    }
                }
            }            
        }
        
        private BridgePacket PacketFromMessage(string s)
        {
            BridgePacket packet = null;

            // Attempt to deserialize the message.
            try
            {
                packet = new BridgePacket();
                // On failure packet keeps the empty instance built just above, so callers get a
                // CommandNone packet, not null.
                packet = JsonFx.Json.JsonReader.Deserialize<BridgePacket>(s);
            }
            catch (Exception e)
            {
                // Message did not decode as a valid Packet. Media-esque Error
                PromptInternalError();
                Logger.LogWarning(string.Format("Bridge.OnCoreMessageReceived: Received a message that could not be deserialized.\n" +
                                          "JSON: {1}\n" +
                                          "Exception: {0}\n" +
                                          "Stack: {2}", e.Message, s, e.StackTrace), Logger.Channel.MESSAGING);
            }    
            
            return packet;
        }
        
        private void ProcessMessage(string s, BridgePacket packet)
        {
            // we only log dequeued packets,
            // to avoid double-logging messages that were put on hold
            Logger.Log(string.Format("Bridge.ProcessMessage:\n{0}", s), Logger.Channel.MESSAGING);
            
            // make an event params argument, so we don't have to have one for
            // each specific signature
            CoreEventArgs e = new CoreEventArgs(packet, this, controller);
        
            // Bridge message was received. Broadcast it to its containing class, and then
            // to interested subscribers.
            OnMessageReceived(e);
            // next update our local config with new JSON packet
            // now update the game controller with the latest JSON packet config.
            controller.OnMessageReceived(s.Deserialize<Hashtable>(), e); 
        }

        private void OnApplicationPause(bool status)
        {
            if (Introspection.Android)
            {
            }
        }

        private void OnCoreUpdate()
        {
            // we don't do anything here for now
        }
        
        public void EndTurn()
        {
            ConfigType config = controller.Config;
            ResultsType results = controller.Results;

            //if the client is not connected to the core and this game is not local
            //we throw an exception (for now)
            bool requiresConversationWithCore = !config.IsLocalGame && !config.IsTutorial && !config.IsSinglePlayer;
            // An online game with the core not yet ready falls to the final branch and throws.
            if (CoreReady && requiresConversationWithCore)
            {
                results.TrimGameSettings();
                SendDataToCore(BridgeMessage.CommandClientEndTurn, config, null, results);
                // Marked ended only after the send was issued, and only in the online branch.
                config.TurnEnded = true;
            }
            else if(!requiresConversationWithCore) // if its a Local Game or a Tutorial
            {
                Logger.LogWarning("Bridge.EndTurn: Local end turn was called.", 
                                  Logger.Channel.LOCAL_PLAY | Logger.Channel.MESSAGING);

                if (config.IsSinglePlayer)
                {
                    Logger.LogWarning("Bridge.EndTurn: Ending SinglePlayer game.", 
                                     Logger.Channel.LOCAL_PLAY | Logger.Channel.MESSAGING);
                    // still talk to the core if we're in singlePlayer mode
                    SendDataToCore(BridgeMessage.CommandClientEndTurn, config, null, results);
                    
                    // we should never reach this branch of code here, and its
                    // highly probable this may have no effect, but covering our bases for
                    // better error recovery
                    if (CoreReady)
                    {
                        return;
                    }
                }

                // The next turn is built locally and fed back through the incoming queue as if the
                // core had sent it, with a fresh state.
                ConfigType newConfig = LocalPlay.GenericProgressGame<ConfigType, ResultsType, PlayerType>( config, results );

                SimulateDataFromCore(BridgeMessage.CommandUnityNewTurn, newConfig, new StateType(), null);
            }
            else
            {
                Logger.LogWarning("Bridge.EndTurn: Neither the core is ready nor this is a local game.",
                                  Logger.Channel.DEBUG);
                
                // Callers must be ready for this; EndTurn is not a no-op when the core is
                // unavailable.
                throw new Exception();
            }
        }

        public void InterruptTurn()
        {
            SendDataToCore(BridgeMessage.CommandClientInterruptTurn, controller.Config, controller.State, controller.Results);
        }

        public void InterruptTurnAndDismiss()
        {
            SendDataToCore(BridgeMessage.CommandClientInterruptTurnAndDismiss, 
                           controller.Config, controller.State, controller.Results);
            
            // In the editor with no simulator attached no dismiss reply will arrive, so one is
            // injected locally.
            if ( Introspection.Editor && !Introspection.SimulatorConnected )
            {
                SimulateDataFromCore( BridgeMessage.CommandUnityWillDismissUnity, null, null, null );
            }
        }

        public void PromptInternalError()
        {
            SendDataToCore(BridgeMessage.CommandClientPromptInternalError, null, null, null);
        }

        public void ForceReady()
        {
            CoreReady = true;
        }

        public void ConsumeJSON(string json)
        {
            OnCoreMessageReceived(json);
        }

        public void OnMessageReceived(CoreEventArgs e)
        {
            // if we receive this message, it means the core is ready to be talked to
            if (e.Packet.Message == (int)BridgeMessage.CommandUnityCoreReady)
            {
                CoreReady = true;
                ConfigType config = e.Packet.DeserializeConfig();

                // IsDebug starts true and keeps that value if the config is missing.
                if(config != null) // if the config is actually deserialized.
                    IsDebug = config.IsDebug;
            }
        }

        // SimulateDataFromCore is for testing purposes.
        public void SimulateDataFromCoreWithJSON(string json)
        {
            // obviously, this is useful in testing.
            // when we need to use json files to test different scenarios
            OnCoreMessageReceived(json);
        }

        // SimulateDataFromCore is for testing purposes.
        public void SimulateDataFromCore(BridgeMessage message,
                                          ConfigType config,
                                          StateType state,
                                          ResultsType results)
        {

            // as a third level of protection, we will make sure that this method isn't being used improperly.
#pragma warning disable 0162
            if ((int)message < 1000)
            {
                throw new Exception("Bridge: SimulateDataFromCore: trying to send Core-bound message to Unity");
            }
#pragma warning restore 0162

            //if the bridge is trying to send data to the client instead of the core
            OnCoreMessageReceived(Serialization.Serialize(message, config, state, results));
        }

        // SendDataToCore is what end turn and the functions like it should be using
        public void SendDataToCore(BridgeMessage message,
                                   ConfigType config,
                                   StateType state,
                                   ResultsType results)
        {
            // as a second level of protection, we will make sure that this method isn't being used improperly.
#pragma warning disable 0162
            if ((int)message >= 1000)
            {
                throw new Exception("Bridge: SendDataToCore: trying to send Unity-bound message to Core");
            }
#pragma warning restore 0162

            Logger.AddLedgerEntryForMessage(message);
            string json = Serialization.Serialize(message, config, state, results);
            Logger.Log("Bridge.SendDataToCore: \n" + json, Logger.Channel.MESSAGING);
            communicationInterface.SendScriptString(json);
        }

        public void ForwardExceptionJSON(string json)
        {
            communicationInterface.SendErrorString(json);
        }

        /// <summary>
        /// Unlike SendDataToCore, the JSON is sent as given, with no direction check on message.
        /// </summary>
        public void SendModuleJSONToCore(string json, BridgeMessage message)
        {
            Logger.AddLedgerEntryForMessage(message);
            Logger.Log("Bridge.SendModuleJSONToCore: \n" + json, Logger.Channel.MESSAGING);
            communicationInterface.SendScriptString(json);
        }

        public void AbortSinglePlayerGame()
        {
            SendDataToCore(BridgeMessage.CommandClientAbortSinglePlayerGame, null, null, null);
        }

        private void StartListeningForMessages()
        {
            // The queue is created here, so this must run before any message arrives or the pause
            // setter is used.
            _msgQueue = new Queue<string>();
            IsReadyToProcessMessages = true;
            communicationInterface.OnMessageReceived += this.OnCoreMessageReceived;
        }
    }
}
