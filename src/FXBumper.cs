using UnityEngine;

/// <summary>
/// Pushes a ball that enters fast enough, plays a sound, scores points and briefly brightens the
/// parent material.
/// </summary>
public class FXBumper : MonoBehaviour
{
	public int    			points						= 100;			// hints for particles (who knows what else)
	public float			minVelocitySquared			= 2.0f;			// min velocity of ball that volume will trigger on
	public float			bumperForceLow				= 2.0f;			// min force given to incoming ball on hit
	public float			bumperForceHigh				= 3.0f;			// max force given to incoming ball on hit
	public AudioClip		bumpSound;
	
	private float			flashSecs					= 0.1f;			// how long to leave the bumper flashed after a hit
	
	
	private Transform		thisTransform				= null;			// cache for _transform
	private Material		material					= null;			// material to brighten/dim


	void Awake()
	{
		thisTransform = transform;
		
		// Needs a parent transform. The flash is skipped when the parent has no renderer.
		if( thisTransform.parent.renderer != null )
		{
			material = thisTransform.parent.renderer.material;
		}
	}
	
	private void OnTriggerEnter( Collider other )
	{	
		Ball ball = other.GetComponent<Ball>();
		
		// Compares squared speed, so 2.0 means a speed of about 1.41.
		if( ball.GetVelocitySquared() > minVelocitySquared )
		{
			Vector3 ballDir = ( thisTransform.position - ball.transform.position ).normalized;
			// The two cross products project the direction onto the plane of the bumper's up axis,
			// so the push has no vertical part.
			Vector3 rightDir = Vector3.Cross( ballDir, thisTransform.up );
			Vector3 outDir = Vector3.Cross( rightDir, thisTransform.up );
			
			float force = Random.Range(bumperForceLow, bumperForceHigh);
			// About 30% of hits get half force, so 2 to 3 becomes 1 to 1.5.
			force *= Random.value < 0.3f ? 0.5f : 1.0f;
			
			ball.ApplyBumperForce( outDir * force );
			
			GameManager.Instance.PlaySound( bumpSound, 0.8f, EmitterChannel.Any, 0.0f, 1.0f, false );
			
			GameManager.Instance.OnScoreBumperPoints( points, BonusFlags.ShakeCamera );
			
			FlashBumper();
		}
	}
	
	void FlashBumper()
	{
		if( material != null )
		{
			material.SetFloat( "_Brightness", 2.0f );
			
			Invoke("ResetBumper", flashSecs);
		}
	}
	void ResetBumper()
	{
		material.SetFloat( "_Brightness", 1.0f );
	}
}
