/*
 * Holds one ContentLoader component per URL, all attached to a single holder GameObject named
 * after the content path. The load methods create or reuse the loader for a URL: they answer at
 * once when its content is ready, and otherwise start or join its download. Convert wraps typed
 * callbacks to fit the loaders' object callbacks. Unload and DestoryLoaderForUrl remove loaders
 * from the dictionary and destroy their components.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Cymetec.GDK;

public class LoaderManager {

  private Dictionary<string, ContentLoader> _loaderDict = new Dictionary<string, ContentLoader>();
  /// <summary>
  /// This manager's own holder, so Unload finds its loaders by the holder's name.
  /// </summary>
  private GameObject HolderObject;
  
  public LoaderManager(string contentPath){
       // Finding the holder by name lets several managers for the same path share one GameObject.
       GameObject o = GameObject.Find(contentPath + "-HolderObject");
       if (o != null) {
           HolderObject = o;
      } else {
            HolderObject = new GameObject(contentPath + "-HolderObject");
        }       
  }
  

  /// <summary>
  /// Matches loaders by their GameObject's name, which is "&lt;contentPath&gt;-HolderObject", so
  /// every loader under that content path is unloaded and its key removed from the dictionary.
  /// </summary>
  public void Unload(string contentPath, bool removeSceneReferences = false){
		
	    // The keys are copied so that entries can be removed inside the loop.
	    foreach( string key in new List<string>( _loaderDict.Keys))
	    {
	      if( _loaderDict[ key].name.Equals(contentPath + "-HolderObject")){
	         _loaderDict[ key].UnloadContentAndRequest( removeSceneReferences);
			 // DestroyImmediate removes the component at once, with asset destruction allowed.
			 UnityEngine.Object.DestroyImmediate( _loaderDict[ key], true);
			 _loaderDict.Remove( key);
	      }
	    }
	  
  }
  

  public void LoadTextureWithUrl(string url, Action<Texture2D> success, Action failure) {
    
    // Each URL must serve only one kind of content, because a URL first loaded as an asset bundle
    // makes the cast below yield null.
    if (!_loaderDict.ContainsKey(url)) {
      _loaderDict[url] = HolderObject.AddComponent<TextureContentLoader>();
    }
    
    TextureContentLoader loader = _loaderDict[url] as TextureContentLoader;  
    Texture2D texture = loader.GetTexture();
    // A texture that is already loaded answers the caller immediately and starts no download.
    if(texture != null) {
      success(texture);      
      return;
    }
    
    loader.LoadWithURL(url, this.Convert(success), failure, this);
  }

  public void LoadAssetBundleWithUrl(string url, Action<AssetBundle> success, Action failure) {
    
    if (!_loaderDict.ContainsKey(url)) {
      _loaderDict[url] = HolderObject.AddComponent<AssetBundleContentLoader>();
    }
    
    AssetBundleContentLoader loader = _loaderDict[url] as AssetBundleContentLoader;  
    AssetBundle assetBundle = loader.GetAssetBundle();
    if(assetBundle != null) {
      success(assetBundle);      
      return;
    }
  
    loader.LoadWithURL(url, this.Convert(success), failure, this);
  }

	public void DestoryLoaderForUrl(string url) {

		Logger.LogWarning("DestoryLoaderForUrl " + url, Logger.Channel.ASSET_LOADING);
		
    	if (!_loaderDict.ContainsKey(url)) {
      		Logger.LogError("DestoryLoaderForUrl: no record of loader for this url", Logger.Channel.ASSET_LOADING);
      		return;
    	}	
	
		ContentLoader loader = _loaderDict[url];
		_loaderDict.Remove(url);
		
		// Destroy takes effect at the end of the frame, and the loader's OnDestroy then releases
		// its content and request.
		UnityEngine.Object.Destroy(loader);	
	}
    
  /// <summary>
  /// The wrapper casts the object back to T when called, and a null action stays null.
  /// </summary>
  private Action<object> Convert<T>(Action<T> typedAction) {
    if (typedAction != null) {
      return delegate(object o)
      {
        typedAction((T)o);
        return;
      };
    }
    return null;
  }
  
}
