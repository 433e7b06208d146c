using System.Collections;
using System.Reflection;

namespace NUnit.Framework.Api
{
    /// <summary>
    /// ITestCaseSource is implemented by attributes
    /// that serve as a source of TestCases
    /// </summary>
    public interface ITestCaseSource
    {
        /// <summary>
        /// Gets an enumeration of TestCaseData for building one test
        /// </summary>
        /// <returns>An enumeration of TestCases</returns>
        System.Collections.Generic.IEnumerable<ITestCaseData> GetTestCasesFor(MethodInfo method);
    }
}
