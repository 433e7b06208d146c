namespace NUnit.Framework.Internal
{
    /// <summary>
    /// FailureSite gives further information about a test failure
    /// to commands that need it to make judgments or to the console
    /// runner so it can display that information.
    /// </summary>
    public enum FailureSite
    {
        /// <summary>
        /// The failure occurred in the test itself
        /// </summary>
        Test,

        /// <summary>
        /// The failure occurred in SetUp
        /// </summary>
        SetUp,

        /// <summary>
        /// The failure occurred in TearDown
        /// </summary>
        TearDown,

        /// <summary>
        /// A failure occurred in the parent's SetUp or TearDown
        /// </summary>
        Parent,

        /// <summary>
        /// A failure occurred in a child test run
        /// </summary>
        Child
    }
}
