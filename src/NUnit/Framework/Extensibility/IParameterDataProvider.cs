using System.Collections;
using System.Reflection;

namespace NUnit.Framework.Extensibility
{
    /// <summary>
    /// IParameterDataProvider is an interface used by parameterized tests.
    /// </summary>
    public interface IParameterDataProvider
    {
        /// <summary>
        /// Determine whether any data is available for a parameter
        /// </summary>
        /// <param name="parameter">A ParameterInfo structure</param>
        /// <returns>True, if data is available, otherwise false.</returns>
        bool HasDataFor(ParameterInfo parameter);

        /// <summary>
        /// Return an IEnumerable providing data for a parameter
        /// </summary>
        /// <param name="parameter">A ParameterInfo structure</param>
        /// <returns>An IEnumerable providing the required data</returns>
        IEnumerable GetDataFor(ParameterInfo parameter);
    }
}
