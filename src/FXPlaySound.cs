using UnityEngine;

/// <summary>
/// Plays an optional clip for each effect event at a fixed 0.8 volume after its own delay.
/// </summary>
public class FXPlaySound : MonoBehaviour
{
    // sounds
    public AudioClip activateSoundClip;
    public float activateDelaySecs = 0f;

    public AudioClip startSoundClip;
    public float startDelaySecs = 0f;

    public AudioClip endSoundClip;
    public float endDelaySecs = 0f;

    public AudioClip deactivateSoundClip;
    public float deactivateDelaySecs = 0f;

    /// <summary>
    /// A null clip or an inactive object skips the sound without error.
    /// </summary>
    void ActivateBonusFX()
    {
        // animation events happen on an inactive game object so first check for activation
        if (activateSoundClip != null && gameObject.activeInHierarchy)
        {
            GameManager.Instance.PlaySound(activateSoundClip, 0.8f, EmitterChannel.Any, activateDelaySecs);
        }
    }

    void StartFX()
    {
        // animation events happen on an inactive game object so first check for activation
        if (startSoundClip != null && gameObject.activeInHierarchy)
        {
            GameManager.Instance.PlaySound(startSoundClip, 0.8f, EmitterChannel.Any, startDelaySecs);
        }
    }

    void StopFX()
    {
        // animation events happen on an inactive game object so first check for activation
        if (endSoundClip != null && gameObject.activeInHierarchy)
        {
            GameManager.Instance.PlaySound(endSoundClip, 0.8f, EmitterChannel.Any, endDelaySecs);
        }
    }

    void DeactivateBonusFX()
    {
        // animation events happen on an inactive game object so first check for activation
        if (deactivateSoundClip != null && gameObject.activeInHierarchy)
        {
            GameManager.Instance.PlaySound(deactivateSoundClip, 0.8f, EmitterChannel.Any, deactivateDelaySecs);
        }
    }
}
