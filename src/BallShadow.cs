/*
 * Moves a projector shadow to follow whichever ball SetActiveBall last named, raised by offset
 * each LateUpdate, and turns the projector off while no ball is followed.
 */
using UnityEngine;

public class BallShadow : MonoBehaviour 
{
    private Transform thisTransform;

    private Transform activeBall;
    private Projector shadow;

    public Vector3 offset = new Vector3(0, 0.2185f, 0);

    private void Awake() 
    {
        thisTransform = transform;
        shadow = GetComponent<Projector>();
        shadow.ignoreLayers = 49151;
    }

    private void LateUpdate() 
    {
        if (activeBall != null)
        {
            thisTransform.position = activeBall.position + offset;
            shadow.enabled = true;
        }
        else
        {
            shadow.enabled = false;
        }
    }

    public void HideActiveBall(Ball ball)
    {
        // Only the ball currently followed clears the shadow; hiding another ball leaves it alone.
        if (activeBall == ball.transform)
            activeBall = null;
    }

    public void SetActiveBall(Ball ball)
    {
        if (ball != null)
            activeBall = ball.transform;
        else
            activeBall = null;
    }
}
