using System;
using System.IO;

namespace JsonFx.Json
{
	/// <summary>
	/// Provides an interface for converting textual data into new Objects.
	/// </summary>
	public interface IDataReader
	{
		#region Properties

		string ContentType
		{
			get;
		}

		#endregion Properties

		#region Methods

		/// <summary>
		/// data names the type to build from the text read from input.
		/// </summary>
		object Deserialize(TextReader input, Type data);

		#endregion Methods
	}
}
