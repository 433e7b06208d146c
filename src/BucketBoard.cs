/*
 * Manages one board of a machine. On Awake it snaps itself to spawnPosition under its parent and
 * finds the parent's Machine. OnActivate and OnDeactivate then switch its objects, bucket
 * collider, ambient animation and bonus effects on or off. It also supplies its own throw and bump
 * clips, a default trail prefab and a reveal sound and delay, and broadcasts StartFX and StopFX to
 * its children.
 */
using UnityEngine;

public class BucketBoard : MonoBehaviour
{
    public bool isDefaultBoard = false;
    public GameObject defaultTrailPrefab;
    public Vector3 spawnPosition = new Vector3(0, 0.395411f, 3.290148f);

    public AudioClip boardThrowSound;
    public AudioClip boardBumpSound;
    public AudioClip boardRevealSound;
    public float boardRevealDelay = 0f;

    public GameObject bucketCollider;

    public AnimationClip ambientAnim;
    public float ambientAnimSpeed = 1f;

    private Transform thisTransform;
    private Machine machine;

    private void Awake()
    {
        thisTransform = transform;
        thisTransform.localPosition = spawnPosition;
        // The board must be a direct child of a Machine, because OnActivate and StopBoardFX use
        // machine without a null check.
        machine = thisTransform.parent.GetComponent<Machine>();
    }

    public AudioClip GetThrowSound()
    {
        return boardThrowSound;
    }

    public AudioClip GetBumpSound()
    {
        return boardBumpSound;
    }

    public void PlayRevealSound()
    {
        if (boardRevealSound != null)
        {
            GameManager.Instance.PlaySound(boardRevealSound, 0.8f, EmitterChannel.Any, 0f, 1.0f, false);
        }
    }

    public void OnActivate()
    {
        NGUITools.SetActive(gameObject, true);
        NGUITools.SetActiveChildren(gameObject, true);

        if (bucketCollider != null)
        {
            NGUITools.SetActive(bucketCollider, true);
        }

        // A bonus board registers under the machine name with "Bonus" appended; the default board
        // registers under the bare name.
        string boardName = machine.GetMachineName() + (isDefaultBoard ? string.Empty : "Bonus");
        GameManager.Instance.RegisterBoardElements(boardName);

        if (ambientAnim != null)
        {
            machine.StartAmbientAnim(ambientAnim, ambientAnimSpeed);
        }

        if (!isDefaultBoard)
        {
            // DontRequireReceiver lets children without an ActivateBonusFX method ignore the
            // message silently.
            gameObject.BroadcastMessage("ActivateBonusFX", SendMessageOptions.DontRequireReceiver);
        }
    }

    public void OnDeactivate()
    {
        NGUITools.SetActive(gameObject, false);
        NGUITools.SetActiveChildren(gameObject, false);

        if (bucketCollider != null)
        {
            NGUITools.SetActive(bucketCollider, false);
        }

        if (ambientAnim != null && machine != null)
        {
            machine.StopAmbientAnim(ambientAnim);
        }

        if (!isDefaultBoard)
        {
            gameObject.BroadcastMessage("DeactivateBonusFX", SendMessageOptions.DontRequireReceiver);
        }
    }

    public void StartBoardFX()
    {
        gameObject.BroadcastMessage("StartFX", SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Stops child effects and the ambient animation, then returns boardRevealDelay unchanged.
    /// </summary>
    public float StopBoardFX()
    {
        gameObject.BroadcastMessage("StopFX", SendMessageOptions.DontRequireReceiver);

        if (ambientAnim != null)
        {
            machine.StopAmbientAnim(ambientAnim);
        }

        return boardRevealDelay;
    }

    public GameObject GetDefaultTrailPrefab()
    {
        return defaultTrailPrefab;
    }
}
