/*
 * Kinds of asset bundle: generic (0) or scenes (1).
 */
namespace Cymetec.GDK
{
	
    public enum AssetBundleTypes
    {
        GenericBundle,
        ScenesBundle
    }

}
