/*
 * Represents one content location given as a path or URL prefix. It reads and deserializes a JSON
 * manifest stored there, and passes texture and asset bundle requests to a LoaderManager built for
 * the same prefix. The raw manifest text is read once and kept, so later manifest calls parse the
 * cached text. Unload releases every loader that manager made for this prefix.
 */
using System;
using System.IO;
using UnityEngine;

using Cymetec.GDK;

public class ContentBucket {
	#region public
	public ContentBucket(string contentPath){
		_contentPath = contentPath;
		// This guarantees the slash UrlForFilename relies on: "assets/ui" plus "a.png" becomes
		// "assets/ui/a.png".
		if (!_contentPath.EndsWith( "/")) _contentPath += "/";
		_manager = new LoaderManager( _contentPath);
	}
	
	public float DownloadDuration {
		get {
			return _downloadDuration;
		}
	}
	#endregion
	
	#region data
	private string _manifestJson;	
	private string _contentPath;
	private LoaderManager _manager;
	/// <summary>
	/// The value stays NaN until SetDownloadDuration runs, so callers can tell that no measurement
	/// exists.
	/// </summary>
	private float _downloadDuration = float.NaN; 
	#endregion
	
	#region public	
	/// <summary>
	/// startTime must come from Time.time, and the result is in game-time seconds.
	/// </summary>
	public void SetDownloadDuration(float startTime) {
		_downloadDuration = Time.time - startTime;
	}
	
	public void Unload(bool removeSceneReferences = false){
		_manager.Unload( _contentPath, removeSceneReferences);
	}	
	
	public T GetBucketManifest<T>(string manifestPath) {

		if (String.IsNullOrEmpty(manifestPath)) {
			Logger.LogError("ContentBucket: GetBucketManifest: bad manifest filename: " + manifestPath, Logger.Channel.ASSET_LOADING);		
			return default(T);
		}

		// Once the text is cached, the path is only checked for emptiness and is then ignored.
		if (String.IsNullOrEmpty(_manifestJson)) {
			if (manifestPath.StartsWith("http")) {
				Logger.LogError("http manifest loading not supported", Logger.Channel.ASSET_LOADING);
			}
			else {
				if (manifestPath.StartsWith("streamingassets://")) {
					manifestPath = manifestPath.Remove(manifestPath.IndexOf("streamingassets://"), 18);
					manifestPath = Path.Combine(Application.streamingAssetsPath, manifestPath);
				}
				else if (manifestPath.StartsWith("file://")) {
					manifestPath = manifestPath.Remove(manifestPath.IndexOf("file://"), 7);
					manifestPath = WWW.UnEscapeURL(manifestPath);
				}	
				
				// The path names a folder, and the file read inside it is always
				// bucket_manifest.json.
				manifestPath = Path.Combine(manifestPath, "bucket_manifest.json");
				
				try {
					StreamReader sr = new StreamReader(manifestPath);
					_manifestJson = sr.ReadToEnd();
					sr.Close();
				}
				catch (Exception e) {
					Logger.LogException(e);
					Logger.LogError(string.Format("couldn't find manifest for bucket with path {0}", _contentPath), Logger.Channel.ASSET_LOADING);
				}
			}
		}
			
		// This is also reached when an http path or a failed read left no JSON text; parse errors
		// are logged with the raw text, and the method returns default(T).
		try {
			return JsonFx.Json.JsonReader.Deserialize<T>(_manifestJson);
		}
		catch(Exception e) {
			Logger.LogException(e);
			Logger.LogError("ContentBucket: GetManifest: failed to deserialize manifest", Logger.Channel.ASSET_LOADING);
			Logger.LogError ("Manifest JSON = " + _manifestJson, Logger.Channel.ASSET_LOADING);
		}

		return default(T);
	}
	
	
	public void GetTextureWithFilename(Action<Texture2D> success, Action failure, string filename) {
		_manager.LoadTextureWithUrl(UrlForFilename(filename), success, failure);
	}
	
	public void GetAssetBundleWithFileName(Action<AssetBundle> success, Action failure, string filename) {
		_manager.LoadAssetBundleWithUrl(UrlForFilename(filename), success, failure);
	}
	#endregion
	
	#region private methods
	private string UrlForFilename(string filename) {
		return _contentPath + filename;
	}
	#endregion
	
}
