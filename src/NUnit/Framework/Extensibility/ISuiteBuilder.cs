using System;

namespace NUnit.Framework.Extensibility
{
    /// <summary>
    /// ISuiteBuilder is implemented by a class that creates test suites
    /// from a type.
    /// </summary>
    public interface ISuiteBuilder
    {
        /// <summary>
        /// Determines if the builder can create a suite from the type.
        /// </summary>
        /// <param name="type">The type of the fixture</param>
        /// <returns>True if the builder can create a suite from this type</returns>
        bool CanBuildFrom(Type type);

        /// <summary>
        /// Build a suite from the provided type.
        /// </summary>
        /// <param name="type">The type of the fixture</param>
        /// <returns>The test suite built from the type</returns>
        Framework.Internal.Test BuildFrom(Type type);
    }
}
