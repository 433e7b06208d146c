/*
 * On activation, plays its sound if one is set, adds numBalls (default 3) balls, activates
 * buy-three-more bonuses, then resets active powerups.
 */
using UnityEngine;

public class ThreeMoreBalls : PowerUp
{
    public int numBalls = 3;

    /// <summary>
    /// used for extra balls powerup
    /// </summary>
    public override void OnActivated(Ball ball)
    {
        if (powerUpSound != null)
        {
            GameManager.Instance.PlaySound(powerUpSound, 0.8f);
        }

        GameManager.Instance.AddToBallCount(numBalls);
        GameManager.Instance.ActivateBonusesForBuyThreeMore();
        GameManager.Instance.ResetActivePowerUps();
    }
}
