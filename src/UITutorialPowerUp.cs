/*
 * Shows whether one chosen power-up is active by toggling a glow object and swapping its icon to a
 * highlighted variant on each GameManager power-up event. It subscribes only while enabled, and
 * refreshes at once on enable when a GameManager exists.
 */
using UnityEngine;

public class UITutorialPowerUp : MonoBehaviour
{
	public PowerUpType selectedPowerUp = PowerUpType.StraightShot;
	
	UISprite icon;
	Transform glow;
	
	void Awake()
	{
		icon = base.transform.FindChild("IconParent/Icon").GetComponent<UISprite>();
		glow = base.transform.FindChild("Glow");
	}
	
	void OnEnable()
	{
		GameManager.OnPowerUpEnabled += new OnPowerUpEnabledEventHandler(OnPowerUpEnabled);
		if (GameManager.Instance != null)
		{
			OnPowerUpEnabled(PowerUpType.None);
		}
	}
	
	void OnDisable()
	{
		GameManager.OnPowerUpEnabled -= new OnPowerUpEnabledEventHandler(OnPowerUpEnabled);
	}
	
	/// <summary>
	/// The argument is ignored; the state always comes from IsPowerUpActive.
	/// </summary>
	private void OnPowerUpEnabled(PowerUpType powerUp)
	{
		bool enable = GameManager.Instance.IsPowerUpActive(selectedPowerUp);
		
		glow.gameObject.SetActive(enable);
		icon.spriteName = PowerUps.GetPowerUpIcon(selectedPowerUp) + (enable ? "_h" : string.Empty);
		icon.MakePixelPerfect();
	}
}
