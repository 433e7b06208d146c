using UnityEngine;

// This is basically a custom version of UIAutoFader, en lieu of the method Action
// being defined in our encrypted blob and the method OnWillShow.
// Also, we need to support an arbitrary delay before disappearing.
public class UIHintFader: MonoBehaviour
{
    public float delaySecs = 3f;

	/// <summary>
	/// Cancelling first restarts the countdown, so repeated shows never queue more than one hide.
	/// </summary>
	void OnWillShow()
	{
		CancelInvoke("DelayedHide");
		Invoke("DelayedHide", delaySecs);
	}

	void OnWillHide()
	{
		CancelInvoke("DelayedHide");
	}

	void DelayedHide()
	{
		UIMachineSelectHint.HidePowerUpHint();
	}
}
