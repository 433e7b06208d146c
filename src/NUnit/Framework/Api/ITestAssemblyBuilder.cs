using System.Collections;
using System.Reflection;
using NUnit.Framework.Internal;

namespace NUnit.Framework.Api
{
    /// <summary>
    /// An ITestAssemblyBuilder loads test assemblies and builds
    /// a suite containing all the tests.
    /// </summary>
    public interface ITestAssemblyBuilder
    {
        /// <summary>
        /// Builds a ITest from the name of the assembly. The
        /// path to the assembly is provided as a convenience for
        /// use in loading satellite resources, if needed.
        /// </summary>
        /// <param name="assemblyName">The assembly containing the tests</param>
        /// <param name="options">A dictionary of options to use in building the suite</param>
        /// <returns>A TestSuite containing the tests</returns>
        TestSuite Build(string assemblyName, IDictionary options);

        /// <summary>
        /// Builds a ITest from an already loaded assembly.
        /// </summary>
        /// <param name="assembly">The assembly containing the tests</param>
        /// <param name="options">A dictionary of options to use in building the suite</param>
        /// <returns>A TestSuite containing the tests</returns>
        TestSuite Build(Assembly assembly, IDictionary options);
    }
}
