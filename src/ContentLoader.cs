/*
 * Base MonoBehaviour that downloads one URL through Unity's WWW and shares the result among every
 * requester. LoadWithURL queues success and failure callbacks and starts the request. Update polls
 * the request each frame; when it is done, Update has the subclass extract content through
 * GetContentFromWWW and then calls the success callbacks, or the failure callbacks on error. Both
 * failure and destruction go through UnloadContentAndRequest, which calls the subclass's
 * DisposeOfContent and disposes the request.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

using Cymetec.GDK;

public class ContentLoader : MonoBehaviour {
	
   #region protected

   protected WWW _www;
   protected string _url;
   protected bool _isLoading;
   protected object _content;
   protected LoaderManager _manager; 
   
   // callbacks
   protected List<Action> _failure = new List<Action>();
   protected List<Action<object>> _success = new List<Action<object>>();
   
   #endregion  

   #region virtual public
	
   /// <summary>
   /// Subclasses must override this method and DisposeOfContent, because the base versions throw
   /// and OnDestroy always reaches DisposeOfContent.
   /// </summary>
   public virtual void GetContentFromWWW(){
	   throw new NotImplementedException();
   }
   
   public virtual void DisposeOfContent(bool removeSceneReferences = false){
	   throw new NotImplementedException();
   }
   
   #endregion
   
  
   #region private/protected methods
   public void Update()
   {
		// Non-null content means this download was already handled, so success is reported only
		// once.
		if (!_isLoading || _www == null || !_www.isDone || _content != null) {
			return;
		}	   
      
   	   try {
   			if (_www.error == null) {
				GetContentFromWWW();
				HandleSuccess();
   			}
   			else {
				HandleFailureAndDestroy(_www.error);
   			}
 		}
		catch {
			HandleFailureAndDestroy("exception obtaining content from WWW");
		}
   }

   public void OnDestroy(){
		// nuke content when the obj is destroyed
		UnloadContentAndRequest(false);
   }

	protected void HandleFailureAndDestroy (string error)
	{
		Logger.LogError (string.Format ("ContentLoader: error: {0} URL: {1}", error, _url), Logger.Channel.ASSET_LOADING);
		foreach (Action action in _failure)
		{
			action.Invoke ();
		}		
		// The list is cleared so each failure callback runs at most once.
		_failure.Clear ();
		
		UnloadContentAndRequest(false);
	}

	private void HandleSuccess ()
	{
		if (_content == null) {
			HandleFailureAndDestroy("HandleSuccess: null content");
			return;
		}
		
		foreach (Action<object> action in _success) {
			action.Invoke(_content);
		}
		_success.Clear ();
	} 
	
	public bool IsDownloading() {
		return _www != null && !_www.isDone;
	}

	public string GetUrl() {
		return _url;
	}
	
	public void LoadWithURL (string url, Action<object> successCallback, Action failureCallback, LoaderManager manager)
	{
		// When content is already present, the callback is answered at once without being queued.
		if (_content != null) {
			Logger.LogError("ContentLoader: LoadWithURL: content is already available. This is weird.", Logger.Channel.ASSET_LOADING);
			successCallback(_content);
			return;
		}
	
		_success.Add (successCallback);
		_failure.Add (failureCallback);
		
		// While a request is in flight, new callbacks just wait on it, and the first request's url
		// and manager are kept.
		if (IsDownloading()) {
			if (url != _url || manager != _manager) {
				Logger.LogError("ContentLoader: LoadWithURL: trying to download unlike things", Logger.Channel.ASSET_LOADING);
			}
			return;
		}

		_url = url;
		_manager = manager;
		// http and https URLs go to WWW unchanged.
		if (_url.StartsWith("http")) {
			_www = new WWW(url);
		}
		else {
			if (_url.StartsWith("streamingassets://")) {
				_url = _url.Remove(_url.IndexOf("streamingassets://"), 18);
				_url = Path.Combine(Application.streamingAssetsPath, _url);
			}
			
			if (!_url.StartsWith("file://") && !_url.StartsWith("jar:")) {
				_url = "file://" + _url;
			}
			
			_www = new WWW(_url);
		}		
		_isLoading = true;
	}
	
	public void UnloadContentAndRequest(bool removeSceneReferences = false) {
		DisposeOfContent(removeSceneReferences);
		
		if (_www != null) {
			_www.Dispose();
			_www = null;
		}				
	}	
	#endregion
}
