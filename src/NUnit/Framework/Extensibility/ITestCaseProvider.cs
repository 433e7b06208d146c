using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using NUnit.Framework.Api;

namespace NUnit.Framework.Extensibility
{
    /// <summary>
    /// ITestCaseProvider is an extended form of ITestCaseSource
    /// used when a single attribute may provide multiple ways
    /// of specifying test cases.
    /// </summary>
    public interface ITestCaseProvider
    {
        /// <summary>
        /// Determine whether any test cases are available for a method
        /// </summary>
        /// <param name="method">A MethodInfo representing the method</param>
        /// <returns>True if any cases are available, otherwise false</returns>
        bool HasTestCasesFor(MethodInfo method);

        /// <summary>
        /// Return an IEnumerable providing test cases for use in
        /// building a parameterized test.
        /// </summary>
        /// <param name="method">A MethodInfo representing the method</param>
        /// <returns>An IEnumerable</returns>
        IEnumerable<ITestCaseData> GetTestCasesFor(MethodInfo method);
    }
}
