/*
 * Defines an attribute that gives a member its JSON name, which is always passed through
 * EcmaScriptIdentifier.EnsureValidIdentifier before it is stored. It also holds a lookup that
 * reads that name from an enum value or a reflection member.
 */
using System;

namespace JsonFx.Json
{
	/// <summary>
	/// Indicates the JSON name to use for a particular property/field name.
	/// </summary>
	[AttributeUsage(AttributeTargets.All, AllowMultiple=false)]
	public class JsonNameAttribute : Attribute
	{
		#region Fields

		/// <summary>
		/// Stays null when the parameterless constructor is used and Name is never set.
		/// </summary>
		private string jsonName;

		#endregion Fields

		#region Init

		/// <summary>
		/// ctor
		/// </summary>
		public JsonNameAttribute()
		{
		}

		/// <summary>
		/// ctor
		/// </summary>
		/// <param name="jsonName"></param>
		public JsonNameAttribute(string jsonName)
		{
			this.jsonName = EcmaScriptIdentifier.EnsureValidIdentifier(jsonName, false);
		}

		#endregion Init

		#region Properties

		/// <summary>
		/// Gets and sets the Member name for serialization.
		/// </summary>
		public string Name
		{
			get { return this.jsonName; }
			set { this.jsonName = EcmaScriptIdentifier.EnsureValidIdentifier(value, false); }
		}

		#endregion Properties

		#region Methods

		public static string GetJsonName(object value)
		{
			if (value == null)
			{
				return null;
			}

			System.Type valueType = value.GetType();

			System.Reflection.MemberInfo member = null;

			if (valueType.IsEnum)
			{
				string name = System.Enum.GetName(valueType, value);
				// Enum.GetName returns null for a value that matches no named constant, for
				// example (SomeEnum)99, so the lookup reports no name instead of failing.
				if (String.IsNullOrEmpty(name))
				{
					return null;
				}

				member = valueType.GetField(name);
			}
			else
			{
				// Any other value must be a MemberInfo, such as a PropertyInfo or FieldInfo, or it
				// falls through to the ArgumentException.
				member = (value as System.Reflection.MemberInfo);
			}

			if (member == null)
			{
				throw new ArgumentException();
			}

			// Members without the attribute give null.
			if ((!System.Attribute.IsDefined(member, typeof(JsonNameAttribute))))
			{
				return null;
			}

			JsonNameAttribute attrib = (JsonNameAttribute)Attribute.GetCustomAttribute(
				member, typeof(JsonNameAttribute));

			return attrib.Name;
		}

		#endregion Methods

	}
}
