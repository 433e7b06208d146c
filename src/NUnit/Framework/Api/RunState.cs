namespace NUnit.Framework.Api
{
    /// <summary>
    /// RunState holds information about the relationship of 
    /// a test case to the environment.
    /// </summary>
    public enum RunState
    {
        /// <summary>
        /// The test is not runnable.
        /// </summary>
        NotRunnable,

        /// <summary>
        /// The test is runnable
        /// </summary>
        Runnable,

        /// <summary>
        /// The test is explicit and has been run directly
        /// </summary>
        Explicit,

        /// <summary>
        /// The test has been skipped
        /// </summary>
        Skipped,

        /// <summary>
        /// The test has been ignored
        /// </summary>
        Ignored
    }
}
