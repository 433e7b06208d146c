using UnityEngine;
using System.Collections;
using Cymetec.GDK;

/// <summary>
/// Scoreboard shown on game summary or pause, with separate regular and tournament panel sets,
/// hidden with a delayed deactivate.
/// </summary>
public class ScoreBoard : MonoBehaviour
{
	#region Public members

	public UIWidget[] scoreLabels1;
	public UIWidget[] scoreLabels2;
	public UIWidget[] scoreLabels3;
	public UIWidget[] scoreLabels4;

	public GameObject[] swappablePanels = new GameObject[0];
	public GameObject[] regularPanels = new GameObject[0];
	public GameObject[] tournamentPanels = new GameObject[0];

	#endregion

	#region Private members

	private enum ScoreboardState { Hidden, NormalVisible, TournamentVisible };

	private Animation scoreBoardAnimator;
	private AnimationState showAnim;
	private ScoreboardState visState = ScoreboardState.Hidden;

	#endregion

	#region Functions

	void Awake()
	{
		GameManager.OnEnableGameSummary += OnToggleScoreBoard;
		GameManager.OnPauseGame += OnTogglePause;

		scoreBoardAnimator = GetComponentInChildren<Animation>();
		
		foreach (AnimationState anim in scoreBoardAnimator)
		{
			// Clips with "ls_" in the name are looping light shows on layer 0; every other clip is
			// a one-shot on layer 1 that holds its last frame.
			if (anim.name.ToLower().Contains("ls_"))
			{
				// One-shot animations won't be part of these
				anim.layer = 0;
				anim.wrapMode = WrapMode.Loop;
			}
			else
			{
				anim.layer = 1;
				anim.wrapMode = WrapMode.ClampForever;
			}
		}

		showAnim = scoreBoardAnimator["Scoreboard_Show"];

		ScoreBoardAnimEvents animEvents = GetComponentInChildren<ScoreBoardAnimEvents>();
		if (animEvents != null)
		{
			animEvents.SetScoreboard(this);
		}

		NGUITools.SetActiveChildren(gameObject, false);
	}

	void OnDestroy()
	{
		GameManager.OnEnableGameSummary -= OnToggleScoreBoard;
		GameManager.OnPauseGame -= OnTogglePause;
	}

	// Toggle the scoreboard on or off
	private void ToggleScoreBoard(bool enable, bool isTournament)
	{
		// Cancels any pending DelayedDisable so a quick hide-then-show does not switch the board
		// off mid-show.
		StopAllCoroutines();
		if (GameManager.GetActiveMachine() == null)
			return;

		if (enable)
		{
			ScoreboardState newState = isTournament ? ScoreboardState.TournamentVisible : ScoreboardState.NormalVisible;
			// Panels are only rebuilt when the layout changes; showing again in the same mode
			// leaves them as they are.
			if (visState != newState)
			{
				// We don't want the object to spawn bright and shiny,
				//  so we enable it but don't activate any of the panels
				//  until our animation has updated them
				NGUITools.SetActiveChildren(gameObject, true);
				try
				{
					for (int i = 0; i < swappablePanels.Length; i++)
					{
						swappablePanels[i].SetActive(false);
					}

					if (isTournament)
					{
						visState = ScoreboardState.TournamentVisible;
						for (int i = 0; i < tournamentPanels.Length; i++)
						{
							tournamentPanels[i].SetActive(true);
						}
					}
					else
					{
						visState = ScoreboardState.NormalVisible;
						for (int i = 0; i < regularPanels.Length; i++)
						{
							regularPanels[i].SetActive(true);
						}
					}
				}
				catch
				{
				}
			}

			// Start animation for new panel setup
			
			AnimationClip ambientAnim = GameManager.GetActiveMachine().GetScoreBoardLightShowAnim();
			if (ambientAnim != null)
				scoreBoardAnimator.CrossFade(ambientAnim.name);


			// Show is restarted unless it has already completed and is held at its end.
			if (!showAnim.enabled || showAnim.normalizedTime < 1f)
			{
				scoreBoardAnimator.Play("Scoreboard_Show");
			}
		}
		else
		{
			visState = ScoreboardState.Hidden;

			scoreBoardAnimator.Play("Scoreboard_Hide");

			// The panel is no longer shown, but we don't want to
			//  deactivate it until the panel is done animating
			StartCoroutine(DelayedDisable(2f));
		}
	}

	private void OnToggleScoreBoard(bool enable, bool immediate, bool allowPlay)
	{
		ToggleScoreBoard(enable, GameManager.GetGDK().IsTournament);
	}

	private void OnTogglePause(bool enable)
	{
		ToggleScoreBoard(enable, GameManager.GetGDK().IsTournament);
	}

	private IEnumerator DelayedDisable(float delaySecs)
	{
		yield return new WaitForSeconds(delaySecs);
		NGUITools.SetActiveChildren(gameObject, false);
	}

	// The hide or show ScoreBoard animation has finished running
	public void OnTransitionAnimFinished()
	{
		AnimationClip ambientAnim = GameManager.GetActiveMachine().GetScoreBoardLightShowAnim();
		if (ambientAnim != null)
			scoreBoardAnimator.CrossFade(ambientAnim.name);
	}
	
	// Show or hide the round score UI
	public void OnShowRoundScore(bool show, int round)
	{
		// Rounds outside 0 to 3 keep this empty array and change nothing.
		UIWidget[] scoreWidgets = new UIWidget[0];
		switch (round)
		{
			case 0:
				scoreWidgets = scoreLabels1;
				break;
			case 1:
				scoreWidgets = scoreLabels2;
				break;
			case 2:
				scoreWidgets = scoreLabels3;
				break;
			case 3:
				scoreWidgets = scoreLabels4;
				break;
		}

		for (int i = 0; i < scoreWidgets.Length; i++)
		{
			scoreWidgets[i].enabled = show;
		}
	}

	#endregion
}
