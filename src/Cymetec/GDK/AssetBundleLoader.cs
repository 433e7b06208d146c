/*
 * Loads Unity asset bundles named in a JSON manifest and reports every result through static
 * events, with a lazily created singleton doing the work. InitLoader stores the game id and asset
 * root and reads the manifest, fetching it over HTTP when its path starts with "http" and reading
 * it from disk otherwise, then keeps the platform bundle list. The three WWW load methods refuse
 * to run until that has succeeded. Each one resolves a bundle name to its manifest entry and path,
 * answers from an in-memory cache keyed by path when it can, and otherwise starts a coroutine that
 * opens or downloads the bundle, reports progress, optionally caches it and fires an event.
 */
using UnityEngine;
using System.Collections;
using JsonFx.Json;
using System.IO;
using System;
using System.Collections.Generic;


namespace Cymetec.GDK
{
    /// <summary>
    /// Methods return nothing to the caller; bundles, assets, progress and errors come out only
    /// through the static events below, so a subscriber attaches once and then calls load methods
    /// on Instance.
    /// </summary>
    public class AssetBundleLoader : MonoBehaviour
    {

        /// <summary>
        /// Fires for a loaded scene bundle with only its manifest entry; the AssetBundle object
        /// itself is not passed.
        /// </summary>
        public delegate void OnSceneAssetBundleLoaded(AssetManifest_Bundle bundleModel);
        public static event OnSceneAssetBundleLoaded OnSceneAssetBundleLoadedEvt;

        /// <summary>
        /// Fires with the bundle itself, either freshly loaded or taken from assetBundleCache.
        /// </summary>
        public delegate void OnPrefabAssetBundleLoaded(AssetManifest_Bundle bundleModel, AssetBundle assetBundle);
        public static event OnPrefabAssetBundleLoaded OnPrefabAssetBundleLoadedEvt;

        /// <summary>
        /// Fires even when the lookup failed: GetGameObjectFromBundle raises an error and returns
        /// null, and that null is still passed here. The audio and texture events behave the same
        /// way.
        /// </summary>
        public delegate void OnPrefabLoaded(AssetManifest_Bundle bundleModel, GameObject gameObject);
        public static event OnPrefabLoaded OnPrefabLoadedEvt;

        public delegate void OnAudioClipLoaded(AssetManifest_Bundle bundleModel, AudioClip audioClip);
        public static event OnAudioClipLoaded OnAudioClipLoadedEvt;

        public delegate void OnTextureLoaded(AssetManifest_Bundle bundleModel, Texture texture);
        public static event OnTextureLoaded OnTextureLoadedEvt;

        public delegate void OnLoadProgress(AssetManifest_Bundle bundleModel, float progress);
        public static event OnLoadProgress OnLoadProgressEvt;

        /// <summary>
        /// Every failure path in the class invokes this, paired with a Logger error or warning.
        /// </summary>
        public delegate void OnLoadError(AssetLoaderError loaderError);
        public static event OnLoadError OnLoadErrorEvt;

        /// <summary>
        /// Keyed by the resolved bundle path, not the bundle name. Entries are added only when a
        /// caller passes cacheBundle true, and the dictionary is emptied by ClearBundleCache and
        /// OnDestroy.
        /// </summary>
        private Dictionary<string, AssetBundle> assetBundleCache = new Dictionary<string, AssetBundle>();

        /// <summary>
        /// Filled from game.GetAllPlatformBundles() once the manifest deserializes; GetBundleData
        /// searches it by name.
        /// </summary>
        private List<AssetManifest_Bundle> platformAssetBundleData;
        private AssetManifest_Game game;

        private string _assetRootPath = string.Empty;
        private string _gameId;
        /// <summary>
        /// Becomes true only after the manifest has been read and deserialized without an
        /// exception, and nothing in this class sets it back to false. The three WWW load methods
        /// check it first.
        /// </summary>
        private bool _manifestDeserialized;


        #region singleton
        static AssetBundleLoader instance;

        /// <summary>
        /// Creates a GameObject named "AssetBundleLoader" on first access, adds this component and
        /// keeps it across scene loads. Because OnDestroy nulls the field, the next access after a
        /// destroy builds a fresh loader with no game id and no manifest.
        /// </summary>
        public static AssetBundleLoader Instance
        {
            get
            {
                if (instance == null)
                {
                    GameObject gameObj = new GameObject();
                    gameObj.name = "AssetBundleLoader";
                    instance = gameObj.AddComponent<AssetBundleLoader>();
                    DontDestroyOnLoad(instance);
                }

                return instance;
            }
        }
        #endregion singleton

