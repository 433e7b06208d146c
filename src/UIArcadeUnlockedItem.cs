/*
 * Fades this panel in when the machine selected in UIMachineSelectPanel is in the player's arcade,
 * available, unlocked and not secret, and out otherwise. Each frame the target is recomputed. A
 * new target or a new selected machine starts a 0.1 s real-time fade, while enabling sets the
 * alpha at once. Nothing changes while no machine is selected.
 */
using UnityEngine;
using System.Collections;

public class UIArcadeUnlockedItem : MonoBehaviour {
	UIPanelAlpha panelAlpha;
	float lastTargetAlpha = -1f;
	MachineId lastMachine = MachineId.Unselected;
	
	private void Awake() {
		panelAlpha = GetComponent<UIPanelAlpha>();
		panelAlpha.alpha = 1f;
	}
	
	private void OnEnable() {
		lastTargetAlpha = -1f;
		lastMachine = MachineId.Unselected;
		Refresh(true);
	}
	
	private void Update() {
		Refresh();
	}
	
	private void Refresh(bool force = false) {
		if(UIMachineSelectPanel.selected != null) {
			float targetAlpha = UIMachineSelectPanel.isMyArcade && UIMachineSelectPanel.selected.IsAvailable() 
				&& UIMachineSelectPanel.selected.IsUnlocked() && !UIMachineSelectPanel.selected.IsSecret() ? 1f : 0f;
			// A machine change restarts the fade even when the target stays the same, for example
			// 1 to 1.
			if (force || targetAlpha != lastTargetAlpha || lastMachine != UIMachineSelectPanel.selected.machineId) {
				lastTargetAlpha = targetAlpha;
				lastMachine = UIMachineSelectPanel.selected.machineId;
				
				StopAllCoroutines();
				if (force) {
					panelAlpha.SetAlpha(targetAlpha);
				} else {
					StartCoroutine(FadePanel(targetAlpha));
				}
			}
		}
	}
	
	IEnumerator FadePanel(float toAlpha) {
		float fromAlpha = panelAlpha.alpha;
		float fadeTime = 0.10f;
		float elapsedTime = 0f;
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
