/*
 * Top-level game manifest that holds the bundle array and supports two lookups, one by the runtime
 * platform and one by bundle name and platform string.
 */
using System.Collections.Generic;

namespace Cymetec.GDK {
	public class AssetManifest_Game {
		#region public
		public string manifestVersion;
		public string gameVersion;
		public string id;
		public string title;
		
		public string contentBaseUrl;
		
		// array of bundles
		public AssetManifest_Bundle[] bundles;
		#endregion

		#region public
		public List<AssetManifest_Bundle> GetAllPlatformBundles(){
			List<AssetManifest_Bundle> list = new List<AssetManifest_Bundle>();
			BundlePlatform platform = AssetBundleHelper.GetRuntimeMobilePlatform();
			// Each bundle's platform is parsed here, so a single unparsable value throws and
			// aborts the whole list.
			foreach (AssetManifest_Bundle bundleData in bundles) {
				if (bundleData.GetMobilePlatform() == platform) {
					list.Add(bundleData);
				}
			}
			return list;
		}
		
		/// <summary>
		/// The method returns the first bundle matching both strings exactly, or null; the platform
		/// is compared as raw text and not parsed.
		/// </summary>
		public AssetManifest_Bundle GetBundle (string bundleName, string bundlePlatform){
			foreach (AssetManifest_Bundle bundleData in bundles) {
				if (bundleData.name == bundleName && bundleData.platform == bundlePlatform) {
					return bundleData;
				}
			}
			return null;
		}
		#endregion
		
	}
}
