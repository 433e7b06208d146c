/*
 * Asset kinds a bundle can hold: prefab, audio clip or texture.
 */
namespace Cymetec.GDK
{
	public enum BundleAssetTypes
	{
		Prefab,	
		AudioClip,
		Texture
	}
}
