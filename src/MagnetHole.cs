/*
 * Activation registers the ball as the magnet ball and turns the magnet holes on; deactivation
 * clears both after the base class restores the ball's material.
 */
using UnityEngine;

/*
** Context for magnet hole power-up/toy
*/
public class MagnetHole : PowerUp {

	public override void OnActivated(Ball ball) {
		base.OnActivated(ball);
		GameManager.Instance.SetMagnetBall(ball);
		GameManager.Instance.ActivateMagnetHoles();
	}

	public override void OnDeactivated(Ball ball) {
		base.OnDeactivated(ball);
		GameManager.Instance.SetMagnetBall(null);
		GameManager.Instance.ClearTheMagnetHoles();
	}
}
