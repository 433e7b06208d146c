/*
 * Sends HTTP requests to a game server through Unity's WWW class and returns typed results through
 * a callback. RPCBase supplies the endpoint url, which subclasses override, and the current user's
 * session token. RPC<DataType> builds the URL with the token, then either posts a JSON body (Post)
 * or sends arguments as a query string or form fields (Call). A coroutine then waits for the
 * response, parses the body into a Result and invokes the callback. Coroutines need the component
 * to sit on an active GameObject.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Text;

namespace Cymetec.GDK
{
public class RPCBase : MonoBehaviour
{
	public virtual string url { get {return string.Empty;} }
	/// <summary>
	/// Read from User.ThisUser on every access, so each request uses the token current when it is
	/// built.
	/// </summary>
	public static string SessionToken { get { return User.ThisUser.SessionToken; } }
}

public class RPC<DataType> : RPCBase
{
	private class CallbackWWWPair
	{
		public Callback callback;
		public WWW request;
	}
	
	
	public void Awake()
	{
	}
	
	// An RPC could be expecting either one object ({}) or one array ([]) back from the server
	public class Result {
		/// <summary>
		/// Filled by deserializing the whole response body, so the server's JSON must use these
		/// field names for IsSuccess, Error, Data and RequestTrace to be set.
		/// </summary>
		public bool IsSuccess;
		public object Error;
		public DataType Data;
		public object RequestTrace;
		
		public Result() {
			Data = default(DataType);
			Error = null;
			RequestTrace = null;
		}
	}
	
	public delegate void Callback(Result result);
	
	/// <summary>
	/// The request object is serialized to JSON and sent as the raw body, which makes WWW issue a
	/// POST. The headers come from an empty WWWForm.
	/// </summary>
	public void Post (Callback onComplete, Request data)
	{
		// The URL always gets a "?", so with no session token it ends in a bare "?".
		StringBuilder urlBuilder = new StringBuilder(url + "?");
		if(!string.IsNullOrEmpty(SessionToken))
		{
			urlBuilder.Append("SessionToken=");
			urlBuilder.Append(SessionToken);
		}
		
		WWWForm form = new WWWForm();
		
		string myURL = urlBuilder.ToString();
		CallbackWWWPair pair = new CallbackWWWPair();
		pair.callback = onComplete;
		pair.request = new WWW(myURL, Encoding.UTF8.GetBytes(JsonFx.Json.JsonWriter.Serialize(data)), form.headers);
		StartCoroutine(ProcessRequest(pair));
	}
	
	public void Call (Callback onComplete, bool jsonSerialize, bool usePost, Dictionary<string, System.Object> arguments)
	{
		StringBuilder urlBuilder = new StringBuilder(url + "?");
		if(!string.IsNullOrEmpty(SessionToken))
		{
			urlBuilder.Append("SessionToken=");
			urlBuilder.Append(SessionToken);
		}
		
		WWWForm form = new WWWForm();
		
		Debug.Log(string.Format("RPC.Call: url {0}\narguments: {1}",url, JsonFx.Json.JsonWriter.Serialize(arguments)));
		
		// POST path: int values go in as int fields, and other values are JSON-serialized when
		// jsonSerialize is set or sent via ToString otherwise. Without jsonSerialize, null values
		// are dropped.
		if(arguments != null && arguments.Count > 0) {
			if(usePost)
			{
				foreach(KeyValuePair<string, object> pair in arguments)
				{
					if(pair.Value is int)
					{
						form.AddField(pair.Key, (int)pair.Value);
					}
					else if(jsonSerialize)
					{
						form.AddField(pair.Key, JsonFx.Json.JsonWriter.Serialize(pair.Value));
					}
					else if(pair.Value != null)
					{
						form.AddField(pair.Key, pair.Value.ToString());
					}
				}
			}
			else
			{
				// GET path: an "&" follows the token, then escaped key=value pairs joined by "&".
				// For example, token "abc" with {a:1, b:"x"} and jsonSerialize off gives
				// url?SessionToken=abc&a=1&b=x. With no token, it gives url?&a=1&b=x.
				urlBuilder.Append("&");
				var itr = 0;
				
				foreach(KeyValuePair<string, object> pair in arguments)
				{
					urlBuilder.Append(WWW.EscapeURL(pair.Key));
					urlBuilder.Append("=");
					urlBuilder.Append(WWW.EscapeURL(jsonSerialize ? JsonFx.Json.JsonWriter.Serialize(pair.Value) : pair.Value.ToString()));
					if(itr != arguments.Count-1) {
						urlBuilder.Append("&");
					}
					itr++;
				}
				
			}
		}
		
		string myURL = urlBuilder.ToString();
		CallbackWWWPair pair2 = new CallbackWWWPair();
		pair2.callback = onComplete;
		// With usePost set but no arguments, an empty form is still posted.
		pair2.request = usePost ? new WWW(myURL,form) : new WWW(myURL);
		StartCoroutine(ProcessRequest(pair2));
	}
	
	private System.Collections.IEnumerator ProcessRequest(CallbackWWWPair pair)
	{
		// Suspends until the WWW finishes; the callback then runs from the coroutine in a later
		// frame.
		yield return pair.request;
		Result result = new Result();
		
		// A transport error keeps the default Result, so IsSuccess is false and Data is default.
		// Otherwise the whole response body is read as a Result; a body that is not one keeps the
		// default Result with the reader's error.
		if(pair.request.error != null)
		{
			result.Error = pair.request.error;
		}
		else
		{
			try
			{
				result = JsonFx.Json.JsonReader.Deserialize<Result>(pair.request.text);
			}
			catch(Exception e)
			{
				result.Error = e.Message;
			}
		}

		// A null callback is allowed; the result is then discarded.
		if(pair.callback != null)
			pair.callback(result);			
	}

}
}
