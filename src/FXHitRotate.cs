/*
 * On a hit notification, swings the transform from its starting local angles toward startingAngles
 * + moveAngles and back, following moveCurve over moveTimeSecs. Hits are ignored until the swing
 * ends. The starting angles are read once in Awake; OnEnable stops any swing and snaps back to
 * them, and OnDisable stops the swing where it is.
 */
using UnityEngine;
using System.Collections;

public class FXHitRotate : MonoBehaviour
{
	private Transform thisTransform;
	
	private bool isRotating;							// whether we're currently animating
	
	public Vector3 moveAngles = new Vector3( 90.0f,0.0f,0.0f );
	public float moveTimeSecs = 1.2f;					// time to reach end position
	/// <summary>
	/// Gives the weight from start (0) to destination (1) over normalised time. The default peaks a
	/// quarter of the way in, 0.3 s into 1.2 s, and then eases back to the start.
	/// </summary>
	public AnimationCurve moveCurve = new AnimationCurve(
		new Keyframe(0.0f,   0.0f),
		new Keyframe(0.25f,  1.0f),
		new Keyframe(1.0f,   0.0f));
	public AudioClip hitSound;							// sound to play when rotating starts
	
	private Vector3 startingAngles = Vector3.zero;
	private Vector3 destAngles = Vector3.zero;
	
	
	void Awake()
	{
		thisTransform = transform;
		
		startingAngles = thisTransform.localRotation.eulerAngles;
		destAngles = startingAngles + moveAngles;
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
		StopAllCoroutines();
		isRotating = false;
		thisTransform.localRotation = Quaternion.Euler( startingAngles );
	}
	
	private void OnNotify(GameObject ballObject)
	{
		// Hits during a swing are dropped, so a running swing is never restarted or doubled.
		if( isRotating ) return;
		
		if( hitSound != null )
		{
			GameManager.Instance.PlaySound( hitSound, 0.8f, EmitterChannel.Any, 0.0f, 1.0f, false );
		}
		
		StartCoroutine( RotateOnHit() );
	}
	
	private IEnumerator RotateOnHit()
	{
		isRotating = true;
		
		float elapsedTime = 0.0f;
		while( elapsedTime < moveTimeSecs )
		{
			elapsedTime += Time.deltaTime;
			
			float t = elapsedTime / moveTimeSecs;
			
			float curveVal = moveCurve.Evaluate( t );
			
			// Angles are blended as Euler vectors rather than quaternions. With the default 90
			// degrees on X, the object reaches 90 degrees at the curve's peak.
			thisTransform.localRotation = Quaternion.Euler( Vector3.Lerp( startingAngles, destAngles, curveVal ) );
				
			yield return 0;
		}
		
		isRotating = false;
	}
}
