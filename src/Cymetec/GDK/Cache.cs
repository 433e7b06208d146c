/*
 * Persists JSON-serialized objects as .txt files under Application.persistentDataPath. When the
 * file is missing, Load seeds it from a Resources TextAsset with the same base name, or from a
 * default object, and writes that seed so later loads find the file. Save serializes with JsonFx
 * and overwrites the file. The component keeps a string dictionary stored in "cache.txt" and
 * publishes itself as Instance on Awake.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using JsonFx.Json;
using UnityEngine;


namespace Cymetec.GDK
{
	/*
	 * Cache serializes a in memory dictionary from a file. It stores values using strings
	 */
	public class Cache : MonoBehaviour
	{
		public const string extension = "txt";
		public const string cacheFile = "cache";
		
		protected StringDictionary _store;
		/// <summary>
		/// The store loads on first read if Awake has not filled it, and assigning it saves to disk
		/// at once.
		/// </summary>
		protected StringDictionary Store
		{
			get
			{
				if (_store == null)
				{
					Cache.Load<StringDictionary>(Cache.cacheFile, out _store);
				}
				return _store;
			}
			private set
			{
				_store = value;
				Save(Cache.cacheFile, _store);
			}
		}
		
        public static Cache Instance { get; private set; }
		
		public class StringDictionary : Dictionary<string, string>
		{
		}
		
		public void Awake()
		{
			// Each Awake replaces Instance, so the component that awakened last is the one
			// published.
			Cache.Instance = this;
			
			_store = Load<StringDictionary>(Cache.cacheFile);
		}
		
		/// <summary>
		/// "scores.json" becomes "scores.txt" and "cache" becomes "cache.txt"; a name without an
		/// extension also loses any folder part.
		/// </summary>
		private static string GetFileNameWithExtension(string name)
		{
		    if (System.IO.Path.HasExtension(name)) 
		        name = System.IO.Path.ChangeExtension(name, Cache.extension);
		    else
		        name = System.IO.Path.GetFileNameWithoutExtension(name) + '.' + Cache.extension;
				
			return name;
		}
		
		private static string ToFullPath(string fileName)
		{
			// Already resolved paths pass through unchanged, so Load can hand its full path to
			// Save and reach the same file.
			if (!fileName.StartsWith(Application.persistentDataPath))
				fileName = System.IO.Path.Combine(Application.persistentDataPath, fileName);
			return fileName;
		}
		
		public static void Load<T>(string name, out T obj) where T : new()
		{
			Logger.Log(string.Format("Cache.Load: Loading file {0}", name), Logger.Channel.CACHE);
			name = GetFileNameWithExtension(name);
			name = ToFullPath(name);
			
			if (System.IO.File.Exists(name))
			{
				// Only missing-file and access errors are caught here, so other failures, such as
				// unreadable JSON, reach the caller.
				try
				{
					System.IO.Stream stream = new System.IO.FileStream(name, FileMode.Open);
				    System.IO.StreamReader sr = new StreamReader(stream, Encoding.UTF8);
			    	obj = JsonReader.Deserialize<T>(sr.ReadToEnd());				
				    sr.Close();
				}
				catch (System.IO.FileNotFoundException e)
				{
					Logger.LogError(string.Format("Cache.Load: File {0} was not found in a race condition situation.\nError: {1}", name, e.Message), Logger.Channel.CACHE);
					obj = default(T);
				}
				catch (System.UnauthorizedAccessException e)
				{
					Logger.LogError(string.Format("Cache.Load: File {0} threw an unauthorized access exception.\nError: {1}", name, e.Message), Logger.Channel.CACHE);
					obj = default(T);
				}
			}
			else
			{
				// Load from text asset
				UnityEngine.TextAsset asset = Resources.Load(System.IO.Path.GetFileNameWithoutExtension(name)) as TextAsset;
				if (asset == null)
				{
					Logger.Log(string.Format("Cache.Load: No default TextAsset provided for {0}. Are you sure you put this file into your Resources folder?", System.IO.Path.GetFileNameWithoutExtension(name)), Logger.Channel.CACHE);
					// Value types keep default(T) and reference types get new T(), so a class is
					// never returned as null here.
					obj = (default(T) != null ? default(T) : new T());
					
					// The new object is written so the next Load reads the file instead of going
					// back to Resources.
					Save(name, obj);
				}
				else
				{
					string json = asset.text;
					asset = null;
					
				    obj = JsonReader.Deserialize<T>(json);
				
					// The TextAsset's text is copied to disk verbatim rather than being serialized
					// again.
					System.IO.Stream stream = new System.IO.FileStream(name, FileMode.Create);
					System.IO.StreamWriter writer = new StreamWriter(stream);
				    writer.Write(json);
				    writer.Flush();
				    writer.Close();
					
					Logger.Log(string.Format("Cache.Load: Loaded {0} from TextAsset.", System.IO.Path.GetFileNameWithoutExtension(name)), Logger.Channel.CACHE);
				}
			}
		}
		
		public static T Load<T>(string filename) where T : new()
		{
			T result;
			Cache.Load<T>(filename, out result);
			return result;
		}
		
		public static string Save(string name, object obj)
		{
			name = GetFileNameWithExtension(name);
			name = ToFullPath(name);
			// FileMode.Create truncates any existing file; failures are only logged, and the full
			// path is returned either way.
			try
			{
			    System.IO.Stream stream = new System.IO.FileStream(name, FileMode.Create);
			    System.IO.StreamWriter writer = new StreamWriter(stream, Encoding.UTF8);
			    writer.Write(JsonWriter.Serialize(obj));
			    writer.Flush();
			    writer.Close();
			}
			catch (Exception e)
			{
				Logger.LogError(string.Format("Cache.Save: Your changes to the object of type {0} were not saved to disk.\nError: {1}\nStack: {2}", obj.GetType().Name, e.Message, e.StackTrace), Logger.Channel.CACHE);
			}
			return name;
		}
		
		public static bool DeleteCacheFile(string name)
		{
			name = Cache.GetFileNameWithExtension(name);
			name = Cache.ToFullPath(name);
			if (File.Exists(name))
				File.Delete(name);
			return false;
		}
		
		public static bool Exists(string name)
		{
			name = Cache.GetFileNameWithExtension(name);
			name = Cache.ToFullPath(name);
			if (File.Exists(name))
				return true;
			else
				return false;
		}
		
		public void Autorun(Action func, params string[] invalidateOn)
		{
			throw new System.NotImplementedException("Cache: Does not support autorun yet.");
		}
		
		public T Get<T>(string key)
		{
			return default(T);
		}
	}
}
