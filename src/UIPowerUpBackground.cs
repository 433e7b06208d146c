/*
 * Hides this background sprite while the power-up in its machine slot (powerUpIndex) is active and
 * shows it otherwise. It re-checks on every OnPowerUpEnabled event and once when enabled.
 */
using UnityEngine;

public class UIPowerUpBackground : MonoBehaviour
{
	public PowerUpIndex powerUpIndex;
	UISprite background;

	void Awake()
	{
		background = GetComponent<UISprite>();
	}

	void OnEnable()
	{
		GameManager.OnPowerUpEnabled += OnPowerUpEnabled;

		if (GameManager.Instance != null)
		{
			OnPowerUpEnabled(PowerUpType.None);
		}
	}

	void OnDisable()
	{
		GameManager.OnPowerUpEnabled -= OnPowerUpEnabled;
	}

	/// <summary>
	/// The event's argument is ignored. The slot's power-up is looked up from the active machine
	/// each time, falling back to None when there is no machine.
	/// </summary>
	void OnPowerUpEnabled(PowerUpType powerUp)
	{
		MachineDef machine = GameManager.GetActiveMachineDef();
		PowerUpType ourPowerUp = PowerUpType.None;
		if (machine != null)
		{
			ourPowerUp = machine.GetPowerUp(powerUpIndex);
		}

		background.enabled = !GameManager.Instance.IsPowerUpActive(ourPowerUp);
	}
}
