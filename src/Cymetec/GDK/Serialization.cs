using System;  
using System.Collections;
using System.Collections.Generic;  
using System.Reflection;
using Cymetec.GDK;  

namespace Cymetec.GDK
{
    /// <summary>
    /// Converts game objects to flat forms and back. Game-specific fields travel as JSON text, and
    /// fields are matched by public field name through reflection.
    /// </summary>
    public class Serialization
    {
        /// <summary>
        /// Runs once before first use. If binding to the Introspection types throws, every later
        /// use of this class fails with a TypeInitializationException.
        /// </summary>
        static Serialization() {

            // Type arguments are passed in the packet's order: config, state, results, player.
            BoundBridgePacket = typeof(SerializableBridgePacket<,,,>).MakeGenericType(
                Introspection.CustomTurnConfigType,
                Introspection.CustomTurnStateType,
                Introspection.CustomTurnResultsType,
                Introspection.CustomPlayerType);

            // Looked up by name only. An overloaded Serialize makes this throw
            // AmbiguousMatchException, and a missing one leaves this null so Serialize fails
            // later.
            SerializationMethod = BoundBridgePacket.GetMethod("Serialize");
        }
        
        //Return a dictionary of name/value pairs for the fields of an object passed in.  This is specifically so
        //we can iterate through values on a second object as assigned from the dictionary.
        #region Private methods
        static Dictionary<string, FieldInfo> GetFieldDict(object obj)
        {
            Dictionary<string, FieldInfo> fieldset = new Dictionary<string, FieldInfo>();

            if (obj == null)
            {
                return fieldset;
            }

            Type objType = obj.GetType();
            // GetFields with no flags returns public fields only, so properties and non-public
            // fields are never copied.
            FieldInfo[] fieldInfoArray = objType.GetFields();
            foreach (var field in fieldInfoArray) {
                // Players is skipped because its element type differs between the game and
                // serializable forms; callers copy players one by one.
                if (field.Name == "Players")
                {
                    continue;
                }
                fieldset[field.Name] = field;
            }
            return fieldset;
        }
        #endregion
        
        protected static MethodInfo SerializationMethod;
        protected static MethodInfo DeserializationMethod;
        protected static MethodInfo DeserializeConfigMethod;
        protected static MethodInfo DeserializeStateMethod;
        protected static MethodInfo DeserializeResultsMethod;
        protected static MethodInfo MessageMethod; 
        /// <summary>
        /// Replacing this does not rebind SerializationMethod, which stays taken from the type
        /// bound in the static constructor.
        /// </summary>
        public static Type BoundBridgePacket { get; set; }
        /// <summary>
        /// Shallow copy common fields from
        /// </summary>
        /// <param name="source">Source.</param>
        /// <param name="destination">Destination.</param>
        public static void ShallowCopy(object source, object destination)
        {   
            // A null source or destination gives an empty map, so the copy does nothing.
            Dictionary<string, FieldInfo> fieldsSource = GetFieldDict(source);
            Dictionary<string, FieldInfo> fieldsDestination = GetFieldDict(destination);
            
            //For all of the fields in the destination, copy the current value
            foreach (string field in fieldsDestination.Keys)
            {
                // Only names present on both objects are copied; extra fields on either side keep
                // their values.
                if (! fieldsSource.ContainsKey(field))
                {
                    continue;
                }
                
                object value = fieldsSource[field].GetValue(source);
                // Reference-typed values are assigned, not cloned, so both objects share them
                // afterwards. A same-named field of an incompatible type makes SetValue throw.
                fieldsDestination[field].SetValue(destination, value);
            }
        }
        #region Deserialization and prep methods
        
        /// <summary>
        /// Deserializes the Serialized Config instance.
        /// </summary>
        /// <returns>The deserialized config.</returns>
        /// <param name="config">Config to be re-assembled from SerializedConfig.</param>
        /// <typeparam name="ConfigType">The TurnConfig type for this game.</typeparam>
        /// <typeparam name="PlayerType">The Player type for this game.</typeparam>
        public static ConfigType DeserializeConfig<ConfigType, PlayerType>(SerializableConfig config)
            where ConfigType : TurnConfig<PlayerType>, new() 
            where PlayerType : Player, new()
        {
            var newConfig = new ConfigType();
            if (config == null)
            {
                return null;
            }
            // Players is not copied here, so the ConfigType constructor must already have created
            // the list before players are appended below.
            ShallowCopy(config, newConfig);
            SetFieldToDictionaryValues(Introspection.ConfigCopyFields, config.PersistedGameState, newConfig);

            // Players are appended, so any the constructor put in the list stay ahead of them.
            foreach (var serializedPlayer in config.Players)
            {
                var newPlayer = new PlayerType();
                ShallowCopy(serializedPlayer, newPlayer);
                SetFieldToDictionaryValues(Introspection.PlayerCopyFields, serializedPlayer.PersistedPlayerState, newPlayer);
                newConfig.Players.Add(newPlayer);
            }
            return newConfig;
        }
        
