/*
 * Fades this panel in while UIMachineSelectPanel.isMyArcade is true and out otherwise. Update
 * polls the flag and starts a 0.1 s fade only when the target alpha changes. Enabling sets the
 * alpha at once with no fade.
 */
using UnityEngine;
using System.Collections;

public class UIArcadeItem : MonoBehaviour {
	UIPanelAlpha panelAlpha;
	float lastTargetAlpha = -1f;
		
	private void Awake() {
		panelAlpha = GetComponent<UIPanelAlpha>();
		panelAlpha.alpha = 1f;
	}
	
	
	private void OnEnable() {
		lastTargetAlpha = -1f;
		Refresh(true);
	}
	
	private void Update() {
		Refresh();
	}
	
	private void Refresh(bool force = false) {
		float targetAlpha = UIMachineSelectPanel.isMyArcade ? 1f : 0f;
		if (force || targetAlpha != lastTargetAlpha) {
			lastTargetAlpha = targetAlpha;
			
			// Stops a fade that is still running, so two coroutines never drive the alpha at the
			// same time.
			StopAllCoroutines();
			if (force) {
				panelAlpha.SetAlpha(targetAlpha);
			} else {
				StartCoroutine(FadePanel(targetAlpha));
			}
		}
	}
	
	IEnumerator FadePanel(float toAlpha) {
		float fromAlpha = panelAlpha.alpha;
		float fadeTime = 0.10f;
		float elapsedTime = 0f;
		// Real time is used, so the fade still runs while Time.timeScale is zero.
		float startTime = Time.realtimeSinceStartup;

		while (elapsedTime < fadeTime) {
			elapsedTime = Time.realtimeSinceStartup - startTime;
			float t = elapsedTime/fadeTime;
			panelAlpha.SetAlpha(Mathf.Clamp01(Mathf.Lerp(fromAlpha, toAlpha, t)));
			
			yield return 0;
		}

		panelAlpha.SetAlpha(toAlpha);
	}
}
