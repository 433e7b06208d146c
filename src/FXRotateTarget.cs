/*
 * Flips a target by rotating it from its starting angles to starting plus moveAngles after a
 * random delay. Without looping, it holds for visibleWaitTimeSecs, rotates back and repeats. With
 * looping, it stays flipped until notified, then rotates back and starts a new cycle. StopFX
 * rotates it back without restarting, and enabling cancels any cycle and restores the spawn pose.
 */
using UnityEngine;
using System.Collections;

public class FXRotateTarget : MonoBehaviour
{
    // config
    public Vector3 spawnPosition = new Vector3(0f, 0f, 0f);
    public Vector3 moveAngles = new Vector3(90f, 0f, 0f);
    public float moveTimeSecs = 0.5f;
    public float visibleWaitTimeSecs = 2f;
    public float minDelayTimeSecs = 1f;
    public float maxDelayTimeSecs = 3f;
    public bool looping = false;

    // cache
    private Transform thisTransform;

    // sounds
    public AudioClip moveUpSound;
    public AudioClip moveDownSound;

    // internal vars
    private Vector3 localOrigin = Vector3.zero;
    private Vector3 startingAngles = Vector3.zero;
    private Vector3 destAngles = Vector3.zero;

    void Awake()
    {
        thisTransform = transform;
        thisTransform.localPosition = spawnPosition;

        localOrigin = thisTransform.localPosition;
        startingAngles = thisTransform.localRotation.eulerAngles;
        // destAngles is fixed in Awake, so every flip aims at the same orientation.
        destAngles = startingAngles + moveAngles;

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
        StopAllCoroutines();
        thisTransform.localPosition = localOrigin;
        thisTransform.localRotation = Quaternion.Euler(startingAngles);
    }

    void OnNotify(GameObject trigger)
    {
        // When not looping, notifications are ignored and only the timed cycle lowers the target.
        if (looping)
        {
            StopAllCoroutines();
            StartCoroutine(HidePopup(moveTimeSecs * 0.75f, true));
        }
    }

    IEnumerator ShowPopup(float timeSecs)
    {
        yield return new WaitForSeconds(Random.Range(minDelayTimeSecs, maxDelayTimeSecs));

        GameManager.Instance.PlaySound(moveUpSound, 0.8f, EmitterChannel.Any);

        Vector3 startAngles = thisTransform.localRotation.eulerAngles;
        float elapsedTime = 0f;
        while (elapsedTime < timeSecs)
        {
            elapsedTime += Time.deltaTime;
            float t = elapsedTime / timeSecs;
            // Lerping Euler angles rather than quaternions moves each axis angle separately
            // between the two angle sets.
            thisTransform.localRotation = Quaternion.Euler(Vector3.Lerp(startAngles, destAngles, t));
            yield return 0;
        }

        // With looping on, the coroutine ends here and the target stays flipped until OnNotify
        // lowers it.
        if (!looping)
        {
            yield return new WaitForSeconds(visibleWaitTimeSecs);
            StartCoroutine(HidePopup(moveTimeSecs, true));
        }
    }

    IEnumerator HidePopup(float timeSecs, bool restart)
    {
        GameManager.Instance.PlaySound(moveDownSound, 0.8f, EmitterChannel.Any);

        Vector3 currentAngles = thisTransform.localRotation.eulerAngles;

        float elapsedTime = 0f;
        while (elapsedTime < timeSecs)
        {
            elapsedTime += Time.deltaTime;
            float t = elapsedTime / timeSecs;
            thisTransform.localRotation = Quaternion.Euler(Vector3.Lerp(currentAngles, startingAngles, t));
            yield return 0;
        }

        if (restart)
        {
            // Each restart goes back through ShowPopup, so every new flip first waits a random
            // time between minDelayTimeSecs and maxDelayTimeSecs.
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
        // Because everything is stopped first, this return animation is the only one running.
        StartCoroutine(HidePopup(moveTimeSecs, false));
    }
}
