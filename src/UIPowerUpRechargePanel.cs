/*
 * Offers an in-game purchase for one power-up. OnShowPowerUpIAP remembers the requested power-up,
 * fills in its icon, name, description, price and purchase quantity, and fades the panel in, or
 * fades it out when asked to hide. Closing cancels the purchase flow for the remembered power-up
 * and resumes the game. Buying goes through the controller from GameManager.GetGDK(), records a
 * successful attempt and then resumes.
 */
using UnityEngine;

public class UIPowerUpRechargePanel : UIBasePanel
{
	/// <summary>
	/// The power-up last passed to OnShowPowerUpIAP; None means there is nothing to cancel or buy.
	/// </summary>
	PowerUpType selectedPowerUp = PowerUpType.None;

	UISprite icon;
	UILabel nameLabel;
	UILabel cost;
	UILabel description;
	UILabel purchaseCount;

	protected override void Awake()
	{
		base.Awake();

		GameManager.OnShowPowerUpIAP += OnShowPowerUpIAP;

		nameLabel = transform.Find("Name").GetComponent<UILabel>();
		description = transform.Find("Description").GetComponent<UILabel>();

		// The icon and purchase count sit under IconParent and the price label under AddButton, so
		// these paths must match the panel's hierarchy.
		Transform iconParent = transform.FindChild("IconParent");
		icon = iconParent.FindChild("Icon").GetComponent<UISprite>();
		purchaseCount = iconParent.FindChild("PurchaseCount").GetComponent<UILabel>();

		cost = transform.FindChild("AddButton").FindChild("Label").GetComponent<UILabel>();
	}

	protected override void UnregisterGameEvents()
	{
		base.UnregisterGameEvents();
		GameManager.OnShowPowerUpIAP -= OnShowPowerUpIAP;
	}

	protected override void OnHandleBackButtonPressed ()
	{
		OnCloseIAP();
	}

	void OnShowPowerUpIAP(bool enable, PowerUpType powerUp)
	{
		selectedPowerUp = powerUp;

		// The power-up sound plays on both show and hide events.
		PowerUps.PlayPowerUpSound(powerUp);

		if (enable)
		{
			icon.spriteName = PowerUps.GetPowerUpIcon(selectedPowerUp);
			icon.MakePixelPerfect();
			nameLabel.text = PowerUps.GetPowerUpName(selectedPowerUp).ToUpper();
			description.text = PowerUps.GetPowerUpDescription(selectedPowerUp).ToString();
			cost.text = string.Format("${0}", PowerUps.GetPowerUpCostString(selectedPowerUp));
			// The purchase quantity is requested for "USD" and shown with a plus sign, such as
			// "+3".
			purchaseCount.text = string.Format("+{0}", GameManager.GetGDK().GetPowerUpPurchaseQuantity(selectedPowerUp, "USD"));
			purchaseCount.color = PowerUps.GetPowerUpCountColor(selectedPowerUp);
			FadeIn(0f);
		}
		else
		{
			FadeOut(0.25f, 0f);
		}
	}
	
	void OnCloseIAP()
	{
		if (selectedPowerUp != PowerUpType.None)
		{
			GameManager.GetGDK().HandlePowerupPurchaseFlow(PurchaseAction.Cancel, PurchaseFlow.InGame, selectedPowerUp);
		}		
		
		GameManager.Instance.ReturnToGame();
	}

	void OnPurchaseSelectedPowerUp()
	{
		if (selectedPowerUp != PowerUpType.None)
		{
			SBGameController gdk = GameManager.GetGDK();
			// Three more balls goes through the extra-balls flow instead of the power-up flow;
			// either way the purchase is then attempted.
			if (selectedPowerUp != PowerUpType.ThreeMoreBalls)
			{
				gdk.HandlePowerupPurchaseFlow(PurchaseAction.Buy, PurchaseFlow.InGame, selectedPowerUp);
			}
			else
			{
				gdk.HandleExtraBallsPurchaseFlow(PromptAction.Buy);
			}
			
			bool purchased = gdk.AttemptPowerUpPurchase(selectedPowerUp);
			if (purchased)
			{
				// Only a successful attempt is recorded on the controller, and the game resumes
				// whether or not it succeeded.
				gdk.PowerUpPurchaseAttemptFlag = selectedPowerUp;
			}
			
			GameManager.Instance.ReturnToGame();
		}
	}
}
