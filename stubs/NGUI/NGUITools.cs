// Stand-in for the NGUI UI library: NGUITools, the static helpers (activation, parent lookup, UI sounds, camera per layer). Nothing is drawn.
using UnityEngine;

public static class NGUITools
{
	private static AudioSource soundSource;

	/// <summary>The first component T on the object or one of its parents, or null.</summary>
	public static T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null)
		{
			return null;
		}
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			T comp = t.GetComponent<T>();
			if (comp != null)
			{
				return comp;
			}
		}
		return null;
	}

	/// <summary>
	/// Activating turns on the object and everything under it; deactivating turns off the object
	/// itself (its children stay active underneath it).
	/// </summary>
	public static void SetActive(GameObject go, bool state)
	{
		if (go == null)
		{
			return;
		}
		if (state)
		{
			Transform t = go.transform;
			for (int i = 0; i < t.childCount; ++i)
			{
				SetActive(t.GetChild(i).gameObject, true);
			}
		}
		go.SetActive(state);
	}

	public static void SetActiveSelf(GameObject go, bool state)
	{
		if (go != null)
		{
			go.SetActive(state);
		}
	}

	/// <summary>Applies SetActive to each direct child, leaving the object itself as it is.</summary>
	public static void SetActiveChildren(GameObject go, bool state)
	{
		if (go == null)
		{
			return;
		}
		Transform t = go.transform;
		for (int i = 0; i < t.childCount; ++i)
		{
			SetActive(t.GetChild(i).gameObject, state);
		}
	}

	public static bool GetActive(GameObject go)
	{
		return go != null && go.activeInHierarchy;
	}

	/// <summary>Plays the clip on one AudioSource kept on a persistent object; null clip plays nothing.</summary>
	public static AudioSource PlaySound(AudioClip clip)
	{
		if (clip == null)
		{
			return null;
		}
		if (soundSource == null)
		{
			GameObject go = new GameObject("NGUITools Sound");
			UnityEngine.Object.DontDestroyOnLoad(go);
			soundSource = go.AddComponent<AudioSource>();
		}
		soundSource.clip = clip;
		soundSource.Play();
		return soundSource;
	}

	/// <summary>The first camera whose culling mask holds the layer, else the main camera.</summary>
	public static Camera FindCameraForLayer(int layer)
	{
		int mask = 1 << layer;
		Camera[] cameras = Camera.allCameras;
		for (int i = 0; i < cameras.Length; ++i)
		{
			if (cameras[i] != null && (cameras[i].cullingMask & mask) != 0)
			{
				return cameras[i];
			}
		}
		return Camera.main;
	}
}
