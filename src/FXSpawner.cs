/*
 * Answers the OnTriggerFX message that FXEventHandler sends on the same object. It plays soundClip
 * and spawns a prefab through GameManager, which removes it after autoDeleteSecs.
 */
using UnityEngine;

public class FXSpawner : MonoBehaviour 
{
	public GameObject prefab;
    public GameObject lowEndPrefab;
    public AudioClip soundClip;
	public bool breakOnSpawn;
	public bool spawnAtOrigin = true;
	public float autoDeleteSecs = 4.0f;
	
	private Transform thisTransform;
    private GameObject fxPrefab = null;

	void Awake()
	{
		thisTransform = transform;
        // Chosen once here: lowEndPrefab replaces prefab only on low-end devices, and only when it
        // is set.
        if (lowEndPrefab != null && QualityManager.isLowEndDevice) {
            fxPrefab = lowEndPrefab;
        } else {
            fxPrefab = prefab;
        }
	}
	
	void OnTriggerFX(EventParms parms)
	{        
        if(soundClip != null)
		{
			GameManager.Instance.PlaySound(soundClip, 0.8f);
		}

		if(fxPrefab != null)
		{
			if(spawnAtOrigin)
			{
				GameManager.Instance.StartFX(fxPrefab, Vector3.zero, Quaternion.identity, null, autoDeleteSecs);
			}
			else
			{
				GameManager.Instance.StartFX(fxPrefab, thisTransform.position, thisTransform.rotation, null, autoDeleteSecs);
			}
		}
	}
}
