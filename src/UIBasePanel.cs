/*
 * Serves as the base for UI panels that are shown and hidden by activating their children,
 * optionally with an alpha fade. Awake hides the children, zeroes the alpha and listens for the
 * back button. ShowPanel switches the children, tells pause-button listeners what to show, and
 * after a short delay turns the main camera off or back on. FadeIn and FadeOut run FadePanel,
 * which hides the panel when it reaches zero alpha and reports the outcome through OnPanelEnabled.
 */
using Cymetec.GDK;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIBasePanel : MonoBehaviour {
	protected UIPanel panel;
	private UIPanelAlpha panelAlpha;
    private float fadeTime = 0.25f;
	private float fadeDelaySecs;
	
	public bool enableGameCamera; // GameCamera will be enabled for this panel. by default it will be disabled.
	public bool enablePauseButton; // In Game Pause Button will be enabled for this panel.	

	private GameObject gameCamera = null;

	public static event OnEnablePauseButtonEventHandler OnEnablePauseButton;

	bool visible = false;

	bool forcedRefresh = true;
	
	protected virtual void Awake() {
		panel = UIPanel.Find(transform);
		panelAlpha = GetComponent<UIPanelAlpha>();
		if (panelAlpha != null) {
			panelAlpha.alpha = 0f;
		}
		
		// Camera.main is read only once here, so the camera toggled later is whichever camera was
		// main at Awake.
		gameCamera = Camera.main.gameObject;
		
		PreStretch();
		
		// The panel object itself stays active so its events and coroutines can run. Only its
		// children are hidden.
		GameUtils.SetActiveSelf(gameObject, true);
		ShowChildren(false);
		
		GameManager.OnBackButtonPressed += HandleBackButtonPressed;
	}
	
	protected virtual void OnDestroy() {
		UnregisterGameEvents();
	}
	
	protected virtual void PreStretch() {
		UIStretch[] stretchers = GetComponentsInChildren<UIStretch>(true);
		UIAnchor[] anchors = GetComponentsInChildren<UIAnchor>(true);
		
		for (int i = 0; i < stretchers.Length; ++i) {
			stretchers[i].PreStretch();
		}
		
		for (int i = 0; i < anchors.Length; ++i) {
			anchors[i].PreAnchor();
		}
	}
	
	protected virtual void UnregisterGameEvents() {
		GameManager.OnBackButtonPressed -= HandleBackButtonPressed;
	}
	
	protected virtual void OnEventTogglePanel(bool enable) {
		ShowPanel(enable);
	}
	
	private void HandleBackButtonPressed() {
		if (IsVisible()) {
			OnHandleBackButtonPressed();	
		}
	}	
	
	protected virtual void OnHandleBackButtonPressed() {

	}

	protected bool IsVisible() {
		return visible;
	}
	
    protected virtual void ShowPanel(bool show) {
		if (!show && !visible) {
			// it's already not visible...  don't kick off a hide coroutine
			return;
		}

		// Cancels any pending camera toggle or running fade, so only the coroutines for the new
		// state run.
		StopAllCoroutines();
				
		ShowChildren(show);			
		visible = show;

		UI panelLastUI = GameManager.Instance.GetLastUI();
				
		if (OnEnablePauseButton != null) {
			if (show) {
				OnEnablePauseButton(enablePauseButton);
			} else {
                // On hide, the pause button is turned back on only when GameManager reports no
                // last UI.
                if (panelLastUI == UI.None) 
                    OnEnablePauseButton(true);
			}
		}

		if (show) {
			// A shown panel without enableGameCamera turns the game camera off after 0.15 s.
			// Hiding any panel turns the camera back on after 0.10 s.
			if (!enableGameCamera) {
				StartCoroutine(DelayedCameraEnable(false));
			} else {
				gameCamera.SetActive(true);
			}
		} else {
            StartCoroutine(DelayedCameraEnable(true));
		}

		// Stretch and anchor setup for the children runs again only the first time the panel is
		// shown.
		if (show && forcedRefresh) {
			if (panel != null) {
				PreStretch();
			}
			
			forcedRefresh = false;
		}
		
		panel.Refresh();
		
		// Without a UIPanelAlpha there is no fade to wait for, so OnPanelEnabled is told the new
		// state at once.
		if (panelAlpha == null) {
			OnPanelEnabled(show);
		}
	}

	public static void ShowInGameUI() {
		if (OnEnablePauseButton != null) {
			OnEnablePauseButton(true);
		}
	}

	public static void HideInGameUI() {
		if (OnEnablePauseButton != null) {
			OnEnablePauseButton(false);
		}
	}

	protected virtual void OnPanelEnabled(bool enable) {

	}
	
	IEnumerator DelayedCameraEnable(bool enable) {
		yield return new WaitForSeconds(enable ? 0.10f : 0.15f);
		gameCamera.SetActive(enable);
	}
	
	void ShowChildren(bool show) {
		NGUITools.SetActiveChildren(gameObject, show);
	}
		
	protected void FadeIn(float delaySecs) {
		if (panelAlpha != null) {
			fadeDelaySecs = delaySecs;
			fadeTime = 0.25f;
			ShowPanel(true);
			// The fade is started by name so that FadeOut can stop it by name.
			StartCoroutine("FadePanel",1f);
		}
	}

	public void ShowImmediately() {
		if (panelAlpha != null) {
			ShowPanel(true);
			if (panelAlpha != null) {
				panelAlpha.SetAlpha(1f);
				OnPanelEnabled(true);
			}
		}
	}	
	
	protected void FadeOut(float _fadeTime = 0.25f, float _delaySecs = 0f) {
		if (panelAlpha != null) {
			fadeDelaySecs = _delaySecs;
			fadeTime = _fadeTime;
			StopCoroutine("FadePanel");
			StartCoroutine("FadePanel",0f);
		}
	}
	
	protected IEnumerator FadePanel(float toAlpha) {
		float startTime = Time.realtimeSinceStartup;
		// The delay and the fade use real time, so they run while Time.timeScale is zero.
		if (fadeDelaySecs > 0f) {
			while (Time.realtimeSinceStartup - startTime < fadeDelaySecs) {
				yield return 0;
			}
		}
		float fromAlpha = panelAlpha.alpha;
		float elapsedTime = 0f;
		startTime = Time.realtimeSinceStartup;
		
		while (elapsedTime < fadeTime) {
			elapsedTime = Time.realtimeSinceStartup - startTime;
			float t = elapsedTime/fadeTime;
			panelAlpha.SetAlpha(Mathf.Clamp01(Mathf.Lerp(fromAlpha, toAlpha, t)));
			yield return 0;
		}

		panelAlpha.SetAlpha(Mathf.Clamp01(toAlpha));
		
		// A fade to zero hides the children and schedules the camera to turn back on.
		if (toAlpha == 0f) {
			ShowPanel(false);
		}
		OnPanelEnabled(toAlpha != 0f);
	}
}
