using System.IO;
using System.Text;

namespace JsonFx.Json
{
	/// <summary>
	/// Provides an interface for converting Objects into textual data.
	/// </summary>
	public interface IDataWriter
	{
		#region Properties

		/// <summary>
		/// Gets the encoding needed to send as text over the web.
		/// </summary>
		Encoding ContentEncoding
		{
			get;
		}

		/// <summary>
		/// Gets the content type when sending data over the web.
		/// </summary>
		string ContentType
		{
			// This is the content type that IDataWriterProvider.Find compares against.
			get;
		}

		/// <summary>
		/// Gets the file extension to use when persisting to disk.
		/// </summary>
		string FileExtension
		{
			// IDataWriterProvider.Find(extension) looks writers up by this value.
			get;
		}

		#endregion Properties

		#region Methods

		/// <summary>
		/// Serializes an instance to textual data.
		/// </summary>
		void Serialize(TextWriter output, object data);

		#endregion Methods
	}
}