        /// <summary>
        /// Prepares a ConfigType that has fields assigned for serialization.  The PlayerType for this instance is stored
        /// in a Dictionary of Key value pairs to store game specific state.
        /// </summary>
        /// <returns>The prepared config.</returns>
        /// <param name="config">Config to be serialized.</param>
        /// <typeparam name="ConfigType">The TurnConfig type for this game.</typeparam>
        /// <typeparam name="PlayerType">The Player type for this game.</typeparam>
        public static SerializableConfig PrepareConfigForSerialization<ConfigType, PlayerType>(ConfigType config)
            where ConfigType: TurnConfig<PlayerType> 
            where PlayerType: Player
        {
            SerializableConfig serializedConfig = new SerializableConfig();
            
            // Game-specific fields named in ConfigCopyFields are written as JSON text into
            // PersistedGameState, not copied as fields.
            ShallowCopy(config, serializedConfig);
            // Set the game state of the config based on the predefined members in introspection.cs that are
            // shared between client and server.
            SetDictionaryToFieldValues(Introspection.ConfigCopyFields, config, serializedConfig.PersistedGameState);
            foreach (PlayerType player in config.Players)
            {
                //Use a SerializablePlayer to carry player state as well.
                var newPlayer = new SerializablePlayer(player);
                // Every name in PlayerCopyFields must be a public field of the player's runtime
                // type, or the lookup returns null and this throws.
                SetDictionaryToFieldValues(Introspection.PlayerCopyFields, player, newPlayer.PersistedPlayerState);
                serializedConfig.Players.Add(newPlayer);
            }
            return serializedConfig;
        } 

        /// <summary>
        /// Deserializes the Serialized Results instance.
        /// </summary>
        /// <returns>The deserialized results.</returns>
        /// <param name="results">Results to be re-assembled from SerializedResults.</param>
        /// <typeparam name="ResultsType">The TurnResults type for this game.</typeparam>
        public static ResultsType DeserializeResults<ResultsType>(SerializableResults results)
            where ResultsType : TurnResults, new()
        {
            var newResults = new ResultsType();
            if (results == null)
            {
                return null;
            }
            ShallowCopy(results, newResults);
            // Both maps are applied to the same object, game values first, so a key present in
            // both ends with the player value.
            SetFieldToDictionaryValues(Introspection.ConfigCopyFields, results.GameCopy, newResults);
            SetFieldToDictionaryValues(Introspection.PlayerCopyFields, results.PlayerCopy, newResults);
            return newResults;
        }
        /// <summary>
        /// Prepares a ResultsType that has members assigned for serialization.  The state for both the player and game
        /// are carried in the containing class.
        /// </summary>
        /// <returns>The results for serialization.</returns>
        /// <param name="results">Results to be serialized.</param>
        /// <typeparam name="ResultsType">The TurnResults type for this game.</typeparam>
        public static SerializableResults PrepareResultsForSerialization<ResultsType>(ResultsType results) 
            where ResultsType : TurnResults
        {
            SerializableResults serializedResults = new SerializableResults();
            ShallowCopy(results, serializedResults);

            // The results type must declare every field named in both PlayerCopyFields and
            // ConfigCopyFields.
            SetDictionaryToFieldValues(Introspection.PlayerCopyFields, results, serializedResults.PlayerCopy);
            SetDictionaryToFieldValues(Introspection.ConfigCopyFields, results, serializedResults.GameCopy);

            return serializedResults;
        }
        
        /// <summary>
        /// Sets the the passed in dictionary to be field values for each key in the passed in field dictionary on the associated type.
        /// This supports both a source and target conversion in one method.
        /// </summary>
        /// <param name="fieldDictionary">Field name (in lower camel case) dictionary to be used to determine values to pull from the source object and to assign to the target dictionary.</param>
        /// <param name="source">Source object to pull values from.</param>
        /// <param name="target">Target Dictionary to store each of the key value pairs for 'target'.</param>
        private static void SetDictionaryToFieldValues(Dictionary<string, FieldInfo> fieldDictionary, object source, Dictionary<string, object> target)
        {
            // Only the keys of fieldDictionary are used. Each field is looked up by name on the
            // source's runtime type, not taken from the stored FieldInfo.
            Type sourceType = source.GetType();

            foreach ( KeyValuePair<string, FieldInfo> field in fieldDictionary) {
                // Every value is stored as JSON text, strings and numbers included, so the number
                // 3 is stored as the text "3". An existing entry with the same key is overwritten.
                target[field.Key] = JsonFx.Json.JsonWriter.Serialize(sourceType.GetField(field.Key).GetValue(source));
            }
        }
        
