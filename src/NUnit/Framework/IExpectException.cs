using System;

namespace NUnit.Framework
{
	/// <summary>
	/// Implemented by ExpectedExceptions that allow testing
	/// a constraint that requires the actual exception object.
	/// </summary>
	public interface IExpectException
	{
		/// <summary>
		/// Handles the exception according to the expected exception constraint
		/// </summary>
		/// <param name="ex">Exception thrown by a test.</param>
		void HandleException( Exception ex );
	}
}
