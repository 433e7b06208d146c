/*
 * Plays light-show clips on this object's Animation in response to GameManager scoring,
 * bonus-board and high-score events. Awake puts clips whose name contains "idle" on looping layer
 * 0 and all others on layer 1, so one-shot clips blend over the idle loop. A score picks a clip
 * from its bonus multiplier. The bonus board swaps between the active machine's bonus and default
 * shows. A new high score sets loopingSpecialAnim for specialAnimPlaySecs, and while it is set,
 * turning the board off leaves the current show alone.
 */
using UnityEngine;
using System;

public class FXAnimLightShow : MonoBehaviour {
    public AnimationClip defaultIdleAnim;
    public AnimationClip defaultScoreAnim;
    public AnimationClip bonus2xScoreAnim;
    public AnimationClip bonus3xScoreAnim;
    public AnimationClip bonus4xScoreAnim;
    public AnimationClip bonus6xScoreAnim;
    public AnimationClip bonus8xScoreAnim;
    public AnimationClip bonus9xScoreAnim;
    public AnimationClip bonus12xScoreAnim;
    public AnimationClip bonus16xScoreAnim;
    public AnimationClip bonusBallScoreAnim;
    public AnimationClip newHighScoreAnim;

    private Animation animator;
    /// <summary>
    /// True while the high-score clip holds the stage; only StopHighScoreAnim clears it.
    /// </summary>
    private bool loopingSpecialAnim;

    public float specialAnimPlaySecs = 5.0f;

	void Awake()
	{	
		animator = GetComponent<Animation>();

        if(animator == null) {
            Destroy(gameObject);
        }

        foreach (AnimationState animState in animator) {
            if (animState.name.ToLower().Contains("idle")) {
                // Set animation layer.
                animState.layer = 0;
                // Set animation wrap mode
                animState.wrapMode = WrapMode.Loop;
            }
            else if (animState.name.ToLower().Contains("_off")) {
                animState.layer = 1;
            }
            else {
                // Set animation layer.
                animState.layer = 1;
            }
        }

        // These are static events, so OnDestroy must remove the same handlers or the destroyed
        // component would keep receiving calls.
        GameManager.OnScoredWithPowerup += OnEventFired;
        GameManager.OnActivateBonusBoard += OnActivateBonusBoard;
        GameManager.OnNewHighScore += OnNewHighScore;
    }

    void OnDestroy()
    {
        GameManager.OnScoredWithPowerup -= OnEventFired;
        GameManager.OnActivateBonusBoard -= OnActivateBonusBoard;
        GameManager.OnNewHighScore -= OnNewHighScore;
    }

    void OnEventFired(int hole, BonusFlags flags = BonusFlags.None)
    {
        AnimationClip anim = GetAnimForBonusFlags(flags);
        
        if (anim != null) {
            // Rewinding first makes a clip that is already playing restart from its beginning
            // instead of carrying on.
            animator[anim.name].normalizedTime = 0;
            animator.CrossFade(anim.name, 0.2f);
        }
    }

    void OnActivateBonusBoard(bool activated)
    {
        Machine machine = GameManager.GetActiveMachine();
        if (machine != null) {
            if (activated) {
                AnimationClip anim = machine.GetBonusLightShowAnim();
                if (anim != null) {
                    animator.CrossFade(anim.name);
                }
            } else if (!loopingSpecialAnim) {
                // Stops the looping bonus show before fading to the default one.
                StopLoopingAnims();
                AnimationClip anim = machine.GetDefaultLightShowAnim();
                if (anim != null) {
                    animator.CrossFade(anim.name);
                }
            }
        }
    }

    public void CrossFadeOnMachineSelect(AnimationClip anim) {
        if (anim != null) {
            animator.CrossFade(anim.name);
        }
    }

    void OnNewHighScore(int hole, BonusFlags flags = BonusFlags.None)
    {
        if (newHighScoreAnim != null) {
            animator[newHighScoreAnim.name].normalizedTime = 0;
            animator.CrossFade(newHighScoreAnim.name, 0.2f);

            loopingSpecialAnim = true;
            // Invoke finds the method by name, so renaming StopHighScoreAnim breaks this call
            // without a compile error.
            Invoke("StopHighScoreAnim", specialAnimPlaySecs);
        }
    }

    void StopHighScoreAnim() {
        loopingSpecialAnim = false;
        OnActivateBonusBoard(false);
    }

    AnimationClip GetAnimForBonusFlags(BonusFlags flags)
    {
        // Display-only flags are removed so they cannot make a combination miss every case.
        flags &= ~(BonusFlags.ShowStars | BonusFlags.ShowTextPopus);

        // A bonus ball takes priority over any multiplier.
        if ((flags & BonusFlags.BonusBall) == BonusFlags.BonusBall) {
            return bonusBallScoreAnim;
        }
        else
        {
            // Lane and hole multipliers combine by product: BonusLane3x with Bonus4x gives 12x,
            // and BonusLane4x with Bonus2x gives 8x. Any set not listed, including None, gets
            // defaultScoreAnim.
            switch (flags) {
                case BonusFlags.Bonus2x:
                    return bonus2xScoreAnim;
                case BonusFlags.Bonus3x:
                    return bonus3xScoreAnim;
                case BonusFlags.Bonus4x:
                case BonusFlags.BonusLane2x | BonusFlags.Bonus2x:
                    return bonus4xScoreAnim;
                case BonusFlags.BonusLane2x | BonusFlags.Bonus3x:
                case BonusFlags.BonusLane3x | BonusFlags.Bonus2x:
                    return bonus6xScoreAnim;
                case BonusFlags.BonusLane2x | BonusFlags.Bonus4x:
                case BonusFlags.BonusLane4x | BonusFlags.Bonus2x:
                    return bonus8xScoreAnim;
                case BonusFlags.BonusLane3x | BonusFlags.Bonus3x:
                    return bonus9xScoreAnim;
                case BonusFlags.BonusLane3x | BonusFlags.Bonus4x:
                case BonusFlags.BonusLane4x | BonusFlags.Bonus3x:
                    return bonus12xScoreAnim;
                case BonusFlags.BonusLane4x | BonusFlags.Bonus4x:
                    return bonus16xScoreAnim;
                case BonusFlags.BonusLane2x:
                    return bonus2xScoreAnim;
                case BonusFlags.BonusLane3x:
                    return bonus3xScoreAnim;
                case BonusFlags.BonusLane4x:
                    return bonus4xScoreAnim;
                default:
                    return defaultScoreAnim;
            }
        }
    }

    void StopLoopingAnims()
    {
        foreach (AnimationState animState in animator) {
            // Only enabled looping states are stopped, which after Awake includes the idle clips.
            // One-shot clips keep playing.
            if (animState.enabled && animState.wrapMode == WrapMode.Loop) {
                animator.Stop(animState.name);
            }
        }
    }
}
