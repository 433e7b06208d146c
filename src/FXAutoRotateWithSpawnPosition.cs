/*
 * Places its transform at spawnPosition in parent space on Awake, then spins it by rotateSpeeds
 * degrees per second around local axes. Spinning starts at once when autoStart is set; otherwise
 * the StartFX and StopFX messages control it.
 */
using UnityEngine;

public class FXAutoRotateWithSpawnPosition : MonoBehaviour
{
	private Transform thisTransform;
	
	private bool doRotate = false;
	
	public Vector3 spawnPosition = new Vector3(0.0f, 0.0f, 0.0f);
	public Vector3 rotateSpeeds = new Vector3( 0.0f, 25.0f, 0.0f );
	public bool autoStart = true;
	
	
	void Awake()
	{
		thisTransform = transform;
		// The position is set before any rotation runs, so the object spins in place at
		// spawnPosition.
		thisTransform.localPosition = spawnPosition;
		
		if( autoStart )
		{
			doRotate = true;
		}
	}
	
	void Update()
	{
		if( doRotate )
		{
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
