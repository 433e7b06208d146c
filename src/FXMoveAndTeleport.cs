/*
 * After a start delay, slides the object from its spawn position by moveDeltas over moveTimeSecs,
 * pauses, then snaps it back and repeats until StopFX or disabling. Disabling also restores the
 * spawn position.
 */
using UnityEngine;
using System.Collections;

public class FXMoveAndTeleport : MonoBehaviour
{
    // config params
    public Vector3 spawnPosition = new Vector3(0f, 0f, 0f);
    public Vector3 moveDeltas = new Vector3(0f, 1f, 0f);
    public float startDelaySecs = 1f;
    public float moveTimeSecs = 1.5f;
    public float teleportDelaySecs = 1f;

    private Transform thisTransform;
    private Vector3 startingLocalPosition = Vector3.zero;

    void Awake()
    {
        thisTransform = transform;
        thisTransform.localPosition = spawnPosition;
        // startingLocalPosition is the fixed anchor for both the start of each slide and every
        // snap back.
        startingLocalPosition = thisTransform.localPosition;
    }

    void OnDisable()
    {
        StopAllCoroutines();
        ResetPosition();
    }

    void ResetPosition()
    {
        thisTransform.localPosition = startingLocalPosition;
    }

    IEnumerator MoveAndTeleport()
    {
        yield return new WaitForSeconds(startDelaySecs);

        // endPos is computed once, when the start delay ends, and stays the same across all later
        // cycles.
        Vector3 endPos = thisTransform.localPosition + moveDeltas;
        float elapsedTime = 0;

        while (true)
        {
            while (elapsedTime < moveTimeSecs)
            {
                elapsedTime += Time.deltaTime;
                float t = elapsedTime / moveTimeSecs;
                thisTransform.localPosition = GameUtils.SmoothStep(startingLocalPosition, endPos, t);
                yield return 0;
            }

            yield return new WaitForSeconds(teleportDelaySecs);
            // Each cycle lasts about moveTimeSecs of sliding plus teleportDelaySecs of waiting.
            // With the defaults that is 1.5 s plus 1 s.
            elapsedTime = 0f;
            ResetPosition();
        }
    }

    void StartFX()
    {
        StartCoroutine(MoveAndTeleport());
    }

    void StopFX()
    {
        StopAllCoroutines();
    }
}
