/*
 * Defines an attribute that marks members to skip, with static helpers that test a value for it.
 * An enum value is checked through the field of the same name, and any other value must itself be
 * a reflection object that carries attributes.
 */
using System;

namespace JsonFx.Json
{
	/// <summary>
	/// Indicates the member should be skipped during serialization/deserialization.
	/// </summary>
	[AttributeUsage(AttributeTargets.All, AllowMultiple=false)]
	public sealed class JsonIgnoreAttribute : Attribute
	{
		public JsonIgnoreAttribute()
		{
		}

		public static bool IsJsonIgnore(object value)
		{
			if (value == null)
			{
				return false;
			}

			System.Type valueType = value.GetType();

			System.Reflection.ICustomAttributeProvider attribProvider = null;

			if (valueType.IsEnum)
			{
				attribProvider = valueType.GetField(System.Enum.GetName(valueType, value));
			}
			else
			{
				// Members, types and other reflection objects qualify, while a plain object such
				// as a string gives null and leads to the ArgumentException below.
				attribProvider = (value as System.Reflection.ICustomAttributeProvider);
			}

			if (attribProvider == null)
			{
				throw new ArgumentException();
			}

			// A null or an enum value is never treated as ignorable unless its named field carries
			// the attribute.
			return attribProvider.IsDefined(typeof(JsonIgnoreAttribute), true);
		}

		public static bool IsXmlIgnore(object value)
		{
			if (value == null)
			{
				return false;
			}

			System.Type valueType = value.GetType();

			System.Reflection.ICustomAttributeProvider attribProvider = null;

			if (valueType.IsEnum)
			{
				attribProvider = valueType.GetField(System.Enum.GetName(valueType, value));
			}
			else
			{
				attribProvider = (value as System.Reflection.ICustomAttributeProvider);
			}

			if (attribProvider == null)
			{
				throw new ArgumentException();
			}

			// It checks its argument the same way as IsJsonIgnore but returns false for every
			// value it accepts.
			return false;
		}
	}
}
