/*
 * Manifest record for one asset bundle, filled from JSON as plain strings. Each getter turns one
 * of those strings into an enum with Enum.Parse, matching the member name with case sensitivity.
 */
using System;
using System.Collections.Generic;

namespace Cymetec.GDK{
	
	public class AssetManifest_Bundle {
		#region public
		public string name;
		public string distribution;
		public string type;
		public string platform;
		public int version;
		public string info;
		public string md5;
		public string bundleName;
		
		public string resolution;
		public string device;
		
		public string contentUrl;
		
		public List<AssetManifest_Asset> assets;
		#endregion
		
		#region public methods	
		
		/// <summary>
		/// Enum.Parse throws ArgumentException when the string matches no member and
		/// ArgumentNullException when it is null, and the other getters behave the same way.
		/// </summary>
		public AssetBundleDistribution GetAssetBundleDistribution(){
			return (AssetBundleDistribution) Enum.Parse( typeof( AssetBundleDistribution), this.distribution);
		}
		
		public AssetBundleTypes GetAssetBundleType(){
			return (AssetBundleTypes) Enum.Parse( typeof( AssetBundleTypes), this.type);
		}
		
		public BundlePlatform GetMobilePlatform(){
			return (BundlePlatform) Enum.Parse( typeof( BundlePlatform), this.platform);
		}
		
		public DeviceResolution GetDeviceResolution(){
			return (DeviceResolution) Enum.Parse( typeof( DeviceResolution), this.resolution);
		}
		
		public MobileDeviceType GetMobileDeviceType(){
			return (MobileDeviceType) Enum.Parse( typeof( MobileDeviceType), this.device);
		}
		#endregion
	}
}
