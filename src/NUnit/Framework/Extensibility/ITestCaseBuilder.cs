using System.Reflection;

namespace NUnit.Framework.Extensibility
{
    /// <summary>
    /// ITestCaseBuilder is implemented by a class that creates TestCaseMethods
    /// (including individual test cases and theories) for usee by the framework.
    /// </summary>
	public interface ITestCaseBuilder
	{
        /// <summary>
        /// Determines if a type of build pattern is recognized 
        /// by this TestCaseBuilder.
        /// </summary>
        /// <param name="method">An IMethodInfo for the method being used as a test case</param>
        /// <returns>True if the builder can create a test case from this method</returns>
		bool CanBuildFrom(MethodInfo method);

        /// <summary>
        /// Build a TestCaseMethod from the provided MethodInfo.
        /// </summary>
        /// <param name="method">An IMethodInfo for the method being used as a test case</param>
        /// <returns>A TestCaseMethod, which will be marked as invalid if the data
        /// provided by the method's attributes is not adequate to build a test case.</returns>
        Framework.Internal.Test BuildFrom(MethodInfo method);
	}
}
