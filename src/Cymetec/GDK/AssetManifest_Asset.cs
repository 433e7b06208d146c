/*
 * Manifest entry that names one asset inside a bundle; it is filled from JSON and can print its
 * name to the console.
 */
namespace Cymetec.GDK{
	public class AssetManifest_Asset {
		
		#region public
		public string name;
		#endregion
		
		#region public methods	
		public void DescribeAsset(){
			AssetBundleHelper.Log("     * Describing Asset: AssetLoader_Asset *");
			AssetBundleHelper.Log("     name: " + name);
		}
		#endregion	
	}
}
