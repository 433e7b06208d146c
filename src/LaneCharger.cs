using UnityEngine;

/*
** Context for lane charger power-up/toy
*/
public class LaneCharger : PowerUp {

	public override void OnActivated(Ball ball) {
		base.OnActivated(ball);
		// Turns chargers to 4x lane bonus while active.
		GameManager.Instance.ActivateAllChargers(BonusFlags.BonusLane4x);
	}

	public override void OnDeactivated(Ball ball) {
		base.OnDeactivated(ball);
		GameManager.Instance.DeactivateAllChargers(BonusFlags.BonusLane4x, true);	// any non-cup charger active?
	}
}
