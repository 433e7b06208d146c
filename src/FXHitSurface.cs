/*
 * Flashes the renderer's tint when hit. The renderer stays hidden until a hit, is shown while
 * _TintColor blends between colorOff and colorOn along flashCurve for flashTimeSecs, and is then
 * hidden again. A visible renderer marks a flash in progress, so hits during it are ignored. The
 * material instance it drives is destroyed with the component.
 */
using UnityEngine;
using System.Collections;

public class FXHitSurface : MonoBehaviour
{
	private Transform thisTransform;
	private Material material;
	
	private bool isFlashing;								// whether we're currently animating
	
	public Color colorOff = new Color( 1.0f, 1.0f, 1.0f, 0.0f );
	public Color colorOn = new Color( 1.0f, 1.0f, 1.0f, 1.0f );
	public float flashTimeSecs = 0.25f;						// time for one flash
	/// <summary>
	/// The default curve runs 0, 1, 0, 1, 0 at quarter steps, so each flash pulses twice. At 0.25 s
	/// the peaks fall at 0.0625 s and 0.1875 s.
	/// </summary>
	public AnimationCurve flashCurve = new AnimationCurve(
		new Keyframe(0.00f, 0.0f),
		new Keyframe(0.25f, 1.0f),
		new Keyframe(0.50f, 0.0f),
		new Keyframe(0.75f, 1.0f),
		new Keyframe(1.00f, 0.0f));
	
	public AudioClip hitSound;								// sound to play when flashing starts
	
	
	void Awake()
	{
		thisTransform = transform;
		
		// create a copy of this class' material so we don't affect others
		material = renderer.material;
	}
	
	void OnDestroy()
	{
		if( material != null )
		{
			// Reading renderer.material creates a per-renderer copy that Unity does not free on
			// its own, so it is destroyed here.
			Object.DestroyImmediate( material );
		}
	}
	
	void OnEnable()
	{
		renderer.enabled = false;
	}
	
	void OnDisable()
	{
		StopAllCoroutines();
		// Hiding the renderer here also clears the in-progress marker, since the stopped coroutine
		// can no longer hide it.
		renderer.enabled = false;
	}
	
	private void OnNotify(GameObject ballObject)
	{
		// renderer.enabled serves as the busy check, so a second hit while the flash runs is
		// ignored.
		if( renderer.enabled ) return;
		
		if( hitSound != null )
		{
			GameManager.Instance.PlaySound( hitSound, 0.8f, EmitterChannel.Any, 0.0f, 1.0f, false );
		}
		
		StartCoroutine( FlashOnHit() );
	}
	
	private IEnumerator FlashOnHit()
	{
		float elapsedTime = 0.0f;
		renderer.enabled = true;
		material.SetColor("_TintColor", colorOff);
		
		while( elapsedTime < flashTimeSecs )
		{
			elapsedTime += Time.deltaTime;
			
			float t = elapsedTime / flashTimeSecs;
			
			float curveVal = flashCurve.Evaluate( t );
			
			material.SetColor("_TintColor", Color.Lerp(colorOff, colorOn, curveVal));
				
			yield return 0;
		}
		
		// The last frame's t may stop short of or pass 1, so the off colour is set explicitly
		// before hiding.
		material.SetColor("_TintColor", colorOff);
		renderer.enabled = false;
	}
}