        /// <summary>
        /// Drops the cache references without calling Unload and clears the singleton field, so
        /// Instance will create a new object on its next use.
        /// </summary>
        void OnDestroy()
        {
            Logger.Log("AssetBundleLoader: Destroy", Logger.Channel.ASSET_LOADING);
            assetBundleCache.Clear();
            instance = null;
        }

        #region utils
        /// <summary>
        /// If no manifest path can be resolved, this raises NOT_FOUND and starts no coroutine,
        /// which leaves _manifestDeserialized false and keeps every WWW load blocked.
        /// </summary>
        private void GetDeserializedGameModel()
        {
            string manifestPath = AssetBundleHelper.GetAssetManifestPath(_gameId, AssetBundleHelper.GetRuntimeMobilePlatform(), _assetRootPath);
            if (string.IsNullOrEmpty(manifestPath))
            {
                OnLoadErrorEvt.Invoke(new AssetLoaderError(AssetLoaderError.BundleError.NOT_FOUND, "Aborting GetDeserializedGameModel - manifestPath is invalid"));
                Logger.LogWarning("Aborting GetDeserializedGameModel - manifestPath is invalid", Logger.Channel.ASSET_LOADING);
                return;
            }

            StartCoroutine(GetDeserializedGameModelRoutine(manifestPath));
        }

        /// <summary>
        /// An "http" prefix selects a WWW download that is polled once per frame. Any other path is
        /// read synchronously from disk. Both branches then share one deserialization step.
        /// </summary>
        private IEnumerator GetDeserializedGameModelRoutine(string manifestPath)
        {
            string jsonData;
            if (manifestPath.StartsWith("http"))
            {
                WWW www = new WWW(manifestPath);
                while (!www.isDone)
                {
                    yield return null;
                }
                jsonData = www.text;
            }
            else
            {
                // Recomputes the path from the same fields the caller used. An empty result
                // reports MODEL_NOT_INITIALIZED here, while the same case in
                // GetDeserializedGameModel reports NOT_FOUND.
                manifestPath = AssetBundleHelper.GetAssetManifestPath(_gameId, AssetBundleHelper.GetRuntimeMobilePlatform(), _assetRootPath);
                if (string.IsNullOrEmpty(manifestPath))
                {
                    OnLoadErrorEvt.Invoke(new AssetLoaderError(AssetLoaderError.BundleError.MODEL_NOT_INITIALIZED, "Aborting GetDeserializedGameModelRoutine - manifestPath is invalid"));
                    Logger.LogWarning("Aborting GetDeserializedGameModelRoutine - manifestPath is invalid", Logger.Channel.ASSET_LOADING);
                    yield break;
                }


                jsonData = string.Empty;
                StreamReader sr = new StreamReader(manifestPath);
                jsonData = sr.ReadToEnd();
                sr.Close();
            }

            // Any exception thrown here ends in the catch, and the flag stays false. That includes
            // a null result from Deserialize, which makes the GetAllPlatformBundles call throw.
            try
            {
                game = JsonReader.Deserialize<AssetManifest_Game>(jsonData);
                Logger.Log("AssetBundleLoader - game model load sucess!\n" + jsonData, Logger.Channel.ASSET_LOADING);

                #region caching data we need
                platformAssetBundleData = game.GetAllPlatformBundles();

                #endregion caching data we need

                // Set only after platformAssetBundleData is assigned, so a load call that passes
                // the gate always has a bundle list to search.
                _manifestDeserialized = true;

            }
            catch (Exception e)
            {
                OnLoadErrorEvt.Invoke(new AssetLoaderError(AssetLoaderError.BundleError.MODEL_NOT_INITIALIZED, "could not load and deserialize the asset manifest " + e.Message));
                Logger.LogError("could not load and deserialize the asset manifest " + e.Message, Logger.Channel.ASSET_LOADING);
            }
        }

        #endregion utils

