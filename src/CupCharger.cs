using UnityEngine;

/*
** Context for charger power-up/toy
*/
public class CupCharger : PowerUp {
	public override void OnActivated(Ball ball) {
		base.OnActivated(ball);
		// Turns chargers to 4x cup bonus while this power-up is active.
		GameManager.Instance.ActivateAllChargers(BonusFlags.Bonus4x);
	}

	public override void OnDeactivated(Ball ball) {
		base.OnDeactivated(ball);
		GameManager.Instance.DeactivateAllChargers(BonusFlags.Bonus4x, true);	// any non-cup charger active?
	}

	public override void PostThrow(Ball ball) {
		base.PostThrow(ball);
		// The charger lasts for only one throw.
		GameManager.Instance.DeactivateAllChargers(BonusFlags.Bonus4x, false);	// ball thrown, just turn off the charger...
	}
}
