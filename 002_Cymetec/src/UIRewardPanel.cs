using UnityEngine;

/// <summary>
/// Owner of the UIRewardItems under it: it hands itself to each of them on Awake, which hides
/// them, and gives them the sound and the particle effect to play when they land.
/// </summary>
public class UIRewardPanel : MonoBehaviour
{
	public AudioClip soundFX;
	/// <summary>
	/// The items instantiate this, so it must be set.
	/// </summary>
	public GameObject particleFX;

	private void Awake()
	{
		UIRewardItem[] items = GetComponentsInChildren<UIRewardItem>(true);
		for (int i = 0; i < items.Length; ++i)
		{
			items[i].Init(this);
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