        /// <summary>
        /// Reads the whole file into one array and hands it to AssetBundle.CreateFromMemory, whose
        /// request completes asynchronously. For a 70000-byte file, the reads return 32768, 32768
        /// and 4464 bytes; offset then equals the length and the loop ends.
        /// </summary>
        private AssetBundleCreateRequest CreateAssetBundleFromMemory(string filePath)
        {
            FileStream stream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
            byte[] data = new byte[stream.Length];

            int offset = 0;
            try
            {
                while (true)
                {
                    // Each read asks for at most 32768 bytes and never more than the space left in
                    // the array. The loop also stops if Read returns 0 early, which leaves the
                    // rest of the array zeroed.
                    int bytesRead = stream.Read(data, offset, Math.Min(32768, data.Length - offset));
                    offset += bytesRead;
                    if (bytesRead == 0 || offset == data.Length)
                    {
                        break;
                    }
                }
            }
            finally
            {
                // Closes the stream in finally, so it is closed even when a Read throws.
                stream.Close();
            }
            return AssetBundle.CreateFromMemory(data);
        }

        /// <summary>
        /// This is a coroutine, so a caller must pass it to StartCoroutine for it to run. It skips
        /// the manifest gate, fires no event and adds nothing to assetBundleCache; it only waits
        /// until the request reports isDone.
        /// </summary>
        public IEnumerator LoadAssetBundleViaFileStream(string name)
        {
            Logger.Log("LoadAssetBundleViaFile: " + name, Logger.Channel.ASSET_LOADING);
            AssetManifest_Bundle bundleData = GetBundleData(name);
            Logger.Log("Asset to load is at: " + AssetBundleHelper.GetBundlePath(bundleData, _assetRootPath) + " at version: " + bundleData.version, Logger.Channel.ASSET_LOADING);
            AssetBundleCreateRequest createRequest = CreateAssetBundleFromMemory(AssetBundleHelper.GetBundlePath(bundleData, _assetRootPath));

            while (!createRequest.isDone)
            {
                yield return null;
            }
            Logger.Log("Bundle Loaded from file yo!!!", Logger.Channel.ASSET_LOADING);
        }



        #region Scene Loading

        public void LoadSceneAssetBundleViaWWW(string bundleName, bool cacheBundle)
        {
            // Overload that leaves Unity's download cache untouched.
            LoadSceneAssetBundleViaWWW(bundleName, cacheBundle, false);
        }

        /// <summary>
        /// An unknown name produces two errors: GetBundleData raises NOT_FOUND, and the null check
        /// below then raises MODEL_NOT_INITIALIZED.
        /// </summary>
        public void LoadSceneAssetBundleViaWWW(string bundleName, bool cacheBundle, bool cleanAppCache)
        {
            if (!_manifestDeserialized || _gameId == null)
            {
                OnLoadErrorEvt.Invoke(new AssetLoaderError(AssetLoaderError.BundleError.MODEL_NOT_INITIALIZED, "Manifest not loaded or AssetBundleLoader not initialized"));
                Logger.LogError("Manifest not loaded or AssetBundleLoader not initialized", Logger.Channel.ASSET_LOADING);
                return;
            }
            AssetManifest_Bundle bundleData = GetBundleData(bundleName);
            if (bundleData == null)
            {
                OnLoadErrorEvt.Invoke(new AssetLoaderError(AssetLoaderError.BundleError.MODEL_NOT_INITIALIZED, "Bundle not defined in manifest"));
                Logger.LogError("Bundle not defined in manifest", Logger.Channel.ASSET_LOADING);
                return;
            }

            string bundlePath = AssetBundleHelper.GetBundlePath(bundleData, _assetRootPath);

            // Only this scene method checks for an empty path, and here it logs a warning without
            // raising an error event.
            if (string.IsNullOrEmpty(bundlePath))
            {
                Logger.LogWarning("Aborted LoadSceneAssetBundleViaWWW - bundle path invalid", Logger.Channel.ASSET_LOADING);
                return;
            }

            bool isLocal = true;
            if (bundlePath.StartsWith("http"))
            {
                isLocal = false;
            }

            // Caching.CleanCache empties Unity's download cache used by LoadFromCacheOrDownload;
            // assetBundleCache is not touched.
            if (cleanAppCache)
            {
                Caching.CleanCache();
            }

            #region cache and load if possible
            // On a hit, the event fires inside this call before it returns, while a miss fires it
            // frames later from the coroutine. Subscribers must be attached before calling in both
            // cases.
            if (assetBundleCache.ContainsKey(bundlePath))
            {
                OnSceneAssetBundleLoadedEvt.Invoke(bundleData);
                return;
            }
            #endregion caching

            StartCoroutine(LoadSceneAssetBundleViaWWWRoutine(bundleData, bundlePath, isLocal, cacheBundle));
        }

