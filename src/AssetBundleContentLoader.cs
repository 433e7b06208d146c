/*
 * Specializes the shared content loader for asset bundles: when the download finishes, it takes
 * the bundle from the request as its content. When the loader disposes of its content, it releases
 * that bundle through AssetBundle.Unload.
 */
using  Cymetec.GDK;
using UnityEngine;


public class AssetBundleContentLoader: ContentLoader{
	
   #region public
	public AssetBundleContentLoader(){
	}
	
	public override void DisposeOfContent(bool removeSceneReferences = false){
        if (_content != null) {
            AssetBundle bundle = (_content) as AssetBundle;
            if (bundle != null) {
                // When the flag is true, Unity also destroys objects already loaded from this
                // bundle.
                bundle.Unload(removeSceneReferences);
            }
            else {
                Logger.LogError( "AssetBundleContentLoader: DisposeOfContent: failed to cast content to AssetBundle", Logger.Channel.ASSET_LOADING );
            }
              // This is cleared even when the cast fails, so a later LoadWithURL starts a fresh
              // download.
              _content = null;
        }
	}
	
	public override void GetContentFromWWW(){
		if (_www != null) {
			// A missing bundle is reported as a failure, and _content stays null.
			if (_www.assetBundle == null) {
				HandleFailureAndDestroy("WWW.assetbundle invalid");
				return;
			}
			_content = _www.assetBundle;		
		}
	}
	
	public AssetBundle GetAssetBundle(){
	 	return _content as AssetBundle;
	}
	
	#endregion 

}
