namespace JsonFx.Json
{
	/// <summary>
	/// Provides an interface to override serialization and deserialization
	/// for types which may or may not be under your control.
	/// </summary>
	public interface IJsonSerializable
	{
		#region Methods
		/// <summary>
		/// Keep ReadJson symmetric with WriteJson so that a written value reads back the same.
		/// </summary>
		void ReadJson(JsonReader reader);

		void WriteJson(JsonWriter writer);

		#endregion Methods
	}
}
