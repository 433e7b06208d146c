using UnityEngine;

public class StraightShot : PowerUp
{
    /// <summary>
    /// These replace the swipe direction. Near an edge, the ball angles about 3 degrees (atan 0.05)
    /// toward that same edge.
    /// </summary>
    Vector3 straightVector = new Vector3(0f, 0f, 1f);
    Vector3 leftEdgeVector = new Vector3(-0.05f, 0f, 1f);
    Vector3 rightEdgeVector = new Vector3(0.05f, 0f, 1f);

    /// <summary>
    /// called when this power up is used
    /// </summary>
    /// <param name="ball"></param>
    /// <param name="startPt"></param>
    /// <param name="throwVector"></param>
    /// <param name="throwVelocity"></param>
    public override void OnThrow(Ball ball, Vector3 startPt, Vector3 throwVector, float throwVelocity, GameObject ballTrailPrefab)
    {
        if (GameManager.Instance.IsPointNearEdge(startPt))
        {
            // A start point exactly at x = 0 counts as the right side.
            throwVector = startPt.x < 0 ? leftEdgeVector : rightEdgeVector;
        }
        else
        {
            throwVector = straightVector;
        }
        // The swipe's direction is discarded, but its velocity is kept.
        base.OnThrow(ball, startPt, throwVector, throwVelocity, ballTrailPrefab);
    }
}
