namespace Cymetec.GDK
{
    /// <summary>
    /// The target platform's type (ie. iPad, iPhone iPhoneTall){
    /// </summary>
    public enum MobileDeviceType
    {
        /// <summary>
        /// All is 0, the default for an unset field.
        /// </summary>
        All = 0,
        Ipad = 1,
        Iphone = 2,
        IphoneTall = 3,
        Tablet = 4,
        Phone = 5
    }
}
