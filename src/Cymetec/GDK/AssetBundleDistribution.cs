namespace Cymetec.GDK
{
    /// <summary>
    /// CDN is 0, the default for an unset field.
    /// </summary>
    public enum AssetBundleDistribution
    {
        // bundles should be downloaded from CDN
        CDN = 0,
        // bundles are to be packaged with the build itself
        StreamingAssets = 1
    }
}
