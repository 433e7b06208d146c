/*
 * Pre-turn panel listing the active machine's two power-ups with their counts and refill buttons.
 * OnShowPowerUpRefill first checks the controller's config to decide whether to show the panel at
 * all. When it is skipped, the goals are shown and the game resumes after a short delay. While the
 * panel is enabled, OnRefreshPowerUps repaints both slots, and a purchase goes through the
 * controller's flow before the buy is attempted. Backing out cancels the pre-turn flow and resumes
 * the game, and hiding restores the in-game UI unless the goals panel is up.
 */
using UnityEngine;

public class UIPowerUpRefillPanel : UIBasePanel
{
	/// <summary>
	/// Each array holds one entry per power-up slot, index 0 and 1, found under
	/// MachinePowerUps/PowerUp0 and PowerUp1.
	/// </summary>
	UISprite[] icon = new UISprite[2];
	UILabel[] nameLabels = new UILabel[2];
	UILabel[] description = new UILabel[2];
	UILabel[] count = new UILabel[2];
	UILabel[] purchaseCount = new UILabel[2];

	protected override void Awake()
	{
		base.Awake();

		for (int i = 0; i < 2; ++i)
		{
			Transform t = transform.FindChild("MachinePowerUps/PowerUp" + i);
			icon[i] = t.FindChild("IconParent/Icon").GetComponent<UISprite>();
			nameLabels[i] = t.FindChild("Name").GetComponent<UILabel>();
			description[i] = t.FindChild("Description").GetComponent<UILabel>();
			count[i] = t.FindChild("Count").GetComponent<UILabel>();
			purchaseCount[i] = t.FindChild("AddButton/Label").GetComponent<UILabel>();
		}
		
		GameManager.OnShowPowerUpRefill += OnShowPowerUpRefill;
	}
	protected override void UnregisterGameEvents()
	{
		base.UnregisterGameEvents();
		GameManager.OnShowPowerUpRefill -= OnShowPowerUpRefill;
	}

	void OnEnable()
	{
		// The subscription lasts only while the panel is enabled, so a hidden panel is not
		// repainted.
		GameManager.OnRefreshPowerUps += OnRefreshPowerUps;
	}

	void OnDisable()
	{
		GameManager.OnRefreshPowerUps -= OnRefreshPowerUps;
	}

	protected override void OnHandleBackButtonPressed ()
	{
		GameManager.GetGDK().HandlePowerupPurchaseFlow(PurchaseAction.Cancel, PurchaseFlow.PreTurn, PowerUpType.None);
		GameManager.Instance.ReturnToGame();
	}

	void Refresh()
	{
		MachineDef machine = GameManager.GetActiveMachineDef();
		if (machine != null)
		{
			for (int i = 0; i < 2; ++i)
			{
				// Slot i is read by casting i to PowerUpIndex, so slots 0 and 1 map to the
				// PowerUpIndex values 0 and 1.
				PowerUpType powerUp = machine.GetPowerUp((PowerUpIndex)i);
				icon[i].spriteName = PowerUps.GetPowerUpIcon(powerUp);
				icon[i].MakePixelPerfect();
				nameLabels[i].text = PowerUps.GetPowerUpName(powerUp).ToUpper();
				description[i].text = PowerUps.GetPowerUpDescription(powerUp);
				// Counts use group separators, for example 1200 as "1,200" in English cultures.
				count[i].text = PowerUps.GetPowerUpCount(powerUp).ToString("n0");

				Color c = PowerUps.GetPowerUpCountColor(powerUp);
				// Only the hue comes from the power-up; the label's current alpha is kept.
				c.a = count[i].color.a;
				count[i].color = c;

				purchaseCount[i].text = string.Format("ADD {0}", GameManager.GetGDK().GetPowerUpPurchaseQuantity(powerUp, "USD"));
			}
		}
	}

	private void OnRefreshPowerUps()
	{
		Refresh();
	}

	void OnPurchasePowerUp(PowerUpIndex powerUpIndex)
	{
		MachineDef machine = GameManager.GetActiveMachineDef();
		if (machine != null)
		{
			PowerUpType powerUp = machine.GetPowerUp(powerUpIndex);
			if (powerUp != PowerUpType.None)
			{
				SBGameController gdk = GameManager.GetGDK();
				// The three-more-balls power-up goes through the extra-balls flow instead of the
				// pre-turn power-up flow.
				if (powerUp != PowerUpType.ThreeMoreBalls)
				{
					gdk.HandlePowerupPurchaseFlow(PurchaseAction.Buy, PurchaseFlow.PreTurn, powerUp);
				}
				else
				{
					gdk.HandleExtraBallsPurchaseFlow(PromptAction.Buy);
				}
				
				bool purchased = gdk.AttemptPowerUpPurchase(powerUp);
				if (purchased)
				{
					// OnRecharged runs only after a successful purchase.
					PowerUps.OnRecharged(powerUp);
				}
			}
		}
	}

	void OnShowPowerUpRefill(bool enable)
	{
		if (enable)
		{
			bool preTurnActive = GameManager.GetGDK().Config.ShouldShowPowerupRefill();
			
			if (!preTurnActive)
			{
				GameManager.Instance.ShowGoals(true, false);
				// ReturnToGame runs through Invoke, after one frame's worth of time, rather than
				// right away after ShowGoals.
				Invoke("DelayedHideUI", Time.deltaTime);
			}
			else
			{
				Refresh();
				FadeIn(1f);
			}
		}
		else
		{
			// ShowGoals is called on every hide. When it returns true the panel vanishes at once
			// instead of fading out over 0.25 s.
			if (GameManager.Instance.ShowGoals(true, false))
			{
				FadeOut(0f, 0f);
			}
			else
			{
				FadeOut(0.25f, 0f);
			}
		}
	}

	void DelayedHideUI()
	{
		GameManager.Instance.ReturnToGame();
	}

	protected override void OnPanelEnabled(bool enable)
	{
		if (!enable)
		{
			// The in-game UI comes back only if the goals panel is not showing.
			if (!UIGoalsPanel.isShowing)
			{
				UIBasePanel.ShowInGameUI();
			}
		}
	}
}
