// Stand-in for the JsonFx.Json library: JsonReader/JsonWriter hand the work to Newtonsoft.Json,
// honouring the repo's own JsonName/JsonIgnore attributes, public fields and enums.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace JsonFx.Json
{
	public class JsonReader
	{
		public static object Deserialize(string value)
		{
			return Deserialize(value, typeof(object));
		}

		public static T Deserialize<T>(string value)
		{
			return (T)Deserialize(value, typeof(T));
		}

		public static object Deserialize(string value, Type type)
		{
			if (String.IsNullOrEmpty(value))
			{
				return null;
			}
			return JsonConvert.DeserializeObject(value, type, JsonFxContract.Settings);
		}
	}

	public class JsonWriter
	{
		public static string Serialize(object value)
		{
			return JsonConvert.SerializeObject(value, JsonFxContract.Settings);
		}
	}

	/// <summary>
	/// JsonFx's rules: public fields and read/write properties, [JsonIgnore] skipped, [JsonName]
	/// renames, enums by name, untyped values read as Dictionary&lt;string, object&gt;, arrays and
	/// int/long/double.
	/// </summary>
	internal class JsonFxContract : DefaultContractResolver
	{
		public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
		{
			ContractResolver = new JsonFxContract(),
			Converters = { new StringEnumConverter(), new UntypedConverter() },
			MissingMemberHandling = MissingMemberHandling.Ignore,
			ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
		};

		protected override List<MemberInfo> GetSerializableMembers(Type objectType)
		{
			List<MemberInfo> members = new List<MemberInfo>();
			foreach (FieldInfo field in objectType.GetFields(BindingFlags.Public | BindingFlags.Instance))
			{
				members.Add(field);
			}
			foreach (PropertyInfo property in objectType.GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				if (property.CanRead && property.CanWrite && property.GetIndexParameters().Length == 0)
				{
					members.Add(property);
				}
			}
			return members;
		}

		protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
		{
			JsonProperty property = base.CreateProperty(member, memberSerialization);
			property.Ignored = JsonIgnoreAttribute.IsJsonIgnore(member);
			string name = JsonNameAttribute.GetJsonName(member);
			if (!String.IsNullOrEmpty(name))
			{
				property.PropertyName = name;
			}
			property.Readable = true;
			property.Writable = true;
			return property;
		}
	}

	/// <summary>
	/// Values read into object (or a Hashtable's values) come out as JsonFx gives them.
	/// </summary>
	internal class UntypedConverter : JsonConverter
	{
		public override bool CanWrite { get { return false; } }

		public override bool CanConvert(Type objectType)
		{
			return objectType == typeof(object);
		}

		public override object ReadJson(Newtonsoft.Json.JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			return ToPlain(JToken.Load(reader));
		}

		public override void WriteJson(Newtonsoft.Json.JsonWriter writer, object value, JsonSerializer serializer)
		{
			throw new NotSupportedException();
		}

		private static object ToPlain(JToken token)
		{
			switch (token.Type)
			{
			case JTokenType.Object:
				Dictionary<string, object> dict = new Dictionary<string, object>();
				foreach (JProperty property in ((JObject)token).Properties())
				{
					dict[property.Name] = ToPlain(property.Value);
				}
				return dict;
			case JTokenType.Array:
				List<object> items = new List<object>();
				foreach (JToken item in (JArray)token)
				{
					items.Add(ToPlain(item));
				}
				return items.ToArray();
			case JTokenType.Integer:
				long number = token.Value<long>();
				return (number >= int.MinValue && number <= int.MaxValue) ? (object)(int)number : number;
			case JTokenType.Null:
			case JTokenType.Undefined:
				return null;
			default:
				return ((JValue)token).Value;
			}
		}
	}

	public class DataWriterProvider
	{
		/// <summary>
		/// The media type of a Content-Type or Accept header, without parameters.
		/// </summary>
		public static string ParseMediaType(string type)
		{
			if (String.IsNullOrEmpty(type))
			{
				return String.Empty;
			}
			int semicolon = type.IndexOf(';');
			return (semicolon < 0 ? type : type.Substring(0, semicolon)).Trim();
		}
	}

	public class EcmaScriptIdentifier
	{
		/// <summary>
		/// The name unchanged when it is a valid identifier (dotted when nested), else an error.
		/// </summary>
		public static string EnsureValidIdentifier(string varExpr, bool nested)
		{
			if (String.IsNullOrEmpty(varExpr))
			{
				return String.Empty;
			}
			foreach (string part in nested ? varExpr.Split('.') : new string[] { varExpr })
			{
				if (part.Length == 0 || !(Char.IsLetter(part[0]) || part[0] == '_' || part[0] == '$'))
				{
					throw new ArgumentException("Variable expression \"" + varExpr + "\" is not supported.", "varExpr");
				}
				foreach (char c in part)
				{
					if (!(Char.IsLetterOrDigit(c) || c == '_' || c == '$'))
					{
						throw new ArgumentException("Variable expression \"" + varExpr + "\" is not supported.", "varExpr");
					}
				}
			}
			return varExpr;
		}
	}
}
