/*
 * While enabled, waits delayBeforeMoving and then sways the object between offsetRight and
 * offsetLeft around its position, each leg taking moveTimeSecs. Disabling stops the sway and
 * restores the spawn position.
 */
using UnityEngine;
using System.Collections;

public class FXSideToSide : MonoBehaviour
{
    // config params
    public Vector3 spawnPosition = new Vector3(0f, 0f, 0f);
    public Vector3 offsetLeft = new Vector3(-0.1f, 0f, 0f);
    public Vector3 offsetRight = new Vector3(0.1f, 0f, 0f);
    public float moveTimeSecs = 1.5f;
    public float delayBeforeMoving = 2f;

    private Transform thisTransform;
    private Vector3 startingLocalPosition = Vector3.zero;

    void Awake()
    {
        thisTransform = transform;
        thisTransform.localPosition = spawnPosition;
        startingLocalPosition = thisTransform.localPosition;
    }

    void OnEnable()
    {
        StartCoroutine(SideToSide());
    }

    void OnDisable()
    {
        StopAllCoroutines();
        thisTransform.localPosition = startingLocalPosition;
    }

    IEnumerator SideToSide()
    {
        yield return new WaitForSeconds(delayBeforeMoving);

        // The offsets are applied to the position when the delay ends. Since OnDisable restores
        // the spawn position, each enable sways around the same spot.
        Vector3 leftPos = thisTransform.localPosition + offsetLeft;
        Vector3 rightPos = thisTransform.localPosition + offsetRight;

        // find the starting position by moving along the time curve 
        // (the first time the x position changes direction)
        float elapsedTime = 0f;
        // The search steps time by 0.01 until the curve's x is within 0.002 of the current x. If
        // nothing matches, elapsedTime ends just past moveTimeSecs, so the first leftward leg is
        // skipped and the sway starts by moving right.
        while (elapsedTime <= moveTimeSecs)
        {
            float t = elapsedTime / moveTimeSecs;
            Vector3 testPos = GameUtils.SmoothStep(rightPos, leftPos, t);
            if (Mathf.Abs(thisTransform.localPosition.x - testPos.x) <= 0.002f)
            {
                break;
            }
            elapsedTime += 0.01f;
        }

        while (true)
        {
            while (elapsedTime < moveTimeSecs)
            {
                float t = elapsedTime / moveTimeSecs;
                thisTransform.localPosition = GameUtils.SmoothStep(rightPos, leftPos, t);
                // Time advances after the position is set, so the first frame of each leg sits
                // exactly at its start point.
                elapsedTime += Time.deltaTime;
                yield return 0;
            }

            // start going back
            elapsedTime = 0f;
            while (elapsedTime < moveTimeSecs)
            {
                float t = elapsedTime / moveTimeSecs;
                thisTransform.localPosition = GameUtils.SmoothStep(leftPos, rightPos, t);
                elapsedTime += Time.deltaTime;
                yield return 0;
            }

            // start this over
            elapsedTime = 0f;
        }
    }
}
