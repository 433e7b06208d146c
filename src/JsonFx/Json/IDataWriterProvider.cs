namespace JsonFx.Json
{
	/// <summary>
	/// Interface for looking up converters based upon content-type or file
	/// extension.
	/// </summary>
	public interface IDataWriterProvider
	{
		#region Properties

		/// <summary>
		/// Gets the IDataWriter instance which outputs widely-supported JSON.
		/// </summary>
		IDataWriter DefaultDataWriter
		{
			// This is the plain JSON writer, for callers with no extension or accept header to
			// pass to Find.
			get;
		}

		#endregion Properties

		#region Methods

		/// <summary>
		/// Finds an IDataWriter instance which can output JSON of the given
		/// extension.
		/// </summary>
		IDataWriter Find(string extension);

		/// <summary>
		/// Finds an IDataWriter instance which can output the given
		/// content type and understands the accept header.
		/// </summary>
		IDataWriter Find(string acceptHeader, string contentTypeHeader);

		#endregion Methods
	}
}
