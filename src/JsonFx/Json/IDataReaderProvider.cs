namespace JsonFx.Json
{
	/// <summary>
	/// Interface for looking up converters based upon content-type.
	/// </summary>
	public interface IDataReaderProvider
	{
		#region Methods

		/// <summary>
		/// Finds an IDataReader instance which can understand the given
		/// content type.
		/// </summary>
		IDataReader Find(string contentTypeHeader);

		#endregion Methods
	}
}