        private IEnumerator LoadSceneAssetBundleViaWWWRoutine(AssetManifest_Bundle bundleData, string bundlePath, bool isLocal, bool cacheBundle)
        {
            Logger.Log("LoadSceneAssetBundleViaWWWRoutine (local: " + isLocal + " - " + bundleData.name + " at " + bundlePath + " at version: " + bundleData.version, Logger.Channel.ASSET_LOADING);

            WWW www;
            if (isLocal)
            {
                try
                {
                    www = new WWW(bundlePath);
                }
                catch
                {
                    OnLoadErrorEvt.Invoke(new AssetLoaderError(AssetLoaderError.BundleError.WWW_LOAD_ERROR, bundleData, "LoadSceneAssetBundleViaWWWRoutine"));
                    Logger.LogError("LoadSceneAssetBundleViaWWWRoutine - Bundle load error", Logger.Channel.ASSET_LOADING);
                    yield break;
                }

            }
            else
            {
                try
                {
                    www = WWW.LoadFromCacheOrDownload(bundlePath, bundleData.version);
                }
                catch
                {
                    OnLoadErrorEvt.Invoke(new AssetLoaderError(AssetLoaderError.BundleError.WWW_LOAD_ERROR, bundleData, "LoadSceneAssetBundleViaWWWRoutine"));
                    Logger.LogError("LoadSceneAssetBundleViaWWWRoutine - Bundle load error", Logger.Channel.ASSET_LOADING);
                    yield break;
                }

            }

            while (!www.isDone)
            {
                if (OnLoadProgressEvt != null)
                {
                    OnLoadProgressEvt.Invoke(bundleData, www.progress);
                }
                yield return null;
            }

            // A failed download or an invalid bundle leaves assetBundle null, and that case is
            // reported here rather than passed on.
            if (www.assetBundle == null)
            {
                OnLoadErrorEvt.Invoke(new AssetLoaderError(AssetLoaderError.BundleError.WWW_LOAD_ERROR, bundleData, "Bundle not valid"));
                Logger.LogError("Bundle not valid", Logger.Channel.ASSET_LOADING);
                yield break;
            }

            Logger.Log("Bundle Loaded from www!!!", Logger.Channel.ASSET_LOADING);

            // With cacheBundle false, the bundle is not recorded here, so ClearBundleCache will
            // not unload it and a repeat request loads it again.
            if (cacheBundle)
            {
                assetBundleCache.Add(bundlePath, www.assetBundle);
            }

            OnSceneAssetBundleLoadedEvt.Invoke(bundleData);
        }

        #endregion Scene Loading

        #region Prefab/Asset Loading

        public void LoadAssetBundleViaWWW(string bundleName, bool cacheBundle)
        {
            // Overload that leaves Unity's download cache untouched.
            LoadAssetBundleViaWWW(bundleName, cacheBundle, false);
        }

        /// <summary>
        /// Follows the same steps as the scene method except that it has no empty-path check and
        /// hands the AssetBundle to subscribers.
        /// </summary>
        public void LoadAssetBundleViaWWW(string bundleName, bool cacheBundle, bool cleanAppCache)
        {
            if (!_manifestDeserialized || _gameId == null)
            {
                OnLoadErrorEvt.Invoke(new AssetLoaderError(AssetLoaderError.BundleError.MODEL_NOT_INITIALIZED, "Manifest not loaded or AssetBundleLoader not initialized"));
                Logger.LogError("Manifest not loaded or AssetBundleLoader not initialized", Logger.Channel.ASSET_LOADING);
                return;
            }

            AssetManifest_Bundle bundleData = GetBundleData(bundleName);
            if (bundleData == null)
            {
                OnLoadErrorEvt.Invoke(new AssetLoaderError(AssetLoaderError.BundleError.MODEL_NOT_INITIALIZED, "Bundle not defined in manifest"));
                Logger.LogError("Bundle not defined in manifest", Logger.Channel.ASSET_LOADING);
                return;
            }

            string bundlePath = AssetBundleHelper.GetBundlePath(bundleData, _assetRootPath);


            bool isLocal = true;
            if (bundlePath.StartsWith("http"))
            {
                isLocal = false;
            }

            if (cleanAppCache)
            {
                Caching.CleanCache();
            }

            #region cache and load if possible
            // A cache hit passes the stored bundle directly and synchronously.
            if (assetBundleCache.ContainsKey(bundlePath))
            {
                OnPrefabAssetBundleLoadedEvt.Invoke(bundleData, assetBundleCache[bundlePath]);
                return;
            }
            #endregion caching

            StartCoroutine(LoadAssetBundleViaWWWRoutine(bundleData, bundlePath, isLocal, cacheBundle));
        }

