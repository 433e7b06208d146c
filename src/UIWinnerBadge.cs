/*
 * Shows its child widgets only when GameManager reports the assigned player as the winner, and
 * checks again on each refresh.
 */
using UnityEngine;

public class UIWinnerBadge : UIScoreBoardElement
{
	public PlayerIndex player;
	UIWidget[] widgets = new UIWidget[0];

	void Awake()
	{
		widgets = GetComponentsInChildren<UIWidget>(true);
	}
	
	public override void OnRefresh()
	{
		bool isWinner = GameManager.Instance.IsWinner(player);
		
		for (int i = 0; i < widgets.Length; ++i)
		{
			widgets[i].enabled = isWinner;
		}
	}
}
