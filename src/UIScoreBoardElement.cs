using UnityEngine;

/// <summary>
/// Base for parts of the score boards that redraw themselves from the game state when their panel
/// broadcasts "OnRefresh".
/// </summary>
public class UIScoreBoardElement : MonoBehaviour
{
	public virtual void OnRefresh()
	{
	}
}
