using UnityEngine;

public class UILoadingAnim : MonoBehaviour
{
	private Animation animator;
	private AnimationState anim;

    // Normally, when we re-open the Loading Panel, the number of loading dots
    // we have visible will always be different.
    // Here we attempt to maintain that state across multiple instantiations.
    static float lastNormalizedTime=0;

	private void Awake()
	{
		animator = animation;
		if (animator == null)
		{
			Destroy(this);
		}
		else
		{
			anim = animation[animator.clip.name];
            anim.wrapMode = WrapMode.Loop;
		}
	}

	private void OnEnable()
	{
	    // Adding one fixed step moves on a little from the saved phase instead of repeating the
	    // last frame.
	    anim.normalizedTime = lastNormalizedTime + Time.fixedDeltaTime;
	}

	void FixedUpdate()
    {
        lastNormalizedTime = anim.normalizedTime;
    }
}
