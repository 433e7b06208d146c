namespace NUnit.Framework.Internal
{
    /// <summary>
    /// Enumeration identifying a common language
    /// runtime implementation.
    /// </summary>
	public enum RuntimeType
	{
        /// <summary>
        /// Any supported runtime framework
        /// </summary>
        Any = 0,

        /// <summary>
        /// Microsoft .NET Framework
        /// </summary>
		Net = 1,

        /// <summary>
        /// Microsoft .NET Compact Framework
        /// </summary>
        NetCF = 2,
		
        /// <summary>
        /// Microsoft Shared Source CLI
        /// </summary>
        SSCLI = 3,

        /// <summary>
        /// Mono
        /// </summary>
        Mono = 4
	}
}
