using System.Collections;
using System.Reflection;

namespace NUnit.Framework.Api
{
    /// <summary>
    /// IParameterDataSource is an interface implemented by
    /// objects that provide data for parameterized tests.
    /// </summary>
    public interface IParameterDataSource
    {
        /// <summary>
        /// Gets an enumerator that returns the arguments to be used
        /// in invoking parameterized tests.
        /// </summary>
        /// <param name="parameter">The parameter for which the data is needed</param>
        /// <returns>An enumeration containing the individual arguments</returns>
        IEnumerable GetData(ParameterInfo parameter);
    }
}
