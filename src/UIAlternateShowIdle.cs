/*
 * While the alternate idle screen is shown on a tablet controller, every UIWidget under this
 * object is disabled, and they are enabled again when it is hidden. Non-tablet controllers ignore
 * the event.
 */
using UnityEngine;

public class UIAlternateShowIdle : MonoBehaviour {
	UIWidget[] widgets = new UIWidget[0];
	
	private void Awake() {
		widgets = GetComponentsInChildren<UIWidget>(true);
		SBGameController.OnShowAlternateIdleScreen += OnShowAlternateIdleScreen;
	}
	
	private void OnDestroy() {
		SBGameController.OnShowAlternateIdleScreen -= OnShowAlternateIdleScreen;
	}
	
	private void OnShowAlternateIdleScreen(SBGameController gdk, bool show) {
		if (gdk.IsTablet) {
			for (int i = 0; i < widgets.Length; ++i) {
				widgets[i].enabled = !show;
			}
		}
	}
}