        /// <summary>
        /// Sets fields on 'instance' to be field values for each key in the passed in dictionary.  This generally assumes the dictionary has the sole purpose of storing serialized game elements whose
        /// values do not interact directly with GDK types.
        /// </summary>
        /// <param name="fieldDictionary">Field name (in lower camel case) dictionary to be used to determine values to pull from the source object.</param>
        /// <param name="source">Source Dictionary to pull values from.</param>
        /// <param name="target">Target Instance to assign values to via reflection.</param>
        private static void SetFieldToDictionaryValues(Dictionary<string, FieldInfo> fieldDictionary, Dictionary<string, object> source, object target)
        {
            // Any null argument leaves the target untouched.
            if (target == null || fieldDictionary == null || source == null)
            {
                return;
            }
            Type targetType = target.GetType();
            foreach ( KeyValuePair<string, FieldInfo> field in fieldDictionary) 
            {
                if (!source.ContainsKey(field.Key))
                {
                    Logger.LogWarning(string.Format("Serialization.SetFieldToDictionaryValues: The key {0} was not found " + 
                            "in the dictionary for object of type {1}",
                            field.Key,
                            targetType.Name
                    ), Logger.Channel.SERIALIZATION);
                    // A missing key leaves the field at whatever the target's constructor set.
                    continue;
                }
                
                //Get the type of the field we are looking to set using reflection to peak at the class
                Type fieldType = targetType.GetField(field.Key).FieldType;
                object deserializedValue = null;
                try
                {
                    // Strings are parsed as JSON into the field's declared type; any other value
                    // is used as it is.
                    if (source[field.Key] is string)
                    {
                        deserializedValue = JsonFx.Json.JsonReader.Deserialize((string)source[field.Key], fieldType);
                    } else 
                    {
                        deserializedValue = source[field.Key];
                    }
                }
                catch (KeyNotFoundException e)
                {
                    Logger.LogWarning(string.Format("Serialization.SetFieldToDictionaryValues: Key not found on the incoming dictionary. Setting the deserialized field to null or its default value type.\nField name: {0}\nField type: {1}\nString to deserialize: {2}\nException: {3}",
                        field.Key,
                        field.Value.FieldType.Name,
                        source[field.Key],
                        e.Message), Logger.Channel.SERIALIZATION);
                }
                catch (Exception e) 
                {
                    Logger.LogWarning(string.Format("Serialization.SetFieldToDictionaryValues: Could not deserialize the field. Setting the deserialized field to null or its default value type.\nField name: {0}\nField type: {1}\nString to deserialize: {2}\nException: {3}",
                        field.Key,
                        field.Value.FieldType.Name,
                        source[field.Key],
                        e.Message), Logger.Channel.SERIALIZATION);

                    // The raw text is kept after a failed parse, so it is only assigned when the
                    // field accepts a string.
                    if (source[field.Key] is string)
                    {
                        deserializedValue = source[field.Key];
                    }
                }
                
                Type deserializedValueType;
                // A null value is checked as type object, which only an object-typed field
                // accepts; any other field keeps its current value.
                if (deserializedValue == null)
                {
                    deserializedValueType = typeof(object);
                }
                else
                {
                    deserializedValueType = deserializedValue.GetType();
                }
                //Check for assignability.  If we cannot convert it simply move on as there are conditions that the deserialized class
                //might rely on to exist so we cannot just assign a default.  Really we need per class standard serialization/deserialization
                if (!fieldType.IsAssignableFrom(deserializedValueType))
                {
                    // A JSON array read for a list-typed field is not assignable, so its elements
                    // are appended into the list the target already holds.
                    if (deserializedValueType.IsArray)
                    {
                        //Trick to support arrays through deserialization
                        IList deserializedList = (IList) deserializedValue;
                        // An empty array changes nothing, and the field keeps its existing list.
                        if (deserializedList.Count > 0)
                        {
                            try
                            {
                                IList outList = (IList) targetType.GetField(field.Key).GetValue(target);
                                // The target's constructor must create a growable list; a null,
                                // read-only or fixed-size list is skipped. Existing items are not
                                // cleared: a list holding 5 that reads [1,2] becomes 5, 1, 2.
                                if(outList != null && ! outList.IsReadOnly && ! outList.IsFixedSize)
                                {
                                    for (int i = 0 ; i <deserializedList.Count; i++)
                                    {
                                        outList.Add(deserializedList[i]);
                                    }
                                }
                                else
                                {
                                    Logger.LogWarning(string.Format("Serialization: The default constructor for {0} must create an instance of type {1} for field {2} in order for deserialization of arrays to work.",
                                        targetType.Name,
                                        targetType.GetField(field.Key).FieldType.Name,
                                        field.Key), Logger.Channel.SERIALIZATION);
                                    continue;
                                }

                            }
                            catch (Exception e)
                            {
                                string elementTypeName = deserializedValueType.GetElementType().FullName;
                                Logger.LogWarning(string.Format("Serialization.SetFieldToDictionaryValues: Exception in array to list conversion.\nElement type: {0}\nField name: {1}\nException: {2}\nStack: {3}", elementTypeName, field.Key, e.Message, e.StackTrace), Logger.Channel.SERIALIZATION);
                                continue;
                            }
                        }
                        continue;
                    }
                    else
                    {
                        Logger.LogWarning(string.Format("Serialization.SetFieldToDictionaryValues: Cannot assign a field during deserialization. Assigning null.\nField name: {0}", fieldType.Name),
                            Logger.Channel.DEBUG | Logger.Channel.SERIALIZATION | Logger.Channel.LOCAL_PLAY | Logger.Channel.MESSAGING |
                            Logger.Channel.CACHE | Logger.Channel.GAME_CALLBACKS | Logger.Channel.INVENTORY_COMMODITIES_IAP | Logger.Channel.STATE |
                            Logger.Channel.ACHIEVEMENTS | Logger.Channel.ANALYTICS | Logger.Channel.STATS | Logger.Channel.ASSET_LOADING |
                            Logger.Channel.PERFORMANCE);
                        // Nothing is assigned here; the field keeps its current value.
                        continue;
                    }
                }
                try {
                    // Reached only when the value's type is assignable to the field type.
                    targetType.GetField(field.Key).SetValue(target, deserializedValue);

                }
                catch (ArgumentException e) 
                {
                    //Actually should be handled in the above if statement ... Logger debug warning when this happens
                    Logger.LogWarning(string.Format("Serialization.SetFieldToDictionaryValues: Field {0} is not defined on target of type {1}.\nSource type requested: {3}\nSource type deserialized: {4}\nException: {2}\nStack: {5}",
                            field.Key,
                            targetType.Name,
                            e.Message,
                            targetType.GetField(field.Key).FieldType,
                            deserializedValue.GetType().FullName,
                            e.StackTrace
                    ), Logger.Channel.SERIALIZATION);
                }
                catch (Exception e) 
                {
                    //Actually should be handled in the above if statement.  Logger debug warning when this happens
                    Logger.LogWarning(string.Format("Serialization.SetFieldToDictionaryValues: Exception setting the deserialized value onto {1}.{0}.\nSource type requested: {3}\nSource type deserialized: {4}\nException: {2}\nStack: {5}",
                            field.Key,
                            targetType.Name,
                            e.Message,
                            targetType.GetField(field.Key).FieldType,
                            deserializedValue.GetType().FullName,
                            e.StackTrace
                    ), Logger.Channel.DEBUG | Logger.Channel.SERIALIZATION | Logger.Channel.LOCAL_PLAY | Logger.Channel.MESSAGING |
                        Logger.Channel.CACHE | Logger.Channel.GAME_CALLBACKS | Logger.Channel.INVENTORY_COMMODITIES_IAP | Logger.Channel.STATE |
                        Logger.Channel.ACHIEVEMENTS | Logger.Channel.ANALYTICS | Logger.Channel.STATS | Logger.Channel.ASSET_LOADING |
                        Logger.Channel.PERFORMANCE);
                }
            }
        }
        
