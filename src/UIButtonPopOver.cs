/*
 * On click, asks the controller on the GameObject named GDK to show its menu popover. This happens
 * only on tablets and only if that object was found at Awake.
 */
using Cymetec.GDK;
using UnityEngine;

public class UIButtonPopOver : MonoBehaviour {
	private SBGameController gdk;
	
	private void Awake() {
		GameObject go = GameObject.Find("GDK");
		if (go != null) {
			gdk = go.GetComponent<SBGameController>();
		}
	}
	
	private void OnClick() {
		if (enabled && gdk != null && gdk.IsTablet) {
			gdk.ShowMenuPopover();
		}
	}
}
