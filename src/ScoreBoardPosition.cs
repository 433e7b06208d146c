/*
 * Moves this score panel to the active machine's scorePanelPosition each time MachineManager
 * raises OnMachineSelected, and puts it back at its starting local position whenever the component
 * is disabled.
 */
using UnityEngine;

public class ScoreBoardPosition : MonoBehaviour
{
	#region Public members

	public UITextScroller textScroller;

	#endregion

	#region Private members

	private Transform thisTransform;
	private Vector3 originalPosition = Vector3.zero;

	#endregion

	#region Functions

	private void Awake()
	{
		thisTransform = transform;
		originalPosition = thisTransform.localPosition;
		// The event is static, so the handler is removed in OnDestroy to keep it from firing on a
		// destroyed object.
		MachineManager.OnMachineSelected += OnMachineSelected;
	}

	private void OnDestroy()
	{
		MachineManager.OnMachineSelected -= OnMachineSelected;
	}

	private void OnDisable()
	{
		thisTransform.localPosition = originalPosition;
	}

	private void OnMachineSelected(MachineId selectedMachineId)
	{
		// Reset first so the panel stays at its original spot when no machine is active.
		thisTransform.localPosition = originalPosition;
		if (GameManager.Instance != null)
		{
			Machine machine = GameManager.GetMachineManager().GetActiveMachine();
			if (machine != null)
			{
				thisTransform.localPosition = machine.scorePanelPosition;
				if (textScroller != null)
					textScroller.OnScorePanelPositionChanged();
			}
		}
	}

	#endregion
}
