/*
 * Shows or hides all children on machine selection to match the active machine's enableLaneLights;
 * with no active machine nothing changes.
 */
using UnityEngine;

public class LaneLights : MonoBehaviour
{
    /// <summary>
    /// Subscribed from Awake until OnDestroy, so it still reacts while disabled.
    /// </summary>
    private void Awake()
    {
        // Register for machine changed event
        MachineManager.OnMachineSelected += OnMachineSelected;
    }

    private void OnDestroy()
    {
        // Unregister for machine changed event
        MachineManager.OnMachineSelected -= OnMachineSelected;
    }

    private void OnMachineSelected(MachineId selectedMachineId)
    {
        {
            Machine machine = GameManager.GetMachineManager().GetActiveMachine();
            if (machine != null)
            {
                NGUITools.SetActiveChildren(gameObject, machine.enableLaneLights);
            }
        }
    }
}