        /// <summary>
        /// Serialize the specified BridgeMessage with a Config object, a State object and a Results object (this is all of the data minus player state).
        /// The Config object must be of type TurnConfig, the State Object must of type TurnState and the Results object must be of type TurnResults.  
        /// Using a generic type here would just convert this into a generic serializer.  What we need instead is an instance of a bridge packet for
        /// each game in order to ensure serialization actually provides expected results.
        /// </summary>
        /// <param name="withMessage">With message.</param>
        /// <param name="config">An instance of type TurnConfig.</param>
        /// <param name="state">An instance of type TurnState.</param>
        /// <param name="results">An instance of type TurnResults.</param>
        public static string Serialize(BridgeMessage withMessage, object config, object state, object results)
        {
            // The bound packet type needs a public constructor taking a BridgeMessage and three
            // values matching these arguments; otherwise CreateInstance throws.
            System.Object newPacket = System.Activator.CreateInstance(BoundBridgePacket, withMessage, config, state, results);
            // Serialize is called with no arguments on the new packet, and its result must be a
            // string for this cast.
            return (string)SerializationMethod.Invoke(newPacket, null);
        }

        public static string Serialize(BridgeMessage withMessage)
        {
            // Sends the message with no config, state or results.
            return Serialize(withMessage, null, null, null);
        }
        
        #endregion

    }

}
