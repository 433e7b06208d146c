namespace NUnit.Framework.Api
{
    /// <summary>
    /// Filter a test based on some criteria
    /// </summary>
    public interface ITestFilter
    {
        /// <summary>
        /// Determine if a test matches the filter conditions.
        /// </summary>
        /// <param name="test">The test.</param>
        /// <returns>True if a match, false if not</returns>
        bool Pass(ITest test);
    }
}
