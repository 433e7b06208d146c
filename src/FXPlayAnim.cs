using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Plays a particular animation on an Animation component when a scoring event happens.
/// </summary>
public class FXPlayAnim : FXEventHandler 
{
	public AnimationClip overrideAnim;
	public AudioClip overrideSound;
	public float overridePlayTime;
	public bool skipIfAlreadyPlaying;
	
	private Animation animator;
	private List<AnimationState> anims = new List<AnimationState>();

	void Awake()
	{
		animator = GetComponent<Animation>();
		
		if(animator == null)
		{
			Destroy(gameObject);
		}
		
		foreach(AnimationState animState in animator)
		{
			if(animState.name.ToLower().Contains("idle")) {
				// Set animation layer.
				animState.layer = 0;
			}
			else if (animState.name.ToLower().Contains("_off")) {
				animState.layer = 1;
			}
			else {
				// Set animation layer.
				animState.layer = 1;
				// Only non-idle, non-off clips are candidates for random play.
				anims.Add(animState);
			}
		}
	}
	
	/// <summary>
	/// Plays a random Animation (clip) when this type of event occurs.
	/// </summary>
	/// <param name="hole">Scoring hole</param>
	/// <param name="flags">Scoring bonus flags</param>
	protected override void OnEventFired(int hole, BonusFlags flags = BonusFlags.None)
	{
		if(base.IsFiltered(flags) == false) {
			if(overrideAnim != null) {
				PlayOverride();
			}
			else {
				// Range with int bounds excludes the maximum; an empty list makes anims[index]
				// throw.
				int index = UnityEngine.Random.Range(0, anims.Count);
				AnimationState animState = animator[anims[index].name];
				// Skips if the chosen clip is between 10% and 90% through, so a busy clip is not
				// restarted mid-play.
				if(skipIfAlreadyPlaying && animState.normalizedTime > 0.1f && animState.normalizedTime < 0.9f) {
					return;
				}
				animState.normalizedTime = 0;
				animator.CrossFade(anims[index].name, 0.2f);
			}
		}
	}

    protected override void OnNotify(GameObject caller)
	{
		PlayOverride();
	}
	
	void PlayOverride()
	{
		if(overrideAnim != null)
		{
			animator[overrideAnim.name].normalizedTime = 0;
			animator.CrossFade(overrideAnim.name, 0.2f);

			if(overridePlayTime > 0.0f) {
				// Plays a stopped animation of same name, with "_Off" suffix, if it exists.
				StartCoroutine(StopOverrideAnim(overrideAnim.name, overridePlayTime));
			}
		}
		
		if(overrideSound != null)
		{
            GameManager.Instance.PlaySound(overrideSound, 0.8f);
        }
	}
	
	IEnumerator StopOverrideAnim(string animName, float delaySecs)
	{
		yield return new WaitForSeconds(delaySecs);
		animator.Stop(animName);

        // Samples the first frame of the "_Off" clip, or of the clip itself if none exists, to
        // leave the object in its rest pose.
        AnimationState stopAnim = animator[animName + "_Off"];
        if(stopAnim == null) {
            stopAnim = animator[animName];
        }
        stopAnim.enabled = true;
        stopAnim.weight = 1.0f;
        stopAnim.normalizedTime = 0.0f;
        animator.Sample();
        // Disabled after sampling so the pose holds without the clip playing on.
        stopAnim.enabled = false;
    }
}