        /// <summary>
        /// Follows the same steps as the scene routine, but passes the bundle to subscribers.
        /// </summary>
        private IEnumerator LoadAssetBundleViaWWWRoutine(AssetManifest_Bundle bundleData, string bundlePath, bool isLocal, bool cacheBundle)
        {

            Logger.Log("LoadPrefabAssetbundle (local: " + isLocal + " - " + bundleData.name + " at " + bundlePath + " at version: " + bundleData.version, Logger.Channel.ASSET_LOADING);

            WWW www;
            if (isLocal)
            {
                try
                {
                    www = new WWW(bundlePath);
                }
                catch
                {
                    OnLoadErrorEvt.Invoke(new AssetLoaderError(AssetLoaderError.BundleError.WWW_LOAD_ERROR, bundleData, "LoadPrefabAssetBundleViaWWWRoutine"));
                    Logger.LogError("LoadPrefabAssetBundleViaWWWRoutine error", Logger.Channel.ASSET_LOADING);
                    yield break;
                }
            }
            else
            {
                try
                {
                    www = WWW.LoadFromCacheOrDownload(bundlePath, bundleData.version);
                }
                catch
                {
                    OnLoadErrorEvt.Invoke(new AssetLoaderError(AssetLoaderError.BundleError.WWW_LOAD_ERROR, bundleData, "LoadPrefabAssetBundleViaWWWRoutine"));
                    Logger.LogError("LoadPrefabAssetBundleViaWWWRoutine error", Logger.Channel.ASSET_LOADING);
                    yield break;
                }

            }

            while (!www.isDone)
            {
                if (OnLoadProgressEvt != null)
                {
                    OnLoadProgressEvt.Invoke(bundleData, www.progress);
                }
                yield return null;
            }

            // A failed download or a corrupt bundle leaves assetBundle null. This is caught here,
            // as it is in the scene routine.
            AssetBundle bundle = www.assetBundle;
            if (bundle == null)
            {
                OnLoadErrorEvt.Invoke(new AssetLoaderError(AssetLoaderError.BundleError.WWW_LOAD_ERROR, bundleData, "Bundle not valid"));
                Logger.LogError("Bundle not valid", Logger.Channel.ASSET_LOADING);
                yield break;
            }

            if (cacheBundle)
            {
                assetBundleCache.Add(bundlePath, www.assetBundle);
            }

            OnPrefabAssetBundleLoadedEvt.Invoke(bundleData, bundle);
        }



        public void LoadAssetViaWWW(string bundleName, string assetName, BundleAssetTypes assetType, bool cacheBundle)
        {
            // Overload that leaves Unity's download cache untouched.
            LoadAssetViaWWW(bundleName, assetName, assetType, cacheBundle, false);
        }

        /// <summary>
        /// Loads the bundle, then pulls one named asset out of it. assetType decides both how the
        /// asset is cast and which event fires.
        /// </summary>
        public void LoadAssetViaWWW(string bundleName, string assetName, BundleAssetTypes assetType, bool cacheBundle, bool cleanAppCache)
        {
            if (!_manifestDeserialized || _gameId == null)
            {
                OnLoadErrorEvt.Invoke(new AssetLoaderError(AssetLoaderError.BundleError.MODEL_NOT_INITIALIZED, "Manifest not loaded or AssetBundleLoader not initialized"));
                Logger.LogError("Manifest not loaded or AssetBundleLoader not initialized", Logger.Channel.ASSET_LOADING);
                return;
            }

            AssetManifest_Bundle bundleData = GetBundleData(bundleName);
            if (bundleData == null)
            {
                OnLoadErrorEvt.Invoke(new AssetLoaderError(AssetLoaderError.BundleError.MODEL_NOT_INITIALIZED, "Bundle not defined in manifest"));
                Logger.LogError("Bundle not defined in manifest", Logger.Channel.ASSET_LOADING);
                return;
            }

            string bundlePath = AssetBundleHelper.GetBundlePath(bundleData, _assetRootPath);

            bool isLocal = true;
            if (bundlePath.StartsWith("http"))
            {
                isLocal = false;
            }

            if (cleanAppCache)
            {
                Caching.CleanCache();
            }

            #region cache and load if possible
            // On a hit, the asset is read from the cached bundle within this call. An asset type
            // with no case fires no event at all.
            if (assetBundleCache.ContainsKey(bundlePath))
            {
                switch (assetType)
                {
                    case BundleAssetTypes.Prefab:
                        OnPrefabLoadedEvt.Invoke(bundleData, GetGameObjectFromBundle(assetBundleCache[bundlePath], assetName));
                        break;
                    case BundleAssetTypes.AudioClip:
                        OnAudioClipLoadedEvt.Invoke(bundleData, GetAudioClipFormBundle(assetBundleCache[bundlePath], assetName));
                        break;
                    case BundleAssetTypes.Texture:
                        OnTextureLoadedEvt.Invoke(bundleData, GetTextureFormBundle(assetBundleCache[bundlePath], assetName));
                        break;
                    default:
                        break;
                }
                return;
            }
            #endregion caching
            StartCoroutine(LoadAssetViaWWWRoutine(bundleData, assetName, bundlePath, assetType, isLocal, cacheBundle));
        }

