using System.Collections;
using System.Reflection;

namespace NUnit.Framework.Api
{
    /// <summary>
    /// The ITestAssemblyRunner interface supports loading, exploring and running
    /// a test assembly.
    /// </summary>
    public interface ITestAssemblyRunner
    {
        /// <summary>
        /// Gets a ITest representing all loaded tests.
        /// </summary>
        ITest LoadedTest { get; }

        /// <summary>
        /// Loads tests from the specified assembly name.
        /// </summary>
        /// <param name="assemblyName">Filename from which tests are to be loaded</param>
        /// <param name="settings">A dictionary of settings to use in loading the tests</param>
        /// <returns>True if the load was successful</returns>
        bool Load(string assemblyName, IDictionary settings);

        /// <summary>
        /// Loads tests from a provided assembly.
        /// </summary>
        /// <param name="assembly">The assembly from which tests are to be loaded</param>
        /// <param name="settings">A dictionary of settings to use in loading the tests</param>
        /// <returns>True if the load was successful</returns>
        bool Load(Assembly assembly, IDictionary settings);
        
        /// <summary>
        /// Runs the tests and collects the result
        /// </summary>
        /// <param name="listener">A TestListener that will receive test events</param>
        /// <param name="filter">A TestFilter used to select tests to be run</param>
        /// <returns>An ITestResult</returns>
        ITestResult Run(ITestListener listener, ITestFilter filter);
    }
}
