/*
 * Shows the versus screen when GameManager raises OnShowVersus. It displays the panel, tells its
 * children to refresh, and replays the show animation from the start. Enabling the panel also
 * hides the in-game UI twice, the second time 0.3 seconds later.
 */
using UnityEngine;

public class UIVersusPanel : UIBasePanel
{
	UIWidget versusIcon;
	
	Animation animator;
	AnimationState versusShowAnim;
	
	protected override void Awake()
	{
		base.Awake();
		
		animator = animation;
		versusShowAnim = animator["UI_Versus_Show_New"];
		
		versusIcon = base.transform.FindChild("VersusControls/VersusIcon").GetComponent<UIWidget>();
		
		GameManager.OnShowVersus += new OnShowVersusEventHandler(OnShowVersusUI);
	}
	protected override void UnregisterGameEvents()
	{
		base.UnregisterGameEvents();
		GameManager.OnShowVersus -= new OnShowVersusEventHandler(OnShowVersusUI);
	}
	
	void OnShowVersusUI(bool enable)
	{
		if (enable)
		{
			ShowPanel(true);
			
			BroadcastMessage("OnRefresh", SendMessageOptions.DontRequireReceiver);
			
			// Rewinding before Play restarts the clip even if it is already playing or has
			// finished.
			animator.Rewind(versusShowAnim.name);
			animator.Play (versusShowAnim.name);
		}
		else {
			ShowPanel(false);
		}
	}
	
	void OnFadeInVersusIcon()
	{
		versusIcon.alpha = 0f;
		TweenAlpha tween = TweenAlpha.Begin(versusIcon.gameObject, 0.5f, 1f);
		// Setting from explicitly makes the fade start at 0 every time.
		tween.from = 0f;
	}
	
	void OnPlayVersusClip(AudioClip clip)
	{
		GameManager.Instance.PlaySound(clip, 0.8f);
	}
	
	protected override void OnPanelEnabled(bool enable)
	{
		if (enable)
		{
			UIBasePanel.HideInGameUI();
			Invoke("DelayedInGameDisable", 0.3f);
		}
	}

	void DelayedInGameDisable()
	{
		UIBasePanel.HideInGameUI();
	}
}
