namespace NUnit.Framework.Constraints
{
    /// <summary>
    /// Enumeration indicating how the expected value and actual value are 
    /// compared when a Tolerance is used.
    /// </summary>
    public enum ToleranceMode
    {
        /// <summary>
        /// The tolerance is used as given and all comparisons assume the values
        /// given are Within this positive tolerance of each other.
        /// </summary>
        None,

        /// <summary>
        /// The upper bound is the expected value.  The lower bound is the expected
        /// value minus the tolerance.
        /// </summary>
        Linear,

        /// <summary>
        /// The upper bound is the expected value plus the actual value multiplied by the tolerance percentage.
        /// The lower bound is the expected value minus the actual value multiplied by the tolerance percentage.
        /// </summary>
        Percent,

        /// <summary>
        /// The upper bound is the expected value plus the tolerance multiplied by the
        /// larger ULP of the two values.  The lower bound is the expected value minus
        /// the tolerance multiplied by the larger ULP of the two values.
        /// </summary>
        Ulps
    }
}
