/*
 * Turns this object's renderers on only while machineId matches the selected machine. It follows
 * MachineManager's selection event and re-syncs with GameManager's active machine whenever it is
 * enabled.
 */
using UnityEngine;

public class UIMachineEnabledItem : MonoBehaviour
{
	public MachineId machineId = MachineId.Unselected;
    private Renderer[] renderers = new Renderer[0];

	private void Awake()
	{
		MachineManager.OnMachineSelected += OnMachineSelected;
        // Collected once, without inactive children, so only renderers active at Awake are toggled
        // later.
        renderers = GetComponentsInChildren<Renderer>();
	}

	private void OnDestroy()
	{
		MachineManager.OnMachineSelected -= OnMachineSelected;
	}

	private void OnEnable()
	{
        if (GameManager.GetActiveMachine() != null)
        {
            OnMachineSelected(GameManager.GetActiveMachine().GetMachineId());
        }
	}

    private void OnMachineSelected(MachineId selectedMachineId)
    {
        bool enable = machineId == selectedMachineId;
        for (int i = 0; i < renderers.Length; i++)
        {
            renderers[i].enabled = enable;
        }
    }
}
