using System.Collections;
using JsonFx.Json;

namespace Cymetec.GDK.Extensions
{
    public static class SerializationExtensions
    {
        /// <summary>
        /// The object as JSON, by the same rules as every other message.
        /// </summary>
        public static string Serialize(this object obj)
        {
            return JsonWriter.Serialize(obj);
        }

        public static T Deserialize<T>(this string json)
        {
            return JsonReader.Deserialize<T>(json);
        }

        /// <summary>
        /// Maps an event dictionary, nested dictionaries included, onto a typed object by field name.
        /// </summary>
        public static T Coerce<T>(this Hashtable eventDict)
        {
            return eventDict.Serialize().Deserialize<T>();
        }
    }
}
