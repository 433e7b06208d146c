/*
 * Holds one loader failure: a category, plus an optional manifest bundle entry and message. Each
 * value is set only through a constructor.
 */
namespace Cymetec.GDK
{
	public class AssetLoaderError
	{

		public enum BundleError
		{
			MODEL_NOT_INITIALIZED,
			NOT_FOUND,
			ASSET_NOT_FOUND,
			WWW_LOAD_ERROR
		}

		private BundleError _errorType; 

		public BundleError ErrorType
		{
			get 
			{
				return _errorType;
			}
		}

		private AssetManifest_Bundle _bundleModel;

		public AssetManifest_Bundle BundleModel
		{
			get 
			{
				return _bundleModel;
			}
		}

		private string _info;
		public string Info
		{
			get 
			{
				return _info;
			}
		}

		/// <summary>
		/// A field that a constructor does not take stays null; this form, for example, leaves
		/// BundleModel null.
		/// </summary>
		public AssetLoaderError (BundleError error, string errorInfo)
		{
			_errorType = error;
			_info = errorInfo;
		}

		public AssetLoaderError (BundleError error, AssetManifest_Bundle bundleModel)
		{
			_errorType = error;
			_bundleModel = bundleModel;
		}
		public AssetLoaderError (BundleError error, AssetManifest_Bundle bundleModel, string errorInfo)
		{
			_errorType = error;
			_bundleModel = bundleModel;
			_info = errorInfo;
		}
	}
}
