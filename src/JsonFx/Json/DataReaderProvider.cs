/*
 * Resolves a Content-Type header to the data reader registered for its media type, using a
 * case-insensitive table that the constructor fills once.
 */
using System;
using System.Collections.Generic;

namespace JsonFx.Json
{
	public class DataReaderProvider : IDataReaderProvider
	{
		#region Fields (1)

		readonly IDictionary<string, IDataReader> ReadersByMime =
			new Dictionary<string, IDataReader>(
				StringComparer.OrdinalIgnoreCase);

		#endregion Fields

		#region Constructors (1)

		public DataReaderProvider(IEnumerable<IDataReader> readers)
		{
			if (readers != null)
			{
				foreach (IDataReader service in readers)
				{
					// Readers without a content type are skipped, and a later reader with the same
					// type replaces the earlier one.
					if (!String.IsNullOrEmpty(service.ContentType))
					{
						this.ReadersByMime[service.ContentType] = service;
					}
				}
			}
		}

		#endregion Constructors

		#region Methods (1)

		public IDataReader Find(string contentTypeHeader)
		{
			string type = DataWriterProvider.ParseMediaType(contentTypeHeader);

			if (this.ReadersByMime.ContainsKey(type))
			{
				return this.ReadersByMime[type];
			}

			// An unregistered media type gives null rather than an exception.
			return null;
		}

		#endregion Methods
	}
}
