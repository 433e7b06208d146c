using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Owner of the UIRewardItems under it: it hands itself to each of them on Awake, which hides
/// them, and gives them the sound and the particle effect to play when they land. When the game
/// shows the rewards (at the end of a game) each of this player's awards lands on an item of its
/// own, in the order the game lists them; hiding the rewards hides every item.
/// </summary>
public class UIRewardPanel : MonoBehaviour
{
	public AudioClip soundFX;
	/// <summary>
	/// The items instantiate this, so it must be set.
	/// </summary>
	public GameObject particleFX;
	/// <summary>
	/// The sprite of a ticket award; a power-up award shows its power-up's icon.
	/// </summary>
	public string ticketSprite;
	public float shadowOffset;
	public Color countColor = Color.white;

	private UIRewardItem[] items = new UIRewardItem[0];

	private void Awake()
	{
		items = GetComponentsInChildren<UIRewardItem>(true);
		for (int i = 0; i < items.Length; ++i)
		{
			items[i].Init(this);
		}

		GameManager.OnShowRewards += OnShowRewards;
	}

	private void OnDestroy()
	{
		GameManager.OnShowRewards -= OnShowRewards;
	}

	private void OnShowRewards(bool show, bool immediate)
	{
		List<KeyValuePair<string, int>> awards = show ? GameManager.GetGDK().GetThisPlayerAwards() : new List<KeyValuePair<string, int>>();
		for (int i = 0; i < items.Length; ++i)
		{
			if (i < awards.Count)
			{
				string sprite = awards[i].Key == "Stars" ? ticketSprite : PowerUps.GetPowerUpIcon(GameManager.GetPowerUpTypeFromCommodityKey(awards[i].Key));
				items[i].ShowItem(sprite, awards[i].Value, shadowOffset, Vector3.zero, countColor);
			}
			else
			{
				items[i].HideItem();
			}
		}
	}

	public AudioClip GetSoundFX()
	{
		return soundFX;
	}

	public GameObject GetParticleFX()
	{
		return particleFX;
	}
}
