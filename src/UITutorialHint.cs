using UnityEngine;

/// <summary>
/// Marks a hint of the tutorial with the step it belongs to. The tutorial panel tells it when its
/// page fades in and when it fades out; a hint with an animation plays it from the start while it
/// is shown and stops it once the fade-out is over.
/// </summary>
public class UITutorialHint : MonoBehaviour
{
	public TutorialState hint;

	/// <summary>
	/// Matches the panel's 0.25 second widget fade.
	/// </summary>
	private const float fadeOutSecs = 0.25f;

	public void OnFadeIn()
	{
		CancelInvoke("StopAnimation");

		Animation anim = animation;
		if (anim != null && anim.clip != null)
		{
			anim.Rewind(anim.clip.name);
			anim.Play(anim.clip.name);
		}
	}

	public void OnFadeOut()
	{
		CancelInvoke("StopAnimation");
		Invoke("StopAnimation", fadeOutSecs);
	}

	private void StopAnimation()
	{
		Animation anim = animation;
		if (anim != null)
		{
			anim.Stop();
		}
	}
}
