/*
 * Hides the invader when notified and, one second later, asks its ancestors to check the wave. The
 * renderer's enabled flag doubles as its alive state.
 */
using UnityEngine;

public class FXInvader : MonoBehaviour
{
    private void OnEnable()
    {
        renderer.enabled = true;
    }

    private void OnNotify(GameObject ballObject)
    {
        renderer.enabled = false;
        Invoke("OnInvaderDestroyed", 1f);
    }

    private void OnInvaderDestroyed()
    {
        // DontRequireReceiver keeps the message from raising an error when no ancestor handles it.
        SendMessageUpwards("OnCheckGalaxyInvaders", SendMessageOptions.DontRequireReceiver);
    }

    public bool IsStillAlive()
    {
        return renderer.enabled;
    }

    public void Respawn()
    {
        renderer.enabled = true;
    }
}
