/*
 * Shows a series of onboarding messages one at a time on a shared panel. The OnShowMachineNUX
 * event activates the panel and every message, resets the sequence and calls NextMessage. Each
 * NextMessage call is throttled by real time; it fades the next message in and the rest out
 * through FadePanel coroutines, and it hides the panel once the index passes the last message.
 */
using UnityEngine;
using System.Collections;

public class UIMachineNUXPanel : UIAutoEnablePanel
{
    public UIPanelAlpha[]   nuxMessages;
    private UIPanel         panel;
    private float           lastClickTime = 0f;
    private int             currentMessageIndex = -1;
    private float           allowClickTime = 1f;

    void Awake()
    {
		GameManager.OnShowMachineNUX += OnShowMachineNUX;
    }

    void Start()
    {
        panel = transform.FindChild("OffsetPanel").GetComponent<UIPanel>();

        // Hide all the messages and the panel.
        foreach (UIPanelAlpha panelAlpha in nuxMessages)
        {
            panelAlpha.alpha = 0f;
        }

        panel.alpha = 0f;
        panel.gameObject.SetActive(false);
    }

    void OnDestroy()
    {
		GameManager.OnShowMachineNUX -= OnShowMachineNUX;
    }

	private void OnShowMachineNUX()
	{
        panel.gameObject.SetActive(true);
        panel.alpha = 1f;

        // Enable all the panels.
        for (int i = 0; i < nuxMessages.Length; i++)
        {
            nuxMessages[i].gameObject.SetActive(true);
        }

        // Index -1 and a zero timestamp let the NextMessage call below pass its throttle and show
        // message 0.
        currentMessageIndex = -1;
        lastClickTime = 0f;
        NextMessage();
	}
    
    private void NextMessage()
    {
        // With allowClickTime 1, a call at 3.4s that follows one at 3.0s returns here without
        // advancing.
        if (Time.realtimeSinceStartup < (lastClickTime + allowClickTime)) return;

        lastClickTime = Time.realtimeSinceStartup;

        currentMessageIndex++;

        // Stops earlier fades so that two coroutines never drive the same message.
        StopAllCoroutines();

        for (int i = 0; i < nuxMessages.Length; i++)
        {
            bool isActive = (i == currentMessageIndex);
            float targetAlpha = (isActive ? 1f : 0f);

            if (nuxMessages[i].alpha != targetAlpha)
            {
                StartCoroutine(FadePanel(nuxMessages[i], targetAlpha));
            }
        }

        // All messages shown so hide the panel.
        if (currentMessageIndex >= nuxMessages.Length)
        {
            currentMessageIndex = -1;
            panel.alpha = 0f;
            panel.gameObject.SetActive(false);
        }
    }

    private IEnumerator FadePanel(UIPanelAlpha panelAlpha, float toAlpha)
    {
        float fromAlpha = panelAlpha.alpha;
        float fadeTime = 0.25f;
        
        float elapsedTime = 0f;
        float startTime = Time.realtimeSinceStartup;
        while (elapsedTime < fadeTime)
        {
            // The fade counts real time, so its 0.25 seconds ignore Time.timeScale.
            elapsedTime = Time.realtimeSinceStartup - startTime;

            float t = elapsedTime / fadeTime;

            panelAlpha.SetAlpha(Mathf.Clamp01(Mathf.Lerp(fromAlpha, toAlpha, t)));

            yield return 0;
        }
    }
	
}
