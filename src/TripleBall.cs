using UnityEngine;

/// <summary>
/// Throws the swiped ball normally, then schedules numAdditionalBalls more from the same start
/// point with slightly jittered directions.
/// </summary>
public class TripleBall : PowerUp
{
    private GameObject ballTrailPrefabOverride;
    public int numAdditionalBalls = 2;
    public float delayBetweenBalls = 0.25f;
    public float directionVariance = 0.02f;
    public float deltaWidth = 600.0f;
    private Vector3 startPt = Vector3.zero;
    private Vector3 throwVector = Vector3.forward;
    /// <summary>
    /// Holds the most recent throw. Another OnThrow before the queued balls fire overwrites these
    /// fields, and pending throws use the newer values.
    /// </summary>
    private float throwVelocity = 2000.0f;

    /// <summary>
    /// overrides the default OnThrow so it can queue up subsequent balls
    /// </summary>
    /// <param name="ball"></param>
    /// <param name="_startPt"></param>
    /// <param name="_throwVector"></param>
    /// <param name="_throwVelocity"></param>
    /// <param name="ballTrailPrefab"></param>
    public override void OnThrow(Ball ball, Vector3 _startPt, Vector3 _throwVector, float _throwVelocity, GameObject _ballTrailPrefab)
    {
        // still throw ball going down the center
        base.OnThrow(ball, _startPt, _throwVector, _throwVelocity, _ballTrailPrefab);

        // queue up two other balls with slightly different direction vectors
        startPt = _startPt;
        throwVector = _throwVector;
        throwVelocity = _throwVelocity;
        ballTrailPrefabOverride = _ballTrailPrefab;

        for (int i = 0; i < numAdditionalBalls; i++)
        {
            // With the defaults, the extra balls fire 0.25 s and 0.5 s after the first. Invoke
            // follows the scaled game time.
            Invoke("QueuedThrow", (i + 1) * delayBetweenBalls);
        }
    }

    private void QueuedThrow()
    /// <summary>
    /// called after waiting for specified amount of time
    /// </summary>
    {
        // calculate random variance for throw vector
        Vector3 levelVector = startPt + (throwVector * 1.0f);
        // With the defaults, 600 × 0.02 × 0.01 = 0.12. So x shifts by up to ±0.12 at one
        // throw-vector length ahead, before renormalising.
        float lateralDelta = deltaWidth * directionVariance * 0.01f;
        levelVector.x += Random.Range(-lateralDelta, lateralDelta);
        Vector3 varyingThrowVector = (levelVector - startPt).normalized;

        // throw ball up slightly different directions
        Ball powerUpBall = GameManager.Instance.FindFreeBall();

        if (powerUpBall != null)
        {
            // If no free ball exists, that extra throw is dropped.
            powerUpBall.ThrowBall(startPt, Vector3.zero, varyingThrowVector, throwVelocity, 0f, 0f, ballTrailPrefabOverride, defaultPowerUpType, BallType.PowerupSpawn);
        }
    }
}
