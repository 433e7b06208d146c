using UnityEngine;
using Cymetec.GDK;

/// <summary>
/// Only one of these should ever exist in your project.
/// It should be the first thing that is loaded in your project
/// to initialize the AssetBundleLoader and ready things up.
/// Contains examples of how to call for an asset bundle and access
/// these asset bundles once they are loaded.
/// </summary>
public class AssetLoaderExample : MonoBehaviour
{
    [Tooltip("The unique identifier for a game being worked on at Cymetec. Typically used to classify analytic trackables.")]
    public string GameId = "fooGame";

    private void Start()
    {
        // Unity calls OnEnable before Start, so every handler is already subscribed when the
        // loader is initialised.
        AssetBundleLoader.Instance.InitLoader(GameId, string.Empty);
    }

    private void OnEnable()
    {
        // These events are static, so each delegate keeps this component reachable; every
        // subscription needs its removal in OnDisable, or a disabled or destroyed component keeps
        // getting callbacks.
        AssetBundleLoader.OnPrefabAssetBundleLoadedEvt += HandlePrefabBundleLoaded;
        AssetBundleLoader.OnSceneAssetBundleLoadedEvt += HandleSceneBundleLoaded;
        AssetBundleLoader.OnPrefabLoadedEvt += HandlePrefabLoaded;
        AssetBundleLoader.OnAudioClipLoadedEvt += HandleAudioClipLoaded;
        AssetBundleLoader.OnTextureLoadedEvt += HandleTextureLoaded;
        AssetBundleLoader.OnLoadProgressEvt += HandleLoadProgress;
        AssetBundleLoader.OnLoadErrorEvt += HandleAssetBundleLoaderErrors;
    }

    private void OnDisable()
    {
        AssetBundleLoader.OnPrefabAssetBundleLoadedEvt -= HandlePrefabBundleLoaded;
        AssetBundleLoader.OnSceneAssetBundleLoadedEvt -= HandleSceneBundleLoaded;
        AssetBundleLoader.OnPrefabLoadedEvt -= HandlePrefabLoaded;
        AssetBundleLoader.OnAudioClipLoadedEvt -= HandleAudioClipLoaded;
        AssetBundleLoader.OnTextureLoadedEvt -= HandleTextureLoaded;
        AssetBundleLoader.OnLoadProgressEvt -= HandleLoadProgress;
        AssetBundleLoader.OnLoadErrorEvt -= HandleAssetBundleLoaderErrors;
    }

    /// <summary>
    /// OnGUI can run several times a frame, but GUI.Button is true only for the click event, so
    /// each press sends one request.
    /// </summary>
    private void OnGUI()
    {
        // Buttons are 50 pixels high and stepped 60 apart, leaving a 10-pixel gap: the fifth
        // starts at y = 240.
        if (GUI.Button(new Rect(0, 0, 400, 50), "Load test_scene"))
        {
            AssetBundleLoader.Instance.LoadSceneAssetBundleViaWWW("test_scene_bundle", true);
        }

        if (GUI.Button(new Rect(0, 60, 400, 50), "Load test_prefab_bundle"))
        {
            AssetBundleLoader.Instance.LoadAssetBundleViaWWW("test_prefab_bundle", true);
        }

        if (GUI.Button(new Rect(0, 120, 400, 50), "Load test_prefab_bundle - Ball Prefab"))
        {
            AssetBundleLoader.Instance.LoadAssetViaWWW("test_prefab_bundle", "Machine_Classic", BundleAssetTypes.Prefab, true);
        }

        if (GUI.Button(new Rect(0, 180, 400, 50), "Load test_audio_bundle - ball_score_01 AudioClip"))
        {
            AssetBundleLoader.Instance.LoadAssetViaWWW("test_audio_bundle", "ball_score_01", BundleAssetTypes.AudioClip, true);
        }

        if (GUI.Button(new Rect(0, 240, 400, 50), "Load test_texture_bundle - arcade_background Texture"))
        {
            AssetBundleLoader.Instance.LoadAssetViaWWW("test_texture_bundle", "arcade_background", BundleAssetTypes.Texture, true);
        }
    }

    /// <summary>
    /// A Scene AssetBundle has been loaded, do any additional scene setup/logic if
    /// necessary, then call Application.LoadLevel(name of scene)
    /// </summary>
    private void HandleSceneBundleLoaded(AssetManifest_Bundle bundleData)
    {
        Debug.Log("HandlePrefabBundleLoaded " + bundleData.bundleName);
        // The level is chosen by name, not taken from bundleData.
        Application.LoadLevel("Archipelago");
    }

    /// <summary>
    /// A Prefab AssetBundle has been loaded, do something with the prefab.
    /// </summary>
    private void HandlePrefabBundleLoaded(AssetManifest_Bundle bundleModel, AssetBundle bundle)
    {
        Debug.Log("HandlePrefabBundleLoaded");
        // The as cast gives null if the bundle has no GameObject named Hole, and Instantiate then
        // throws.
        GameObject go = bundle.Load("Hole") as GameObject;

        Instantiate(go);
    }

    /// <summary>
    /// HandlePrefabLoaded.
    /// </summary>
    private void HandlePrefabLoaded(AssetManifest_Bundle bundleModel, GameObject go)
    {
        Debug.Log("HandlePrefabLoaded");
        // Instantiate places a copy in the scene; the loaded prefab is left as it is.
        Instantiate(go);
    }

    /// <summary>
    /// HandleAudioClipLoaded.
    /// </summary>
    private void HandleAudioClipLoaded(AssetManifest_Bundle bundleModel, AudioClip ac)
    {
        Debug.Log("HandleAudioClipLoaded");
        // Camera.main is null when no camera carries the MainCamera tag, which makes this line
        // throw.
        AudioSource.PlayClipAtPoint(ac, Camera.main.transform.position);
    }

    /// <summary>
    /// HandleTextureLoaded.
    /// </summary>
    private void HandleTextureLoaded(AssetManifest_Bundle bundleModel, Texture tex)
    {
        Debug.Log("HandleTextureLoaded - do something with the texture here");
    }
    
    /// <summary>
    /// HandleLoadProgress.
    /// </summary>
    private void HandleLoadProgress(AssetManifest_Bundle bundleModel, float progress)
    {
        Debug.Log(string.Format("HandleLoadProgress for {0} at {1}", bundleModel.name, progress));
    }

    /// <summary>
    /// HandleAssetBundleLoaderErrors.
    /// </summary>
    private void HandleAssetBundleLoaderErrors(AssetLoaderError error)
    {
        // the model may be null for certain error cases
        if (error.BundleModel != null)
        {
            Debug.Log(string.Format("HandleAssetBundleLoaderErrors {0} for {1}", error.ErrorType.ToString(), error.BundleModel.name));
        }
        else
        {
            Debug.Log(string.Format("HandleAssetBundleLoaderErrors {0} ", error.ErrorType.ToString()));
        }
    }
}
