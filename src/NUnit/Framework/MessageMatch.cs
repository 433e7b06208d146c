namespace NUnit.Framework
{
	/// <summary>
	/// MessageMatch indicates how an exception shouyld be compared
	/// to the expected value.
	/// </summary>
	public enum MessageMatch
	{
		/// <summary>
		/// Expect an exact match 
		/// </summary>
		Exact,

		/// <summary>
		/// Expect a match anywhere within the string
		/// </summary>
		Contains,

		/// <summary>
		/// Expect a regex match
		/// </summary>
		Regex,

		/// <summary>
		/// Expect it to start with the expected text
		/// </summary>
		StartsWith
	}
}
