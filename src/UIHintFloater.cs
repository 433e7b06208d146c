/*
 * When shown, resets its anchor to the offset it had at Awake. After delaySecs it tweens the
 * anchor over one second to one of two end offsets, using the arcade one when
 * UIMachineSelectPanel.isMyArcade is set.
 */
using UnityEngine;

public class UIHintFloater : MonoBehaviour
{
    public Vector2 endingOffset = Vector2.zero;
    public Vector2 endingArcadeOffset = Vector2.zero;
    public float delaySecs = 2f;

    private Vector2 startingOffset = Vector2.zero;

	private UIAnchor anchor;

    private void Awake()
    {
        anchor = GetComponent<UIAnchor>();
        startingOffset = anchor.relativeOffset;
    }

	// UIAutoFadePanel events
	void OnWillShow()
	{
		Reset();
		Invoke("DelayedFloatUp", delaySecs);
	}

	void DelayedFloatUp()
	{
        Vector2 destination = UIMachineSelectPanel.isMyArcade ? endingArcadeOffset : endingOffset;

        UITweener tweener = TweenAnchor.Begin(gameObject, 1.0f, destination);
		if (tweener != null)
		{
			tweener.method = UITweener.Method.EaseInOut;
			tweener.style = UITweener.Style.Once;
		}
	}

	/// <summary>
	/// Also cancels a pending float and disables any leftover tween, so each show restarts from the
	/// starting offset.
	/// </summary>
	private void Reset()
	{
	    anchor.relativeOffset = startingOffset;

	    CancelInvoke("DelayedFloatUp");

		UITweener tween = GetComponent<UITweener>();
		if (tween != null)
		{
			tween.Reset();
			tween.enabled = false;
		}
	}
}
