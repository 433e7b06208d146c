namespace NUnit.Framework.Api
{
    /// <summary>
    /// IApplyToTest is implemented by Attributes and other
    /// objects that can modify a specific test.
    /// </summary>
    public interface IApplyToTest
    {
        /// <summary>
        /// Modifies a test as defined for the specific attribute.
        /// </summary>
        /// <param name="test">The test to modify</param>
        void ApplyToTest(ITest test);
    }
}
