// Stand-in for the Unity engine (UnityEngine): Resources, TextAsset, PlayerPrefs, WWW, WWWForm, AssetBundle, Caching. Real files and HTTP; an asset bundle is one the host registered under its file's name (content the core downloads) or else its file's own placeholder assets.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		internal byte[] _bytes = new byte[0];
		public string text { get { return WWW.Decode(_bytes); } }
		public override string ToString() { return text; }
	}

	public static class Resources
	{
		internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
		static readonly string[] textExtensions = { ".txt", ".json", ".bytes", ".xml", ".csv", ".html", ".htm", ".yaml", ".fnt" };
		static readonly string[] imageExtensions = { ".png", ".jpg", ".jpeg" };

		public static Object Load(string path)
		{
			if (path == null) return null;
			Object o;
			if (cache.TryGetValue(path, out o) && !Object.IsNull(o)) return o;
			string basePath = Path.Combine(Host.resourcesPath, path);
			foreach (string ext in textExtensions)
				if (File.Exists(basePath + ext))
				{
					o = new TextAsset { _name = Path.GetFileName(path), _bytes = File.ReadAllBytes(basePath + ext) };
					cache[path] = o;
					return o;
				}
			foreach (string ext in imageExtensions)
				if (File.Exists(basePath + ext))
				{
					o = WWW.MakeTexture(File.ReadAllBytes(basePath + ext));
					o._name = Path.GetFileName(path);
					cache[path] = o;
					return o;
				}
			return null;
		}

		/// <summary>
		/// Only the first file found for the path is checked against the type. So where a text file
		/// and an image share a name, asking for the image's type gives null here, while Unity
		/// returns the asset of the requested type.
		/// </summary>
		public static Object Load(string path, Type systemTypeInstance)
		{
			Object o = Load(path);
			return o != null && systemTypeInstance.IsInstanceOfType(o) ? o : null;
		}

		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		/// <summary>
		/// Nothing is unloaded, and the cache keeps every asset it has loaded, unlike Unity, which
		/// frees assets that nothing references.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return AsyncOperation.DoneNow(); }

		public static void UnloadAsset(Object assetToUnload)
		{
			foreach (KeyValuePair<string, Object> kv in new List<KeyValuePair<string, Object>>(cache))
				if (ReferenceEquals(kv.Value, assetToUnload)) cache.Remove(kv.Key);
		}
	}

	// Floats, kept in memory; loaded from and saved to persistentDataPath/PlayerPrefs.txt, one "f<TAB>key<TAB>value" per line.
	public static class PlayerPrefs
	{
		static Dictionary<string, float> prefs;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

		static Dictionary<string, float> Prefs
		{
			get
			{
				if (prefs != null) return prefs;
				prefs = new Dictionary<string, float>();
				string file = FilePath;
				if (!File.Exists(file)) return prefs;
				foreach (string line in File.ReadAllLines(file, Encoding.UTF8))
				{
					string[] p = line.Split('\t');
					if (p.Length != 3 || p[0] != "f") continue;
					prefs[Unescape(p[1])] = float.Parse(p[2], CultureInfo.InvariantCulture);
				}
				return prefs;
			}
		}

		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }

		static string Unescape(string s)
		{
			StringBuilder b = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] != '\\' || i + 1 == s.Length) { b.Append(s[i]); continue; }
				char c = s[++i];
				b.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
			}
			return b.ToString();
		}

		public static void SetFloat(string key, float value) { Prefs[key] = value; }

		public static float GetFloat(string key, float defaultValue) { float v; return Prefs.TryGetValue(key, out v) ? v : defaultValue; }

		public static void Save()
		{
			StringBuilder b = new StringBuilder();
			foreach (KeyValuePair<string, float> kv in Prefs)
				b.Append("f\t").Append(Escape(kv.Key)).Append('\t').Append(kv.Value.ToString("R", CultureInfo.InvariantCulture)).Append('\n');
			File.WriteAllText(FilePath, b.ToString(), new UTF8Encoding(false));
		}
	}

	public sealed class WWWForm
	{
		readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString(CultureInfo.InvariantCulture)); }

		public Hashtable headers
		{
			get
			{
				Hashtable h = new Hashtable();
				h["Content-Type"] = "application/x-www-form-urlencoded";
				return h;
			}
		}

		public byte[] data
		{
			get
			{
				StringBuilder b = new StringBuilder();
				foreach (KeyValuePair<string, string> f in fields)
				{
					if (b.Length > 0) b.Append('&');
					b.Append(WWW.EscapeURL(f.Key)).Append('=').Append(WWW.EscapeURL(f.Value));
				}
				return Encoding.UTF8.GetBytes(b.ToString());
			}
		}
	}

	public sealed class WWW : IDisposable
	{
		static readonly HttpClient http = new HttpClient();

		readonly object sync = new object();
		readonly CancellationTokenSource cancel = new CancellationTokenSource();
		byte[] _bytes = new byte[0];
		string _error;
		volatile bool _done;
		AssetBundle _bundle;

		public string url { get; private set; }

		public WWW(string url) { Start(url, null, null); }
		public WWW(string url, WWWForm form) { Start(url, form.data, form.headers); }
		public WWW(string url, byte[] postData, Hashtable headers) { Start(url, postData, headers); }

		/// <summary>
		/// The version is ignored and nothing is cached, so each call downloads or reads the file
		/// again. Unity keeps the bundle in its cache under that version.
		/// </summary>
		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }

		void Start(string url, byte[] postData, Hashtable headers)
		{
			this.url = url;
			if (url != null && (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase)))
			{
				Task.Run(() => Request(url, postData, headers));
				return;
			}
			string path = url ?? "";
			if (path.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
				path = Uri.UnescapeDataString(path.Substring(7));
			try { _bytes = File.ReadAllBytes(path); }
			catch (Exception e) { _error = "Couldn't open file " + path + ": " + e.Message; }
			_done = true;
		}

		async Task Request(string url, byte[] postData, Hashtable headers)
		{
			byte[] body = null;
			string error = null;
			try
			{
				HttpRequestMessage req = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, url);
				string contentType = null;
				if (postData != null) req.Content = new ByteArrayContent(postData);
				if (headers != null)
					foreach (DictionaryEntry h in headers)
					{
						string name = Convert.ToString(h.Key), value = Convert.ToString(h.Value);
						if (string.Equals(name, "Content-Type", StringComparison.OrdinalIgnoreCase)) contentType = value;
						else if (!req.Headers.TryAddWithoutValidation(name, value) && req.Content != null)
							req.Content.Headers.TryAddWithoutValidation(name, value);
					}
				if (req.Content != null)
				{
					req.Content.Headers.Remove("Content-Type");
					req.Content.Headers.TryAddWithoutValidation("Content-Type", contentType ?? "application/x-www-form-urlencoded");
				}
				using (HttpResponseMessage resp = await http.SendAsync(req, cancel.Token).ConfigureAwait(false))
				{
					body = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					if (!resp.IsSuccessStatusCode) error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				error = e is OperationCanceledException ? "Aborted" : e.Message;
			}
			lock (sync)
			{
				_bytes = body ?? new byte[0];
				_error = error;
			}
			_done = true;
		}

		public bool isDone { get { return _done; } }
		/// <summary>
		/// Only ever 0 or 1, while Unity reports the fraction downloaded so far.
		/// </summary>
		public float progress { get { return _done ? 1f : 0f; } }
		public string error { get { lock (sync) return _error; } }
		public byte[] bytes { get { lock (sync) return _bytes; } }
		public string text { get { return Decode(bytes); } }

		public Texture2D texture { get { return MakeTexture(bytes); } }

		public AssetBundle assetBundle
		{
			get
			{
				if (_bundle == null && _done)
				{
					string name = (url ?? "").Split('?')[0];
					name = Path.GetFileNameWithoutExtension(name.Substring(name.LastIndexOf('/') + 1));
					_bundle = AssetBundle.Open(Uri.UnescapeDataString(name)) ?? AssetBundle.Read(bytes);
				}
				return _bundle;
			}
		}

		public void Dispose() { if (!_done) cancel.Cancel(); }

		public static string EscapeURL(string s) { return System.Web.HttpUtility.UrlEncode(s ?? "", Encoding.UTF8); }
		public static string UnEscapeURL(string s) { return System.Web.HttpUtility.UrlDecode(s ?? "", Encoding.UTF8); }

		internal static string Decode(byte[] b)
		{
			if (b == null || b.Length == 0) return "";
			int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
			return Encoding.UTF8.GetString(b, skip, b.Length - skip);
		}

		// A Texture2D whose size is read from the PNG header when the bytes are a PNG; other bytes (an
		// error page, a failed download) give Unity's 8 x 8 "?" placeholder.
		internal static Texture2D MakeTexture(byte[] b)
		{
			int w = 8, h = 8;
			if (b != null && b.Length >= 24 && b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G')
			{
				w = (b[16] << 24) | (b[17] << 16) | (b[18] << 8) | b[19];
				h = (b[20] << 24) | (b[21] << 16) | (b[22] << 8) | b[23];
			}
			return new Texture2D(w, h);
		}
	}

	public sealed class AssetBundleCreateRequest : AsyncOperation { }

	public sealed class AssetBundle : Object
	{
		internal static readonly Dictionary<string, Dictionary<string, Object>> registered = new Dictionary<string, Dictionary<string, Object>>();
		Dictionary<string, Object> assets;

		internal static AssetBundle Open(string name)
		{
			Dictionary<string, Object> a;
			if (name == null || !registered.TryGetValue(name, out a)) return null;
			return new AssetBundle { _name = name, assets = a };
		}

		static readonly string[] kinds = { "GameObject", "Texture2D", "AudioClip", "Scene" };

		// A bundle file holds its placeholder assets one a line, "<kind> <name>": an empty GameObject
		// (a prefab), a blank Texture2D, a silent AudioClip, or a Scene, which opening the bundle makes
		// loadable as an empty level. Other bytes (an empty file, a download's error page) are no bundle.
		internal static AssetBundle Read(byte[] bytes)
		{
			List<string[]> lines = new List<string[]>();
			foreach (string line in WWW.Decode(bytes).Split('\n'))
			{
				string[] p = line.Trim().Split(' ', 2);
				if (p[0].Length == 0) continue;
				if (p.Length != 2 || Array.IndexOf(kinds, p[0]) < 0) return null;
				lines.Add(p);
			}
			if (lines.Count == 0) return null;
			Dictionary<string, Object> a = new Dictionary<string, Object>();
			foreach (string[] p in lines)
			{
				if (p[0] == "GameObject") a[p[1]] = Host.MakePrefab(new GameObject(p[1]));
				else if (p[0] == "Texture2D") a[p[1]] = new Texture2D(8, 8) { _name = p[1] };
				else if (p[0] == "AudioClip") a[p[1]] = new AudioClip { _name = p[1] };
				else Host.RegisterScene(p[1], () => { });
			}
			return new AssetBundle { assets = a };
		}

		/// <summary>
		/// The bundle read here is discarded and only its scenes stay registered. The request
		/// finishes one frame later and gives no bundle, unlike Unity's, whose assetBundle is the
		/// loaded one.
		/// </summary>
		public static AssetBundleCreateRequest CreateFromMemory(byte[] binary)
		{
			Read(binary); // makes the bundle's scenes loadable
			return new AssetBundleCreateRequest { doneFrame = Time.frameCount + 1 };
		}

		public Object Load(string name)
		{
			Object o;
			return assets != null && name != null && assets.TryGetValue(name, out o) ? o : null;
		}

		// The assets stay alive: registered ones are shared by every bundle opened under that name.
		public void Unload(bool unloadAllLoadedObjects) { assets = null; destroyed = true; }
	}

	public static class Caching
	{
		/// <summary>
		/// Deletes nothing and always reports success, while Unity clears its cache of downloaded
		/// bundles.
		/// </summary>
		public static bool CleanCache() { return true; }
	}
}
