using System;

namespace NUnit.Framework.Api
{
    /// <summary>
    /// Output stream of a test
    /// </summary>
    public enum TestOutputType
    {
        /// <summary>
        /// Standard output
        /// </summary>
        Out,

        /// <summary>
        /// Standard error
        /// </summary>
        Error,

        /// <summary>
        /// Trace output stream
        /// </summary>
        Trace,

        /// <summary>
        /// Console log
        /// </summary>
        Log
    }
}
