/*
 * Exercises content buckets end to end without a real download. A request for a commodity's bucket
 * makes the game send the core a message with code 33, and the test answers as the core would with
 * CoreApp.FinishedDownloadingContent, pointing at a temporary folder it filled itself. The bucket
 * then loads textures, bundles registered with Host and its JSON manifest from that folder, one
 * frame at a time through Core.Frames. The later tests drive AssetBundleLoader through its static
 * events, from streaming assets, a loopback HTTP server and a folder with broken manifests. GUIDs
 * keep commodities and folders distinct across tests sharing the running app.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Cymetec.GDK;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NUnit.Framework;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Downloadable content: buckets the core downloads and their loaders, and the asset manifest with
/// AssetBundleLoader and its example.
/// </summary>
public class ContentTests
{
	/// <summary>
	/// A commodity whose metadata gives a content URL unique to the test.
	/// </summary>
	private static Commodity Commodity(string url)
	{
		Commodity commodity = new Commodity();
		// A fresh GUID per call keeps each commodity's key distinct across tests that share the
		// running app.
		commodity.CommodityKey = "Content" + Guid.NewGuid().ToString("N");
		commodity.Metadata = new Dictionary<string, object> { { "Core_ContentUrl", url } };
		return commodity;
	}

	private static Commodity Downloadable()
	{
		// The game fills in the <platform> part when it asks for the download; the first test
		// expects android in the sent URL. The GUID gives each commodity its own URL, which
		// matters because a second request for a URL still downloading is refused.
		return Commodity("http://127.0.0.1:9/content/<platform>/" + Guid.NewGuid().ToString("N") + ".zip");
	}

	/// <summary>
	/// A folder where the core has put a downloaded bucket, holding a 4 x 2 PNG per name given.
	/// </summary>
	private static string DownloadedBucket(params string[] pngs)
	{
		// A new folder under the system temp path per call; with no names given it stays empty,
		// which the missing-file test uses as a bucket lacking the file it asks for.
		string folder = Path.Combine(Path.GetTempPath(), "bucket-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(folder);
		foreach (string png in pngs)
		{
			File.WriteAllBytes(Path.Combine(folder, png), Loopback.Png(4, 2));
		}
		return folder;
	}

	/// <summary>
	/// Requests the commodity's bucket, the core answers with the folder it downloaded it to.
	/// </summary>
	private static ContentBucket Download(Commodity commodity, string folder)
	{
		ContentBucket bucket = null;
		// Neither a failure nor a cancel handler is given, and the bucket is returned right after
		// Send, so the helper relies on the success callback having run within Send.
		Core.Gdk.RequestContentBucketForCommodity(commodity, b => bucket = b, null, null);
		Core.Send(CoreApp.FinishedDownloadingContent(commodity.ContentUrl, commodity.CommodityKey, folder));
		return bucket;
	}

	[Test]
	public void CoreDownloadsTheBucketAndItsFilesLoad()
	{
		// Drains earlier outgoing messages so the count below sees only this request.
		Core.Sent();
		Commodity commodity = Downloadable();
		string folder = DownloadedBucket("face.png");
		// The file only has to exist; what Load returns comes from the bundle registered with Host
		// under the same name.
		File.WriteAllText(Path.Combine(folder, "Board.assetbundle"), "");
		File.WriteAllText(Path.Combine(folder, "bucket_manifest.json"), "{\"bundles\": [{\"name\": \"Board\", \"platform\": \"Android\", \"version\": 2}]}");
		GameObject board = Host.MakePrefab(new GameObject("Board"));
		Host.RegisterAssetBundle("Board", new Dictionary<string, Object> { { "Board", board } });
		ContentBucket bucket = null;

		Core.Gdk.RequestContentBucketForCommodity(commodity, b => bucket = b, null, null);
		List<JObject> sent = Core.Sent();
		Assert.AreEqual(1, sent.Count);
		Assert.AreEqual(33, (int)sent[0]["Message"]);
		StringAssert.Contains("/content/android/", (string)sent[0]["Results"]["ContentUrl"]);
		Assert.AreEqual(commodity.CommodityKey, (string)sent[0]["Results"]["ContentCommodityKey"]);
		Core.Send(CoreApp.FinishedDownloadingContent((string)sent[0]["Results"]["ContentUrl"], commodity.CommodityKey, folder));
		Texture2D texture = null;
		AssetBundle bundle = null;
		bucket.GetTextureWithFilename(t => texture = t, null, "face.png");
		bucket.GetAssetBundleWithFileName(b => bundle = b, null, "Board.assetbundle");
		// One frame lets both queued loads finish before the assertions read what the callbacks
		// stored.
		Core.Frames(1);

		Assert.AreEqual(4, texture.width);
		Assert.AreSame(board, bundle.Load("Board"));
		// The manifest holds one bundle entry, looked up here by name and platform, with version
		// 2.
		Assert.AreEqual(2, bucket.GetBucketManifest<AssetManifest_Game>(folder).GetBundle("Board", "Android").version);
	}

	[Test]
	public void SecondRequestWhileDownloadingFailsAndTheFirstGetsTheBucket()
	{
		Core.Sent();
		Commodity commodity = Downloadable();
		ContentBucket first = null, second = null;
		string secondFailure = null;

		Core.Gdk.RequestContentBucketForCommodity(commodity, b => first = b, null, null);
		// Same commodity while the first request is still unanswered: the failure handler runs at
		// once with the URL, and nothing more is sent.
		Core.Gdk.RequestContentBucketForCommodity(commodity, b => second = b, url => secondFailure = url, null);
		Assert.AreEqual(1, Core.Sent().Count);
		Assert.AreEqual(commodity.ContentUrl, secondFailure);
		Core.Send(CoreApp.FinishedDownloadingContent(commodity.ContentUrl, commodity.CommodityKey, DownloadedBucket()));

		Assert.IsNotNull(first);
		Assert.IsNull(second);
	}

	[Test]
	public void FailedDownloadCallsTheFailureHandlerAndACanceledOneTheCancelHandler()
	{
		Commodity failing = Downloadable(), canceled = Downloadable();
		string failed = null, cancel = null;
		Core.Gdk.RequestContentBucketForCommodity(failing, null, url => failed = url, null);
		Core.Gdk.RequestContentBucketForCommodity(canceled, null, null, url => cancel = url);

		// An empty folder in the reply is a failed download; setting Config.UserCanceled on the
		// same kind of reply routes it to the cancel handler instead.
		Core.Send(CoreApp.FinishedDownloadingContent(failing.ContentUrl, failing.CommodityKey, ""));
		JObject userCanceled = JObject.Parse(CoreApp.FinishedDownloadingContent(canceled.ContentUrl, canceled.CommodityKey, ""));
		userCanceled["Config"]["UserCanceled"] = true;
		Core.Send(userCanceled.ToString(Formatting.None));

		Assert.AreEqual(failing.ContentUrl, failed);
		Assert.AreEqual(canceled.ContentUrl, cancel);
	}

	[Test]
	public void StreamingAssetsContentIsUsedWithoutADownload()
	{
		string name = "local" + Guid.NewGuid().ToString("N");
		Directory.CreateDirectory(Path.Combine(Application.streamingAssetsPath, name));
		File.WriteAllBytes(Path.Combine(Application.streamingAssetsPath, name, "face.png"), Loopback.Png(4, 2));
		Core.Sent();
		ContentBucket bucket = null;
		Texture2D texture = null;

		Core.Gdk.RequestContentBucketForCommodity(Commodity("streamingassets://" + name), b => bucket = b, null, null);
		bucket.GetTextureWithFilename(t => texture = t, null, "face.png");
		Core.Frames(1);

		// Removed before the assertions so a failing one does not leave the folder in streaming
		// assets.
		Directory.Delete(Path.Combine(Application.streamingAssetsPath, name), true);
		Assert.IsEmpty(Core.Sent());
		Assert.AreEqual(4, texture.width);
	}

	[Test]
	public void FileLoadedOnceIsHandedOutAgainWithoutLoading()
	{
		ContentBucket bucket = Download(Downloadable(), DownloadedBucket("face.png"));
		Texture2D first = null, again = null;
		bucket.GetTextureWithFilename(t => first = t, null, "face.png");
		Core.Frames(1);

		// No frame passes before this call, so the same texture must come straight from the
		// bucket's loaded files.
		bucket.GetTextureWithFilename(t => again = t, null, "face.png");

		Assert.IsNotNull(first);
		Assert.AreSame(first, again);
	}

	[Test]
	public void MissingFileOrUnknownBundleFailsTheLoad()
	{
		string folder = DownloadedBucket();
		// On disk but not registered with Host, so the bundle load fails even though the file
		// exists.
		File.WriteAllText(Path.Combine(folder, "Unknown.assetbundle"), "");
		ContentBucket bucket = Download(Downloadable(), folder);
		bool textureFailed = false, bundleFailed = false;

		bucket.GetTextureWithFilename(t => Assert.Fail("no such file"), () => textureFailed = true, "missing.png");
		bucket.GetAssetBundleWithFileName(b => Assert.Fail("no such bundle"), () => bundleFailed = true, "Unknown.assetbundle");
		Core.Frames(1);

		Assert.IsTrue(textureFailed);
		Assert.IsTrue(bundleFailed);
	}

	[Test]
	public void UnloadingABucketReleasesItsOwnFilesOnlyAndTheyLoadAgain()
	{
		Commodity first = Downloadable();
		ContentBucket firstBucket = Download(first, DownloadedBucket("face.png"));
		ContentBucket secondBucket = Download(Downloadable(), DownloadedBucket("face.png"));
		Texture2D firstTexture = null, secondTexture = null;
		firstBucket.GetTextureWithFilename(t => firstTexture = t, null, "face.png");
		secondBucket.GetTextureWithFilename(t => secondTexture = t, null, "face.png");
		Core.Frames(1);

		Core.Gdk.UnloadContentBucketForCommodity(first);
		Core.Frames(1);

		// Compared with == null, since a destroyed Unity object equals null while the C# reference
		// is still held.
		Assert.IsTrue(firstTexture == null);
		Assert.IsFalse(secondTexture == null);

		// After its files were released, the same bucket object still serves requests and loads
		// the file anew.
		firstBucket.Unload();
		firstBucket.GetTextureWithFilename(t => firstTexture = t, null, "face.png");
		Core.Frames(1);
		Assert.IsFalse(firstTexture == null);
	}

	/// <summary>
	/// The asset buttons; the scene button is left out, as its level would replace the game scene
	/// that the other tests share.
	/// </summary>
	[Test]
	public void ExampleButtonsLoadTheShippedBundlesAndTheirAssets()
	{
		List<Object> loaded = new List<Object>();
		List<AssetLoaderError> errors = new List<AssetLoaderError>();
		AssetBundleLoader.OnAudioClipLoaded onClip = (model, clip) => loaded.Add(clip);
		AssetBundleLoader.OnTextureLoaded onTexture = (model, texture) => loaded.Add(texture);
		AssetBundleLoader.OnLoadError onError = error => errors.Add(error);
		AssetBundleLoader.OnAudioClipLoadedEvt += onClip;
		AssetBundleLoader.OnTextureLoadedEvt += onTexture;
		AssetBundleLoader.OnLoadErrorEvt += onError;
		GameObject camera = new GameObject("ExampleCamera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		GameObject example = new GameObject("AssetLoaderExample");
		example.AddComponent<AssetLoaderExample>();
		// One frame before any press so the example component has started.
		Core.Frames(1);

		foreach (string button in new[] { "Load test_prefab_bundle", "Load test_prefab_bundle - Ball Prefab", "Load test_audio_bundle - ball_score_01 AudioClip", "Load test_texture_bundle - arcade_background Texture" })
		{
			// Each button is pressed by naming it on Host and given two frames to load; the prefab
			// buttons raise no subscribed event, and their instances are found by clone name
			// below.
			Host.pressedButton = button;
			Core.Frames(2);
		}
		// Handlers leave the static events before asserting, so a failure cannot leave them
		// attached for later tests.
		AssetBundleLoader.OnAudioClipLoadedEvt -= onClip;
		AssetBundleLoader.OnTextureLoadedEvt -= onTexture;
		AssetBundleLoader.OnLoadErrorEvt -= onError;
		GameObject holeClone = GameObject.Find("Hole(Clone)"), machineClone = GameObject.Find("Machine_Classic(Clone)");
		foreach (GameObject made in new[] { example, camera, holeClone, machineClone })
		{
			Object.Destroy(made);
		}

		Assert.IsNotNull(holeClone);
		Assert.IsNotNull(machineClone);
		// Only the audio and texture buttons raise the subscribed loaded events, in the order
		// pressed.
		Assert.AreEqual(new[] { "ball_score_01", "arcade_background" }, loaded.ConvertAll(asset => asset.name));
		Assert.IsInstanceOf<Texture2D>(loaded[1]);
		Assert.IsEmpty(errors);
	}

	[Test]
	public void UnknownBundleOrAssetIsReportedAsALoadError()
	{
		List<AssetLoaderError.BundleError> errors = new List<AssetLoaderError.BundleError>();
		List<Texture> textures = new List<Texture>();
		AssetBundleLoader.OnLoadError onError = error => errors.Add(error.ErrorType);
		AssetBundleLoader.OnTextureLoaded onTexture = (model, texture) => textures.Add(texture);
		AssetBundleLoader.OnLoadErrorEvt += onError;
		AssetBundleLoader.OnTextureLoadedEvt += onTexture;
		// Initialized on the shared instance with an empty URL, so both loads below fail.
		AssetBundleLoader.Instance.InitLoader("fooGame", "");

		AssetBundleLoader.Instance.LoadAssetBundleViaWWW("no_such_bundle", false);
		AssetBundleLoader.Instance.LoadAssetViaWWW("test_texture_bundle", "no_such_texture", BundleAssetTypes.Texture, false);
		Core.Frames(2);
		AssetBundleLoader.OnLoadErrorEvt -= onError;
		AssetBundleLoader.OnTextureLoadedEvt -= onTexture;

		// Two requests give three errors in this exact order, and the texture event still fires
		// once, with null.
		Assert.AreEqual(new[] { AssetLoaderError.BundleError.NOT_FOUND, AssetLoaderError.BundleError.MODEL_NOT_INITIALIZED, AssetLoaderError.BundleError.ASSET_NOT_FOUND }, errors);
		Assert.AreEqual(new Texture[] { null }, textures);
	}

	/// <summary>
	/// A listener of the loaded and error events only; the scene bundle is missing on the server.
	/// </summary>
	[Test]
	public void RemoteBundleLoadsWithoutAProgressListenerAndAMissingSceneBundleIsAnError()
	{
		using (LoopbackHttp server = new LoopbackHttp())
		{
			foreach (string file in new[] { "fooGame_manifest_Android.json", "test_prefab_bundle.unity3d" })
			{
				server.Files[file] = File.ReadAllBytes(Path.Combine(Application.streamingAssetsPath, file));
			}
			AssetBundle bundle = null;
			bool sceneLoaded = false;
			List<AssetLoaderError.BundleError> errors = new List<AssetLoaderError.BundleError>();
			AssetBundleLoader.OnPrefabAssetBundleLoaded onBundle = (model, loaded) => bundle = loaded;
			AssetBundleLoader.OnSceneAssetBundleLoaded onScene = model => sceneLoaded = true;
			AssetBundleLoader.OnLoadError onError = error => errors.Add(error.ErrorType);
			AssetBundleLoader.OnPrefabAssetBundleLoadedEvt += onBundle;
			AssetBundleLoader.OnSceneAssetBundleLoadedEvt += onScene;
			AssetBundleLoader.OnLoadErrorEvt += onError;
			AssetBundleLoader loader = new GameObject("RemoteLoader").AddComponent<AssetBundleLoader>();

			loader.InitLoader("fooGame", server.Url(""));
			// Until the manifest has come, a load is refused at once.
			Assert.IsTrue(Loopback.Until(() =>
			{
				// Cleared on each attempt so only the errors of the latest load count.
				errors.Clear();
				loader.LoadAssetBundleViaWWW("test_prefab_bundle", false);
				return errors.Count == 0;
			}));
			// The server holds no scene bundle file, so this request ends in a WWW load error.
			loader.LoadSceneAssetBundleViaWWW("test_scene_bundle", false);
			// Waits for the prefab bundle and for the scene request's outcome, which arrives here
			// as an error.
			Loopback.Until(() => bundle != null && (sceneLoaded || errors.Count > 0));
			AssetBundleLoader.OnPrefabAssetBundleLoadedEvt -= onBundle;
			AssetBundleLoader.OnSceneAssetBundleLoadedEvt -= onScene;
			AssetBundleLoader.OnLoadErrorEvt -= onError;
			Object.Destroy(loader.gameObject);

			Assert.IsNotNull(bundle.Load("Hole"));
			Assert.IsFalse(sceneLoaded);
			Assert.AreEqual(new[] { AssetLoaderError.BundleError.WWW_LOAD_ERROR }, errors);
		}
	}

	[Test]
	public void BadManifestIsReportedAndLoadsNothing()
	{
		string folder = DownloadedBucket();
		// Both manifests are cut off mid-object, so neither parses as JSON.
		File.WriteAllText(Path.Combine(folder, "badGame_manifest_Android.json"), "{\"bundles\": [ {\"name\": ");
		File.WriteAllText(Path.Combine(folder, "bucket_manifest.json"), "{\"bundles\": [ {\"name\": ");
		List<AssetLoaderError.BundleError> errors = new List<AssetLoaderError.BundleError>();
		AssetBundleLoader.OnLoadError onError = error => errors.Add(error.ErrorType);
		AssetBundleLoader.OnLoadErrorEvt += onError;
		AssetBundleLoader loader = new GameObject("BadManifestLoader").AddComponent<AssetBundleLoader>();
		string failure = null;

		loader.InitLoader("badGame", folder);
		loader.LoadAssetBundleViaWWW("test_prefab_bundle", false);
		Core.Gdk.GetGameManifestViaWWW<AssetManifest_Game>(Path.Combine(folder, "badGame_manifest_Android.json"), manifest => Assert.Fail("bad manifest"), error => failure = error);
		Core.Frames(1);
		AssetBundleLoader.OnLoadErrorEvt -= onError;
		Object.Destroy(loader.gameObject);

		// The unreadable game manifest leaves the model uninitialized; exactly two such errors are
		// expected and no other kind.
		Assert.AreEqual(new[] { AssetLoaderError.BundleError.MODEL_NOT_INITIALIZED, AssetLoaderError.BundleError.MODEL_NOT_INITIALIZED }, errors);
		StringAssert.StartsWith("Json Deserialize Error", failure);
		// A bucket's manifest reader returns null for the same broken JSON rather than throwing.
		Assert.IsNull(new ContentBucket(folder).GetBucketManifest<AssetManifest_Game>(folder));
	}
}
