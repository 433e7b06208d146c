/*
 * Detaches a ball's trail when the ball leaves this trigger, but only if the trail's name contains
 * the active machine's default trail prefab name, compared without regard to case. The name is
 * looked up lazily when something enters the trigger.
 */
using UnityEngine;

public class FXTrailZone : MonoBehaviour
{
    string defaultTrailName = string.Empty;

    void OnTriggerEnter(Collider col)
    {
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        // cache the default trail name
        if (defaultTrailName == string.Empty)
        {
            // The lookup is retried on every entry until a machine with a default trail prefab is
            // found.
            Machine machine = GameManager.GetActiveMachine();
            if (machine != null && machine.GetDefaultTrailPrefab() != null)
            {
                defaultTrailName = machine.GetDefaultTrailPrefab().name.ToLower();
            }
        }
    }

    void OnTriggerExit(Collider col)
    {
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        if (!string.IsNullOrEmpty(defaultTrailName))
        {
            Ball ball = col.GetComponent<Ball>();
            if (ball != null && ball.GetActiveTrailName().ToLower().Contains(defaultTrailName))
            {
                ball.DetachActiveTrail();
            }
        }
    }
}
