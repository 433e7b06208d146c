/*
 * Shows the points scored during a replay as floating text that follows the ghost ball. Each
 * OnShowReplayScore event clears the earlier text and adds the new value at the given world
 * position.
 */
using UnityEngine;

public class UIReplayScoreText : HUDText
{
	public Color scoreColor = Color.white;


	void Start()
	{
		GameObject ghostBall = GameManager.Instance.GetGhostBallObject();
		UIFollowTarget uifollow = GetComponent<UIFollowTarget>();
		if (ghostBall != null && uifollow != null)
		{
			uifollow.target = ghostBall.transform;
		}

		GameManager.OnShowReplayScore += OnShowReplayScore;
	}

	void OnDestroy()
	{
		GameManager.OnShowReplayScore -= OnShowReplayScore;
	}

	void OnShowReplayScore(Vector3 pos, int points)
	{
		HideAll();

		// Moves the text 1 unit along negative z and 0.2 up from the event position.
		pos.z -= 1f;
		pos.y += 0.2f;
		transform.position = pos;
		
		Add(points, scoreColor, 0f);
	}
}
