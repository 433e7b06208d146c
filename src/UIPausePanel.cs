/*
 * Shows and hides the pause overlay in response to GameManager.OnPauseGame. Pausing first clears
 * the other in-game overlays, then fades in and lets exactly one of the tournament and chat
 * buttons work, chosen by whether the current game is a tournament. The event is subscribed in
 * Awake and removed in UnregisterGameEvents, and the back button resumes the game.
 */
using UnityEngine;

public class UIPausePanel : UIBasePanel
{
	Transform chatButton;
	UIWidget[] chatWidgets;
	Transform tournamentButton;
	UIWidget[] tournamentWidgets;

	protected override void Awake()
	{
		base.Awake();
		chatButton = transform.FindChild("ChatButton");
		// Inactive children are included so their widgets can be toggled even while hidden.
		chatWidgets = chatButton.GetComponentsInChildren<UIWidget>(true);

		tournamentButton = transform.FindChild("TournamentButton");
		tournamentWidgets = tournamentButton.GetComponentsInChildren<UIWidget>(true);

		GameManager.OnPauseGame += OnShowPausePanel;
	}

	private void OnShowPausePanel(bool enable)
	{
		if (enable)
		{
			// The buy-three-more prompt is dismissed and the in-game UI hidden before the pause
			// panel fades in, so neither stays visible underneath it.
			HideOtherGameOverlays();
			FadeIn(1f);
			ShowTournamentButton(GameManager.GetGDK().IsTournament);
		}
		else
		{
			FadeOut(0.25f, 0f);
		}
	}

	protected override void OnHandleBackButtonPressed ()
	{
		GameManager.Instance.ReturnToGame();
	}

	void HideOtherGameOverlays()
	{
		if (GameManager.IsBuyThreeMoreVisible())
		{
			GameManager.Instance.DismissBuyThreeMore();
		}
		UIBasePanel.HideInGameUI();
	}

	/// <summary>
	/// Switches both the visuals (widgets) and the clicks (collider) of the two buttons in opposite
	/// directions, so the visible button is the clickable one.
	/// </summary>
	void ShowTournamentButton(bool _enabled)
	{
		for (int i = 0; i < tournamentWidgets.Length; ++i)
		{
			tournamentWidgets[i].enabled = _enabled;
		}
		tournamentButton.collider.enabled = _enabled;

		for (int i = 0; i < chatWidgets.Length; ++i)
		{
			chatWidgets[i].enabled = !_enabled;
		}
		chatButton.collider.enabled = !_enabled;
	}

	protected override void UnregisterGameEvents()
	{
		base.UnregisterGameEvents();
		GameManager.OnPauseGame -= OnShowPausePanel;
	}

	protected override void OnPanelEnabled(bool enable)
	{
		if (enable)
		{
			//enable either the tournament button or the chat button, not both
			bool isTourney = GameManager.GetGDK().IsTournament;
			// Only the colliders are set here; widget visibility comes from ShowTournamentButton
			// when the pause event fires.
			tournamentButton.collider.enabled = isTourney;
			chatButton.collider.enabled = !isTourney;
		}
	}
}
