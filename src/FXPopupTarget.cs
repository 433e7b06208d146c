/*
 * Cycles a target up and down. After a random delay it rises moveHeight over moveTimeSecs, stays
 * up (optionally spinning toward spinDestAngles), then drops back and starts the next cycle. A
 * notify drops it faster and still restarts the cycle, while StopFX drops it without restarting.
 * Enabling cancels any cycle and restores position and rotation.
 */
using UnityEngine;
using System.Collections;

public class FXPopupTarget : MonoBehaviour
{
    // config params
    public Vector3 spawnPosition = new Vector3(0f, 0f, 0f);
    public float moveHeight = 0.15f;
    public float moveTimeSecs = 0.5f;
    public float visibleWaitTimeSecs = 2f;
    public bool spinBeforeDropping = false;
    public Vector3 spinDestAngles = new Vector3(0f, 360f, 0f);
    public float delayAfterSpin = 0.1f;
    public float minDelayTimeSecs = 1f;
    public float maxDelayTimeSecs = 3f;

    // cache
    private Transform thisTransform;

    // sounds
    public AudioClip moveUpSound;
    public AudioClip moveDownSound;

    // "internal" vars
    private Vector3 localOrigin = Vector3.zero;
    private Vector3 localDest = Vector3.zero;
    private Vector3 startingAngles = Vector3.zero;

    void Awake()
    {
        thisTransform = transform;
        thisTransform.localPosition = spawnPosition;
        startingAngles = thisTransform.localRotation.eulerAngles;

        localOrigin = thisTransform.localPosition;
        // localOrigin and localDest are fixed here. Every rise and drop interpolates from the
        // current position to one of them.
        localDest = localOrigin + Vector3.up * moveHeight;

        ResetPosition();
    }

    void OnEnable()
    {
        ResetPosition();
    }

    void OnDisable()
    {
        StopAllCoroutines();
    }

    void ResetPosition()
    {
        // Stopping coroutines first keeps a running cycle from moving the target again right after
        // the reset.
        StopAllCoroutines();
        thisTransform.localPosition = localOrigin;
        thisTransform.localRotation = Quaternion.Euler(startingAngles);
    }

    void OnNotify(GameObject trigger)
    {
        // Cancelling first keeps a pending rise from overlapping this drop.
        StopAllCoroutines();
        // Example: moveTimeSecs 0.5 gives a 0.375-second drop.
        StartCoroutine(HidePopup(moveTimeSecs * 0.75f, true));
    }

    IEnumerator ShowPopup(float timeSecs)
    {
        yield return new WaitForSeconds(Random.Range(minDelayTimeSecs, maxDelayTimeSecs));

        GameManager.Instance.PlaySound(moveUpSound, 0.8f, EmitterChannel.Any);

        Vector3 startPos = thisTransform.localPosition;

        float elapsedTime = 0f;
        while (elapsedTime < timeSecs)
        {
            elapsedTime += Time.deltaTime;
            float t = elapsedTime / timeSecs;
            thisTransform.localPosition = GameUtils.SmoothStep(startPos, localDest, t);
            yield return 0;
        }

        if (spinBeforeDropping)
        {
            elapsedTime = 0f;
            while (elapsedTime < visibleWaitTimeSecs)
            {
                elapsedTime += Time.deltaTime;
                float t = elapsedTime / visibleWaitTimeSecs;
                // Interpolating Euler angles makes 0 to 360 on Y a full turn rather than no turn.
                // The spin takes the place of the visibleWaitTimeSecs wait.
                thisTransform.localRotation = Quaternion.Euler(GameUtils.SmoothStep(startingAngles, spinDestAngles, t));
                yield return 0;
            }

            yield return new WaitForSeconds(delayAfterSpin);
        }
        else
        {
            yield return new WaitForSeconds(visibleWaitTimeSecs);
        }

        // Each phase starts the next as a new coroutine, so StopAllCoroutines ends the whole
        // cycle.
        StartCoroutine(HidePopup(moveTimeSecs, true));
    }

    IEnumerator HidePopup(float timeSecs, bool restart)
    {
        GameManager.Instance.PlaySound(moveDownSound, 0.8f, EmitterChannel.Any);

        Vector3 startPos = thisTransform.localPosition;

        float elapsedTime = 0f;
        while (elapsedTime < timeSecs)
        {
            elapsedTime += Time.deltaTime;
            float t = elapsedTime / timeSecs;
            thisTransform.localPosition = GameUtils.SmoothStep(startPos, localOrigin, t);
            yield return 0;
        }

        // restart is false only when called from StopFX, which leaves the target down.
        if (restart)
        {
            StartCoroutine(ShowPopup(moveTimeSecs));
        }
    }

    void StartFX()
    {
        StartCoroutine(ShowPopup(moveTimeSecs));
    }

    void StopFX()
    {
        StopAllCoroutines();
        StartCoroutine(HidePopup(moveTimeSecs, false));
    }
}
