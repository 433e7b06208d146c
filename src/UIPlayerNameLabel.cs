/*
 * Writes a player's name into a label, leaving player two blank in tournaments and shortening long
 * names. Nothing changes until GameManager exists and its config is valid.
 */
using UnityEngine;

public class UIPlayerNameLabel : UIScoreBoardElement
{
	public PlayerIndex player;
	UILabel label;

	public int maxCharacters = 11;
	public bool autoRefresh = true;

	void Awake()
	{
		label = GetComponent<UILabel>();
	}

	void OnEnable()
	{
		if (autoRefresh)
		{
			OnRefresh();
		}
	}

	public override void OnRefresh()
	{
		if (GameManager.Instance != null && GameManager.Instance.IsConfigValid())
		{
			//basically, we don't want to show player name 2 in a tournament so it's blank
			if (GameManager.GetGDK().IsTournament && player == PlayerIndex.Two)
			{
				label.text = string.Empty;
			}
			else
			{
				string s = GameManager.Instance.GetPlayerName(player);

				if (s.Length > maxCharacters)
				{
					// Keeps maxCharacters-1 characters plus "...". With 11, a 13-letter name
					// becomes 10 letters and the dots, 13 characters in all; a name of exactly 11
					// characters is left whole.
					s = s.Substring(0, maxCharacters-1) + "...";
				}

				label.text = s;
			}
		}
	}
}
