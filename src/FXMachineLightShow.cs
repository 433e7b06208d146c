/*
 * A simpler light show: every score restarts defaultScoreAnim whatever its bonus flags, and
 * bonus-board activation swaps between bonusRoundIdleAnim and defaultIdleAnim. Awake puts idle
 * clips on looping layer 0 and all others on layer 1. OnDestroy removes the static event handlers.
 */
using UnityEngine;
using System;

public class FXMachineLightShow : MonoBehaviour {
    public AnimationClip defaultIdleAnim;
    public AnimationClip defaultScoreAnim;
    public AnimationClip bonusRoundIdleAnim;

    private Animation animator;

	void Awake()
	{	
		animator = GetComponent<Animation>();

        foreach (AnimationState animState in animator) {
            if (animState.name.ToLower().Contains("idle")) {
                // Set animation layer.
                animState.layer = 0;
                // Set animation wrap mode
                animState.wrapMode = WrapMode.Loop;
            }
            else {
                // Set animation layer.
                animState.layer = 1;
            }
        }

        GameManager.OnScoredWithPowerup += OnScore;
        GameManager.OnActivateBonusBoard += OnActivateBonusBoard;
    }

    void OnDestroy()
    {
        GameManager.OnScoredWithPowerup -= OnScore;
        GameManager.OnActivateBonusBoard -= OnActivateBonusBoard;
    }

    void OnScore(int hole, BonusFlags flags = BonusFlags.None)
    {
        if (defaultScoreAnim != null) {
            // Rewinds so a repeated score restarts the clip instead of letting it continue.
            animator[defaultScoreAnim.name].normalizedTime = 0;
            animator.CrossFade(defaultScoreAnim.name, 0.2f);
        }
    }

    void OnActivateBonusBoard(bool activated)
    {
        if (activated) {
            if (bonusRoundIdleAnim != null) {
                animator.CrossFade(bonusRoundIdleAnim.name);
            }
        } else {
            // Stops every enabled looping clip, including the bonus idle, before the default idle
            // fades in.
            StopLoopingAnims();
            if (defaultIdleAnim != null) {
                animator.CrossFade(defaultIdleAnim.name);
            }
        }
    }

    void StopLoopingAnims()
    {
        foreach (AnimationState animState in animator) {
            if (animState.enabled && animState.wrapMode == WrapMode.Loop) {
                animator.Stop(animState.name);
            }
        }
    }
}
