namespace NUnit.Framework.Constraints
{
    /// <summary>
    /// The IResolveConstraint interface is implemented by any
    /// object that can resolve itself to a constraint.
    /// </summary>
    public interface IResolveConstraint
    {
        /// <summary>
        /// Resolves any pending operators building up
        /// operations on its argument stack and returns
        /// a constraint. This is used by operators and
        /// by user-defined extensions.
        /// </summary>
        /// <returns>A composite constraint</returns>
        Constraint Resolve();
    }
}
