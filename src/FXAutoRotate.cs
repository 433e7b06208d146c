/*
 * Spins its transform every frame by rotateSpeeds degrees per second on local axes. With autoStart
 * set it spins from Awake and ignores StartFX and StopFX; otherwise those messages switch the spin
 * on and off.
 */
using UnityEngine;

public class FXAutoRotate : MonoBehaviour
{
	private Transform thisTransform;
	
	private bool doRotate = false;
	
	public Vector3 rotateSpeeds = new Vector3( 0.0f, 25.0f, 0.0f );
	public bool autoStart = true;
	
	
	void Awake()
	{
		thisTransform = transform;
		
		if( autoStart )
		{
			doRotate = true;
		}
	}
	
	void Update()
	{
		if( doRotate )
		{
			// Multiplying by deltaTime makes the speed per second. For example, the default 25 on
			// Y gives a full turn in 14.4 seconds.
			thisTransform.Rotate( rotateSpeeds * Time.deltaTime );
		}
	}
	
	void StartFX()
	{
		if( !autoStart )
		{
			doRotate = true;
		}
	}
	void StopFX()
	{
		if( !autoStart )
		{
			doRotate = false;
		}
	}
}
