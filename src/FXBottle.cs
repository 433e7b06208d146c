using UnityEngine;
using System.Collections;

/// <summary>
/// A carnival bottle: it hides when hit, reports up to the manager, and on respawn drops from
/// respawnHeight back to its origin.
/// </summary>
public class FXBottle : MonoBehaviour
{
	public float			respawnHeight			= 0.5f;			// distance to drop after spawning
	public float			respawnMoveTimeSecs		= 0.25f;		// time to animate
	public bool				shakeCameraOnRespawn	= true;			// should the camera shake after spawn occurs
	public float			maxRespawnDelaySecs		= 0.25f;		// random delay before respawn occurs
	 
	public AudioClip		respawnSound;							// sound to play on respawn
	
	public Vector3 spawnPosition = new Vector3(0.0f, 0.0f, 0.0f);

	
	private Transform		thisTransform			= null;			// cache for _transform
	
	private Vector3			localOrigin				= Vector3.zero;	// starting position
	private Vector3			localSpawn				= Vector3.zero;	// ending position
	
	
	void Awake()
	{
		thisTransform = transform;
		thisTransform.localPosition = spawnPosition;
		
		localOrigin = thisTransform.localPosition;
		// The drop starts respawnHeight above the origin, so 0.5 gives a start 0.5 units up.
		localSpawn = localOrigin + ( Vector3.up * respawnHeight );
		
		ResetPosition();
	}

	void OnEnable()
	{
		ResetPosition();
	}
	
	void OnDisable()
	{
		StopAllCoroutines();
	}
	
	private void ResetPosition()
	{
		// Cancels any drop still running, so a re-enabled bottle is not moved by a stale
		// coroutine.
		StopAllCoroutines();
		renderer.enabled = true;
		thisTransform.localPosition = localOrigin;
	}
	
	private void OnNotify(GameObject ballObject)
	{
		renderer.enabled = false;
		// The one-second delay lets the smash play out before the manager checks whether every
		// bottle is down.
		Invoke( "OnBottleSmashed", 1.0f );
	}
	
	private void OnBottleSmashed()
	{
		SendMessageUpwards( "OnCheckCarnivalBottles", SendMessageOptions.DontRequireReceiver );
	}
	
	/// <summary>
	/// A bottle counts as alive while its renderer is shown.
	/// </summary>
	public bool IsStillAlive()
	{
		return renderer.enabled;	
	}
	
	public void Respawn()
	{
		StartCoroutine( DoRespawn() );
	}
	
	private IEnumerator DoRespawn()
	{
		// randomize delay to make multiple bottles drop at different times
		yield return new WaitForSeconds( Random.Range(0.0f, maxRespawnDelaySecs) );
		
		renderer.enabled = true;
		
		GameManager.Instance.PlaySound( respawnSound, 0.6f, EmitterChannel.Any, 0.0f, 1.0f, false );
		
		float elapsedTime = 0.0f;
		// t can pass 1 on the last frame, so SmoothStep has to accept values above 1.
		while( elapsedTime < respawnMoveTimeSecs )
		{
			elapsedTime += Time.deltaTime;
			
			float t = elapsedTime / respawnMoveTimeSecs;
			
			thisTransform.localPosition = GameUtils.SmoothStep( localSpawn, localOrigin, t );
				
			yield return 0;
		}
		
		if( shakeCameraOnRespawn )
		{
			GameManager.TriggerCameraShake( 0.005f, 0.75f, 75, 2, 1, null );
		}
	}
	
	private void StopFX()
	{
		// stop any running animations, etc when turn ends
		StopAllCoroutines();
	}
}
