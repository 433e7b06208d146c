/*
 * On click, sends OnCloseIAP up the hierarchy when fromRefillPanel is set. Otherwise it asks
 * GameManager to return to the game.
 */
using UnityEngine;

public class UIButtonCloseIAP : MonoBehaviour {
	public bool fromRefillPanel = true;	
	
	private void OnClick() {
		if (enabled) {
			if (fromRefillPanel) {
				SendMessageUpwards("OnCloseIAP", SendMessageOptions.DontRequireReceiver);
			}
			else
			{
				GameManager.Instance.ReturnToGame();
			}
		}
	}
}
