/*
 * Fades the in-game UI panel in or out in response to UIBasePanel's pause-button event, starting
 * hidden at alpha 0. Showing waits 0.3 s, plays the show animation and fades to 1. Hiding stops
 * all coroutines and the animation, then fades to 0. The visible and fadingOut flags stop a show
 * request from restarting a panel that is already shown, while still letting a fade-out be
 * reversed.
 */
using UnityEngine;
using System.Collections;
using Cymetec.GDK;

public class UIInGamePanel : UIAutoEnablePanel
{
	private UIPanelAlpha panelAlpha;
	private Animation animator;
    private bool visible;
    private bool fadingOut;

	private void Start()
	{
	    panelAlpha = GetComponent<UIPanelAlpha>();
        animator = animation;
        animator["UI_Powerups_Show"].speed = 1.5f;

        UIBasePanel.OnEnablePauseButton += OnEnableInGameUI;

        if (panelAlpha != null)
	    {
	        panelAlpha.SetAlpha(0f);
	    }
	}

    private void OnDestroy()
	{
        UIBasePanel.OnEnablePauseButton -= OnEnableInGameUI;
	}

    private void OnEnableInGameUI(bool enable)
	{
        if (enable)
        {
            if (!visible || fadingOut)
            {
                StopCoroutine("FadePanel");
                fadingOut = false;
                StartCoroutine(DelayedEnable());
            }
        }
        else
        {
            StopAllCoroutines();

            animator.Stop();

            if (visible)
            {
                fadingOut = true;
                StartCoroutine("FadePanel", 0f);
            }
        }
	}

    private IEnumerator DelayedEnable()
	{
		yield return new WaitForSeconds(0.3f);
		animator.Play("UI_Powerups_Show");
		StartCoroutine("FadePanel", 1f);
	}

	private IEnumerator FadePanel(float toAlpha)
	{
		if (toAlpha > 0f)
        {
            visible = true;
        }

		float fromAlpha = panelAlpha.alpha;
		float fadeTime = 0.25f;
		float elapsedTime = 0;
		// Real time is unaffected by Time.timeScale, so the fade runs at the same speed whatever
		// the time scale is.
		float startTime = Time.realtimeSinceStartup;

		while(elapsedTime < fadeTime)
		{
			elapsedTime = Time.realtimeSinceStartup - startTime;
			float t = elapsedTime / fadeTime;

			panelAlpha.SetAlpha(Mathf.Clamp01(Mathf.Lerp(fromAlpha, toAlpha, t)));

			yield return 0;
		}

		// The flags are cleared only after a fade to 0 finishes.
		if (toAlpha == 0f)
        {
            visible = false;
            fadingOut = false;
        }
	}
}
