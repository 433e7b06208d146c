namespace NUnit.Framework.Api
{
    /// <summary>
    /// The ITestListener interface is used internally to receive
    /// notifications of significant events while a test is being
    /// run.
    /// </summary>
    public interface ITestListener
    {
        /// <summary>
        /// Called when a test has just started
        /// </summary>
        /// <param name="test">The test that is starting</param>
        void TestStarted(ITest test);

        /// <summary>
        /// Called when a test case has finished
        /// </summary>
        /// <param name="result">Result of the test</param>
        void TestFinished(ITestResult result);

        /// <summary>
        /// Called when a test produces output for immediate display
        /// </summary>
        /// <param name="testOutput">A TestOutput object containing the text to display</param>
        void TestOutput(TestOutput testOutput);
    }
}
