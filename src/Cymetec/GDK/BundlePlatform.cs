namespace Cymetec.GDK
{
	/// <summary>
	/// The target platform on which that data bundle will be served.
	/// </summary>
	public enum BundlePlatform
	{
		/// <summary>
		/// None is -1 and no member uses 0, so default(BundlePlatform) is not a named value.
		/// </summary>
		None = -1,
		Mac = 1,
		Ios = 2,
		Android = 3
    }
}
