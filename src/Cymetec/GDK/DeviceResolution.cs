namespace Cymetec.GDK
{
    /// <summary>
    /// The target platform's resolution category.
    /// </summary>
    public enum DeviceResolution
    {
        All	= 0,     
        Low = 1,
        /// <summary>
        /// No member uses 2, and High is 3, so the values are not contiguous.
        /// </summary>
        High = 3,
        Ldpi = 4,
        Mdpi = 5,
        Hdpi = 6,
        Xhdpi = 7
    }
}
