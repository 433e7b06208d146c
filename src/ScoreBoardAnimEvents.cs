using UnityEngine;

/// <summary>
/// Receives animation events from the scoreboard clips and forwards them to the ScoreBoard set by
/// SetScoreboard.
/// </summary>
public class ScoreBoardAnimEvents : MonoBehaviour
{
	#region Private memebers

	private ScoreBoard scoreboard;

	#endregion

	#region Functions

	public void SetScoreboard(ScoreBoard _scoreboard)
	{
		scoreboard = _scoreboard;
	}

	void OnShowFinished()
	{
		if (scoreboard != null)
		{
			scoreboard.OnTransitionAnimFinished();
		}
	}

	void OnHideFinished()
	{
		if (scoreboard != null)
		{
			scoreboard.OnTransitionAnimFinished();
		}
	}

	// Animation event to show round score UI
	void OnShowRoundScore(int round)
	{
		// Unlike the show and hide events, this assumes SetScoreboard has already been called.
		scoreboard.OnShowRoundScore(true, round);
	}

	// Animation event to hide round score UI
	void OnHideRoundScore(int round)
	{
		scoreboard.OnShowRoundScore(false, round);
	}

	#endregion
}
