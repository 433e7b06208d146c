using System.Reflection;

namespace NUnit.Framework.Extensibility
{
    /// <summary>
    /// ITestCaseBuilder2 is an extension of ITestCaseBuilder meant to support
    /// inheritance of certain attributes built using a two-step attribute that
    /// performs initial setup and complex, possibly inherited data setup.
    /// </summary>
	public interface ITestCaseBuilder2 : ITestCaseBuilder
	{
        /// <summary>
        /// Determines if a type of build pattern is recognized 
        /// by this TestCaseBuilder.
        /// </summary>
        /// <param name="method">An IMethodInfo for the method being used as a test case</param>
        /// <param name="suite">A test suite in which the tests will be aggregated</param>
        /// <returns>True if the builder can create a test case from this method</returns>
		bool CanBuildFrom(MethodInfo method, Framework.Internal.Test suite);

        /// <summary>
        /// Build a TestCaseMethod from the provided MethodInfo using
        /// a specified parent element to supplement information from
        /// the test method and include it into a suite.
        /// </summary>
        /// <param name="method">An IMethodInfo for the method being used as a test case</param>
        /// <param name="suite">A test suite in which the tests will be aggregated</param>
        /// <returns>A TestCaseMethod, which will be marked as invalid if the data
        /// provided by the method's attributes is not adequate to build a test case.</returns>
        Framework.Internal.Test BuildFrom(MethodInfo method, Framework.Internal.Test suite);
    }
}