        /// <summary>
        /// Follows the same steps as the bundle routine; the asset lookup runs only after the
        /// bundle has been validated and optionally cached.
        /// </summary>
        private IEnumerator LoadAssetViaWWWRoutine(AssetManifest_Bundle bundleData, string assetName, string bundlePath, BundleAssetTypes assetType, bool isLocal, bool cacheBundle)
        {
            Logger.Log("LoadAssetViaWWWRoutine (local: " + isLocal + " - " + bundleData.name + " at " + bundlePath + " at version: " + bundleData.version, Logger.Channel.ASSET_LOADING);

            WWW www;
            if (isLocal)
            {
                try
                {
                    www = new WWW(bundlePath);
                }
                catch
                {
                    OnLoadErrorEvt.Invoke(new AssetLoaderError(AssetLoaderError.BundleError.WWW_LOAD_ERROR, bundleData, "LoadAssetViaWWWRoutine"));
                    Logger.LogError("LoadAssetViaWWWRoutine error", Logger.Channel.ASSET_LOADING);
                    yield break;
                }

            }
            else
            {
                try
                {

                    www = WWW.LoadFromCacheOrDownload(bundlePath, bundleData.version);
                }
                catch
                {
                    OnLoadErrorEvt.Invoke(new AssetLoaderError(AssetLoaderError.BundleError.WWW_LOAD_ERROR, bundleData, "LoadAssetViaWWWRoutine"));
                    Logger.LogError("LoadAssetViaWWWRoutine error", Logger.Channel.ASSET_LOADING);
                    yield break;
                }

            }

            while (!www.isDone)
            {
                if (OnLoadProgressEvt != null)
                {
                    OnLoadProgressEvt.Invoke(bundleData, www.progress);
                }
                yield return null;
            }

            AssetBundle bundle = www.assetBundle;
            if (bundle == null)
            {
                OnLoadErrorEvt.Invoke(new AssetLoaderError(AssetLoaderError.BundleError.WWW_LOAD_ERROR, bundleData, "Bundle not valid"));
                Logger.LogError("Bundle not valid", Logger.Channel.ASSET_LOADING);
                yield break;
            }

            if (cacheBundle)
            {
                assetBundleCache.Add(bundlePath, www.assetBundle);
            }

            // An unhandled asset type ends the routine without any event, though the bundle may
            // already be in the cache by then.
            switch (assetType)
            {
                case BundleAssetTypes.Prefab:
                    OnPrefabLoadedEvt.Invoke(bundleData, GetGameObjectFromBundle(bundle, assetName));
                    break;
                case BundleAssetTypes.AudioClip:
                    OnAudioClipLoadedEvt.Invoke(bundleData, GetAudioClipFormBundle(bundle, assetName));
                    break;
                case BundleAssetTypes.Texture:
                    OnTextureLoadedEvt.Invoke(bundleData, GetTextureFormBundle(bundle, assetName));
                    break;
                default:
                    yield break;
            }
        }
        #endregion Prefab Loading

