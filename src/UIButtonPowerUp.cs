using UnityEngine;

public class UIButtonPowerUp : MonoBehaviour {
	public PowerUpIndex powerUpIndex;
	public bool fromRefillPanel = true;
	
	private void OnClick() {
		if (enabled) {
			if (fromRefillPanel) {
				// The refill panel above buys the machine's power-up in this slot.
				SendMessageUpwards("OnPurchasePowerUp", powerUpIndex, SendMessageOptions.DontRequireReceiver);
			}
			else
			{
				// In play the slot uses the active machine's power-up, or offers it when none is owned.
				MachineDef machine = GameManager.GetActiveMachineDef();
				if (machine != null) {
					GameManager.Instance.ActivatePowerUp(machine.GetPowerUp(powerUpIndex));
				}
			}
		}
	}
}
