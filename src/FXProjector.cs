/*
 * Shows a rotating projector whose material fades to white when a score carries the ShowStars
 * flag, then fades to black and switches the projector off. Awake hides the projector and caches
 * its material. Scoring, OnToggleFX and machine selection then drive it. Each fade starts with
 * StopAllCoroutines, so an older fade-out cannot switch the projector off partway through a newer
 * show. On low-end devices it never fades in.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FXProjector : MonoBehaviour 
{
	private Transform thisTransform;
	private Projector projector;
	private Material material;
	
	public float displayTime = 1.5f;
	public float triggerFadeTime = 0.3f;
	public float toggleFadeTime = 0.5f;
	public float rotateSpeed = 10.0f;
	
	void Awake()
	{
		thisTransform = transform;
		
		projector = GetComponent<Projector>();
		if(projector != null)
		{
			projector.enabled = false;
			material = projector.material;
		}

		GameManager.OnScoredWithPowerup += OnPlayerScored;
		MachineManager.OnMachineSelected += OnMachineSelected;
	}

    void OnDestroy()
    {
        GameManager.OnScoredWithPowerup -= OnPlayerScored;
        MachineManager.OnMachineSelected -= OnMachineSelected;
    }

	void Update()
	{
		// Spins around its own vertical axis at rotateSpeed degrees per second.
		thisTransform.RotateAround(thisTransform.position, Vector3.up, rotateSpeed * Time.deltaTime);
	}

    void OnMachineSelected(MachineId selectedMachineId)
    {
        Machine machine = GameManager.GetMachineManager().GetActiveMachine();
        if (machine != null) {
            // The id argument is unused; the texture comes from the manager's active machine.
            material.SetTexture("_ShadowTex", machine.GetProjectorTexture());
        }
    }

	void OnPlayerScored(int hole, BonusFlags flags)
	{
		if(projector != null && (flags & BonusFlags.ShowStars) == BonusFlags.ShowStars && !QualityManager.isLowEndDevice)
		{
			StopAllCoroutines();
			StartCoroutine(FadeIn(triggerFadeTime));
			// Both coroutines start together, so the delay counts from the trigger. With the
			// defaults it fades in for 0.3 s, stays white until 1.5 s, then takes 0.3 s to reach
			// black.
			StartCoroutine(DelayedFadeOut(triggerFadeTime, displayTime));
		}
	}
	
	IEnumerator FadeIn(float fadeTime)
	{
		projector.enabled = true;
		float elapsedTime = 0.0f;
		// Starts from the current color, so an interrupted fade-out turns back smoothly.
		Color startColor = material.color;
		
		while(elapsedTime < fadeTime)
		{
			elapsedTime += Time.deltaTime;
			material.color = Color.Lerp(startColor, Color.white, Mathf.Clamp01(elapsedTime / fadeTime));
			yield return 0;
		}
	}
	
	void OnToggleFX(bool enable)
	{
		if(projector != null && !QualityManager.isLowEndDevice)
		{
			StopAllCoroutines();
			
			if(enable)
			{
				StartCoroutine(FadeIn(toggleFadeTime));
			}
			else
			{
				StartCoroutine(DelayedFadeOut(toggleFadeTime, 0.0f));
			}
		}
	}
	
	IEnumerator DelayedFadeOut(float fadeTime, float delaySecs)
	{
		yield return new WaitForSeconds(delaySecs);
		
		float elapsedTime = 0.0f;
		
		while(elapsedTime < fadeTime)
		{
			elapsedTime += Time.deltaTime;
			material.color = Color.Lerp(Color.white, Color.black, Mathf.Clamp01(elapsedTime / fadeTime));
			yield return 0;
		}
		
		projector.enabled = false;
	}
}
