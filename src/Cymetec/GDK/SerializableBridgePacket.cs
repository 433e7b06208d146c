/*
 * Packs a bridge message code together with turn config, state and results into one object that
 * JsonFx can write to and read from JSON. Config and Results are held in prepared serializable
 * forms made by the Serialization helpers, while State is held as its own typed object. The string
 * constructor parses JSON into a temporary packet and copies its fields across; if parsing fails
 * it logs the error and leaves every field at its default. The Deserialize methods turn the stored
 * forms back into typed objects, and Serialize writes the whole packet back out.
 */
using JsonFx.Json;
using System;

namespace Cymetec.GDK
{
    public class SerializableBridgePacket<ConfigType, StateType, ResultsType, PlayerType> where ConfigType : TurnConfig<PlayerType>, new() where StateType : TurnState, new() where ResultsType : TurnResults, new() where PlayerType : Player, new()
    {
        /// <summary>
        /// Message holds the integer value of a BridgeMessage and MessageName holds its enum name;
        /// the constructor taking a BridgeMessage and SetMessageFromBridgeMessage always set both
        /// together.
        /// </summary>
        public int Message;
        public string MessageName;

        public SerializableConfig Config;

        public StateType State;

        public SerializableResults Results;

        public SerializableBridgePacket()
        {
        }

        /// <summary>
        /// Parses the packet string through InternalDeserialize and copies the result into this
        /// instance.
        /// </summary>
        public SerializableBridgePacket(string packet)
        {
            SerializableBridgePacket<ConfigType, StateType, ResultsType, PlayerType> bridgePacket = SerializableBridgePacket<ConfigType, StateType, ResultsType, PlayerType>.InternalDeserialize(packet);
            // InternalDeserialize returns null on a parse error, so a bad string yields a packet
            // with Message 0 and null fields instead of an exception.
            if (bridgePacket != null)
            {
                MessageName = bridgePacket.MessageName;
                Message = bridgePacket.Message;
                Config = bridgePacket.Config;
                State = bridgePacket.State;
                Results = bridgePacket.Results;
            }
        }

        public SerializableBridgePacket(string messageName, int message, SerializableConfig config, StateType state, SerializableResults results)
        {
            MessageName = messageName;
            Message = message;
            Config = config;
            State = state;
            Results = results;
        }

        /// <summary>
        /// A null config or null results leaves the matching field null, because SerializeConfig
        /// and SerializeResults check for null first.
        /// </summary>
        public SerializableBridgePacket(BridgeMessage message, ConfigType config, StateType state, ResultsType results)
        {
            MessageName = message.ToString();
            Message = (int)message;
            SerializeConfig(config);
            SerializeState(state);
            SerializeResults(results);
        }

        public int GetMessage()
        {
            return Message;
        }

        public ConfigType DeserializeConfig()
        {
            return Serialization.DeserializeConfig<ConfigType, PlayerType>(Config);
        }

        public ResultsType DeserializeResults()
        {
            return Serialization.DeserializeResults<ResultsType>(Results);
        }

        /// <summary>
        /// State is never converted when stored, so this returns the same reference that was
        /// stored.
        /// </summary>
        public StateType DeserializeState()
        {
            return State;
        }

        public void SerializeConfig(ConfigType config)
        {
            if (config != null)
            {
                Config = Serialization.PrepareConfigForSerialization<ConfigType, PlayerType>(config);
            }
            else
            {
                Config = null;
            }
        }

        public void SerializeState(StateType state)
        {
            State = state;
        }

        public void SerializeResults(ResultsType results)
        {
            if (results != null)
            {
                Results = Serialization.PrepareResultsForSerialization<ResultsType>(results);
            }
            else
            {
                Results = null;
            }
        }

        public void SetMessageFromBridgeMessage(BridgeMessage message)
        {
            MessageName = message.ToString();
            Message = (int)message;
        }

        private static SerializableBridgePacket<ConfigType, StateType, ResultsType, PlayerType> InternalDeserialize(string packet)
        {
            try
            {
                return JsonReader.Deserialize<SerializableBridgePacket<ConfigType, StateType, ResultsType, PlayerType>>(packet);
            }
            catch (Exception ex)
            {
                // Logs the input string, the exception message and the stack trace on many logger
                // channels, then returns null so the caller can tell that parsing failed.
                Logger.LogError(string.Format("SerializableBridgePacket.Deserialize: The packet could not be deserialized.\nString: {0}\nException: {1}\nStack trace: {2}", new object[] { packet, ex.Message, ex.StackTrace }),
                    Logger.Channel.DEBUG | Logger.Channel.SERIALIZATION | Logger.Channel.LOCAL_PLAY | Logger.Channel.MESSAGING | Logger.Channel.CACHE | Logger.Channel.GAME_CALLBACKS | Logger.Channel.INVENTORY_COMMODITIES_IAP | Logger.Channel.STATE | Logger.Channel.ACHIEVEMENTS | Logger.Channel.ANALYTICS | Logger.Channel.STATS | Logger.Channel.ASSET_LOADING | Logger.Channel.PERFORMANCE);
                return null;
            }
        }

        public string Serialize()
        {
            // Writes the public fields of this instance, MessageName included, as JSON.
            return JsonWriter.Serialize(this);
        }
    }
}
