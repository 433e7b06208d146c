using System;

namespace NUnit.Framework.Api
{
    /// <summary>
    /// Object to Hold Results of Running a Test
    /// </summary>
    public enum TestStatus
    {
        /// <summary>
        /// Inconclusive
        /// </summary>
        Inconclusive = 0,

        /// <summary>
        /// Skipped
        /// </summary>
        Skipped,

        /// <summary>
        /// Success
        /// </summary>
        Passed,

        /// <summary>
        /// Failure
        /// </summary>
        Failed
    }
}
