/*
 * Forwards a ball's contacts to its primary power-up. AddCollisionHandler attaches it to the ball,
 * and each contact whose normal is not straight up goes to OnCollision. The component destroys
 * itself once any contact is handled, or at once if the ball has no primary power-up.
 */
using UnityEngine;

public class BallWantsCollision : MonoBehaviour
{
    private Ball ball;

    public static void AddCollisionHandler(Ball _ball)
    {
        BallWantsCollision ballWantsCollision = _ball.gameObject.AddComponent<BallWantsCollision>();
        ballWantsCollision.ball = _ball;
    }

    private void OnCollisionStay(Collision collision) 
    {
        PowerUp powerUp = ball.GetPrimaryPowerUp();

        if (powerUp != null)
        {
            bool isHandled = false;

            for (int i=0;i<collision.contacts.Length;++i)
            {
                if (collision.contacts[i].normal != Vector3.up)
                {
                    if (powerUp.OnCollision(ball, collision.contacts[i]))
                    {
                        isHandled = true;
                    }
                }
            }

            if (isHandled)
            {
                Destroy(this);
            }
        }
        else
        {
            Destroy(this);
        }
    }
}
