using UnityEngine;

/// <summary>
/// Pushes the ball outward from whichever gutter it enters, judged by the sign of the ball's world
/// x, with no minimum speed.
/// </summary>
public class FXGutterBumper : MonoBehaviour
{
	public int    			points						= 100;			// hints for particles (who knows what else)
	public float			bumperForceLow				= 8.0f;			// min force given to incoming ball on hit
	public float			bumperForceHigh				= 8.5f;			// max force given to incoming ball on hit
	public Vector3			leftForceVector				= new Vector3( -0.8f, 0.1f, 0.1f );
	public Vector3			rightForceVector			= new Vector3( 0.8f, 0.1f, 0.1f );
	public AudioClip		bumpSound;
	
	private Vector3			leftForce					= Vector3.zero;
	private Vector3			rightForce					= Vector3.zero;
	
	private float			flashSecs					= 0.1f;			// how long to leave the bumper flashed after a hit
	
	
	private Transform		thisTransform				= null;			// cache for _transform
	private Material		material					= null;			// material to brighten/dim


	void Awake()
	{
		thisTransform = transform;
		
		// The vectors are normalized, so the strength comes only from the random force range, 8 to
		// 8.5.
		leftForce = leftForceVector.normalized;
		rightForce = rightForceVector.normalized;
		
		if( thisTransform.parent.renderer != null )
		{
			material = thisTransform.parent.renderer.material;
		}
	}
	
	private void OnTriggerEnter( Collider other )
	{	
		// Assumes everything that enters this trigger has a Ball.
		Ball ball = other.GetComponent<Ball>();
		
		// The split is at world x of 0, so the course has to be centered on the origin.
		if( other.transform.position.x < 0.0f ) // left gutter
		{
			ball.ApplyBumperForce( leftForce * Random.Range(bumperForceLow, bumperForceHigh) );
		}
		else
		{
			ball.ApplyBumperForce( rightForce * Random.Range(bumperForceLow, bumperForceHigh) );
		}
		
		GameManager.Instance.PlaySound( bumpSound, 0.8f, EmitterChannel.Any, 0.0f, 1.0f, false );
		
		GameManager.Instance.OnScoreBumperPoints( points, BonusFlags.ShakeCamera );
		
		FlashBumper();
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