        /// <summary>
        /// Requires only a game id, not a loaded manifest. Unload(false) frees each bundle but
        /// keeps any assets already loaded from it; null entries are skipped before the dictionary
        /// is emptied.
        /// </summary>
        public void ClearBundleCache()
        {
            if (_gameId == null)
            {
                OnLoadErrorEvt.Invoke(new AssetLoaderError(AssetLoaderError.BundleError.MODEL_NOT_INITIALIZED, "AssetBundleLoader not initialized"));
                Logger.LogError("AssetBundleLoader not initialized", Logger.Channel.ASSET_LOADING);
                return;
            }

            foreach (AssetBundle bundle in assetBundleCache.Values)
            {
                if (bundle != null)
                {
                    bundle.Unload(false);
                }
            }
            assetBundleCache.Clear();
        }

        /// <summary>
        /// Must be called before any load. For a local manifest, the coroutine has no yield before
        /// deserializing, so StartCoroutine completes it within this call. An HTTP manifest is
        /// ready only after the download frames, and loads made before then fail the gate.
        /// </summary>
        public void InitLoader(string gameId, string assetRoot)
        {
            _gameId = gameId;
            _assetRootPath = assetRoot;
            GetDeserializedGameModel();
        }

        #region helpers
        /// <summary>
        /// Returns the first entry whose name matches with string ==, which is case-sensitive. When
        /// nothing matches, it raises NOT_FOUND itself before returning null.
        /// </summary>
        private AssetManifest_Bundle GetBundleData(string name)
        {
            AssetManifest_Bundle _bundlemodel = platformAssetBundleData.Find((AssetManifest_Bundle b) =>
            {
                return b.name == name;
            });

            if (_bundlemodel == null)
            {
                OnLoadErrorEvt.Invoke(new AssetLoaderError(AssetLoaderError.BundleError.NOT_FOUND, "Bundle not valid:" + name));
                Logger.LogError("Bundle not valid:" + name, Logger.Channel.ASSET_LOADING);
                return null;
            }
            return _bundlemodel;
        }

        /// <summary>
        /// Load returns an Object that is cast with "as", so a missing name and an asset of another
        /// type both give null. For example, asking for an AudioClip's name here yields null and
        /// ASSET_NOT_FOUND. The two helpers below work the same way.
        /// </summary>
        private GameObject GetGameObjectFromBundle(AssetBundle bundle, string prefabName)
        {
            GameObject go = bundle.Load(prefabName) as GameObject;
            if (go == null)
            {
                OnLoadErrorEvt.Invoke(new AssetLoaderError(AssetLoaderError.BundleError.ASSET_NOT_FOUND, "GetGameObjectFromBundle " + bundle.name + " " + prefabName));
                Logger.LogError("GetGameObjectFromBundle " + bundle.name + " " + prefabName, Logger.Channel.ASSET_LOADING);
                return null;
            }

            return go;
        }

        private AudioClip GetAudioClipFormBundle(AssetBundle bundle, string audioClipName)
        {
            AudioClip audioClip = bundle.Load(audioClipName) as AudioClip;
            if (audioClip == null)
            {
                OnLoadErrorEvt.Invoke(new AssetLoaderError(AssetLoaderError.BundleError.ASSET_NOT_FOUND, "GetAudioClipFormBundle " + bundle.name + " " + audioClipName));
                Logger.LogError("GetAudioClipFormBundle " + bundle.name + " " + audioClipName, Logger.Channel.ASSET_LOADING);
                return null;
            }

            return audioClip;
        }

        private Texture GetTextureFormBundle(AssetBundle bundle, string textureName)
        {
            Texture texture = bundle.Load(textureName) as Texture;
            if (texture == null)
            {
                OnLoadErrorEvt.Invoke(new AssetLoaderError(AssetLoaderError.BundleError.ASSET_NOT_FOUND, "GetTextureFormBundle " + bundle.name + " " + textureName));
                Logger.LogError("GetTextureFormBundle " + bundle.name + " " + textureName, Logger.Channel.ASSET_LOADING);
                return null;
            }

            return texture;
        }
        #endregion helpers

        #region TEST
        void TestInstancePrivate(string msg)
        {
            Logger.Log("AssetBundleLoader created: " + msg, Logger.Channel.ASSET_LOADING);
        }

        /// <summary>
        /// Goes through Instance, so calling it creates the singleton if none exists, then logs the
        /// message.
        /// </summary>
        public static void TestSingleton(string testMessage)
        {
            Instance.TestInstancePrivate(testMessage);
        }
        #endregion TEST
    }
}
